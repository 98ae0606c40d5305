namespace TrackIt.Deployment.Component
{
    /// <summary>
    /// The components that a system root holds, each in a folder of its name.
    /// </summary>
    public enum DeployableComponent
    {
        /// <summary>
        /// The server component.
        /// </summary>
        Server,

        /// <summary>
        /// The web component.
        /// </summary>
        Web
    }
}
