using System;
using System.IO;
using System.Linq;
using OsloBase.Core;
using Telerik.Oslo.MigrationTool.Common.SynchronizationManager;
using Telerik.Oslo.MigrationTool.MFramework.OsloSDK;

namespace Tests
{
    /// <summary>
    /// M files in fresh temporary folders, and look-ups in the model tree.
    /// </summary>
    internal static class Helper
    {
        /// <summary>
        /// The SQL Server stand-in that Tests/run starts, such as "127.0.0.1,14330".
        /// </summary>
        public static readonly string Server = Environment.GetEnvironmentVariable("REPOSITORY_SERVER");

        /// <summary>
        /// A repository on the stand-in under a database name of its own, with SQL authentication.
        /// </summary>
        public static MRepository NewRepository()
        {
            return new MRepository { ConnectionString = "Data Source=" + Server + ";Initial Catalog=db" + Guid.NewGuid().ToString("N") + ";User ID=migration;Password=secret" };
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "MigrationToolTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string WriteM(string folder, string name, string source)
        {
            string path = Path.Combine(folder, name + ".m");
            File.WriteAllText(path, source);
            return path;
        }

        public static MDataSource Load(string path, Type type)
        {
            return new MDataSource(Path.GetFileNameWithoutExtension(path), path, type, null, new MWrapper());
        }

        /// <summary>
        /// Runs the work as the program's pages do, inside a task under the key, and hands on its exception.
        /// </summary>
        public static T InTask<T>(string key, Func<T> work)
        {
            T result = default(T);
            Exception error = null;
            TaskManager<Task>.DoWork(key, new Task { Value = string.Empty }, () => result = work(), exception => error = exception, null);
            if (error != null)
            {
                throw error;
            }
            return result;
        }

        /// <summary>
        /// The node reached from the root through the children of these names (line names without their spaces).
        /// </summary>
        public static MBase Find(MBase root, params string[] names)
        {
            return names.Aggregate(root, (node, name) => node.Children.Single(child => child.Name.Trim() == name));
        }
    }
}
