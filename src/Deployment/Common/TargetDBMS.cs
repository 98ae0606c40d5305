namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// The database servers that a system can use.
    /// </summary>
    public enum TargetDBMS
    {
        /// <summary>
        /// Microsoft SQL Server.
        /// </summary>
        SQLServer
    }
}
