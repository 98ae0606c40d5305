namespace TrackIt.Utility.Common.Logging
{
    /// <summary>
    /// A named category of log messages.
    /// </summary>
    public class LoggingCategory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoggingCategory">LoggingCategory</see> class.
        /// </summary>
        /// <param name="name">The name of the category.</param>
        public LoggingCategory(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Gets the name of the category.
        /// </summary>
        public string Name { get; private set; }
    }
}
