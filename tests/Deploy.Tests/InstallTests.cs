using System;
using System.IO;
using Xunit;

namespace TrackIt.Deployment.Deploy.Tests
{
    public class InstallTests
    {
        [Fact]
        public void InstallServerAndWebDeployTheCatalog()
        {
            string serverName = null;
            DirectoryInfo systemRoot = TestSystem.Install(TestSystem.BuildCatalog("1.0.0.0"), out serverName);

            Assert.Equal("server 1.0.0.0", TestSystem.Read(systemRoot, "Server/Server.dll"));
            Assert.Equal("web 1.0.0.0", TestSystem.Read(systemRoot, "Web/Web.dll"));
            // The || operator is SQLite concatenation, so one string checks the name, password and
            // license type of the admin row.
            Assert.Equal("admin:pw:1", TestSystem.Query(serverName, "Main_1", "SELECT Name || ':' || Password || ':' || LicenseType FROM Users"));
            // Version.txt holds one Name=Version line per component, Server before Web, each
            // ending with the platform newline.
            Assert.Equal("Server=1.0.0.0" + Environment.NewLine + "Web=1.0.0.0" + Environment.NewLine, TestSystem.Read(systemRoot, "Version.txt"));
            string values = TestSystem.Read(systemRoot, "DeploymentValues.config");
            Assert.Contains("key=\"DomainAdminEncryptedPassword\"", values);
            Assert.DoesNotContain("DomainSecret", values);
            Assert.Contains("key=\"ServerHostName\" value=\"apphost\"", TestSystem.Read(systemRoot, "Server/Server.config"));
            string webConfig = TestSystem.Read(systemRoot, "Web/Web.config");
            Assert.Contains("key=\"WebUrl\" value=\"http://webhost/app\"", webConfig);
            // Web.config gets the unsuffixed DatabaseName Main, and existing elements such as
            // <system.web /> are kept.
            Assert.Contains("key=\"DatabaseName\" value=\"Main\"", webConfig);
            Assert.Contains("<system.web />", webConfig);
        }

        [Fact]
        public void ValidateForUpdateAcceptsOnlyReleasedVersionsAndRepairsPasswordReset()
        {
            string serverName = null;
            DirectoryInfo systemRoot = TestSystem.Install(TestSystem.BuildCatalog("1.0.0.0"), out serverName);
            string readOnlyFile = TestSystem.WriteFile(systemRoot, "PasswordReset/reset.txt", "x");
            // A passing ValidateForUpdate run clears this read-only attribute and reports the file
            // as made writable.
            File.SetAttributes(readOnlyFile, FileAttributes.ReadOnly);

            string output = null;
            Assert.Equal(0, DeployRunner.Run(out output, "ValidateForUpdate", "/SystemRoot:" + systemRoot.FullName, "/DeploymentCatalogPackageFile:" + TestSystem.BuildCatalog("2.0.0.0", "1.0.0.0")));
            Assert.False(new FileInfo(readOnlyFile).IsReadOnly);
            Assert.Contains("writable", output);

            File.Copy(TestSystem.BuildCatalog("3.0.0.0", "2.0.0.0"), Path.Combine(systemRoot.FullName, "DeploymentCatalog.zip"));
            // A rejected catalog returns 1, unlike the -1 of an invalid command. UpdateServer with
            // the same catalog throws before replacing Server.dll.
            Assert.Equal(1, DeployRunner.Run(out output, "ValidateForUpdate", "/SystemRoot:" + systemRoot.FullName));
            Assert.Contains("cannot be updated", output);
            Assert.Throws<InvalidOperationException>(delegate { DeployRunner.Run("UpdateServer", "/SystemRoot:" + systemRoot.FullName, "/UseIntegratedSecurity:true"); });
            Assert.Equal("server 1.0.0.0", TestSystem.Read(systemRoot, "Server/Server.dll"));

            File.Delete(Path.Combine(systemRoot.FullName, "Version.txt"));
            Assert.Equal(1, DeployRunner.Run("ValidateForUpdate", "/SystemRoot:" + systemRoot.FullName));
        }

        [Fact]
        public void UpdateServerAndWebBringTheSystemToTheCatalogVersion()
        {
            string serverName = null;
            DirectoryInfo systemRoot = TestSystem.Install(TestSystem.BuildCatalog("1.0.0.0"), out serverName);
            string catalog = TestSystem.BuildCatalog("2.0.0.0", "1.0.0.0");
            File.Copy(catalog, Path.Combine(systemRoot.FullName, "DeploymentCatalog.zip"));

            Assert.Equal(0, DeployRunner.Run("UpdateServer", "/SystemRoot:" + systemRoot.FullName, "/DatabaseAdminUserName:sa", "/DatabaseAdminPassword:secret", "/DirectoryImporterUserName:importer"));
            // A count(*) of 0 shows that Tickets exists after the update, since SQLite fails on a
            // missing table.
            Assert.Equal(0L, TestSystem.Query(serverName, "Main_1", "SELECT count(*) FROM Tickets"));
            Assert.Equal("server 2.0.0.0", TestSystem.Read(systemRoot, "Server/Server.dll"));
            Assert.Contains("key=\"DirectoryImporterUserName\" value=\"importer\"", TestSystem.Read(systemRoot, "DeploymentValues.config"));
            Assert.Contains("Server=2.0.0.0", TestSystem.Read(systemRoot, "Version.txt"));
            Assert.Contains("Web=1.0.0.0", TestSystem.Read(systemRoot, "Version.txt"));

            Assert.Equal(0, DeployRunner.Run("UpdateWeb", "/SystemRoot:" + systemRoot.FullName, "/DeploymentCatalogPackageFile:" + catalog));
            Assert.Equal("web 2.0.0.0", TestSystem.Read(systemRoot, "Web/Web.dll"));
            Assert.Contains("Web=2.0.0.0", TestSystem.Read(systemRoot, "Version.txt"));
        }

        [Fact]
        public void UninstallOnlyForgetsTheComponents()
        {
            string serverName = null;
            string catalog = TestSystem.BuildCatalog("1.0.0.0");
            DirectoryInfo systemRoot = TestSystem.Install(catalog, out serverName);

            Assert.Equal(0, DeployRunner.Run("Uninstall", "/SystemRoot:" + systemRoot.FullName, "/DeploymentCatalogPackageFile:" + catalog));
            // Uninstall empties Version.txt but leaves the component files and the database rows
            // in place.
            Assert.Equal(string.Empty, TestSystem.Read(systemRoot, "Version.txt"));
            Assert.True(File.Exists(Path.Combine(systemRoot.FullName, "Server", "Server.dll")));
            Assert.Equal("admin", TestSystem.Query(serverName, "Main_1", "SELECT Name FROM Users"));
        }
    }
}
