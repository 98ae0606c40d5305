using System.IO;
using TrackIt.Deployment.Common;
using TrackIt.Utility.Common;
using TrackIt.Utility.Console;

namespace TrackIt.Deployment.Deploy
{
    /// <summary>
    /// A console command to package the SQL Scripts.
    /// </summary>
    [Hidden]
    [Help("Packages the SQL scripts into deployment packages.")]
    [CommandArgument("SourceScriptDirectory", true, Help = "The root directory of the source SQL scripts.")]
    [CommandArgument("DeploymentLibraryDirectory", true, Help = "The root directory of the deployment library.")]
    [CommandArgument("ProductVersionInfoDirectory", true, Help = "The location of ProductVersionInfo files.")]
    [CommandArgument("CurrentVersionString", true, Help = "The current version number.")]
    internal class PackageSqlScriptsCommand : ConsoleCommand
    {
        /// <summary>
        /// The key whose value specifies root directory of the source SQL scripts.
        /// </summary>
        private const string SourceScriptDirectoryKey = "SourceScriptDirectory";

        /// <summary>
        /// The key whose value specifies the root directory of the deployment library.
        /// </summary>
        private const string DeploymentLibraryDirectoryKey = "DeploymentLibraryDirectory";

        /// <summary>
        /// The key whose value specifies the location of the ProductVersionInfo files.
        /// </summary>
        private const string ProductVersionInfoDirectoryKey = "ProductVersionInfoDirectory";

        /// <summary>
        /// The key whose value specifies the current version number.
        /// </summary>
        private const string CurrentVersionStringKey = "CurrentVersionString";

        /// <summary>
        /// Initializes a new instance of the <see cref="PackageSqlScriptsCommand">PackageSqlScriptsCommand</see> class.
        /// </summary>
        /// <param name="arguments">The global arguments.</param>
        public PackageSqlScriptsCommand(CommandArgumentsDictionary arguments) : base(arguments)
        {
        }

        /// <summary>
        /// All four arguments are required. The directories are wrapped without any existence
        /// check, and the version string is passed through unparsed. An empty or invalid path
        /// throws ArgumentException from DirectoryInfo. Returns 0 once packaging returns.
        /// </summary>
        protected override int ExecuteCore()
        {
            SystemDeployment systemDeployment = new SystemDeployment();
            systemDeployment.PackageSqlScripts(new DirectoryInfo(Arguments[SourceScriptDirectoryKey]), new DirectoryInfo(Arguments[DeploymentLibraryDirectoryKey]), new DirectoryInfo(Arguments[ProductVersionInfoDirectoryKey]), Arguments[CurrentVersionStringKey]);

            return 0;
        }
    }
}
