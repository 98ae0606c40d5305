/*
 * Uninstalls components. It builds deployment values from the system root, optionally points them
 * at another catalog package file, and calls SystemDeployment.Uninstall.
 */
using System.IO;
using TrackIt.Deployment.Common;
using TrackIt.Utility.Common;
using TrackIt.Utility.Console;

namespace TrackIt.Deployment.Deploy
{
    /// <summary>
    /// A console command to uninstall the components.
    /// </summary>
    /// <remarks>
    /// Most artifacts are intentionally left behind but the Version.txt is
    /// updated to remove the component.
    /// </remarks>
    [Hidden]
    [CommandArgument("SystemRoot", true)]
    [CommandArgument("DeploymentCatalogPackageFile", false, Help = "The location of the DeploymentCatalog package file. Defaults to using the file in the system root.")]
    [Help("Uninstalls the components.  Most artifacts are intentionally left behind but the Version.txt is updated to remove the component.")]
    internal class UninstallCommand : ConsoleCommand
    {
        public UninstallCommand(CommandArgumentsDictionary arguments) : base(arguments)
        {
        }

        protected override int ExecuteCore()
        {
            // Build reads from the given root; the optional catalog file below then replaces the
            // location Build chose.
            DeploymentValues deploymentValues = DeploymentValues.Build(new DirectoryInfo(Arguments["SystemRoot"]));
            if (Arguments.ContainsKey("DeploymentCatalogPackageFile"))
            {
                deploymentValues.DeploymentCatalogPackageFile = new FileInfo(Arguments["DeploymentCatalogPackageFile"]);
            }

            SystemDeployment systemDeployment = new SystemDeployment();
            // Returns 0 once Uninstall completes; failures arrive as exceptions, not as an exit
            // code.
            systemDeployment.Uninstall(deploymentValues);

            return 0;
        }
    }
}
