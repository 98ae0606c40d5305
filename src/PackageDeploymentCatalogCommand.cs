using System.IO;
using TrackIt.Deployment.Common;
using TrackIt.Utility.Common;
using TrackIt.Utility.Console;

namespace TrackIt.Deployment.Deploy
{
    /// <summary>
    /// A console command to package the deployment catalog.
    /// </summary>
    [Hidden]
    [Help("Packages the deployment catalog into a single file.")]
    [CommandArgument("DeploymentCatalogSource", true, Help = "The location of the deployment catalog to be packaged.")]
    [CommandArgument("VersionInfoSourceDirectory", true, Help = "The location of ProductVersionInfo files.")]
    [CommandArgument("CurrentBuildVersionFile", true, Help = "The location of the current version file.")]
    [CommandArgument("PackageFileName", true, Help = "The name of the packaged file.")]
    internal class PackageDeploymentCatalogCommand : ConsoleCommand
    {
        /// <summary>
        /// The key whose value specifies the deployment catalog source.
        /// </summary>
        private const string DeploymentCatalogSourceKey = "DeploymentCatalogSource";

        /// <summary>
        /// The key whose value specifies the location of ProductVersionInfo files.
        /// </summary>
        private const string VersionInfoSourceDirectoryKey = "VersionInfoSourceDirectory";

        /// <summary>
        /// The key whose value specifies the location of the current version file.
        /// </summary>
        private const string CurrentBuildVersionFileKey = "CurrentBuildVersionFile";

        /// <summary>
        /// The key whose value specifies the name of the packaged file.
        /// </summary>
        private const string PackageFileNameKey = "PackageFileName";

        /// <summary>
        /// Initializes a new instance of the <see cref="PackageDeploymentCatalogCommand">PackageDeploymentCatalogCommand</see> class.
        /// </summary>
        /// <param name="arguments">The global arguments.</param>
        public PackageDeploymentCatalogCommand(CommandArgumentsDictionary arguments) : base(arguments)
        {
        }

        /// <summary>
        /// All four arguments are required, and no system root is involved. DirectoryInfo and
        /// FileInfo do not check existence, but they throw ArgumentException on an empty path or
        /// invalid path characters. Returns 0 once packaging returns.
        /// </summary>
        protected override int ExecuteCore()
        {
            SystemDeployment systemDeployment = new SystemDeployment();
            systemDeployment.PackageDeploymentCatalog(new DirectoryInfo(Arguments[DeploymentCatalogSourceKey]), new DirectoryInfo(Arguments[VersionInfoSourceDirectoryKey]), new FileInfo(Arguments[CurrentBuildVersionFileKey]), new FileInfo(Arguments[PackageFileNameKey]));

            return 0;
        }
    }
}
