using System;

namespace TrackIt.Utility.Console
{
    /// <summary>
    /// An argument that a console command takes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class CommandArgumentAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommandArgumentAttribute">CommandArgumentAttribute</see> class.
        /// </summary>
        /// <param name="name">The name of the argument.</param>
        /// <param name="isRequired">Whether the command needs the argument.</param>
        public CommandArgumentAttribute(string name, bool isRequired)
        {
            Name = name;
            IsRequired = isRequired;
        }

        /// <summary>
        /// Gets the name of the argument.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets whether the command needs the argument.
        /// </summary>
        public bool IsRequired { get; private set; }

        /// <summary>
        /// Gets or sets the help text of the argument.
        /// </summary>
        public string Help { get; set; }
    }
}
