using System;
using System.IO;
using System.Threading.Tasks;

namespace TrackIt.Utility.Common.Logging
{
    /// <summary>
    /// Writes messages to the log file of the active configuration and, for its console
    /// categories, to the console.
    /// </summary>
    public static class Log
    {
        private static readonly object SyncRoot = new object();
        private static Task consoleWrites = Task.CompletedTask;

        /// <summary>
        /// Gets the configuration that the log writes with.
        /// </summary>
        public static LoggingConfiguration ActiveLoggingConfiguration { get; private set; }

        /// <summary>
        /// Gets or sets whether console writes are queued on a background task.
        /// </summary>
        public static bool EnableAsynchrounousConsoleWrites { get; set; }

        /// <summary>
        /// Makes the configuration the active one.
        /// </summary>
        /// <param name="configuration">The configuration to write with.</param>
        public static void Initialize(LoggingConfiguration configuration)
        {
            ActiveLoggingConfiguration = configuration;
        }

        /// <summary>
        /// Writes a message of a category.
        /// </summary>
        /// <param name="category">The category of the message.</param>
        /// <param name="format">The composite format of the message.</param>
        /// <param name="args">The values of the format.</param>
        public static void Write(LoggingCategory category, string format, params object[] args)
        {
            string message = string.Format(format, args);
            LoggingConfiguration configuration = ActiveLoggingConfiguration;
            lock (SyncRoot)
            {
                Directory.CreateDirectory(configuration.LogFolder);
                string logFile = Path.Combine(configuration.LogFolder, configuration.LogFileRootName + ".log");
                File.AppendAllText(logFile, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}{3}", DateTime.Now, category.Name, message, Environment.NewLine));

                if (configuration.ConsoleCategories.Contains(category.Name))
                {
                    if (EnableAsynchrounousConsoleWrites)
                    {
                        consoleWrites = consoleWrites.ContinueWith(delegate(Task previous) { System.Console.WriteLine(message); });
                    }
                    else
                    {
                        System.Console.WriteLine(message);
                    }
                }
            }
        }

        /// <summary>
        /// Waits until the queued console writes are done.
        /// </summary>
        public static void Flush()
        {
            consoleWrites.Wait();
        }
    }
}
