using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using TrackIt.Deployment.Component.BackupRestores;
using TrackIt.Deployment.Database.Execution;
using TrackIt.Utility.Common.Logging;

namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// The deployment operations on a system root, its catalog package and its database.
    /// </summary>
    public class SystemDeployment
    {
        private const string ServerComponentName = "Server";

        /// <summary>
        /// Writes the database install package, with the scripts of every version up to the
        /// current one, and an update package for each released version below the current one.
        /// </summary>
        /// <param name="sourceScriptDirectory">The folder of a subfolder of scripts a version.</param>
        /// <param name="deploymentLibraryDirectory">The folder that the packages go to.</param>
        /// <param name="productVersionInfoDirectory">The version files of the released versions.</param>
        /// <param name="currentVersionString">The version being built.</param>
        public void PackageSqlScripts(DirectoryInfo sourceScriptDirectory, DirectoryInfo deploymentLibraryDirectory, DirectoryInfo productVersionInfoDirectory, string currentVersionString)
        {
            Version currentVersion = new Version(currentVersionString);
            SortedDictionary<Version, DirectoryInfo> versionDirectories = new SortedDictionary<Version, DirectoryInfo>();
            foreach (DirectoryInfo versionDirectory in sourceScriptDirectory.GetDirectories())
            {
                Version version = new Version(versionDirectory.Name);
                if (version <= currentVersion)
                {
                    versionDirectories.Add(version, versionDirectory);
                }
            }

            WriteSqlPackage(new FileInfo(Path.Combine(deploymentLibraryDirectory.FullName, DeploymentConstants.DatabaseInstallPackageName)), versionDirectories, null);
            foreach (FileInfo versionInfoFile in productVersionInfoDirectory.GetFiles())
            {
                Version releasedVersion = VersionFile.Read(versionInfoFile)[ServerComponentName];
                if (releasedVersion < currentVersion)
                {
                    WriteSqlPackage(new FileInfo(Path.Combine(deploymentLibraryDirectory.FullName, GetUpdatePackageName(releasedVersion))), versionDirectories, releasedVersion);
                }
            }
        }

        /// <summary>
        /// Replaces the package with a zip of the catalog source, the released versions' files and
        /// the current build's Version.txt.
        /// </summary>
        /// <param name="deploymentCatalogSource">The folder of the catalog's files.</param>
        /// <param name="versionInfoSourceDirectory">The version files of the released versions.</param>
        /// <param name="currentBuildVersionFile">The version file of this build.</param>
        /// <param name="packageFile">The package to write.</param>
        public void PackageDeploymentCatalog(DirectoryInfo deploymentCatalogSource, DirectoryInfo versionInfoSourceDirectory, FileInfo currentBuildVersionFile, FileInfo packageFile)
        {
            packageFile.Delete();
            using (ZipArchive package = ZipFile.Open(packageFile.FullName, ZipArchiveMode.Create))
            {
                foreach (FileInfo file in deploymentCatalogSource.GetFiles("*", SearchOption.AllDirectories))
                {
                    package.CreateEntryFromFile(file.FullName, Path.GetRelativePath(deploymentCatalogSource.FullName, file.FullName).Replace(Path.DirectorySeparatorChar, '/'));
                }

                foreach (FileInfo file in versionInfoSourceDirectory.GetFiles())
                {
                    package.CreateEntryFromFile(file.FullName, DeploymentConstants.ProductVersionInfoFolderName + "/" + file.Name);
                }

                package.CreateEntryFromFile(currentBuildVersionFile.FullName, DeploymentConstants.VersionFileName);
            }

            LogUserMessage("Wrote the deployment catalog package {0}.", packageFile.FullName);
        }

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

        /// <summary>
        /// Drops the database.
        /// </summary>
        /// <param name="connectionInfo">The database and the credentials to reach it.</param>
        public void DeleteDatabase(DatabaseConnectionInfo connectionInfo)
        {
            new DatabaseExecutor(connectionInfo).DropDatabase();
            LogUserMessage("Deleted the database {0}{1} on {2}.", connectionInfo.Database.Name, connectionInfo.Database.Suffix, connectionInfo.Database.ServerName);
        }

        /// <summary>
        /// Rebuilds the indexes of the system's database, with integrated security.
        /// </summary>
        /// <param name="deploymentValues">The values of the system.</param>
        public void MaintainDatabaseIndexes(DeploymentValues deploymentValues)
        {
            DatabaseCredentials credentials = new DatabaseCredentials();
            credentials.UseIntegratedSecurity = true;
            new DatabaseExecutor(GetConnectionInfo(deploymentValues, credentials)).RebuildIndexes();
            LogUserMessage("Rebuilt the indexes of the database {0}{1}.", deploymentValues.DatabaseName, deploymentValues.EnvironmentSuffix);
        }

        private static DatabaseConnectionInfo GetConnectionInfo(DeploymentValues deploymentValues, DatabaseCredentials credentials)
        {
            DatabaseInfo database = new DatabaseInfo(deploymentValues.DatabaseServerName, deploymentValues.DatabaseName, deploymentValues.DatabaseType);
            database.Suffix = deploymentValues.EnvironmentSuffix;
            return new DatabaseConnectionInfo(database, credentials);
        }

        private static string GetUpdatePackageName(Version releasedVersion)
        {
            return string.Format("{0}/{1}.sql", DeploymentConstants.DatabaseUpdateFolderName, releasedVersion);
        }

        private static void LogUserMessage(string format, params object[] args)
        {
            Log.Write(DeploymentConstants.UserMessageLoggingCategory, format, args);
        }

        /// <summary>
        /// Writes the scripts of the versions above the one given, or of all versions when it is
        /// null, in version and file-name order, each followed by a GO line.
        /// </summary>
        private static void WriteSqlPackage(FileInfo packageFile, SortedDictionary<Version, DirectoryInfo> versionDirectories, Version aboveVersion)
        {
            StringBuilder package = new StringBuilder();
            foreach (KeyValuePair<Version, DirectoryInfo> versionDirectory in versionDirectories)
            {
                if (aboveVersion == null || versionDirectory.Key > aboveVersion)
                {
                    FileInfo[] scripts = versionDirectory.Value.GetFiles("*.sql");
                    Array.Sort(scripts, delegate(FileInfo first, FileInfo second) { return string.CompareOrdinal(first.Name, second.Name); });
                    foreach (FileInfo script in scripts)
                    {
                        package.AppendLine(File.ReadAllText(script.FullName)).AppendLine("GO");
                    }
                }
            }

            packageFile.Directory.Create();
            File.WriteAllText(packageFile.FullName, package.ToString());
            LogUserMessage("Wrote the SQL package {0}.", packageFile.FullName);
        }
    }
}
