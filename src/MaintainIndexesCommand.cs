using System.IO;
using TrackIt.Deployment.Common;
using TrackIt.Utility.Common;
using TrackIt.Utility.Console;

namespace TrackIt.Deployment.Deploy
{
    /// <summary>
    /// A console command to maintain the database indexes.
    /// </summary>
    [Help("Maintains the Track-It! database indexes.")]
    [CommandArgument("SystemRoot", true, Help = "Folder of Track-It! (ex. C:\\Program...\\...\\DORVIMEX Track-It!)")]
    internal class MaintainIndexesCommand : ConsoleCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MaintainIndexesCommand">MaintainIndexesCommand</see> class.
        /// </summary>
        /// <param name="arguments">A collection of command arguments and their associated values.</param>
        public MaintainIndexesCommand(CommandArgumentsDictionary arguments) : base(arguments)
        {
        }

        /// <summary>
        /// Needs only SystemRoot. Unlike Backup, no password-reset permission repair is attempted
        /// before building the deployment values. Always returns 0 once the call returns.
        /// </summary>
        protected override int ExecuteCore()
        {
            DeploymentValues deploymentValues = DeploymentValues.Build(new DirectoryInfo(Arguments["SystemRoot"]));

            SystemDeployment systemDeployment = new SystemDeployment();
            systemDeployment.MaintainDatabaseIndexes(deploymentValues);

            return 0;
        }
    }
}
