/*
 * Backs up a system root from console arguments. It first repairs password-reset permissions under
 * the root when a check asks for it, then builds deployment values from that root. It then parses
 * the backup options and database credentials and hands them, with the destination folder, to
 * SystemDeployment.Backup. Validation checks that SystemRoot exists and, when given, that the
 * catalog package file exists, and reports the first failure. Bad option or boolean values are not
 * caught by validation and surface as exceptions from the parses during execution.
 */
using System;
using System.IO;
using TrackIt.Deployment.Common;
using TrackIt.Deployment.Component;
using TrackIt.Deployment.Component.BackupRestores;
using TrackIt.Deployment.Database.Execution;
using TrackIt.Utility.Common;
using TrackIt.Utility.Console;

namespace TrackIt.Deployment.Deploy
{
    /// <summary>
    /// A console command to create a backup set.
    /// </summary>
    [Help("Creates a backup set.")]
    [CommandArgument("SystemRoot", true, Help = "Folder of Track-It! (ex. C:\\Program...\\...\\DORVIMEX Track-It!)")]
    [CommandArgument("BackupOption", true, Help = "Value must be Database, Components, or Full.")]
    [CommandArgument("ServerBackupOption", true, Help = "Value must be Full or ExcludeAttachments.")]
    [CommandArgument("Destination", true, Help = "Destination folder of the resulting backup set.")]
    [CommandArgument("DatabaseAdminUserName", false, Help = "User name of database administrator.")]
    [CommandArgument("DatabaseAdminPassword", false, Help = "Password of database administrator.")]
    [CommandArgument("DatabaseBackupOption", false, Help = 
                @"SQL Server only. Value must be Full or
                        ExcludeTransactionLog. Defaults to
                        ExcludeTransactionLog.")]
    [CommandArgument("UseIntegratedSecurity", false, Help = "SQL Server only. If true, use integrated security for connecting to database. Defaults to false.")]
    [CommandArgument("DeploymentCatalogPackageFile", false, Help = "Location of file. Defaults to file in SystemRoot")]
    internal class BackupCommand : ConsoleCommand
    {
        private const string BackupOptionKey = "BackupOption";
        private const string ServerBackupOptionKey = "ServerBackupOption";
        private const string DestinationKey = "Destination";
        private const string DatabaseBackupOptionKey = "DatabaseBackupOption";

        public BackupCommand(CommandArgumentsDictionary arguments) : base(arguments)
        {
        }

        protected override int ExecuteCore()
        {
            DirectoryInfo systemRoot = new DirectoryInfo(Arguments["SystemRoot"]);

            // Runs before DeploymentValues.Build, so Build reads the root as left by any repair;
            // when the check returns false the root is read untouched.
            if (PasswordResetPermissionsHelper.ShouldAttemptRepair(systemRoot))
            {
                PasswordResetPermissionsHelper.Repair(systemRoot);
            }

            DeploymentValues deploymentValues = DeploymentValues.Build(systemRoot);

            // Both parses ignore case, so "full" and "FULL" select the same member; a name not in
            // the enum makes Enum.Parse throw an ArgumentException, and a numeric string such as
            // "0" is also accepted.
            BackupOption backupOption = (BackupOption)Enum.Parse(typeof(BackupOption), Arguments[BackupOptionKey], true);
            ServerBackupOption serverBackupOption = (ServerBackupOption)Enum.Parse(typeof(ServerBackupOption), Arguments[ServerBackupOptionKey], true);

            // Only the Server component gets an entry, and its option comes from the
            // ServerBackupOption argument.
            ComponentBackupOptions componentBackupOptions = new ComponentBackupOptions();
            componentBackupOptions.Add(DeployableComponent.Server, serverBackupOption);

            DatabaseCredentials databaseCredentials = null;
            // Integrated security applies only when the argument is present and parses as true, so
            // the second parse in that branch always yields true. Any value other than true or
            // false, ignoring case and surrounding spaces, makes bool.Parse throw. For example,
            // UseIntegratedSecurity=false falls through to the user name and password branch with
            // integrated security switched off.
            if (Arguments.ContainsKey("UseIntegratedSecurity") &&
            bool.Parse(Arguments["UseIntegratedSecurity"]))
            {
                databaseCredentials = new DatabaseCredentials();
                databaseCredentials.UseIntegratedSecurity = bool.Parse(Arguments["UseIntegratedSecurity"]);
            }
            else
            {
                databaseCredentials = new DatabaseCredentials(Arguments["DatabaseAdminUserName"], Arguments["DatabaseAdminPassword"]);
                databaseCredentials.UseIntegratedSecurity = false;
            }

            // When given, this file replaces whatever catalog package location
            // DeploymentValues.Build set.
            if (Arguments.ContainsKey("DeploymentCatalogPackageFile"))
            {
                deploymentValues.DeploymentCatalogPackageFile = new FileInfo(Arguments["DeploymentCatalogPackageFile"]);
            }

            // Defaults to ExcludeTransactionLog when the argument is absent. Unlike the two parses
            // above, this one is case-sensitive: "Full" is accepted, while "full" throws.
            DatabaseBackupOption databaseBackupOption = DatabaseBackupOption.ExcludeTransactionLog;
            if (Arguments.ContainsKey(DatabaseBackupOptionKey))
            {
                databaseBackupOption = (DatabaseBackupOption)Enum.Parse(typeof(DatabaseBackupOption), Arguments[DatabaseBackupOptionKey]);
            }

            SystemDeployment systemDeployment = new SystemDeployment();
            // Exceptions from Backup propagate, and 0 is returned only after it completes.
            systemDeployment.Backup(deploymentValues, new DirectoryInfo(Arguments[DestinationKey]), backupOption, componentBackupOptions, databaseBackupOption, databaseCredentials);
            return 0;
        }

        protected override bool IsValidCore(out string errorMessage)
        {
            // SystemRoot is checked first. The catalog file is checked only if the root exists and
            // the argument was given, so errorMessage holds the first failure found, or null when
            // both checks pass.
            bool isValid = DoesSystemRootExist(out errorMessage);

            if (isValid && Arguments.ContainsKey("DeploymentCatalogPackageFile"))
            {
                isValid = DoesDeploymentCatalogFileExist(out errorMessage);
            }

            return isValid;
        }

        /// <summary>
        /// A relative path is resolved against the current directory, and File.Exists also returns
        /// false for a path that cannot be checked, such as one that is malformed or not
        /// accessible.
        /// </summary>
        private bool DoesDeploymentCatalogFileExist(out string errorMessage)
        {
            errorMessage = null;

            string fileName = Arguments["DeploymentCatalogPackageFile"];
            bool isValid = File.Exists(fileName);

            if (!isValid)
            {
                errorMessage = string.Format("The specified DeploymentCatalogPackageFile does not exist: {0}", fileName);
            }

            return isValid;
        }

        /// <summary>
        /// Follows the same pattern as the catalog check: errorMessage stays null on success and
        /// names the folder on failure.
        /// </summary>
        private bool DoesSystemRootExist(out string errorMessage)
        {
            errorMessage = null;

            string folder = Arguments["SystemRoot"];
            bool isValid = Directory.Exists(folder);

            if (!isValid)
            {
                errorMessage = string.Format("The specified SystemRoot folder does not exist: {0}", folder);
            }

            return isValid;
        }
    }
}
