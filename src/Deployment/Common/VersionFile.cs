using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// Reads and writes version files: one line a component, such as Server=11.2.0.0.
    /// </summary>
    public static class VersionFile
    {
        /// <summary>
        /// Reads the versions of a text.
        /// </summary>
        /// <param name="text">The text of a version file.</param>
        public static Dictionary<string, Version> Parse(string text)
        {
            Dictionary<string, Version> versions = new Dictionary<string, Version>(StringComparer.OrdinalIgnoreCase);
            foreach (string line in text.Split('\n'))
            {
                int separator = line.IndexOf('=');
                if (separator > 0)
                {
                    versions[line.Substring(0, separator).Trim()] = new Version(line.Substring(separator + 1).Trim());
                }
            }

            return versions;
        }

        /// <summary>
        /// Reads the versions of a file. A missing file holds none.
        /// </summary>
        /// <param name="file">The version file.</param>
        public static Dictionary<string, Version> Read(FileInfo file)
        {
            return Parse(file.Exists ? File.ReadAllText(file.FullName) : string.Empty);
        }

        /// <summary>
        /// Writes the versions to a file.
        /// </summary>
        /// <param name="file">The version file.</param>
        /// <param name="versions">The version of each component.</param>
        public static void Write(FileInfo file, Dictionary<string, Version> versions)
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, Version> version in versions)
            {
                text.AppendFormat("{0}={1}", version.Key, version.Value).AppendLine();
            }

            File.WriteAllText(file.FullName, text.ToString());
        }
    }
}
