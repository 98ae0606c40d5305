namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// What a backup set holds.
    /// </summary>
    public enum BackupOption
    {
        /// <summary>
        /// The database only.
        /// </summary>
        Database,

        /// <summary>
        /// The component folders only.
        /// </summary>
        Components,

        /// <summary>
        /// The database and the component folders.
        /// </summary>
        Full
    }
}
