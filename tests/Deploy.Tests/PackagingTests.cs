/*
 * Runs PackageSqlScripts and PackageDeploymentCatalog on files laid out in a new temp folder, and
 * checks the exact scripts and archive entries they produce.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace TrackIt.Deployment.Deploy.Tests
{
    public class PackagingTests
    {
        private static string Package(params string[] scripts)
        {
            // Builds the expected script text by following each script with a line holding GO and
            // joining them all. For example, scripts a and b give a, GO, b, GO on four lines.
            return string.Concat(scripts.Select(delegate(string script) { return script + Environment.NewLine + "GO" + Environment.NewLine; }));
        }

        [Fact]
        public void PackageSqlScriptsWritesInstallAndUpdatePackagesInOrder()
        {
            DirectoryInfo folder = DeployRunner.NewFolder();
            TestSystem.WriteFile(folder, "src/1.0.0.0/a.sql", "-- 1.0 a");
            TestSystem.WriteFile(folder, "src/1.1.0.0/b.sql", "-- 1.1 b");
            TestSystem.WriteFile(folder, "src/1.1.0.0/a.sql", "-- 1.1 a");
            TestSystem.WriteFile(folder, "src/2.0.0.0/a.sql", "-- 2.0 a");
            TestSystem.WriteFile(folder, "src/10.0.0.0/a.sql", "-- 10.0 a");
            TestSystem.WriteFile(folder, "pvi/One.txt", "Server=1.0.0.0");
            TestSystem.WriteFile(folder, "pvi/Two.txt", "Server=1.1.0.0");

            string output = null;
            int result = DeployRunner.Run(out output, "PackageSqlScripts", "/SourceScriptDirectory:" + folder.FullName + "/src", "/DeploymentLibraryDirectory:" + folder.FullName + "/lib", "/ProductVersionInfoDirectory:" + folder.FullName + "/pvi", "/CurrentVersionString:2.0.0.0");

            Assert.Equal(0, result);
            string database = Path.Combine(folder.FullName, "lib", "Database");
            // Install.sql takes every version up to the current one in version order, and within a
            // version takes files by name, so 1.1 a precedes 1.1 b.
            Assert.Equal(Package("-- 1.0 a", "-- 1.1 a", "-- 1.1 b", "-- 2.0 a"), File.ReadAllText(Path.Combine(database, "Install.sql")));
            Assert.Equal(Package("-- 1.1 a", "-- 1.1 b", "-- 2.0 a"), File.ReadAllText(Path.Combine(database, "Update", "1.0.0.0.sql")));
            Assert.Equal(Package("-- 2.0 a"), File.ReadAllText(Path.Combine(database, "Update", "1.1.0.0.sql")));
            Assert.Equal(2, Directory.GetFiles(Path.Combine(database, "Update")).Length);
            Assert.Contains(Path.Combine(database, "Install.sql"), output);
        }

        [Fact]
        public void PackageDeploymentCatalogReplacesThePackage()
        {
            DirectoryInfo folder = DeployRunner.NewFolder();
            TestSystem.WriteFile(folder, "lib/Server/bin/Server.dll", "server");
            string oldFile = TestSystem.WriteFile(folder, "lib/Database/Install.sql", "old");
            TestSystem.WriteFile(folder, "pvi/One.txt", "Server=1.0.0.0");
            TestSystem.WriteFile(folder, "Version.txt", "Server=2.0.0.0");
            string[] args = new string[] { "PackageDeploymentCatalog", "/DeploymentCatalogSource:" + folder.FullName + "/lib", "/VersionInfoSourceDirectory:" + folder.FullName + "/pvi", "/CurrentBuildVersionFile:" + folder.FullName + "/Version.txt", "/PackageFileName:" + folder.FullName + "/Catalog.zip" };
            // The first run packs Database/Install.sql. Deleting that file before the second run
            // checks that the archive is rebuilt rather than added to.
            DeployRunner.Run(args);
            File.Delete(oldFile);

            string output = null;
            Assert.Equal(0, DeployRunner.Run(out output, args));
            using (ZipArchive package = ZipFile.OpenRead(Path.Combine(folder.FullName, "Catalog.zip")))
            {
                // The pvi folder lands under ProductVersionInfo, the library contents at the root,
                // and the build version file as Version.txt. Ordinal ordering makes the comparison
                // independent of culture.
                Assert.Equal(new string[] { "ProductVersionInfo/One.txt", "Server/bin/Server.dll", "Version.txt" }, package.Entries.Select(delegate(ZipArchiveEntry entry) { return entry.FullName; }).OrderBy(delegate(string name) { return name; }, StringComparer.Ordinal));
            }

            Assert.Contains("Catalog.zip", output);
        }
    }
}
