namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// A database and the credentials to reach it.
    /// </summary>
    public class DatabaseConnectionInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseConnectionInfo">DatabaseConnectionInfo</see> class.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="credentials">The credentials to reach it.</param>
        public DatabaseConnectionInfo(DatabaseInfo database, DatabaseCredentials credentials)
        {
            Database = database;
            Credentials = credentials;
        }

        /// <summary>
        /// Gets the database.
        /// </summary>
        public DatabaseInfo Database { get; private set; }

        /// <summary>
        /// Gets the credentials to reach the database.
        /// </summary>
        public DatabaseCredentials Credentials { get; private set; }
    }
}
