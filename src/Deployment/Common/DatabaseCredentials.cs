namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// How to sign in to a database server.
    /// </summary>
    public class DatabaseCredentials
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseCredentials">DatabaseCredentials</see> class.
        /// </summary>
        public DatabaseCredentials()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseCredentials">DatabaseCredentials</see> class.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="password">The password.</param>
        public DatabaseCredentials(string userName, string password)
        {
            UserName = userName;
            Password = password;
        }

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets whether to sign in as the current Windows account instead.
        /// </summary>
        public bool UseIntegratedSecurity { get; set; }
    }
}
