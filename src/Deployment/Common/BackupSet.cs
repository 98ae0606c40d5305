using System;
using System.IO;

namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// A backup set folder.
    /// </summary>
    public class BackupSet
    {
        public static BackupSet Load(DirectoryInfo location) { throw new NotImplementedException(); }
        public bool ContainsDatabaseBackup { get { throw new NotImplementedException(); } }
    }
}
