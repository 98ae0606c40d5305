using System;
using TrackIt.Deployment.Common;
using TrackIt.Utility.Console;

namespace TrackIt.Deployment.Deploy
{
    /// <summary>
    /// A console command to delete a database.
    /// </summary>
    [Help("Deletes a database from the database server.")]
    [CommandArgument("DatabaseType", true, Help = "Value must be SQLServer.")]
    [CommandArgument("DatabaseServerName", true, Help = "Name of database server.")]
    [CommandArgument("DatabaseName", true, Help = "The name of the database.")]
    [CommandArgument("UseIntegratedSecurity", false, Help = "SQL Server only. If true, use integrated security for connecting to database. Defaults to false.")]
    [CommandArgument("DatabaseAdminUserName", false, Help = "User name of database administrator.")]
    [CommandArgument("DatabaseAdminPassword", false, Help = "Password of database administrator.")]
    [CommandArgument("EnvironmentSuffix", false, Help = "Underscore + numeric value of suffix. (ex. _1).")]
    internal class DeleteDatabaseCommand : ConsoleCommand
    {
        /// <summary>
        /// Targets the named database on the named server. Integrated security is used only when
        /// the argument is present and true; otherwise the optional admin user name and password
        /// are used, and they may be absent.
        /// The EnvironmentSuffix, when given, follows the database name.
        /// </summary>
        private DatabaseConnectionInfo GetAdministrativeDatabaseConnectionInfo()
        {
            TargetDBMS dbms = (TargetDBMS)Enum.Parse(typeof(TargetDBMS), Arguments["DatabaseType"], true);
            DatabaseInfo targetDatabase = new DatabaseInfo(Arguments["DatabaseServerName"], Arguments["DatabaseName"], dbms);
            targetDatabase.Suffix = Arguments["EnvironmentSuffix"];

            DatabaseCredentials credentials = null;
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

        public DeleteDatabaseCommand(TrackIt.Utility.Common.CommandArgumentsDictionary arguments) : base(arguments)
        {
        }

        /// <summary>
        /// Deletes immediately. No confirmation is asked here. Returns 0 once the call returns.
        /// </summary>
        protected override int ExecuteCore()
        {
            SystemDeployment systemDeployment = new SystemDeployment();
            systemDeployment.DeleteDatabase(GetAdministrativeDatabaseConnectionInfo());
            return 0;
        }
    }
}
