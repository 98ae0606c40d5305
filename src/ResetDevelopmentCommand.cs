/*
 * Console command that takes the SystemRoot argument, builds deployment values from that folder
 * and passes them to SystemDeployment.ResetDevelopment, returning exit code 0 when no exception
 * escapes.
 */
using System.IO;

using TrackIt.Deployment.Common;
using TrackIt.Utility.Common;
using TrackIt.Utility.Console;

namespace TrackIt.Deployment.Deploy
{
    /// <summary>
    /// Executes the deployment operation.
    /// </summary>
    [Hidden]
    [Help(
    "Resets the configuration files for the deployment environment."
    )]
    [CommandArgument("SystemRoot", true,
      Help = "The system root of Track-It!.")]
    class ResetDevelopmentCommand : ConsoleCommand
    {
        public ResetDevelopmentCommand(CommandArgumentsDictionary arguments)
            : base(arguments)
        { }

        protected override int ExecuteCore()
        {
            DeploymentValues deploymentValues = DeploymentValues.Build(new DirectoryInfo(Arguments["SystemRoot"]));

            SystemDeployment system = new SystemDeployment();
            system.ResetDevelopment(deploymentValues);

            // Zero is returned unconditionally, so failures surface only as exceptions thrown by
            // Build or ResetDevelopment.
            return 0;
        }
    }
}
