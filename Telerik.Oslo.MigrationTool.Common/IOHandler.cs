using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;

namespace Telerik.Oslo.MigrationTool.Common
{
    /// <summary>
    /// <para>IOHandler class: file, folder and repository database look-ups.</para>
    /// </summary>
    public static class IOHandler
    {
        #region Files

        /// <summary>
        /// Returns the files of a folder that match the pattern, or the path itself when it names a file.
        /// </summary>
        /// <param name="path">Folder or file path.</param>
        /// <param name="pattern">File name pattern, such as *.m.</param>
        public static List<string> GetFiles(string path, string pattern)
        {
            if (Directory.Exists(path))
            {
                return Directory.GetFiles(path, pattern).ToList();
            }
            List<string> files = new List<string>();
            if (File.Exists(path))
            {
                files.Add(path);
            }
            return files;
        }

        /// <summary>
        /// Resolves a path given under the system drive, such as "Program Files\...", in the system's separators,
        /// so that a program started from it finds the libraries beside it.
        /// </summary>
        /// <param name="path">Path below the system drive.</param>
        public static string GetBinRealPath(string path)
        {
            return (Environment.GetEnvironmentVariable("SystemDrive") + "\\" + path).Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Writes the content into the file, replacing what it held.
        /// </summary>
        public static void WriteContentToFile(string fileName, string content)
        {
            File.WriteAllText(fileName, content);
        }

        /// <summary>
        /// Lets the user pick a folder; returns an empty string when the dialog is cancelled.
        /// </summary>
        public static string ShowOpenFolderDialog()
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    return dialog.SelectedPath;
                }
            }
            return string.Empty;
        }

        #endregion

        #region Repository

        /// <summary>
        /// Returns the names of the server's databases, less the ignored ones.
        /// </summary>
        /// <param name="connectionString">Connection string of the server.</param>
        /// <param name="ignoredDBs">Database names to leave out.</param>
        public static string[] GetDBs(string connectionString, List<string> ignoredDBs)
        {
            DataTable databases = Query(connectionString, "SELECT name FROM sys.databases");
            return databases.Rows.Cast<DataRow>().Select(row => row[0].ToString()).Where(name => !ignoredDBs.Contains(name)).ToArray();
        }

        /// <summary>
        /// Returns the tables of the connection's database: catalog, schema (column 1) and table name (column 2),
        /// less the ignored table names.
        /// </summary>
        /// <param name="connectionString">Connection string of the repository database.</param>
        /// <param name="ignoredTables">Table names to leave out.</param>
        public static DataTable GetDBTables(string connectionString, List<string> ignoredTables)
        {
            DataTable tables = Query(connectionString, "SELECT TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME FROM INFORMATION_SCHEMA.TABLES");
            foreach (DataRow row in tables.Select().Where(row => ignoredTables.Contains(row[2].ToString())))
            {
                tables.Rows.Remove(row);
            }
            return tables;
        }

        private static DataTable Query(string connectionString, string query)
        {
            DataTable result = new DataTable();
            using (SqlDataAdapter adapter = new SqlDataAdapter(query, connectionString))
            {
                adapter.Fill(result);
            }
            return result;
        }

        #endregion
    }
}
