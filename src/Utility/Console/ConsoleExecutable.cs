using System;
using System.IO;
using TrackIt.Utility.Common;
using TrackIt.Utility.Common.Logging;

namespace TrackIt.Utility.Console
{
    /// <summary>
    /// A console application that runs the command named by its first argument.
    /// </summary>
    public abstract class ConsoleExecutable
    {
        private const string CommandSuffix = "Command";
        protected const string CommandNameKey = "1";
        private readonly string applicationName;
        private readonly StringList consoleCategories = new StringList();

        /// <summary>
        /// Initializes a new instance of the <see cref="ConsoleExecutable">ConsoleExecutable</see> class.
        /// </summary>
        /// <param name="args">The arguments to the executable: /Name:Value, or a value by position.</param>
        /// <param name="applicationName">The name of the application.</param>
        protected ConsoleExecutable(string[] args, string applicationName)
        {
            this.applicationName = applicationName;
            Arguments = new CommandArgumentsDictionary();
            int position = 0;
            foreach (string argument in args)
            {
                int separator = argument.IndexOf(':');
                if (argument.StartsWith("/") && separator > 1)
                {
                    Arguments[argument.Substring(1, separator - 1)] = argument.Substring(separator + 1);
                }
                else
                {
                    position++;
                    Arguments[position.ToString()] = argument;
                }
            }
        }

        /// <summary>
        /// Gets the arguments to the executable.
        /// </summary>
        protected CommandArgumentsDictionary Arguments { get; private set; }

        /// <summary>
        /// Writes the messages of these categories to the console too.
        /// </summary>
        /// <param name="categories">The names of the categories.</param>
        public void EnableLoggingListener(StringList categories)
        {
            consoleCategories.AddRange(categories);
        }

        /// <summary>
        /// Runs the command that the arguments name. Returns -1 when there is none or it is not
        /// valid, else the command's result.
        /// </summary>
        public int Run()
        {
            InitializeLogging();
            int result = -1;
            string commandName = null;
            if (!TryGetCommandName(CommandNameKey, out commandName))
            {
                WriteUsage();
            }
            else
            {
                Type commandType = FindCommandType(commandName);
                if (commandType == null)
                {
                    System.Console.WriteLine("Unknown command: {0}", commandName);
                    WriteUsage();
                }
                else
                {
                    ConsoleCommand command = (ConsoleCommand)Activator.CreateInstance(commandType, Arguments);
                    string errorMessage = null;
                    if (command.IsValid(out errorMessage))
                    {
                        result = command.Execute();
                    }
                    else
                    {
                        System.Console.WriteLine(errorMessage);
                        WriteCommandUsage(commandType);
                    }
                }
            }

            Log.Flush();
            return result;
        }

        /// <summary>
        /// Logs to the application's file in the Logs folder beside the executable.
        /// </summary>
        protected virtual void InitializeLogging()
        {
            LoggingConfiguration configuration = new LoggingConfiguration();
            configuration.LogFileRootName = applicationName;
            configuration.LogFolder = Path.Combine(AppContext.BaseDirectory, "Logs");
            configuration.ConsoleCategories = consoleCategories;
            Log.Initialize(configuration);
        }

        /// <summary>
        /// Gets the command name given as the argument of the key.
        /// </summary>
        /// <param name="key">The key of the argument.</param>
        /// <param name="commandName">The command name, or null.</param>
        protected bool TryGetCommandName(string key, out string commandName)
        {
            commandName = Arguments[key];
            return commandName != null;
        }

        private Type FindCommandType(string commandName)
        {
            foreach (Type type in GetType().Assembly.GetTypes())
            {
                if (type.IsSubclassOf(typeof(ConsoleCommand)) && !type.IsAbstract && string.Equals(type.Name, commandName + CommandSuffix, StringComparison.OrdinalIgnoreCase))
                {
                    return type;
                }
            }

            return null;
        }

        private void WriteUsage()
        {
            System.Console.WriteLine(applicationName);
            System.Console.WriteLine("Usage: Deploy <Command> [/Argument:Value ...]");
            foreach (Type type in GetType().Assembly.GetTypes())
            {
                if (type.IsSubclassOf(typeof(ConsoleCommand)) && !type.IsDefined(typeof(HiddenAttribute), false))
                {
                    System.Console.WriteLine("  {0,-20}{1}", type.Name.Substring(0, type.Name.Length - CommandSuffix.Length), GetHelp(type));
                }
            }
        }

        private static void WriteCommandUsage(Type commandType)
        {
            System.Console.WriteLine(GetHelp(commandType));
            foreach (CommandArgumentAttribute argument in commandType.GetCustomAttributes(typeof(CommandArgumentAttribute), true))
            {
                System.Console.WriteLine("  /{0}:<value>{1} {2}", argument.Name, argument.IsRequired ? " (required)" : string.Empty, argument.Help);
            }
        }

        private static string GetHelp(Type commandType)
        {
            HelpAttribute help = (HelpAttribute)Attribute.GetCustomAttribute(commandType, typeof(HelpAttribute));
            return help == null ? string.Empty : help.Text;
        }
    }
}
