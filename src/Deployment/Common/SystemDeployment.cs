using System;
using System.IO;
using TrackIt.Deployment.Component.BackupRestores;
using TrackIt.Deployment.Database.Execution;

namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// The deployment operations on a system root, its catalog package and its database.
    /// </summary>
    public class SystemDeployment
    {
        public void PackageSqlScripts(DirectoryInfo sourceScriptDirectory, DirectoryInfo deploymentLibraryDirectory, DirectoryInfo productVersionInfoDirectory, string currentVersionString) { throw new NotImplementedException(); }
        public void PackageDeploymentCatalog(DirectoryInfo deploymentCatalogSource, DirectoryInfo versionInfoSourceDirectory, FileInfo currentBuildVersionFile, FileInfo packageFile) { throw new NotImplementedException(); }
        public void InstallServer(DeploymentValues deploymentValues, DatabaseCredentials credentials, string administratorUserName, string administratorPassword, string administratorLicenseType) { throw new NotImplementedException(); }
        public void InstallWeb(DeploymentValues deploymentValues) { throw new NotImplementedException(); }
        public bool IsValidForUpdate(DeploymentValues deploymentValues) { throw new NotImplementedException(); }
        public void UpdateServer(DeploymentValues deploymentValues, DatabaseCredentials credentials) { throw new NotImplementedException(); }
        public void UpdateWeb(DeploymentValues deploymentValues) { throw new NotImplementedException(); }
        public void Uninstall(DeploymentValues deploymentValues) { throw new NotImplementedException(); }
        public void Backup(DeploymentValues deploymentValues, DirectoryInfo destination, BackupOption backupOption, ComponentBackupOptions componentBackupOptions, DatabaseBackupOption databaseBackupOption, DatabaseCredentials credentials) { throw new NotImplementedException(); }
        public void Restore(DeploymentValues deploymentValues, BackupSet backupSet, DatabaseConnectionInfo connectionInfo, bool validateVersion) { throw new NotImplementedException(); }
        public void InstallToDevelopment(DeploymentValues deploymentValues, DirectoryInfo backupSetLocation, DatabaseConnectionInfo connectionInfo) { throw new NotImplementedException(); }
        public void ResetDevelopment(DeploymentValues deploymentValues) { throw new NotImplementedException(); }
        public void DeleteDatabase(DatabaseConnectionInfo connectionInfo) { throw new NotImplementedException(); }
        public void MaintainDatabaseIndexes(DeploymentValues deploymentValues) { throw new NotImplementedException(); }
    }
}
