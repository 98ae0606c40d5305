using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Data.SqlClient;
using TrackIt.Deployment.Common;

namespace TrackIt.Deployment.Database.Execution
{
    /// <summary>
    /// Runs statements on a database and on its server. Connections come from SqlClient, or from
    /// the ADO.NET provider factory that DEPLOY_DB_PROVIDER_FACTORY names.
    /// </summary>
    public class DatabaseExecutor
    {
        private const string ProviderFactoryVariableName = "DEPLOY_DB_PROVIDER_FACTORY";
        private const string MasterDatabaseName = "master";
        private const string PathParameterName = "@Path";
        private readonly DatabaseConnectionInfo connectionInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseExecutor">DatabaseExecutor</see> class.
        /// </summary>
        /// <param name="connectionInfo">The database and the credentials to reach it.</param>
        public DatabaseExecutor(DatabaseConnectionInfo connectionInfo)
        {
            this.connectionInfo = connectionInfo;
        }

        private string DatabaseName
        {
            get { return connectionInfo.Database.Name + connectionInfo.Database.Suffix; }
        }

        private string QuotedDatabaseName
        {
            get { return "[" + DatabaseName.Replace("]", "]]") + "]"; }
        }

        /// <summary>
        /// Creates the database.
        /// </summary>
        public void CreateDatabase()
        {
            ExecuteOnMaster("CREATE DATABASE " + QuotedDatabaseName, null);
        }

        /// <summary>
        /// Drops the database.
        /// </summary>
        public void DropDatabase()
        {
            ExecuteOnMaster("DROP DATABASE " + QuotedDatabaseName, null);
        }

        /// <summary>
        /// Backs up the database to a file.
        /// </summary>
        public void BackupDatabase(string path)
        {
            ExecuteOnMaster("BACKUP DATABASE " + QuotedDatabaseName + " TO DISK = @Path WITH INIT", path);
        }

        /// <summary>
        /// Backs up the transaction log of the database to a file.
        /// </summary>
        public void BackupLog(string path)
        {
            ExecuteOnMaster("BACKUP LOG " + QuotedDatabaseName + " TO DISK = @Path WITH INIT", path);
        }

        /// <summary>
        /// Restores the database from a backup file, replacing it when it exists.
        /// </summary>
        public void RestoreDatabase(string path)
        {
            ExecuteOnMaster("RESTORE DATABASE " + QuotedDatabaseName + " FROM DISK = @Path WITH REPLACE", path);
        }

        /// <summary>
        /// Rebuilds every index of every table of the database.
        /// </summary>
        public void RebuildIndexes()
        {
            ExecutePackage("EXEC sp_MSforeachtable 'ALTER INDEX ALL ON ? REBUILD'", new Dictionary<string, object>());
        }

        /// <summary>
        /// Runs a SQL package on the database, batch by batch, each with the parameters.
        /// </summary>
        public void ExecutePackage(string package, Dictionary<string, object> parameters)
        {
            using (DbConnection connection = OpenConnection(DatabaseName))
            {
                foreach (string batch in Regex.Split(package, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    if (batch.Trim().Length > 0)
                    {
                        Execute(connection, batch, parameters);
                    }
                }
            }
        }

        private static DbProviderFactory GetProviderFactory()
        {
            string factoryTypeName = Environment.GetEnvironmentVariable(ProviderFactoryVariableName);
            if (string.IsNullOrEmpty(factoryTypeName))
            {
                return SqlClientFactory.Instance;
            }

            return (DbProviderFactory)Type.GetType(factoryTypeName, true).GetField("Instance", BindingFlags.Public | BindingFlags.Static).GetValue(null);
        }

        private static void Execute(DbConnection connection, string commandText, Dictionary<string, object> parameters)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = commandText;
                foreach (KeyValuePair<string, object> value in parameters)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = value.Key;
                    parameter.Value = value.Value;
                    command.Parameters.Add(parameter);
                }

                command.ExecuteNonQuery();
            }
        }

        private void ExecuteOnMaster(string commandText, string path)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            if (path != null)
            {
                parameters.Add(PathParameterName, path);
            }

            using (DbConnection connection = OpenConnection(MasterDatabaseName))
            {
                Execute(connection, commandText, parameters);
            }
        }

        private DbConnection OpenConnection(string databaseName)
        {
            DbProviderFactory factory = GetProviderFactory();
            DbConnectionStringBuilder builder = factory.CreateConnectionStringBuilder();
            builder["Data Source"] = connectionInfo.Database.ServerName;
            builder["Initial Catalog"] = databaseName;
            if (connectionInfo.Credentials.UseIntegratedSecurity)
            {
                builder["Integrated Security"] = true;
            }
            else
            {
                builder["User ID"] = connectionInfo.Credentials.UserName;
                builder["Password"] = connectionInfo.Credentials.Password;
            }

            DbConnection connection = factory.CreateConnection();
            connection.ConnectionString = builder.ConnectionString;
            connection.Open();
            return connection;
        }
    }
}
