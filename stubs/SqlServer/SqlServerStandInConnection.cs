// SQL Server stand-in (see SqlServerStandInFactory): a connection that takes a SQL Server
// connection string and opens the SQLite file <temp>/sqlserver-standin/<Data Source>/<Initial Catalog>.db.
using System.Data.Common;
using System.IO;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// A connection to a stand-in database. A database other than master must exist.
    /// </summary>
    public class SqlServerStandInConnection : SqliteConnection
    {
        private const string MasterDatabaseName = "master";
        private string serverFolder;

        /// <summary>
        /// Gets or sets the connection string: SQL Server keywords in, SQLite keywords out.
        /// </summary>
        public override string ConnectionString
        {
            get
            {
                return base.ConnectionString;
            }
            set
            {
                // The base constructor sets an empty connection string.
                if (string.IsNullOrEmpty(value))
                {
                    base.ConnectionString = value;
                }
                else
                {
                    DbConnectionStringBuilder sqlServer = new DbConnectionStringBuilder();
                    sqlServer.ConnectionString = value;
                    serverFolder = Path.Combine(Path.GetTempPath(), "sqlserver-standin", (string)sqlServer["Data Source"]);
                    Directory.CreateDirectory(serverFolder);
                    string databaseName = (string)sqlServer["Initial Catalog"];
                    SqliteConnectionStringBuilder sqlite = new SqliteConnectionStringBuilder();
                    sqlite.DataSource = GetDatabaseFile(databaseName);
                    sqlite.Pooling = false;
                    sqlite.Mode = databaseName == MasterDatabaseName ? SqliteOpenMode.ReadWriteCreate : SqliteOpenMode.ReadWrite;
                    base.ConnectionString = sqlite.ToString();
                }
            }
        }

        /// <summary>
        /// Gets the file of a database of this connection's server.
        /// </summary>
        /// <param name="databaseName">The name of the database.</param>
        public string GetDatabaseFile(string databaseName)
        {
            return Path.Combine(serverFolder, databaseName + ".db");
        }

        /// <summary>
        /// Creates a command that understands the server-level statements.
        /// </summary>
        public override SqliteCommand CreateCommand()
        {
            SqlServerStandInCommand command = new SqlServerStandInCommand();
            command.Connection = this;
            return command;
        }
    }
}
