/*
 * Installs the server component from console arguments. It builds deployment values from the
 * system root and overlays the database, share, host, instance and domain admin settings given on
 * the command line. It then builds database credentials and passes everything, with the
 * administrator account details, to SystemDeployment.InstallServer. The domain admin password is
 * encrypted before it goes into the deployment values, while the database and administrator
 * passwords are passed as given. Absent optional arguments leave Build's values in place, except
 * the administrator password, which becomes an empty string.
 */
using System.IO;
using TrackIt.Deployment.Common;
using TrackIt.Utility.Console;
using TrackIt.Utility.Encryption;

namespace TrackIt.Deployment.Deploy
{
    /// <summary>
    /// A console command to install the server.
    /// </summary>
    [Hidden]
    [Help("Installs the server component.")]
    [CommandArgument("SystemRoot", true, Help = "The system root of Track-It!.")]
    [CommandArgument("LanguageName", true, Help = "The system language.")]
    [CommandArgument("DatabaseType", true, Help = "Value is either SQLServer.")]
    [CommandArgument("DatabaseServerName", true, Help = "The name of the database server.")]
    [CommandArgument("DatabaseName", true, Help = "The name of the database.")]
    [CommandArgument("UseIntegratedSecurity", false, Help = "If true, use integrated security for connecting to the database.  Only valid for SQL Server.  Defaults to false.")]
    [CommandArgument("DatabaseAdminUserName", false, Help = "The user name of the database administrator.")]
    [CommandArgument("DatabaseAdminPassword", false, Help = "The password of the database administrator.")]
    [CommandArgument("ShareName", true, Help = "The name of the share.")]
    [CommandArgument("ServerInstanceGuid", true, Help = "The server instance GUID.")]
    [CommandArgument("ServerHostName", true, Help = "The server name.")]
    [CommandArgument("DomainAdminUserName", true, Help = "The domain administrator user name.")]
    [CommandArgument("DomainAdminPassword", true, Help = "The domain administrator password.")]
    [CommandArgument("AdministratorUserName", true, Help = "The administrator user name.")]
    [CommandArgument("AdministratorPassword", false, Help = "The administrator password.")]
    [CommandArgument("AdministratorLicenseType", true, Help = "The administrator license type. Values are 0 for name and 1 for concurrent.")]
    [CommandArgument("DeploymentCatalogPackageFile", false, Help = "The location of the DeploymentCatalog package file. Defaults to using the file in the system root.")]
    [CommandArgument("EnvironmentSuffix", false, Help = "The value of the suffix.")]
    internal class InstallServerCommand : ConsoleCommand
    {
        private const string DomainAdminPasswordKey = "DomainAdminPassword";

        /// <summary>
        /// Gets the encrypted domain administrator password.
        /// </summary>
        private string DomainAdminEncryptedPassword
        {
            // Each read calls ComponentEncryption.EncryptData again on the raw argument; nothing
            // is cached.
            get
            {
                return ComponentEncryption.EncryptData(Arguments[DomainAdminPasswordKey]);
            }
        }

        public InstallServerCommand(TrackIt.Utility.Common.CommandArgumentsDictionary arguments) : base(arguments)
        {
        }

        protected override int ExecuteCore()
        {
            DeploymentValues deploymentValues = DeploymentValues.Build(new DirectoryInfo(Arguments["SystemRoot"]));
            // The parse ignores case, and an unknown name throws before InstallServer is ever
            // called.
            deploymentValues.DatabaseType = (TargetDBMS)System.Enum.Parse(typeof(TargetDBMS), Arguments["DatabaseType"], true);
            deploymentValues.LanguageName = Arguments["LanguageName"];
            deploymentValues.DatabaseServerName = Arguments["DatabaseServerName"];
            deploymentValues.DatabaseName = Arguments["DatabaseName"];
            deploymentValues.ShareName = Arguments["ShareName"];
            deploymentValues.ServerInstanceGuid = Arguments["ServerInstanceGuid"];
            deploymentValues.ServerHostName = Arguments["ServerHostName"];

            // The suffix is overwritten only when one is given; otherwise the value from Build
            // stays.
            if (Arguments.ContainsKey("EnvironmentSuffix"))
            {
                deploymentValues.EnvironmentSuffix = Arguments["EnvironmentSuffix"];
            }

            deploymentValues.DomainAdminUserName = Arguments["DomainAdminUserName"];
            // Only the encrypted form goes into the deployment values; the plain password stays in
            // Arguments.
            deploymentValues.DomainAdminEncryptedPassword = DomainAdminEncryptedPassword;

            if (Arguments.ContainsKey("DeploymentCatalogPackageFile"))
            {
                deploymentValues.DeploymentCatalogPackageFile = new FileInfo(Arguments["DeploymentCatalogPackageFile"]);
            }

            DatabaseCredentials credentials = null;
            // Integrated security is used only when the argument is present and true, so the
            // second parse always gives true. Otherwise the admin user name and password are used
            // with integrated security off; a value that is not true or false throws.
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

            // An absent administrator password is passed as an empty string rather than null.
            string adminPassword = string.Empty;
            if (Arguments.ContainsKey("AdministratorPassword"))
            {
                adminPassword = Arguments["AdministratorPassword"];
            }

            SystemDeployment systemDeployment = new SystemDeployment();
            // The license type is passed as the raw string. The argument help gives 0 for named
            // and 1 for concurrent, and no parsing or range check happens here.
            systemDeployment.InstallServer(deploymentValues, credentials, Arguments["AdministratorUserName"], adminPassword, Arguments["AdministratorLicenseType"]);

            return 0;
        }
    }
}
