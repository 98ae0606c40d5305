/*
 * Installs the web component. It builds deployment values from the system root and overlays the
 * web server, URL, anonymous user, language, legacy server folder and host name from the
 * arguments. It optionally replaces the catalog package file, then calls
 * SystemDeployment.InstallWeb.
 */
using System;
using System.IO;
using TrackIt.Deployment.Common;
using TrackIt.Utility.Common;
using TrackIt.Utility.Console;

namespace TrackIt.Deployment.Deploy
{
    /// <summary>
    /// A console command to install the web component.
    /// </summary>
    [Hidden]
    [Help("Installs the web component.")]
    [CommandArgument("SystemRoot", true, Help = "The system root of Track-It!.")]
    [CommandArgument("WebServerName", true, Help = "The name of the web server.")]
    [CommandArgument("WebUrl", true, Help = "The root URL for web site.")]
    [CommandArgument("AnonymousWebUserName", true, Help = "The name of anonymous web user.")]
    [CommandArgument("LanguageName", true, Help = "The system language.")]
    [CommandArgument("LegacyServerRoot", true, Help = "The location of the legacy server directory (i.e. the Track-It! Server folder).")]
    [CommandArgument("ServerHostName", true, Help = "The server name.")]
    [CommandArgument("DeploymentCatalogPackageFile", false, Help = "The location of the DeploymentCatalog package file. Defaults to using the file in the system root.")]
    internal class InstallWebCommand : ConsoleCommand
    {
        public InstallWebCommand(CommandArgumentsDictionary arguments) : base(arguments)
        {
        }

        protected override int ExecuteCore()
        {
            DeploymentValues deploymentValues = DeploymentValues.Build(new DirectoryInfo(Arguments["SystemRoot"]));
            deploymentValues.WebServerName = Arguments["WebServerName"];
            deploymentValues.WebUrl = new Uri(Arguments["WebUrl"]);
            deploymentValues.AnonymousWebUserName = Arguments["AnonymousWebUserName"];
            deploymentValues.LanguageName = Arguments["LanguageName"];
            // DirectoryInfo does not check that the folder exists, so a wrong path reaches
            // InstallWeb unchanged.
            deploymentValues.LegacyServerRoot = new DirectoryInfo(Arguments["LegacyServerRoot"]);
            deploymentValues.ServerHostName = Arguments["ServerHostName"];

            // Only an explicit value replaces the catalog location set by Build.
            if (Arguments.ContainsKey("DeploymentCatalogPackageFile"))
            {
                deploymentValues.DeploymentCatalogPackageFile = new FileInfo(Arguments["DeploymentCatalogPackageFile"]);
            }

            SystemDeployment systemDeployment = new SystemDeployment();
            systemDeployment.InstallWeb(deploymentValues);

            return 0;
        }
    }
}
