namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// A database on a database server. Its real name is Name followed by Suffix.
    /// </summary>
    public class DatabaseInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseInfo">DatabaseInfo</see> class.
        /// </summary>
        /// <param name="serverName">The name of the database server.</param>
        /// <param name="name">The name of the database without the environment suffix.</param>
        /// <param name="dbms">The kind of database server.</param>
        public DatabaseInfo(string serverName, string name, TargetDBMS dbms)
        {
            ServerName = serverName;
            Name = name;
            DBMS = dbms;
        }

        /// <summary>
        /// Gets the name of the database server.
        /// </summary>
        public string ServerName { get; private set; }

        /// <summary>
        /// Gets the name of the database without the environment suffix.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the kind of database server.
        /// </summary>
        public TargetDBMS DBMS { get; private set; }

        /// <summary>
        /// Gets or sets the environment suffix of the database name.
        /// </summary>
        public string Suffix { get; set; }
    }
}
