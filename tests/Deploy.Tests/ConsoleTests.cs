/*
 * Checks what the tool prints and returns for a missing, unknown or invalid command, and which log
 * file a Backup run selects. The invalid runs here return -1 with usage text rather than throwing.
 */
using System.IO;
using TrackIt.Utility.Common.Logging;
using Xunit;

namespace TrackIt.Deployment.Deploy.Tests
{
    public class ConsoleTests
    {
        [Fact]
        public void NoOrUnknownCommandPrintsUsageOfVisibleCommands()
        {
            string output = null;
            Assert.Equal(-1, DeployRunner.Run(out output));
            Assert.Contains(DeployRunner.ApplicationName, output);
            Assert.Contains("Usage: Deploy <Command> [/Argument:Value ...]", output);
            Assert.Matches(@"Backup\s+Creates a backup set\.", output);
            Assert.Matches(@"DeleteDatabase\s+Deletes a database", output);
            Assert.Matches(@"MaintainIndexes\s+Maintains", output);
            Assert.Matches(@"Restore\s+Restores a backup set\.", output);
            // Usage lists only some commands, and InstallServer is expected to be left out of the
            // list.
            Assert.DoesNotContain("InstallServer", output);

            Assert.Equal(-1, DeployRunner.Run(out output, "Nonsense"));
            Assert.Contains("Unknown command", output);
            Assert.Contains("Usage: Deploy", output);
        }

        [Fact]
        public void InvalidCommandPrintsWhyAndItsUsageWhateverTheNameCase()
        {
            string output = null;
            Assert.Equal(-1, DeployRunner.Run(out output, "Backup", "/SystemRoot:" + DeployRunner.NewFolder().FullName));
            Assert.Contains("The argument BackupOption is required.", output);
            Assert.Contains("/Destination:<value> (required) Destination folder", output);
            Assert.Contains("/DatabaseAdminUserName:<value> User name", output);

            // The mixed-case name still selects Backup. The SystemRoot check reports the exact
            // path it was given, and the command's usage follows.
            Assert.Equal(-1, DeployRunner.Run(out output, "bACKUP", "/SystemRoot:/no/such/root", "/BackupOption:Full", "/ServerBackupOption:Full", "/Destination:/tmp"));
            Assert.Contains("The specified SystemRoot folder does not exist: /no/such/root", output);
            Assert.Contains("/BackupOption:<value> (required)", output);
        }

        [Fact]
        public void OnlyAnExactBackupRunLogsToTheBackupLog()
        {
            // The return values are ignored, and the runs need not succeed. The exact name Backup
            // still switches the log file root name away from the application name. The name
            // backup leaves it as the application name, with the folder at Logs under the base
            // directory.
            DeployRunner.Run("Backup");
            Assert.NotEqual(DeployRunner.ApplicationName, Log.ActiveLoggingConfiguration.LogFileRootName);
            DeployRunner.Run("backup");
            Assert.Equal(DeployRunner.ApplicationName, Log.ActiveLoggingConfiguration.LogFileRootName);
            Assert.Equal(Path.Combine(System.AppContext.BaseDirectory, "Logs"), Log.ActiveLoggingConfiguration.LogFolder);
        }
    }
}
