namespace Telerik.Oslo.MigrationTool.Common.SynchronizationManager
{
    /// <summary>
    /// <para>Task class: a task carrying one value, such as a connection string.</para>
    /// </summary>
    public class Task : TaskBase
    {
        public string Value { get; set; }
    }
}
