using System;
using System.Collections.Generic;
using TrackIt.Deployment.Common;
using TrackIt.Utility.Common;
using TrackIt.Utility.Common.Logging;
using TrackIt.Utility.Console;

namespace TrackIt.Deployment.Deploy
{
    /// <summary>
    /// The executable for the Track-It! Deployment Tool.
    /// </summary>
    internal class DeployExecutable : ConsoleExecutable
    {
        /// <summary>
        /// Return code when an attempt to copy files to the server failed
        /// </summary>
        public const int CopyToServerErrorResult = 1;

        /// <summary>
        /// The key whose value specifies the database administrator password.
        /// </summary>
        public const string DatabaseAdminPasswordKey = "DatabaseAdminPassword";

        /// <summary>
        /// The key whose value specifies the database administrator user name.
        /// </summary>
        public const string DatabaseAdminUserNameKey = "DatabaseAdminUserName";

        /// <summary>
        /// The key whose value specifies the location of the backup set.
        /// </summary>
        public const string BackupSetLocationKey = "BackupSetLocation";

        private const string BackupLogFileName = "Track-It-Backup";
        private const string DeployApplicationName = "Track-It! Deployment Tool";

        /// <summary>
        /// Initializes a new instance of the <see cref="TrackIt.Deployment.Deploy.DeployExecutable">DeployExecutable</see> class.
        /// </summary>
        /// <param name="args">The arguments to the executable.</param>
        /// <param name="applicationName">The name of the application.</param>
        public DeployExecutable(string[] args, string applicationName)
            : base(args, applicationName)
        {
        }

        /// <summary>
        /// Returns -2 when constructing or running the executable throws. The exception is written
        /// to the console and not rethrown. Only the user-message logging category gets a listener.
        /// </summary>
        private static int Main(string[] args)
        {
            int result = -2;

            try
            {
                ConsoleExecutable executable = new DeployExecutable(args, DeployApplicationName);
                StringList categories = new StringList();
                categories.Add(DeploymentConstants.UserMessageLoggingCategory.Name);
                executable.EnableLoggingListener(categories);
                result = executable.Run();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            return result;
        }

        /// <summary>
        /// Gives backup runs their own log file root name. Other commands keep the default logging
        /// configuration.
        /// </summary>
        protected override void InitializeLogging()
        {
            base.InitializeLogging();
            if (Arguments.Count > 0)
            {
                Type backupType = typeof(BackupCommand);
                // Derives the command name from the class name: "BackupCommand" has "Command" at
                // index 6, which leaves "Backup". If the class is renamed without the suffix,
                // IndexOf returns -1 and Remove throws.
                string backupCommandName = backupType.Name.Remove(backupType.Name.IndexOf("Command"));
                string commandName = null;
                // string.Equals is ordinal and case-sensitive, so only an exact "Backup" as the
                // command name switches the log file.
                if (TryGetCommandName(CommandNameKey, out commandName) && commandName.Equals(backupCommandName))
                {
                    // Changes a clone and reinitializes logging with it, rather than editing the
                    // active configuration object.
                    LoggingConfiguration configuration = (LoggingConfiguration)Log.ActiveLoggingConfiguration.Clone();
                    configuration.LogFileRootName = BackupLogFileName;
                    Log.Initialize(configuration);
                }
            }
        }
    }
}
