/*
 * Console command that restores a backup set into the system whose folder is named by SystemRoot.
 * IsValidCore checks only that the SystemRoot and BackupSetLocation folders exist. ExecuteCore
 * repairs password-reset permissions when needed, builds deployment values, loads the backup set
 * and passes it to SystemDeployment.Restore. Database connection details are read from the
 * arguments, through the RestoreToDatabaseConnectionInfo property, only when the loaded set
 * contains a database backup; that property throws when a required argument is missing. Otherwise
 * Restore receives null connection info, and version validation stays on unless the
 * ValidateVersion argument turns it off.
 */
using System;
using System.IO;

using TrackIt.Deployment.Common;
using TrackIt.Utility.Common;
using TrackIt.Utility.Console;

namespace TrackIt.Deployment.Deploy
{
    /// <summary>
    /// Restores a backup set.
    /// </summary>
    [Help(
    "Restores a backup set."
    )]
    [CommandArgument("SystemRoot", true,
              Help = @"Root folder of the Track-It! system
              (e.g. C:\Program Files\...\BMC Track-It!).")]
    [CommandArgument("BackupSetLocation", true,
      Help = "Location of the backup set.")]
    [CommandArgument("DatabaseName", false,
      Help = "Name of database. Required if restoring a database.")]
    [CommandArgument("DatabaseType", false,
      Help = @"Value must be SQLServer. Required if restoring a
                database.")]
    [CommandArgument("DatabaseServerName", false,
      Help = @"Name of the database server. Required if restoring a 
                      database.")]
    [CommandArgument("DatabaseAdminUserName", false,
      Help = @"User name of database administrator. Required if
                         restoring to SQL Server without integrated security.")]
    [CommandArgument("DatabaseAdminPassword", false,
      Help = @"Password of database administrator. Required if
                         restoring to SQL Server without integrated security.")]
    [CommandArgument("UseIntegratedSecurity", false,
      Help = @"If true, use integrated security for connecting to
                         SQL Server. Defaults to false.")]
    [CommandArgument("EnvironmentSuffix", false,
      Help = "Environment suffix including the underscore (e.g. _1).")]
    [CommandArgument(ValidateVersionKey, false)]
    class RestoreCommand : ConsoleCommand
    {
        /// <summary>
        /// The attribute that declares the ValidateVersion argument and ExecuteCore both use this
        /// key, so they always read the same name.
        /// </summary>
        private const string ValidateVersionKey = "ValidateVersion";

        #region Properties
        /// <summary>
        /// Gets the database connection output information.
        /// </summary>
        /// <value>The database output information.</value>
        private DatabaseConnectionInfo RestoreToDatabaseConnectionInfo
        {
            // Built fresh on each read. Checks run in the order DatabaseType, DatabaseServerName,
            // DatabaseName, then credentials, so the first missing argument is the one reported.
            get
            {

                if (!Arguments.ContainsKey("DatabaseType"))
                {
                    throw new InvalidOperationException("DatabaseType must be specified when restoring a database.");
                }
                // The parse ignores case; a value that names no TargetDBMS member makes Enum.Parse
                // throw ArgumentException.
                TargetDBMS targetDBMS = (TargetDBMS)Enum.Parse(typeof(TargetDBMS), Arguments["DatabaseType"], true);

                if (!Arguments.ContainsKey("DatabaseServerName"))
                {
                    throw new InvalidOperationException("DatabaseServerName must be specified when restoring a database.");
                }
                if (!Arguments.ContainsKey("DatabaseName"))
                {
                    throw new InvalidOperationException("DatabaseName must be specified when restoring a database.");
                }
                DatabaseInfo databaseServerInfo = new DatabaseInfo(Arguments["DatabaseServerName"], Arguments["DatabaseName"], targetDBMS);
                databaseServerInfo.Suffix = Arguments["EnvironmentSuffix"];

                DatabaseCredentials adminCredentials = null;

                // Integrated security is chosen only when the argument is present and parses to
                // true. The text "false" falls through to the user-name path, and a non-boolean
                // string makes bool.Parse throw FormatException.
                if (Arguments.ContainsKey("UseIntegratedSecurity") && bool.Parse(Arguments["UseIntegratedSecurity"]))
                {
                    adminCredentials = new DatabaseCredentials();
                    adminCredentials.UseIntegratedSecurity = bool.Parse(Arguments["UseIntegratedSecurity"]);
                }
                else
                {
                    // Without integrated security, both the admin user name and the password must
                    // be supplied, or the getter throws before any credentials object is built.
                    if (!Arguments.ContainsKey("DatabaseAdminUserName"))
                    {
                        throw new InvalidOperationException("DatabaseAdminUserName must be specified.");
                    }
                    if (!Arguments.ContainsKey("DatabaseAdminPassword"))
                    {
                        throw new InvalidOperationException("DatabaseAdminPassword must be specified.");
                    }
                    adminCredentials = new DatabaseCredentials(Arguments["DatabaseAdminUserName"], Arguments["DatabaseAdminPassword"]);
                    adminCredentials.UseIntegratedSecurity = false;
                }

                return new DatabaseConnectionInfo(databaseServerInfo, adminCredentials);
            }
        }
        #endregion

        public RestoreCommand(CommandArgumentsDictionary arguments)
            : base(arguments)
        { }

        protected override int ExecuteCore()
        {
            DirectoryInfo systemRoot = new DirectoryInfo(Arguments["SystemRoot"]);

            // Permission repair runs before DeploymentValues.Build is given the system root, and
            // only when the helper reports that a repair should be attempted.
            if (PasswordResetPermissionsHelper.ShouldAttemptRepair(systemRoot))
            {
                PasswordResetPermissionsHelper.Repair(systemRoot);
            }

            DeploymentValues deploymentValues = DeploymentValues.Build(systemRoot);

            SystemDeployment system = new SystemDeployment();

            // Defaults to true. TryParse sets validateVersion to false when the text is not a
            // boolean, so an unparseable ValidateVersion value disables validation instead of
            // failing.
            bool validateVersion = true;
            if (Arguments.ContainsKey(ValidateVersionKey))
            {
                bool.TryParse(Arguments[ValidateVersionKey], out validateVersion);
            }

            DirectoryInfo backupLocation = new DirectoryInfo(Arguments["BackupSetLocation"]);
            BackupSet backup = BackupSet.Load(backupLocation);

            // The connection-info property is evaluated only in this branch, so its argument
            // checks and exceptions apply only when the backup set holds a database backup.
            if (backup.ContainsDatabaseBackup)
            {
                system.Restore(deploymentValues, backup, RestoreToDatabaseConnectionInfo, validateVersion);
            }
            else
            {
                //This handles when a client tech is restoring the DB.
                system.Restore(deploymentValues, backup, null, validateVersion);
            }
            return 0;
        }

        /// <summary>
        /// SystemRoot is checked first, and the BackupSetLocation check is skipped once that fails,
        /// so errorMessage names only the first missing folder; it stays null when both folders
        /// exist.
        /// </summary>
        protected override bool IsValidCore(out string errorMessage)
        {
            bool isValid = true;
            errorMessage = null;

            string systemRootDirectory = Arguments["SystemRoot"];
            if (!Directory.Exists(systemRootDirectory))
            {
                errorMessage = string.Format(
                    "The specified SystemRoot folder does not exist: {0}",
                    systemRootDirectory);
                isValid = false;
            }

            if (isValid)
            {
                string backupSetLocation = Arguments["BackupSetLocation"];
                if (!Directory.Exists(backupSetLocation))
                {
                    errorMessage = string.Format(
                        "The specified BackupSetLocation folder does not exist: {0}", 
                        backupSetLocation);
                    isValid = false;
                }
            }
            return isValid;
        }
    }
}
