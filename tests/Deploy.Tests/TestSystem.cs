/*
 * Test helpers build a deployment catalog package by running the tool's PackageSqlScripts and
 * PackageDeploymentCatalog commands over a generated folder tree, install a server and web
 * component from that package, and then inspect what was installed. BuildCatalog returns the zip
 * path that Install consumes, and Install hands back the system root and server name that Read and
 * Query use to check files and database contents. Every command goes through DeployRunner, and
 * each build or install works in its own new folder.
 */
using System;
using System.Data.Common;
using System.IO;
using SqlServerStandIn;

namespace TrackIt.Deployment.Deploy.Tests
{
    /// <summary>
    /// Catalogs made by the tool's own packaging commands, and systems installed from them.
    /// </summary>
    internal static class TestSystem
    {
        public static string WriteFile(DirectoryInfo folder, string relativePath, string text)
        {
            string path = Path.Combine(folder.FullName, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public static string BuildCatalog(string version, params string[] releasedVersions)
        {
            DirectoryInfo folder = DeployRunner.NewFolder();
            // The script's parameter names match the Administrator arguments that Install passes
            // to InstallServer.
            WriteFile(folder, "src/1.0.0.0/1.sql", "CREATE TABLE Users (Name TEXT, Password TEXT, LicenseType TEXT);\nINSERT INTO Users VALUES (@AdministratorUserName, @AdministratorPassword, @AdministratorLicenseType);");
            WriteFile(folder, "src/2.0.0.0/1.sql", "CREATE TABLE Tickets (Title TEXT);");
            // Embedding the version in the library contents makes files installed from catalogs of
            // different versions distinguishable.
            WriteFile(folder, "lib/Server/Server.dll", "server " + version);
            WriteFile(folder, "lib/Web/Web.dll", "web " + version);
            WriteFile(folder, "lib/Web/Web.config", "<configuration><system.web /></configuration>");
            // Creating pvi explicitly means the folder exists even when releasedVersions is empty.
            Directory.CreateDirectory(Path.Combine(folder.FullName, "pvi"));
            foreach (string releasedVersion in releasedVersions)
            {
                // For example, released version 1.0 produces pvi/1.0.txt containing Server=1.0 and
                // Web=1.0 on two lines.
                WriteFile(folder, "pvi/" + releasedVersion + ".txt", "Server=" + releasedVersion + "\nWeb=" + releasedVersion);
            }

            WriteFile(folder, "Version.txt", "Server=" + version + "\nWeb=" + version);
            DeployRunner.Run("PackageSqlScripts", "/SourceScriptDirectory:" + folder.FullName + "/src", "/DeploymentLibraryDirectory:" + folder.FullName + "/lib", "/ProductVersionInfoDirectory:" + folder.FullName + "/pvi", "/CurrentVersionString:" + version);
            // This reads the same lib and pvi folders that the script packaging step used, and
            // writes Catalog.zip into the build folder.
            DeployRunner.Run("PackageDeploymentCatalog", "/DeploymentCatalogSource:" + folder.FullName + "/lib", "/VersionInfoSourceDirectory:" + folder.FullName + "/pvi", "/CurrentBuildVersionFile:" + folder.FullName + "/Version.txt", "/PackageFileName:" + folder.FullName + "/Catalog.zip");
            return Path.Combine(folder.FullName, "Catalog.zip");
        }

        // Installs the server, into database Main_1 on a new server, and the web component.
        public static DirectoryInfo Install(string catalog, out string serverName)
        {
            DirectoryInfo systemRoot = DeployRunner.NewFolder();
            // The format "N" gives a GUID with no hyphens, so every install gets its own server
            // name and its own databases.
            serverName = Guid.NewGuid().ToString("N");
            int result = DeployRunner.Run("InstallServer", "/SystemRoot:" + systemRoot.FullName, "/LanguageName:English", "/DatabaseType:SQLServer", "/DatabaseServerName:" + serverName, "/DatabaseName:Main", "/EnvironmentSuffix:_1", "/DatabaseAdminUserName:sa", "/DatabaseAdminPassword:secret", "/ShareName:Share", "/ServerInstanceGuid:42", "/ServerHostName:apphost", "/DomainAdminUserName:domain", "/DomainAdminPassword:DomainSecret", "/AdministratorUserName:admin", "/AdministratorPassword:pw", "/AdministratorLicenseType:1", "/DeploymentCatalogPackageFile:" + catalog);
            result += DeployRunner.Run("InstallWeb", "/SystemRoot:" + systemRoot.FullName, "/WebServerName:webhost", "/WebUrl:http://webhost/app", "/AnonymousWebUserName:guest", "/LanguageName:English", "/LegacyServerRoot:" + systemRoot.FullName, "/ServerHostName:apphost", "/DeploymentCatalogPackageFile:" + catalog);
            // The exit codes of both commands are added together, and the root is returned only
            // when the sum is zero; otherwise the method returns null.
            return result == 0 ? systemRoot : null;
        }

        public static object Query(string serverName, string databaseName, string sql)
        {
            using (DbConnection connection = SqlServerStandInFactory.Instance.CreateConnection())
            {
                // Install's database is reached here as Main_1, and ExecuteScalar returns the
                // first column of the first row.
                connection.ConnectionString = "Data Source=" + serverName + ";Initial Catalog=" + databaseName;
                connection.Open();
                DbCommand command = connection.CreateCommand();
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }

        public static string Read(DirectoryInfo folder, string relativePath)
        {
            return File.ReadAllText(Path.Combine(folder.FullName, relativePath));
        }
    }
}
