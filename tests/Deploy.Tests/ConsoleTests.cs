using System.IO;
using TrackIt.Deployment.Common;
using TrackIt.Utility.Common.Logging;
using Xunit;

namespace TrackIt.Deployment.Deploy.Tests
{
    public class ConsoleTests
    {
        [Fact]
        public void NoCommandPrintsUsageOfVisibleCommands()
        {
            string output = null;
            Assert.Equal(-1, DeployRunner.Run(out output));
            Assert.Contains(DeployRunner.ApplicationName, output);
            Assert.Contains("Usage: Deploy <Command> [/Argument:Value ...]", output);
            Assert.Matches(@"Backup\s+Creates a backup set\.", output);
            Assert.Matches(@"DeleteDatabase\s+Deletes a database", output);
            Assert.Matches(@"MaintainIndexes\s+Maintains", output);
            Assert.Matches(@"Restore\s+Restores a backup set\.", output);
            Assert.DoesNotContain("InstallServer", output);
        }

        [Fact]
        public void UnknownCommandSaysSoAndPrintsUsage()
        {
            string output = null;
            Assert.Equal(-1, DeployRunner.Run(out output, "Nonsense"));
            Assert.Contains("Unknown command", output);
            Assert.Contains("Usage: Deploy", output);
        }

        [Fact]
        public void MissingRequiredArgumentPrintsCommandUsage()
        {
            string output = null;
            Assert.Equal(-1, DeployRunner.Run(out output, "Backup", "/SystemRoot:" + DeployRunner.NewFolder().FullName));
            Assert.Contains("The argument BackupOption is required.", output);
            Assert.Contains("/Destination:<value> (required) Destination folder", output);
            Assert.Contains("/DatabaseAdminUserName:<value> User name", output);
        }

        [Fact]
        public void FailedCommandRuleIsPrintedWhateverTheNameCase()
        {
            string output = null;
            Assert.Equal(-1, DeployRunner.Run(out output, "bACKUP", "/SystemRoot:/no/such/root", "/BackupOption:Full", "/ServerBackupOption:Full", "/Destination:/tmp"));
            Assert.Contains("The specified SystemRoot folder does not exist: /no/such/root", output);
            Assert.Contains("/BackupOption:<value> (required)", output);
        }

        [Fact]
        public void OnlyAnExactBackupRunLogsToTheBackupLog()
        {
            DeployRunner.Run("Backup");
            Assert.NotEqual(DeployRunner.ApplicationName, Log.ActiveLoggingConfiguration.LogFileRootName);

            DeployRunner.Run("backup");
            LoggingConfiguration configuration = Log.ActiveLoggingConfiguration;
            Assert.Equal(DeployRunner.ApplicationName, configuration.LogFileRootName);
            Assert.Equal(Path.Combine(System.AppContext.BaseDirectory, "Logs"), configuration.LogFolder);

            StringWriter console = new StringWriter();
            System.IO.TextWriter original = System.Console.Out;
            System.Console.SetOut(console);
            Log.Write(DeploymentConstants.UserMessageLoggingCategory, "Message {0}", 42);
            Log.Write(new LoggingCategory("Trace"), "Not for the console");
            System.Console.SetOut(original);

            string logText = File.ReadAllText(Path.Combine(configuration.LogFolder, DeployRunner.ApplicationName + ".log"));
            Assert.Contains("UserMessage Message 42", logText);
            Assert.Contains("Trace Not for the console", logText);
            Assert.Equal("Message 42", console.ToString().Trim());
        }
    }
}
