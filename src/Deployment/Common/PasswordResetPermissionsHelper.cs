using System.IO;
using TrackIt.Utility.Common.Logging;

namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// Repairs a password reset folder that was left read-only, so that the system can write to it.
    /// </summary>
    public static class PasswordResetPermissionsHelper
    {
        private const string PasswordResetFolderName = "PasswordReset";

        /// <summary>
        /// Whether the system's password reset folder exists and it or a file in it is read-only.
        /// </summary>
        /// <param name="systemRoot">The system root.</param>
        public static bool ShouldAttemptRepair(DirectoryInfo systemRoot)
        {
            DirectoryInfo folder = new DirectoryInfo(Path.Combine(systemRoot.FullName, PasswordResetFolderName));
            bool shouldAttemptRepair = false;
            if (folder.Exists)
            {
                shouldAttemptRepair = folder.Attributes.HasFlag(FileAttributes.ReadOnly);
                foreach (FileInfo file in folder.GetFiles())
                {
                    shouldAttemptRepair = shouldAttemptRepair || file.IsReadOnly;
                }
            }

            return shouldAttemptRepair;
        }

        /// <summary>
        /// Makes the system's password reset folder and its files writable.
        /// </summary>
        /// <param name="systemRoot">The system root.</param>
        public static void Repair(DirectoryInfo systemRoot)
        {
            DirectoryInfo folder = new DirectoryInfo(Path.Combine(systemRoot.FullName, PasswordResetFolderName));
            folder.Attributes &= ~FileAttributes.ReadOnly;
            foreach (FileInfo file in folder.GetFiles())
            {
                file.IsReadOnly = false;
            }

            Log.Write(DeploymentConstants.UserMessageLoggingCategory, "Made the password reset folder {0} writable.", folder.FullName);
        }
    }
}
