// SQL Server stand-in (see SqlServerStandInFactory): a command that carries out the server-level
// statements on the database files and hands every other statement to SQLite.
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// A command of the stand-in.
    /// </summary>
    public class SqlServerStandInCommand : SqliteCommand
    {
        private static readonly Regex ServerStatement = new Regex(@"^\s*(CREATE DATABASE|DROP DATABASE|BACKUP DATABASE|BACKUP LOG|RESTORE DATABASE) \[((?:[^\]]|\]\])+)\]", RegexOptions.IgnoreCase);

        /// <summary>
        /// Runs the statement: a server-level one on the database files, any other in SQLite.
        /// An index rebuild of every table becomes REINDEX.
        /// </summary>
        public override int ExecuteNonQuery()
        {
            Match match = ServerStatement.Match(CommandText);
            if (!match.Success)
            {
                if (CommandText.Contains("sp_MSforeachtable") && CommandText.Contains("REBUILD"))
                {
                    CommandText = "REINDEX";
                }

                return base.ExecuteNonQuery();
            }

            string statement = match.Groups[1].Value.ToUpperInvariant();
            string databaseName = match.Groups[2].Value.Replace("]]", "]");
            string databaseFile = ((SqlServerStandInConnection)Connection).GetDatabaseFile(databaseName);
            bool exists = File.Exists(databaseFile);
            if (statement == "CREATE DATABASE" && exists)
            {
                throw new SqliteException(string.Format("Database '{0}' already exists.", databaseName), 1);
            }

            if (statement != "CREATE DATABASE" && statement != "RESTORE DATABASE" && !exists)
            {
                throw new SqliteException(string.Format("Database '{0}' does not exist.", databaseName), 1);
            }

            switch (statement)
            {
                case "CREATE DATABASE":
                    File.WriteAllBytes(databaseFile, new byte[0]);
                    break;
                case "DROP DATABASE":
                    File.Delete(databaseFile);
                    break;
                case "BACKUP DATABASE":
                    File.Copy(databaseFile, (string)Parameters["@Path"].Value, true);
                    break;
                case "BACKUP LOG":
                    File.WriteAllBytes((string)Parameters["@Path"].Value, new byte[0]);
                    break;
                default:
                    File.Copy((string)Parameters["@Path"].Value, databaseFile, true);
                    break;
            }

            return -1;
        }
    }
}
