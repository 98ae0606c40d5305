/*
 * Runs DeployExecutable in-process and captures its console output as a string. Tests in this
 * assembly run one at a time because Console.Out, the provider environment variable and the active
 * logging configuration are shared by the whole process.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using TrackIt.Deployment.Common;
using TrackIt.Utility.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TrackIt.Deployment.Deploy.Tests
{
    /// <summary>
    /// Runs the tool as its Main does and keeps what it printed.
    /// </summary>
    internal static class DeployRunner
    {
        public const string ApplicationName = "Deploy Tests";

        [ModuleInitializer]
        internal static void UseTheSqlServerStandIn()
        {
            // A module initializer runs before any test code in this assembly, so every
            // DeployExecutable sees this provider. The provider keeps each database as a SQLite
            // file.
            Environment.SetEnvironmentVariable("DEPLOY_DB_PROVIDER_FACTORY", "SqlServerStandIn.SqlServerStandInFactory, SqlServerStandIn");
        }

        public static int Run(out string output, params string[] args)
        {
            TextWriter original = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                DeployExecutable executable = new DeployExecutable(args, ApplicationName);
                StringList categories = new StringList();
                categories.Add(DeploymentConstants.UserMessageLoggingCategory.Name);
                executable.EnableLoggingListener(categories);
                return executable.Run();
            }
            finally
            {
                Console.SetOut(original);
                // The finally block restores the real console and captures the output even when
                // Run throws, so later tests print normally.
                output = writer.ToString();
            }
        }

        public static int Run(params string[] args)
        {
            string output = null;
            return Run(out output, args);
        }

        public static DirectoryInfo NewFolder()
        {
            // Each folder is named by a 32-character GUID under the temp path, and nothing here
            // removes it.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "deploy-tests", Guid.NewGuid().ToString("N")));
        }
    }
}
