/*
 * Tests TaskManager<Task>, which runs work under a string key. The assertions expect DoWork to
 * have run the work, any error handler and the done handler by the time it returns. While the work
 * runs, IsReady is true for its key. CancelItem returns true and turns IsReady false. Once the
 * work ends the key is no longer known.
 */
using System;
using Telerik.Oslo.MigrationTool.Common.SynchronizationManager;
using Xunit;

namespace Tests
{
    public class TaskManagerTests
    {
        [Fact]
        public void IsReadyWhileTheTaskRunsUntilItIsCancelled()
        {
            // A fresh key keeps this test clear of other tests using the static manager, such as
            // the "Loading" key.
            string key = Guid.NewGuid().ToString();
            // Each flag starts opposite to its expected value, so every assertion proves the
            // handler really set it.
            bool readyBefore = false, readyAfterCancel = true, cancelled = false, done = false;

            TaskManager<Task>.DoWork(key, new Task { Value = string.Empty }, delegate
            {
                readyBefore = TaskManager<Task>.IsReady(key);
                cancelled = TaskManager<Task>.CancelItem(key);
                readyAfterCancel = TaskManager<Task>.IsReady(key);
            }, exception => { throw exception; }, () => done = true);

            Assert.True(readyBefore);
            Assert.True(cancelled);
            Assert.False(readyAfterCancel);
            Assert.True(done);
            Assert.False(TaskManager<Task>.IsReady(key));
            // After the task ends the key is unknown, so a late cancel returns false.
            Assert.False(TaskManager<Task>.CancelItem(key));
        }

        [Fact]
        public void HandsTheWorkExceptionToOnErrorThenCallsOnDone()
        {
            string calls = string.Empty;

            TaskManager<Task>.DoWork("Failing", new Task(), () => { throw new InvalidOperationException("broken"); },
                exception => calls += exception.Message + ";", () => calls += "done");

            // The work's exception goes to the error handler first, and the done handler still
            // runs afterwards.
            Assert.Equal("broken;done", calls);
        }
    }
}
