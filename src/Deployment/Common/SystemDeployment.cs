/*
 * Builds the deployment artifacts and runs each deployment operation against one system root.
 * PackageSqlScripts and PackageDeploymentCatalog produce the SQL packages and the zip catalog; the
 * install, update, uninstall and backup operations then read that catalog through
 * DeploymentValues.DeploymentCatalogPackageFile, using its root Version.txt as the list of
 * components it holds. Installs and updates go through DeployComponent, which extracts files, may
 * run a SQL package, records the component's version in the system's Version.txt and rewrites
 * every config. Restores and database moves go through RestoreDatabase, which repoints the
 * DeploymentValues at the new database before saving them, so the caller's DeploymentValues
 * instance is changed in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using TrackIt.Deployment.Component;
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
        /// <summary>
        /// Both the catalog folder that DeployComponent extracts for DeployableComponent.Server and
        /// the key read from each released version file to find the released database version.
        /// </summary>
        private const string ServerComponentName = "Server";
        /// <summary>
        /// Top-level folder of the server component that Backup leaves out when the server's backup
        /// option is ExcludeAttachments.
        /// </summary>
        private const string AttachmentsFolderName = "Attachments";

        /// <summary>
        /// Writes the database install package, with the scripts of every version up to the
        /// current one, and an update package for each released version below the current one.
        /// </summary>
        public void PackageSqlScripts(DirectoryInfo sourceScriptDirectory, DirectoryInfo deploymentLibraryDirectory, DirectoryInfo productVersionInfoDirectory, string currentVersionString)
        {
            // Script folders newer than this version are left out, so a build can hold scripts for
            // a later release without packaging them.
            Version currentVersion = new Version(currentVersionString);
            // Sorted by Version rather than by folder name, so "10.0" comes after "9.0" even
            // though it sorts before it as a string.
            SortedDictionary<Version, DirectoryInfo> versionDirectories = new SortedDictionary<Version, DirectoryInfo>();
            foreach (DirectoryInfo versionDirectory in sourceScriptDirectory.GetDirectories())
            {
                // Every subfolder name must parse as a Version or the constructor throws; two
                // names that parse to the same version, such as "01.0" and "1.0", make the Add
                // below throw.
                Version version = new Version(versionDirectory.Name);
                if (version <= currentVersion)
                {
                    versionDirectories.Add(version, versionDirectory);
                }
            }

            // With no lower bound the install package holds the scripts of every kept version, so
            // a new database is built from the first version's scripts forward.
            WriteSqlPackage(new FileInfo(Path.Combine(deploymentLibraryDirectory.FullName, DeploymentConstants.DatabaseInstallPackageName)), versionDirectories, null);
            foreach (FileInfo versionInfoFile in productVersionInfoDirectory.GetFiles())
            {
                // Each released version file must hold a Server entry, or the dictionary indexer
                // throws KeyNotFoundException.
                Version releasedVersion = VersionFile.Read(versionInfoFile)[ServerComponentName];
                // A released version equal to the current one gets no update package, since there
                // would be nothing above it to run.
                if (releasedVersion < currentVersion)
                {
                    // For example, with script folders 1.0, 1.1 and 2.0, current version 2.0 and a
                    // released 1.1, this writes Database/Update/1.1.sql holding only the 2.0
                    // scripts.
                    WriteSqlPackage(new FileInfo(Path.Combine(deploymentLibraryDirectory.FullName, GetUpdatePackageName(releasedVersion))), versionDirectories, releasedVersion);
                }
            }
        }

        /// <summary>
        /// Replaces the package with a zip of the catalog source, the released versions' files and
        /// the current build's Version.txt.
        /// </summary>
        public void PackageDeploymentCatalog(DirectoryInfo deploymentCatalogSource, DirectoryInfo versionInfoSourceDirectory, FileInfo currentBuildVersionFile, FileInfo packageFile)
        {
            // FileInfo.Delete does not throw when the file is missing, and ZipArchiveMode.Create
            // needs a fresh file, so the package is always rebuilt from scratch.
            packageFile.Delete();
            using (ZipArchive package = ZipFile.Open(packageFile.FullName, ZipArchiveMode.Create))
            {
                // Entry names use '/' separators so that later lookups such as
                // GetEntry("Database/Install.sql") and the StartsWith(component + "/") test match
                // on any platform.
                foreach (FileInfo file in deploymentCatalogSource.GetFiles("*", SearchOption.AllDirectories))
                {
                    package.CreateEntryFromFile(file.FullName, Path.GetRelativePath(deploymentCatalogSource.FullName, file.FullName).Replace(Path.DirectorySeparatorChar, '/'));
                }

                // Only the top level of the version info folder is packaged; IsReleasedVersion
                // later reads every entry under this prefix as a version file.
                foreach (FileInfo file in versionInfoSourceDirectory.GetFiles())
                {
                    package.CreateEntryFromFile(file.FullName, DeploymentConstants.ProductVersionInfoFolderName + "/" + file.Name);
                }

                package.CreateEntryFromFile(currentBuildVersionFile.FullName, DeploymentConstants.VersionFileName);
            }

            // The catalog's root Version.txt, added last above, is what every other operation
            // reads to learn which components and versions the catalog holds.
            LogUserMessage("Wrote the deployment catalog package {0}.", packageFile.FullName);
        }

        /// <summary>
        /// Extracts the server component, creates the database and runs the install package on it
        /// with the administrator as parameters.
        /// </summary>
        public void InstallServer(DeploymentValues deploymentValues, DatabaseCredentials credentials, string administratorUserName, string administratorPassword, string administratorLicenseType)
        {
            // The database is created before any files are extracted, so a failure here leaves the
            // system root untouched.
            DatabaseExecutor executor = new DatabaseExecutor(GetConnectionInfo(deploymentValues, credentials));
            executor.CreateDatabase();
            LogUserMessage("Created the database {0}{1}.", deploymentValues.DatabaseName, deploymentValues.EnvironmentSuffix);
            // These named parameters are passed to DatabaseExecutor.ExecutePackage together with
            // the install package text.
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@AdministratorUserName", administratorUserName);
            parameters.Add("@AdministratorPassword", administratorPassword);
            parameters.Add("@AdministratorLicenseType", administratorLicenseType);
            // The catalog must contain the install package for it to run; DeployComponent silently
            // skips a package name that has no entry.
            DeployComponent(deploymentValues, DeployableComponent.Server, executor, DeploymentConstants.DatabaseInstallPackageName, parameters);
        }

        /// <summary>
        /// Extracts the web component.
        /// </summary>
        public void InstallWeb(DeploymentValues deploymentValues)
        {
            // The executor, package name and parameters are all null because the web component has
            // no database step; DeployComponent never touches the executor when the package name
            // is null.
            DeployComponent(deploymentValues, DeployableComponent.Web, null, null, null);
        }

        /// <summary>
        /// Whether each installed component that the catalog holds is at the catalog's version or
        /// at a released version that the catalog can update.
        /// </summary>
        public bool IsValidForUpdate(DeploymentValues deploymentValues)
        {
            // A missing version file makes the result false, but the check still goes on to read
            // it and compare each component.
            FileInfo versionFile = GetVersionFile(deploymentValues);
            bool isValid = versionFile.Exists;
            if (!isValid)
            {
                LogUserMessage("The system has no version file {0}.", versionFile.FullName);
            }

            Dictionary<string, Version> installedVersions = VersionFile.Read(versionFile);
            using (ZipArchive catalog = ZipFile.OpenRead(deploymentValues.DeploymentCatalogPackageFile.FullName))
            {
                // Only components listed in the catalog are checked; a component installed on the
                // system but absent from the catalog is ignored, and one in the catalog but not
                // installed passes.
                foreach (KeyValuePair<string, Version> catalogVersion in ReadVersions(catalog.GetEntry(DeploymentConstants.VersionFileName)))
                {
                    Version installedVersion = null;
                    // For example, installed Server 2.0 against catalog Server 2.2 passes only if
                    // some ProductVersionInfo file lists Server as 2.0; an installed 2.2 passes
                    // straight away because Version compares by value.
                    if (installedVersions.TryGetValue(catalogVersion.Key, out installedVersion) && installedVersion != catalogVersion.Value && !IsReleasedVersion(catalog, catalogVersion.Key, installedVersion))
                    {
                        LogUserMessage("The {0} component at version {1} cannot be updated to {2}.", catalogVersion.Key, installedVersion, catalogVersion.Value);
                        isValid = false;
                    }
                }
            }

            // Every failing component is logged before returning, rather than stopping at the
            // first one.
            return isValid;
        }

        /// <summary>
        /// Extracts the server component and runs the catalog's update package for the installed
        /// version, when it has one.
        /// </summary>
        public void UpdateServer(DeploymentValues deploymentValues, DatabaseCredentials credentials)
        {
            // Refusing here means no files are extracted and no SQL runs against a system whose
            // versions the catalog cannot update.
            if (!IsValidForUpdate(deploymentValues))
            {
                throw new InvalidOperationException("The system is not valid for this update.");
            }

            Version installedVersion = null;
            // The update package is chosen from the installed server version, so the package named
            // after it holds exactly the scripts of the versions above it.
            VersionFile.Read(GetVersionFile(deploymentValues)).TryGetValue(ServerComponentName, out installedVersion);
            // When the catalog has no update package for this version, DeployComponent still
            // extracts the files and records the new version.
            DeployComponent(deploymentValues, DeployableComponent.Server, new DatabaseExecutor(GetConnectionInfo(deploymentValues, credentials)), GetUpdatePackageName(installedVersion), new Dictionary<string, object>());
        }

        /// <summary>
        /// Extracts the web component.
        /// </summary>
        public void UpdateWeb(DeploymentValues deploymentValues)
        {
            // The same as InstallWeb: files are overwritten from the catalog and the version and
            // configs are rewritten.
            DeployComponent(deploymentValues, DeployableComponent.Web, null, null, null);
        }

        /// <summary>
        /// Removes the catalog's components from the system's version file. Their files and the
        /// database stay.
        /// </summary>
        public void Uninstall(DeploymentValues deploymentValues)
        {
            FileInfo versionFile = GetVersionFile(deploymentValues);
            Dictionary<string, Version> versions = VersionFile.Read(versionFile);
            using (ZipArchive catalog = ZipFile.OpenRead(deploymentValues.DeploymentCatalogPackageFile.FullName))
            {
                // Components listed in the catalog but not in the system's file are still logged,
                // since Dictionary.Remove on a missing key just returns false.
                foreach (string component in ReadVersions(catalog.GetEntry(DeploymentConstants.VersionFileName)).Keys)
                {
                    versions.Remove(component);
                    LogUserMessage("Uninstalled the {0} component.", component);
                }
            }

            // Writing back the reduced dictionary is the whole uninstall; component folders and
            // the database remain on disk.
            VersionFile.Write(versionFile, versions);
        }

        /// <summary>
        /// Copies the system's version file to the destination, then backs up the database, the
        /// catalog's component folders, or both.
        /// </summary>
        public void Backup(DeploymentValues deploymentValues, DirectoryInfo destination, BackupOption backupOption, ComponentBackupOptions componentBackupOptions, DatabaseBackupOption databaseBackupOption, DatabaseCredentials credentials)
        {
            // The system's Version.txt is copied first, with overwrite, so that BackupSet.Load can
            // later accept this folder.
            destination.Create();
            File.Copy(GetVersionFile(deploymentValues).FullName, Path.Combine(destination.FullName, DeploymentConstants.VersionFileName), true);
            // Database and Full both take this branch; Components skips the database.
            if (backupOption != BackupOption.Components)
            {
                DatabaseExecutor executor = new DatabaseExecutor(GetConnectionInfo(deploymentValues, credentials));
                executor.BackupDatabase(Path.Combine(destination.FullName, DeploymentConstants.DatabaseBackupFileName));
                if (databaseBackupOption == DatabaseBackupOption.Full)
                {
                    // Only DatabaseBackupOption.Full adds the transaction log backup beside the
                    // database backup.
                    executor.BackupLog(Path.Combine(destination.FullName, DeploymentConstants.TransactionLogBackupFileName));
                }

                LogUserMessage("Backed up the database {0}{1} to {2}.", deploymentValues.DatabaseName, deploymentValues.EnvironmentSuffix, destination.FullName);
            }

            // Components and Full both take this branch; Database skips the component folders.
            if (backupOption != BackupOption.Database)
            {
                using (ZipArchive catalog = ZipFile.OpenRead(deploymentValues.DeploymentCatalogPackageFile.FullName))
                {
                    foreach (string component in ReadVersions(catalog.GetEntry(DeploymentConstants.VersionFileName)).Keys)
                    {
                        DirectoryInfo componentFolder = new DirectoryInfo(Path.Combine(deploymentValues.SystemRoot.FullName, component));
                        Enum componentBackupOption = null;
                        // Enum.Parse throws when a catalog component name is not a
                        // DeployableComponent member; a component with no option leaves
                        // componentBackupOption null.
                        componentBackupOptions.TryGetValue((DeployableComponent)Enum.Parse(typeof(DeployableComponent), component), out componentBackupOption);
                        if (componentFolder.Exists)
                        {
                            // Equals returns false for null or for another component's option, so
                            // only a server option of ExcludeAttachments drops the top-level
                            // Attachments folder.
                            CopyDirectory(componentFolder, new DirectoryInfo(Path.Combine(destination.FullName, DeploymentConstants.ComponentsFolderName, component)), ServerBackupOption.ExcludeAttachments.Equals(componentBackupOption) ? AttachmentsFolderName : null);
                            LogUserMessage("Backed up the {0} component to {1}.", component, destination.FullName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the backed-up components over the system's and, given a database to restore to,
        /// restores the database backup into it and points the values at it.
        /// </summary>
        public void Restore(DeploymentValues deploymentValues, BackupSet backupSet, DatabaseConnectionInfo connectionInfo, bool validateVersion)
        {
            Dictionary<string, Version> systemVersions = VersionFile.Read(GetVersionFile(deploymentValues));
            // The versions count as the same only when both sides list the same number of
            // components and every backup component has an equal version on the system; for
            // example, backup {Server 2.1, Web 2.1} against system {Server 2.1} fails on the
            // count.
            bool sameVersions = backupSet.Versions.Count == systemVersions.Count;
            foreach (KeyValuePair<string, Version> version in backupSet.Versions)
            {
                Version systemVersion = null;
                sameVersions = sameVersions && systemVersions.TryGetValue(version.Key, out systemVersion) && systemVersion == version.Value;
            }

            // With validateVersion false, a mismatch is allowed and the restore goes ahead anyway.
            if (validateVersion && !sameVersions)
            {
                throw new InvalidOperationException("The versions of the backup set differ from the versions of the system.");
            }

            DirectoryInfo components = new DirectoryInfo(Path.Combine(backupSet.Location.FullName, DeploymentConstants.ComponentsFolderName));
            if (components.Exists)
            {
                foreach (DirectoryInfo component in components.GetDirectories())
                {
                    // Backed-up files overwrite the system's files, but files that exist only on
                    // the system stay, since CopyDirectory never deletes.
                    CopyDirectory(component, new DirectoryInfo(Path.Combine(deploymentValues.SystemRoot.FullName, component.Name)), null);
                    LogUserMessage("Restored the {0} component.", component.Name);
                }
            }

            // A null connection restores only the component folders and leaves the deployment
            // values pointing at the current database.
            if (connectionInfo != null)
            {
                RestoreDatabase(deploymentValues, backupSet.Location, connectionInfo);
            }
        }

        /// <summary>
        /// Restores the backup set's database into the development database and points the values
        /// at it.
        /// </summary>
        public void InstallToDevelopment(DeploymentValues deploymentValues, DirectoryInfo backupSetLocation, DatabaseConnectionInfo connectionInfo)
        {
            RestoreDatabase(deploymentValues, backupSetLocation, connectionInfo);
        }

        /// <summary>
        /// Saves the deployment values to the system's configs again.
        /// </summary>
        public void ResetDevelopment(DeploymentValues deploymentValues)
        {
            // Rewrites DeploymentValues.config and every existing component config from the
            // values, undoing any hand edits to the appSettings keys they hold.
            SaveConfigurations(deploymentValues);
        }

        /// <summary>
        /// Drops the database.
        /// </summary>
        public void DeleteDatabase(DatabaseConnectionInfo connectionInfo)
        {
            new DatabaseExecutor(connectionInfo).DropDatabase();
            LogUserMessage("Deleted the database {0}{1} on {2}.", connectionInfo.Database.Name, connectionInfo.Database.Suffix, connectionInfo.Database.ServerName);
        }

        /// <summary>
        /// Rebuilds the indexes of the system's database, with integrated security.
        /// </summary>
        public void MaintainDatabaseIndexes(DeploymentValues deploymentValues)
        {
            // Integrated security is forced here, so the database is reached as the current
            // Windows account, whatever credentials the other operations use.
            DatabaseCredentials credentials = new DatabaseCredentials();
            credentials.UseIntegratedSecurity = true;
            new DatabaseExecutor(GetConnectionInfo(deploymentValues, credentials)).RebuildIndexes();
            LogUserMessage("Rebuilt the indexes of the database {0}{1}.", deploymentValues.DatabaseName, deploymentValues.EnvironmentSuffix);
        }

        private static DatabaseConnectionInfo GetConnectionInfo(DeploymentValues deploymentValues, DatabaseCredentials credentials)
        {
            DatabaseInfo database = new DatabaseInfo(deploymentValues.DatabaseServerName, deploymentValues.DatabaseName, deploymentValues.DatabaseType);
            // The log messages print Name followed by Suffix with nothing between them, so Name
            // "Track" with Suffix "Test" appears as "TrackTest".
            database.Suffix = deploymentValues.EnvironmentSuffix;
            return new DatabaseConnectionInfo(database, credentials);
        }

        private static void CopyDirectory(DirectoryInfo source, DirectoryInfo target, string excludedFolderName)
        {
            // Files in the target are overwritten, and files the source lacks are kept.
            target.Create();
            foreach (FileInfo file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(target.FullName, file.Name), true);
            }

            foreach (DirectoryInfo folder in source.GetDirectories())
            {
                if (folder.Name != excludedFolderName)
                {
                    // The recursive call passes null, so the exclusion only applies to folders
                    // directly under the first source folder.
                    CopyDirectory(folder, new DirectoryInfo(Path.Combine(target.FullName, folder.Name)), null);
                }
            }
        }

        /// <summary>
        /// Extracts a component from the catalog into the system root, runs a database package of
        /// the catalog when it has it, sets the component's version and saves the configs.
        /// </summary>
        private static void DeployComponent(DeploymentValues deploymentValues, DeployableComponent component, DatabaseExecutor executor, string databasePackageName, Dictionary<string, object> parameters)
        {
            FileInfo versionFile = GetVersionFile(deploymentValues);
            Dictionary<string, Version> versions = VersionFile.Read(versionFile);
            using (ZipArchive catalog = ZipFile.OpenRead(deploymentValues.DeploymentCatalogPackageFile.FullName))
            {
                // Only entries under the component's folder are extracted, for example
                // "Server/bin/a.dll" into SystemRoot/Server/bin/a.dll; entries with an empty Name
                // are folder entries and are skipped.
                foreach (ZipArchiveEntry entry in catalog.Entries)
                {
                    if (entry.FullName.StartsWith(component + "/") && entry.Name.Length > 0)
                    {
                        string path = Path.Combine(deploymentValues.SystemRoot.FullName, entry.FullName);
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        entry.ExtractToFile(path, true);
                    }
                }

                LogUserMessage("Extracted the {0} component into {1}.", component, deploymentValues.SystemRoot.FullName);
                // A null package name or a name with no catalog entry both skip the SQL step, so
                // the executor may be null only when no package is named.
                ZipArchiveEntry databasePackage = databasePackageName == null ? null : catalog.GetEntry(databasePackageName);
                if (databasePackage != null)
                {
                    executor.ExecutePackage(ReadEntry(databasePackage), parameters);
                    LogUserMessage("Ran the SQL package {0}.", databasePackageName);
                }

                // The component's new version comes from the catalog's Version.txt and must be
                // listed there, or the indexer throws before the version file is written.
                versions[component.ToString()] = ReadVersions(catalog.GetEntry(DeploymentConstants.VersionFileName))[component.ToString()];
            }

            // The version file is written only after extraction and any package have finished, so
            // a failure above leaves the old recorded version.
            VersionFile.Write(versionFile, versions);
            SaveConfigurations(deploymentValues);
        }

        private static string GetUpdatePackageName(Version releasedVersion)
        {
            // Uses Version.ToString, so a released 2.1.3 maps to "Database/Update/2.1.3.sql", the
            // same name PackageSqlScripts gave it.
            return string.Format("{0}/{1}.sql", DeploymentConstants.DatabaseUpdateFolderName, releasedVersion);
        }

        private static FileInfo GetVersionFile(DeploymentValues deploymentValues)
        {
            return new FileInfo(Path.Combine(deploymentValues.SystemRoot.FullName, DeploymentConstants.VersionFileName));
        }

        private static bool IsReleasedVersion(ZipArchive catalog, string component, Version version)
        {
            bool isReleased = false;
            foreach (ZipArchiveEntry entry in catalog.Entries)
            {
                Version releasedVersion = null;
                // Every entry under ProductVersionInfo/ is read as a version file, and only those
                // listing this component are compared.
                if (entry.FullName.StartsWith(DeploymentConstants.ProductVersionInfoFolderName + "/") && ReadVersions(entry).TryGetValue(component, out releasedVersion))
                {
                    // One matching released version is enough; later entries cannot turn the
                    // result back to false.
                    isReleased = isReleased || releasedVersion == version;
                }
            }

            return isReleased;
        }

        private static void LogUserMessage(string format, params object[] args)
        {
            Log.Write(DeploymentConstants.UserMessageLoggingCategory, format, args);
        }

        private static string ReadEntry(ZipArchiveEntry entry)
        {
            // StreamReader detects a byte order mark and otherwise reads UTF-8.
            using (StreamReader reader = new StreamReader(entry.Open()))
            {
                return reader.ReadToEnd();
            }
        }

        private static Dictionary<string, Version> ReadVersions(ZipArchiveEntry entry)
        {
            return VersionFile.Parse(ReadEntry(entry));
        }

        /// <summary>
        /// Restores the backup set's database into the connection's database and points the
        /// values at it.
        /// </summary>
        private static void RestoreDatabase(DeploymentValues deploymentValues, DirectoryInfo backupSetLocation, DatabaseConnectionInfo connectionInfo)
        {
            // The database is restored before the values change, so a failed restore leaves the
            // deployment values and configs as they were.
            new DatabaseExecutor(connectionInfo).RestoreDatabase(Path.Combine(backupSetLocation.FullName, DeploymentConstants.DatabaseBackupFileName));
            LogUserMessage("Restored the database {0}{1} on {2}.", connectionInfo.Database.Name, connectionInfo.Database.Suffix, connectionInfo.Database.ServerName);
            // All four values are taken from the connection, so the saved configs point at the
            // restored database rather than the one the system used before.
            deploymentValues.DatabaseType = connectionInfo.Database.DBMS;
            deploymentValues.DatabaseServerName = connectionInfo.Database.ServerName;
            deploymentValues.DatabaseName = connectionInfo.Database.Name;
            deploymentValues.EnvironmentSuffix = connectionInfo.Database.Suffix;
            SaveConfigurations(deploymentValues);
        }

        /// <summary>
        /// Saves the values to DeploymentValues.config and to the config of each component whose
        /// folder exists.
        /// </summary>
        private static void SaveConfigurations(DeploymentValues deploymentValues)
        {
            // The system root's file is always saved, even when it did not exist before.
            deploymentValues.Save(new FileInfo(Path.Combine(deploymentValues.SystemRoot.FullName, DeploymentConstants.DeploymentValuesFileName)));
            foreach (DeployableComponent component in Enum.GetValues(typeof(DeployableComponent)))
            {
                DirectoryInfo componentFolder = new DirectoryInfo(Path.Combine(deploymentValues.SystemRoot.FullName, component.ToString()));
                if (componentFolder.Exists)
                {
                    // Each component's config is named after it inside its own folder, for example
                    // Server/Server.config, and is created when missing.
                    deploymentValues.Save(new FileInfo(Path.Combine(componentFolder.FullName, component + ".config")));
                }
            }

            LogUserMessage("Saved the deployment values of {0}.", deploymentValues.SystemRoot.FullName);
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
                // For example, with folders 1.0, 1.1 and 2.0 and aboveVersion 1.1, only the 2.0
                // scripts are written.
                if (aboveVersion == null || versionDirectory.Key > aboveVersion)
                {
                    FileInfo[] scripts = versionDirectory.Value.GetFiles("*.sql");
                    // Ordinal order compares character codes, so "B.sql" runs before "a.sql" and
                    // "10_x.sql" before "9_x.sql"; script names need a sortable prefix to run in
                    // the intended order.
                    Array.Sort(scripts, delegate(FileInfo first, FileInfo second) { return string.CompareOrdinal(first.Name, second.Name); });
                    foreach (FileInfo script in scripts)
                    {
                        package.AppendLine(File.ReadAllText(script.FullName)).AppendLine("GO");
                    }
                }
            }

            // Creates the Database or Database/Update folder under the library folder, since the
            // package names carry those subfolders.
            packageFile.Directory.Create();
            // An existing package is replaced, and a version range with no scripts still writes an
            // empty package.
            File.WriteAllText(packageFile.FullName, package.ToString());
            LogUserMessage("Wrote the SQL package {0}.", packageFile.FullName);
        }
    }
}
