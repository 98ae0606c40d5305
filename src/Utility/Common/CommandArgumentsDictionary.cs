using System;
using System.Collections.Generic;

namespace TrackIt.Utility.Common
{
    /// <summary>
    /// The arguments of a command line by name. Names ignore case.
    /// </summary>
    public class CommandArgumentsDictionary : Dictionary<string, string>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommandArgumentsDictionary">CommandArgumentsDictionary</see> class.
        /// </summary>
        public CommandArgumentsDictionary()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Gets or sets the value of an argument. An absent argument reads as null.
        /// </summary>
        /// <param name="key">The name of the argument.</param>
        public new string this[string key]
        {
            get
            {
                string value = null;
                TryGetValue(key, out value);
                return value;
            }
            set
            {
                base[key] = value;
            }
        }
    }
}
