/*
 * Runs DeleteDatabase and MaintainIndexes against an installed system whose database is Main_1. It
 * checks which database each command touches and that a missing database surfaces as a
 * DbException.
 */
using System.Data.Common;
using System.IO;
using TrackIt.Deployment.Common;
using TrackIt.Deployment.Database.Execution;
using Xunit;

namespace TrackIt.Deployment.Deploy.Tests
{
    public class DatabaseTests
    {
        [Fact]
        public void DeleteDatabaseDropsOnlyTheSuffixedDatabase()
        {
            string serverName = null;
            TestSystem.Install(TestSystem.BuildCatalog("1.0.0.0"), out serverName);
            // An unsuffixed Main database is created beside Main_1, so the test can show that the
            // suffixed delete leaves it in place.
            new DatabaseExecutor(new DatabaseConnectionInfo(new DatabaseInfo(serverName, "Main", TargetDBMS.SQLServer), new DatabaseCredentials())).CreateDatabase();
            string[] deleteSuffixed = new string[] { "DeleteDatabase", "/DatabaseType:sqlserver", "/DatabaseServerName:" + serverName, "/DatabaseName:Main", "/EnvironmentSuffix:_1", "/DatabaseAdminUserName:sa", "/DatabaseAdminPassword:secret" };

            Assert.Equal(0, DeployRunner.Run(deleteSuffixed));
            // Main_1 is gone after the first run, so repeating the run throws instead of returning
            // an exit code.
            Assert.ThrowsAny<DbException>(delegate { DeployRunner.Run(deleteSuffixed); });
            Assert.Equal(0, DeployRunner.Run("DeleteDatabase", "/DatabaseType:SQLServer", "/DatabaseServerName:" + serverName, "/DatabaseName:Main", "/UseIntegratedSecurity:true"));
        }

        [Fact]
        public void MaintainIndexesRebuildsTheSystemDatabase()
        {
            string serverName = null;
            DirectoryInfo systemRoot = TestSystem.Install(TestSystem.BuildCatalog("1.0.0.0"), out serverName);

            string output = null;
            Assert.Equal(0, DeployRunner.Run(out output, "MaintainIndexes", "/SystemRoot:" + systemRoot.FullName));
            Assert.Contains("Rebuilt the indexes of the database Main_1", output);

            DeployRunner.Run("DeleteDatabase", "/DatabaseType:SQLServer", "/DatabaseServerName:" + serverName, "/DatabaseName:Main_1", "/UseIntegratedSecurity:true");
            // SqlServerStandInConnection opens databases other than master without create mode, so
            // the deleted Main_1 cannot be reopened.
            Assert.ThrowsAny<DbException>(delegate { DeployRunner.Run("MaintainIndexes", "/SystemRoot:" + systemRoot.FullName); });
        }
    }
}
