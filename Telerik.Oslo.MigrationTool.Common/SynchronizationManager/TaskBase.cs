namespace Telerik.Oslo.MigrationTool.Common.SynchronizationManager
{
    /// <summary>
    /// <para>TaskBase class: a unit of work that TaskManager runs under a key.</para>
    /// </summary>
    public abstract class TaskBase
    {
        /// <summary>
        /// True once the task has been cancelled through TaskManager.CancelItem.
        /// </summary>
        public bool IsCancelled { get; internal set; }
    }
}
