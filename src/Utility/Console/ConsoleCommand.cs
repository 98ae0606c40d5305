using TrackIt.Utility.Common;

namespace TrackIt.Utility.Console
{
    /// <summary>
    /// A command of a console executable.
    /// </summary>
    public abstract class ConsoleCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConsoleCommand">ConsoleCommand</see> class.
        /// </summary>
        /// <param name="arguments">The arguments of the command line.</param>
        protected ConsoleCommand(CommandArgumentsDictionary arguments)
        {
            Arguments = arguments;
        }

        /// <summary>
        /// Gets the arguments of the command line.
        /// </summary>
        protected CommandArgumentsDictionary Arguments { get; private set; }

        /// <summary>
        /// Runs the command and returns its result code.
        /// </summary>
        public int Execute()
        {
            return ExecuteCore();
        }

        /// <summary>
        /// Checks that every required argument is there, then the command's own rules.
        /// </summary>
        /// <param name="errorMessage">Why the command cannot run, or null.</param>
        public bool IsValid(out string errorMessage)
        {
            foreach (CommandArgumentAttribute argument in GetType().GetCustomAttributes(typeof(CommandArgumentAttribute), true))
            {
                if (argument.IsRequired && !Arguments.ContainsKey(argument.Name))
                {
                    errorMessage = string.Format("The argument {0} is required.", argument.Name);
                    return false;
                }
            }

            return IsValidCore(out errorMessage);
        }

        /// <summary>
        /// Does the work of the command.
        /// </summary>
        protected abstract int ExecuteCore();

        /// <summary>
        /// Checks the command's own rules. Valid unless a command says otherwise.
        /// </summary>
        /// <param name="errorMessage">Why the command cannot run, or null.</param>
        protected virtual bool IsValidCore(out string errorMessage)
        {
            errorMessage = null;
            return true;
        }
    }
}
