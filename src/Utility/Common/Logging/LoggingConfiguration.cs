using System;

namespace TrackIt.Utility.Common.Logging
{
    /// <summary>
    /// Where the log writes: its file and the categories that also go to the console.
    /// </summary>
    public class LoggingConfiguration : ICloneable
    {
        /// <summary>
        /// Gets or sets the name of the log file without its extension.
        /// </summary>
        public string LogFileRootName { get; set; }

        /// <summary>
        /// Gets or sets the folder of the log file.
        /// </summary>
        public string LogFolder { get; set; }

        /// <summary>
        /// Gets or sets the names of the categories written to the console too.
        /// </summary>
        public StringList ConsoleCategories { get; set; }

        /// <summary>
        /// Creates a member-wise copy of this configuration.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
