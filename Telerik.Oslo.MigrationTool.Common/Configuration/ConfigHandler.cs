namespace Telerik.Oslo.MigrationTool.Common.Configuration
{
    /// <summary>
    /// <para>ConfigHandler class: the names that repository look-ups leave out.</para>
    /// </summary>
    public static class ConfigHandler
    {
        /// <summary>
        /// Databases that hold no repository: the server's system databases.
        /// </summary>
        public static class IgnoredDBsHandler
        {
            public static readonly string[] DBCollection = { "master", "model", "msdb", "tempdb" };
        }

        /// <summary>
        /// Tables that hold no M module; the repository store has no system tables.
        /// </summary>
        public static class IgnoredTablesHandler
        {
            public static readonly string[] TableCollection = { };
        }
    }
}
