namespace TrackIt.Deployment.Database.Execution
{
    /// <summary>
    /// What the backup of a database holds.
    /// </summary>
    public enum DatabaseBackupOption
    {
        /// <summary>
        /// The database and its transaction log.
        /// </summary>
        Full,

        /// <summary>
        /// The database without its transaction log.
        /// </summary>
        ExcludeTransactionLog
    }
}
