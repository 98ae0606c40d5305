using System;
using System.IO;

namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// Repairs the permissions of the password reset folder.
    /// </summary>
    public static class PasswordResetPermissionsHelper
    {
        public static bool ShouldAttemptRepair(DirectoryInfo systemRoot) { throw new NotImplementedException(); }
        public static void Repair(DirectoryInfo systemRoot) { throw new NotImplementedException(); }
    }
}
