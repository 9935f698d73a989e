using System;
using System.Data.SQLite;
using System.IO;

namespace Synetra
{
    /// <summary>
    /// The local copy of the phone's contacts, a SQLite file under the user's application data.
    /// </summary>
    public static class Database
    {
        public static string GetPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Constants.appName, Constants.dbName);
        }

        /// <summary>
        /// Creates the database with its schema and labels when the file is missing; an existing
        /// file is left as it is.
        /// </summary>
        public static void ForceExists()
        {
            string path = GetPath();
            if (File.Exists(path))
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (StreamReader sr = new StreamReader(typeof(Database).Assembly.GetManifestResourceStream("Synetra.database.schema.sql")))
            {
                ExecuteStatement(sr.ReadToEnd());
            }
        }

        public static void ExecuteStatement(string sql)
        {
            using (SQLiteConnection cnn = new SQLiteConnection("Data Source=" + GetPath()))
            {
                SQLiteCommand cmd = new SQLiteCommand(sql, cnn);
                cnn.Open();
                cmd.ExecuteNonQuery();
            }
        }
    }
}
