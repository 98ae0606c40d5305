using System;
using System.Collections.Generic;
using System.IO;

namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// A backup set folder: the system's Version.txt, the database backup and the components.
    /// </summary>
    public class BackupSet
    {
        private BackupSet(DirectoryInfo location, Dictionary<string, Version> versions)
        {
            Location = location;
            Versions = versions;
        }

        /// <summary>
        /// Gets the folder of the set.
        /// </summary>
        public DirectoryInfo Location { get; private set; }

        /// <summary>
        /// Gets the versions of the system that the set was made of.
        /// </summary>
        public Dictionary<string, Version> Versions { get; private set; }

        /// <summary>
        /// Gets whether the set holds a database backup.
        /// </summary>
        public bool ContainsDatabaseBackup
        {
            get { return File.Exists(Path.Combine(Location.FullName, DeploymentConstants.DatabaseBackupFileName)); }
        }

        /// <summary>
        /// Loads the backup set of a folder, which must hold a Version.txt.
        /// </summary>
        /// <param name="location">The folder of the set.</param>
        public static BackupSet Load(DirectoryInfo location)
        {
            FileInfo versionFile = new FileInfo(Path.Combine(location.FullName, DeploymentConstants.VersionFileName));
            if (!versionFile.Exists)
            {
                throw new InvalidOperationException(string.Format("The backup set has no version file: {0}", versionFile.FullName));
            }

            return new BackupSet(location, VersionFile.Read(versionFile));
        }
    }
}
