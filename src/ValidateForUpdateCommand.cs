/*
 * Checks whether a system can take an update and reports the answer as the exit code: 0 when
 * SystemDeployment.IsValidForUpdate returns true, 1 otherwise. Before the check it repairs
 * password-reset permissions when needed and builds deployment values, optionally with another
 * catalog package file.
 */
using System.IO;
using TrackIt.Deployment.Common;
using TrackIt.Utility.Common;
using TrackIt.Utility.Console;

namespace TrackIt.Deployment.Deploy
{
    /// <summary>
    /// A console command to validate a system for update.
    /// </summary>
    [Hidden]
    [Help("Ensures system is valid to apply the update.")]
    [CommandArgument("SystemRoot", true, Help = "Folder of Track-It! (ex. C:\\Program...\\...\\DORVIMEX Track-It!)")]
    [CommandArgument("DeploymentCatalogPackageFile", false, Help = "Location of file. Defaults to file in SystemRoot")]
    internal class ValidateForUpdateCommand : ConsoleCommand
    {
        /// <summary>
        /// Exit code for a system that fails the update check, distinct from 0 for success.
        /// </summary>
        private const int InvalidForUpdateResultCode = 1;

        public ValidateForUpdateCommand(CommandArgumentsDictionary arguments) : base(arguments)
        {
        }

        protected override int ExecuteCore()
        {
            // Starts as the failure code, and only a true result from IsValidForUpdate changes it
            // to 0. Exceptions propagate instead of producing this code.
            int result = InvalidForUpdateResultCode;
            DirectoryInfo systemRoot = new DirectoryInfo(Arguments["SystemRoot"]);

            if (PasswordResetPermissionsHelper.ShouldAttemptRepair(systemRoot))
            {
                PasswordResetPermissionsHelper.Repair(systemRoot);
            }

            DeploymentValues deploymentValues = DeploymentValues.Build(systemRoot);

            if (Arguments.ContainsKey("DeploymentCatalogPackageFile"))
            {
                deploymentValues.DeploymentCatalogPackageFile = new FileInfo(Arguments["DeploymentCatalogPackageFile"]);
            }

            SystemDeployment systemDeployment = new SystemDeployment();
            if (systemDeployment.IsValidForUpdate(deploymentValues))
            {
                result = 0;
            }

            return result;
        }
    }
}
