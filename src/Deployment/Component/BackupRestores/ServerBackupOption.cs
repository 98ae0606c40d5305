namespace TrackIt.Deployment.Component.BackupRestores
{
    /// <summary>
    /// What the backup of the server component holds.
    /// </summary>
    public enum ServerBackupOption
    {
        /// <summary>
        /// The whole server folder.
        /// </summary>
        Full,

        /// <summary>
        /// The server folder without its attachments.
        /// </summary>
        ExcludeAttachments
    }
}
