/*
 * Installs into a development environment by restoring a backup set. ExecuteCore turns on
 * asynchronous console writes for the log and builds deployment values from the system root with
 * the database type, server and name from the arguments. It passes them, with the backup set
 * folder and a target connection, to SystemDeployment.InstallToDevelopment. The connection
 * property rebuilds the target database and credentials from the arguments each time it is read.
 */
using System;
using System.IO;
using TrackIt.Deployment.Common;
using TrackIt.Utility.Common.Logging;
using TrackIt.Utility.Console;

namespace TrackIt.Deployment.Deploy
{
    /// <summary>
    /// A console command to install the server into the development environment.
    /// </summary>
    [Hidden]
    [Help("Installs to the development environment.")]
    [CommandArgument("SystemRoot", true, Help = "The system root of Track-It!.")]
    [CommandArgument("DatabaseType", true, Help = "Value must be set to SQLServer.")]
    [CommandArgument("DatabaseServerName", true, Help = "The name of the database server.")]
    [CommandArgument("DatabaseName", true, Help = "The name of the database.")]
    [CommandArgument("UseIntegratedSecurity", false, Help = "If true, use integrated security for connecting to the database.  Only valid for SQL Server.  Defaults to false.")]
    [CommandArgument("DatabaseAdminUserName", false, Help = "The user name of the database administrator.")]
    [CommandArgument("DatabaseAdminPassword", false, Help = "The password of the database administrator.")]
    [CommandArgument("BackupSetLocation", true, Help = "The location of the backup set.")]
    [CommandArgument("EnvironmentSuffix", false, Help = "The value of the suffix.")]
    internal class InstallToDevelopmentCommand : ConsoleCommand
    {
        /// <summary>
        /// Each get builds a new object. The environment suffix is applied only to this target
        /// database, not to the deployment values built in ExecuteCore.
        /// </summary>
        private DatabaseConnectionInfo RestoreToDatabaseConnectionInfo
        {
            get
            {
                // The same argument is parsed again, case-insensitively, in ExecuteCore, so both
                // places agree on the type.
                TargetDBMS dbms = (TargetDBMS)Enum.Parse(typeof(TargetDBMS), Arguments["DatabaseType"], true);

                DatabaseInfo targetDatabase = new DatabaseInfo(Arguments["DatabaseServerName"], Arguments["DatabaseName"], dbms);

                // Without the argument the suffix is left as the DatabaseInfo constructor set it.
                if (Arguments.ContainsKey("EnvironmentSuffix"))
                {
                    targetDatabase.Suffix = Arguments["EnvironmentSuffix"];
                }

                DatabaseCredentials credentials = null;
                // Integrated security is used only when the argument is present and true.
                // Otherwise the admin user name and password are used with integrated security
                // off.
                if (Arguments.ContainsKey("UseIntegratedSecurity") && bool.Parse(Arguments["UseIntegratedSecurity"]))
                {
                    credentials = new DatabaseCredentials();
                    credentials.UseIntegratedSecurity = bool.Parse(Arguments["UseIntegratedSecurity"]);
                }
                else
                {
                    credentials = new DatabaseCredentials(Arguments["DatabaseAdminUserName"], Arguments["DatabaseAdminPassword"]);
                    credentials.UseIntegratedSecurity = false;
                }

                return new DatabaseConnectionInfo(targetDatabase, credentials);
            }
        }

        public InstallToDevelopmentCommand(TrackIt.Utility.Common.CommandArgumentsDictionary arguments) : base(arguments)
        {
        }

        protected override int ExecuteCore()
        {
            Log.EnableAsynchrounousConsoleWrites = true;
            DeploymentValues deploymentValues = DeploymentValues.Build(new DirectoryInfo(Arguments["SystemRoot"]));

            deploymentValues.DatabaseType = (TargetDBMS)Enum.Parse(typeof(TargetDBMS), Arguments["DatabaseType"], true);
            deploymentValues.DatabaseServerName = Arguments["DatabaseServerName"];
            deploymentValues.DatabaseName = Arguments["DatabaseName"];

            SystemDeployment systemDeployment = new SystemDeployment();
            // The property is read while the call's arguments are evaluated, after the
            // DirectoryInfo. Its parse errors therefore throw before InstallToDevelopment runs.
            // The backup set path is not checked for existence here.
            systemDeployment.InstallToDevelopment(deploymentValues, new DirectoryInfo(Arguments["BackupSetLocation"]), RestoreToDatabaseConnectionInfo);

            return 0;
        }
    }
}
