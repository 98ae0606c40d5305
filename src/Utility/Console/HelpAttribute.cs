using System;

namespace TrackIt.Utility.Console
{
    /// <summary>
    /// The help text of a console command.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HelpAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HelpAttribute">HelpAttribute</see> class.
        /// </summary>
        /// <param name="text">The help text.</param>
        public HelpAttribute(string text)
        {
            Text = text;
        }

        /// <summary>
        /// Gets the help text.
        /// </summary>
        public string Text { get; private set; }
    }
}
