// SQL Server stand-in: no SQL Server runs here, so this ADO.NET provider takes its place for the
// tool. It keeps each database as a SQLite file and carries out the server-level statements that
// the tool sends (CREATE, DROP, BACKUP and RESTORE DATABASE, BACKUP LOG, index rebuilds) on those
// files. The tool reaches it through DEPLOY_DB_PROVIDER_FACTORY.
using System.Data.Common;

namespace SqlServerStandIn
{
    /// <summary>
    /// The provider factory of the SQL Server stand-in.
    /// </summary>
    public sealed class SqlServerStandInFactory : DbProviderFactory
    {
        /// <summary>
        /// The one instance of the factory.
        /// </summary>
        public static readonly SqlServerStandInFactory Instance = new SqlServerStandInFactory();

        /// <summary>
        /// Creates a connection to a stand-in database.
        /// </summary>
        public override DbConnection CreateConnection()
        {
            return new SqlServerStandInConnection();
        }

        /// <summary>
        /// Creates a builder of SQL Server connection strings.
        /// </summary>
        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new DbConnectionStringBuilder();
        }
    }
}
