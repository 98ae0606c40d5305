using TrackIt.Utility.Common.Logging;

namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// The names that the deployment shares.
    /// </summary>
    public static class DeploymentConstants
    {
        /// <summary>
        /// The logging category of the messages meant for the user.
        /// </summary>
        public static readonly LoggingCategory UserMessageLoggingCategory = new LoggingCategory("UserMessage");

        /// <summary>
        /// The version file of a system root, a catalog and a backup set.
        /// </summary>
        public const string VersionFileName = "Version.txt";

        /// <summary>
        /// The deployment values file of a system root.
        /// </summary>
        public const string DeploymentValuesFileName = "DeploymentValues.config";

        /// <summary>
        /// The catalog package of a system root.
        /// </summary>
        public const string DeploymentCatalogFileName = "DeploymentCatalog.zip";

        /// <summary>
        /// The folder of the released versions' files in a catalog.
        /// </summary>
        public const string ProductVersionInfoFolderName = "ProductVersionInfo";

        /// <summary>
        /// The install package of the database in a catalog.
        /// </summary>
        public const string DatabaseInstallPackageName = "Database/Install.sql";

        /// <summary>
        /// The folder of the database update packages in a catalog.
        /// </summary>
        public const string DatabaseUpdateFolderName = "Database/Update";

        /// <summary>
        /// The database backup of a backup set.
        /// </summary>
        public const string DatabaseBackupFileName = "Database.bak";

        /// <summary>
        /// The transaction log backup of a backup set.
        /// </summary>
        public const string TransactionLogBackupFileName = "Database.trn";

        /// <summary>
        /// The folder of the component backups in a backup set.
        /// </summary>
        public const string ComponentsFolderName = "Components";
    }
}
