/*
 * Console command that updates the server component for the system at SystemRoot. ExecuteCore
 * repairs password-reset permissions when the helper asks for it and builds deployment values. It
 * overrides the directory importer user name and encrypted password when those arguments are
 * given. It then chooses database admin credentials and passes them, with the values, to
 * SystemDeployment.UpdateServer, returning 0.
 */
using System.IO;

using TrackIt.Deployment.Common;
using TrackIt.Utility.Common;
using TrackIt.Utility.Console;

namespace TrackIt.Deployment.Deploy
{
    /// <summary>
    /// Executes the deployment operation.
    /// </summary>
    [Hidden]
    [Help(
    "Updates the server component."
    )]
    [CommandArgument("SystemRoot", true,
      Help = "The system root of Track-It!.")]
    [CommandArgument("UseIntegratedSecurity", false,
      Help = "If true, use integrated security for connecting to the database.  Only valid for SQL Server.  Defaults to false.")]
    [CommandArgument("DatabaseAdminUserName", false,
      Help = "The user name of the database administrator.")]
    [CommandArgument("DatabaseAdminPassword", false,
      Help = "The password of the database administrator.")]
    [CommandArgument("DirectoryImporterUserName", false,
      Help="The user name of the account used for directory importer.")]
    [CommandArgument("DirectoryImporterEncryptedPassword", false,
      Help = "The password of the account used for directory importer.")]
    class UpdateServerCommand : ConsoleCommand
    {
        /// <summary>
        /// These keys must equal the names declared in the attributes above for ContainsKey to find
        /// the supplied values.
        /// </summary>
        private const string DirectoryImporterUserNameKey = "DirectoryImporterUserName";
        private const string DirectoryImporterEncryptedPasswordKey = "DirectoryImporterEncryptedPassword";
        public UpdateServerCommand(CommandArgumentsDictionary arguments)
            : base(arguments)
        { }

        protected override int ExecuteCore()
        {
            DirectoryInfo systemRoot = new DirectoryInfo(Arguments["SystemRoot"]);

            if (PasswordResetPermissionsHelper.ShouldAttemptRepair(systemRoot))
            {
                PasswordResetPermissionsHelper.Repair(systemRoot);
            }
            DeploymentValues deploymentValues = DeploymentValues.Build(systemRoot);

            // Only supplied values replace what Build produced; an absent argument leaves the
            // value built from the system root unchanged.
            if (Arguments.ContainsKey(DirectoryImporterUserNameKey))
            {
                deploymentValues.DirectoryImporterUserName =
                    Arguments[DirectoryImporterUserNameKey];
            }

            if (Arguments.ContainsKey(DirectoryImporterEncryptedPasswordKey))
            {
                deploymentValues.DirectoryImporterEncryptedPassword =
                    Arguments[DirectoryImporterEncryptedPasswordKey];
            }

            DatabaseCredentials adminCredentials = null;

            // Integrated security is used only when the argument is present and parses to true; a
            // non-boolean value makes bool.Parse throw FormatException.
            if (Arguments.ContainsKey("UseIntegratedSecurity") && bool.Parse(Arguments["UseIntegratedSecurity"]))
            {
                adminCredentials = new DatabaseCredentials();
                adminCredentials.UseIntegratedSecurity = bool.Parse(Arguments["UseIntegratedSecurity"]);
            }
            else
            {
                // Every other case, including an explicit false, takes the user-name and password
                // path with integrated security turned off.
                adminCredentials = new DatabaseCredentials(Arguments["DatabaseAdminUserName"], Arguments["DatabaseAdminPassword"]);
                adminCredentials.UseIntegratedSecurity = false;
            }

            SystemDeployment system = new SystemDeployment();
            system.UpdateServer(deploymentValues, adminCredentials);

            // Zero signals success; errors from UpdateServer propagate as exceptions.
            return 0;
        }
    }
}
