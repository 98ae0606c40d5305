/*
 * Updates the web component. It repairs password-reset permissions under the system root when the
 * check asks for it, builds deployment values from that root, sets the catalog package file, and
 * calls SystemDeployment.UpdateWeb.
 */
using System.IO;
using TrackIt.Deployment.Common;
using TrackIt.Utility.Common;
using TrackIt.Utility.Console;

namespace TrackIt.Deployment.Deploy
{
    /// <summary>
    /// A console command to update the web component.
    /// </summary>
    [Hidden]
    [Help("Updates the web component.")]
    [CommandArgument("SystemRoot", true, Help = "The system root of Track-It!.")]
    [CommandArgument("DeploymentCatalogPackageFile", true, Help = "The location of the DeploymentCatalog package file. Defaults to using the file in the system root.")]
    internal class UpdateWebCommand : ConsoleCommand
    {
        public UpdateWebCommand(CommandArgumentsDictionary arguments) : base(arguments)
        {
        }

        protected override int ExecuteCore()
        {
            DirectoryInfo systemRoot = new DirectoryInfo(Arguments["SystemRoot"]);

            // The repair runs before Build, so Build reads the root after any repair.
            if (PasswordResetPermissionsHelper.ShouldAttemptRepair(systemRoot))
            {
                PasswordResetPermissionsHelper.Repair(systemRoot);
            }

            DeploymentValues deploymentValues = DeploymentValues.Build(systemRoot);
            // The argument is required for this command, so the file is always assigned rather
            // than only when present.
            deploymentValues.DeploymentCatalogPackageFile = new FileInfo(Arguments["DeploymentCatalogPackageFile"]);

            SystemDeployment systemDeployment = new SystemDeployment();
            systemDeployment.UpdateWeb(deploymentValues);

            return 0;
        }
    }
}
