using System;
using System.IO;
using System.Linq;
using TrackIt.Utility.Common.Logging;
using Xunit;

namespace TrackIt.Deployment.Deploy.Tests
{
    public class BackupRestoreTests
    {
        private static string Backup(DirectoryInfo systemRoot, string catalog, string backupOption, string serverBackupOption, string databaseBackupOption)
        {
            // The set folder lies inside a new empty folder and does not exist before the run, so
            // the tool must create it itself.
            string backupSet = DeployRunner.NewFolder().FullName + "/set";
            // Any exit code other than 0 fails the calling test at this point, so callers can use
            // the returned path directly.
            Assert.Equal(0, DeployRunner.Run("Backup", "/SystemRoot:" + systemRoot.FullName, "/BackupOption:" + backupOption, "/ServerBackupOption:" + serverBackupOption, "/DatabaseBackupOption:" + databaseBackupOption, "/Destination:" + backupSet, "/UseIntegratedSecurity:true", "/DeploymentCatalogPackageFile:" + catalog));
            return backupSet;
        }

        [Fact]
        public void BackupHoldsWhatItsOptionsAsk()
        {
            string serverName = null;
            string catalog = TestSystem.BuildCatalog("1.0.0.0");
            DirectoryInfo systemRoot = TestSystem.Install(catalog, out serverName);
            TestSystem.WriteFile(systemRoot, "Server/Attachments/a.txt", "a");

            // This is a full backup that excludes attachments. The set root must hold exactly the
            // database backup, the log backup and Version.txt, and the component files sit under
            // Components. The Attachments file written above must be left out.
            string backupSet = Backup(systemRoot, catalog, "Full", "ExcludeAttachments", "Full");
            Assert.Equal(new string[] { "Database.bak", "Database.trn", "Version.txt" }, Directory.GetFiles(backupSet).Select(Path.GetFileName).OrderBy(delegate(string name) { return name; }));
            Assert.True(File.Exists(backupSet + "/Components/Web/Web.dll"));
            Assert.True(File.Exists(backupSet + "/Components/Server/Server.dll"));
            Assert.False(Directory.Exists(backupSet + "/Components/Server/Attachments"));
            // After an exact-case Backup run, the active logging configuration names a log other
            // than the application's (see ConsoleTests). That log must record the database Main_1.
            Assert.Contains("Backed up the database Main_1", File.ReadAllText(Path.Combine(Log.ActiveLoggingConfiguration.LogFolder, Log.ActiveLoggingConfiguration.LogFileRootName + ".log")));

            backupSet = Backup(systemRoot, catalog, "Database", "Full", "ExcludeTransactionLog");
            // GetFileSystemEntries also lists folders, so this proves that the Database option
            // writes no Components folder and that ExcludeTransactionLog drops Database.trn.
            Assert.Equal(new string[] { "Database.bak", "Version.txt" }, Directory.GetFileSystemEntries(backupSet).Select(Path.GetFileName).OrderBy(delegate(string name) { return name; }));
            backupSet = Backup(systemRoot, catalog, "Components", "Full", "Full");
            Assert.True(File.Exists(backupSet + "/Components/Server/Attachments/a.txt"));
            Assert.False(File.Exists(backupSet + "/Database.bak"));
        }

        [Fact]
        public void RestoreBringsBackTheSetIntoTheSuffixedDatabase()
        {
            string serverName = null;
            string catalog = TestSystem.BuildCatalog("1.0.0.0");
            DirectoryInfo systemRoot = TestSystem.Install(catalog, out serverName);
            string backupSet = Backup(systemRoot, catalog, "Full", "Full", "Full");
            TestSystem.Query(serverName, "Main_1", "INSERT INTO Users VALUES ('later', '', '0')");
            TestSystem.WriteFile(systemRoot, "Server/Server.dll", "changed");
            string[] restore = new string[] { "Restore", "/SystemRoot:" + systemRoot.FullName, "/BackupSetLocation:" + backupSet, "/DatabaseType:SQLServer", "/DatabaseServerName:" + serverName, "/UseIntegratedSecurity:true", "/EnvironmentSuffix:_2", "/DatabaseName:Main" };

            Assert.Equal(0, DeployRunner.Run(restore));
            // Main_2 holds only the admin row from the backup, not the 'later' row added to Main_1
            // afterwards, so the restore came from the set into a new suffixed database.
            Assert.Equal(1L, TestSystem.Query(serverName, "Main_2", "SELECT count(*) FROM Users"));
            Assert.Equal("server 1.0.0.0", TestSystem.Read(systemRoot, "Server/Server.dll"));
            Assert.Contains("key=\"EnvironmentSuffix\" value=\"_2\"", TestSystem.Read(systemRoot, "Server/Server.config"));

            TestSystem.WriteFile(systemRoot, "Version.txt", "Server=9.0.0.0");
            Assert.Throws<InvalidOperationException>(delegate { DeployRunner.Run(restore); });
            Assert.Equal(0, DeployRunner.Run(restore.Concat(new string[] { "/ValidateVersion:false" }).ToArray()));
            // Take(7) keeps the arguments up to /EnvironmentSuffix and drops /DatabaseName:Main,
            // the eighth. The tool must reject this with the exact message below.
            InvalidOperationException error = Assert.Throws<InvalidOperationException>(delegate { DeployRunner.Run(restore.Take(7).Concat(new string[] { "/ValidateVersion:false" }).ToArray()); });
            Assert.Equal("DatabaseName must be specified when restoring a database.", error.Message);

            backupSet = Backup(systemRoot, catalog, "Components", "Full", "Full");
            TestSystem.WriteFile(systemRoot, "Web/Web.dll", "changed");
            // A set without Database.bak restores with only the root and the set location given.
            Assert.Equal(0, DeployRunner.Run("Restore", "/SystemRoot:" + systemRoot.FullName, "/BackupSetLocation:" + backupSet));
            Assert.Equal("web 1.0.0.0", TestSystem.Read(systemRoot, "Web/Web.dll"));
        }

        [Fact]
        public void InstallToDevelopmentAndResetDevelopmentPointConfigsAtTheDevelopmentDatabase()
        {
            string serverName = null;
            string catalog = TestSystem.BuildCatalog("1.0.0.0");
            string backupSet = Backup(TestSystem.Install(catalog, out serverName), catalog, "Database", "Full", "Full");
            DirectoryInfo development = DeployRunner.NewFolder();
            TestSystem.WriteFile(development, "Server/Server.config", "<configuration><other /></configuration>");

            // The set is restored into Dev plus the suffix _1, so the admin row is read from
            // Dev_1.
            Assert.Equal(0, DeployRunner.Run("InstallToDevelopment", "/SystemRoot:" + development.FullName, "/DatabaseType:SQLServer", "/DatabaseServerName:" + serverName, "/DatabaseName:Dev", "/BackupSetLocation:" + backupSet, "/EnvironmentSuffix:_1", "/UseIntegratedSecurity:true"));
            Assert.Equal("admin", TestSystem.Query(serverName, "Dev_1", "SELECT Name FROM Users"));
            Assert.Contains("key=\"EnvironmentSuffix\" value=\"_1\"", TestSystem.Read(development, "DeploymentValues.config"));

            TestSystem.WriteFile(development, "Server/Server.config", "<configuration><other /></configuration>");
            Assert.Equal(0, DeployRunner.Run("ResetDevelopment", "/SystemRoot:" + development.FullName));
            string config = TestSystem.Read(development, "Server/Server.config");
            Assert.Contains("<other />", config);
            // ResetDevelopment gets only the root, so the database name it writes comes from what
            // InstallToDevelopment left there. The name is the unsuffixed Dev, and the existing
            // <other /> element survives.
            Assert.Contains("key=\"DatabaseName\" value=\"Dev\"", config);
        }
    }
}
