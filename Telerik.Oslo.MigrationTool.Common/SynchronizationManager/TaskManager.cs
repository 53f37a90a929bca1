using System;
using System.Collections.Generic;

namespace Telerik.Oslo.MigrationTool.Common.SynchronizationManager
{
    /// <summary>
    /// <para>TaskManager class: runs work under a key, so that the work can check whether it has been cancelled.</para>
    /// </summary>
    public static class TaskManager<T> where T : TaskBase
    {
        private static readonly Dictionary<string, T> tasks = new Dictionary<string, T>();

        /// <summary>
        /// Registers the task under the key, runs the work on the calling thread, hands any exception to onError,
        /// then calls onDone (when given) and unregisters the task.
        /// </summary>
        public static void DoWork(string key, T task, Action work, Action<Exception> onError, Action onDone)
        {
            lock (tasks)
            {
                tasks[key] = task;
            }
            try
            {
                work();
            }
            catch (Exception exception)
            {
                onError(exception);
            }
            finally
            {
                if (onDone != null)
                {
                    onDone();
                }
                lock (tasks)
                {
                    T current;
                    if (tasks.TryGetValue(key, out current) && current == task)
                    {
                        tasks.Remove(key);
                    }
                }
            }
        }

        /// <summary>
        /// True while a task runs under the key and has not been cancelled.
        /// </summary>
        public static bool IsReady(string key)
        {
            lock (tasks)
            {
                T task;
                return tasks.TryGetValue(key, out task) && !task.IsCancelled;
            }
        }

        /// <summary>
        /// Cancels the task running under the key; true when there was one to cancel.
        /// </summary>
        public static bool CancelItem(string key)
        {
            lock (tasks)
            {
                T task;
                if (tasks.TryGetValue(key, out task) && !task.IsCancelled)
                {
                    task.IsCancelled = true;
                    return true;
                }
                return false;
            }
        }
    }
}
