using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using TrackIt.Deployment.Common;
using TrackIt.Deployment.Database.Execution;
using Xunit;

namespace TrackIt.Deployment.Deploy.Tests
{
    public class DatabaseTests
    {
        private static DatabaseExecutor CreateDatabase(string serverName, string name)
        {
            DatabaseExecutor executor = new DatabaseExecutor(new DatabaseConnectionInfo(new DatabaseInfo(serverName, name, TargetDBMS.SQLServer), new DatabaseCredentials("sa", "secret")));
            executor.CreateDatabase();
            return executor;
        }

        [Fact]
        public void DeleteDatabaseDropsOnlyTheSuffixedDatabase()
        {
            string serverName = Guid.NewGuid().ToString("N");
            CreateDatabase(serverName, "Foo");
            CreateDatabase(serverName, "Foo_1");
            string[] deleteSuffixed = new string[] { "DeleteDatabase", "/DatabaseType:sqlserver", "/DatabaseServerName:" + serverName, "/DatabaseName:Foo", "/EnvironmentSuffix:_1", "/DatabaseAdminUserName:sa", "/DatabaseAdminPassword:secret" };

            Assert.Equal(0, DeployRunner.Run(deleteSuffixed));
            Assert.ThrowsAny<DbException>(delegate { DeployRunner.Run(deleteSuffixed); });
            Assert.Equal(0, DeployRunner.Run("DeleteDatabase", "/DatabaseType:SQLServer", "/DatabaseServerName:" + serverName, "/DatabaseName:Foo", "/UseIntegratedSecurity:true"));
        }

        [Fact]
        public void MaintainIndexesRebuildsTheSystemDatabase()
        {
            string serverName = Guid.NewGuid().ToString("N");
            CreateDatabase(serverName, "Main_2").ExecutePackage("CREATE TABLE Item (Name TEXT);" + Environment.NewLine + "GO" + Environment.NewLine + "CREATE INDEX ItemName ON Item (Name);", new Dictionary<string, object>());
            DirectoryInfo systemRoot = DeployRunner.NewFolder();
            DeploymentValues values = DeploymentValues.Build(systemRoot);
            values.DatabaseServerName = serverName;
            values.DatabaseName = "Main";
            values.EnvironmentSuffix = "_2";
            values.Save(new FileInfo(Path.Combine(systemRoot.FullName, "DeploymentValues.config")));

            string output = null;
            Assert.Equal(0, DeployRunner.Run(out output, "MaintainIndexes", "/SystemRoot:" + systemRoot.FullName));
            Assert.Contains("Rebuilt the indexes of the database Main_2", output);

            values.EnvironmentSuffix = "_3";
            values.Save(new FileInfo(Path.Combine(systemRoot.FullName, "DeploymentValues.config")));
            Assert.ThrowsAny<DbException>(delegate { DeployRunner.Run("MaintainIndexes", "/SystemRoot:" + systemRoot.FullName); });
        }
    }
}
