/*
 * Task scheduler that runs each queued task on its own new background thread rather than the
 * thread pool, and runs inline requests directly on the caller's thread.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dorlevel.Framework.Service
{
    internal class NServiceScheduler : TaskScheduler
    {
        protected override IEnumerable<Task> GetScheduledTasks()
        {
            // No tasks are kept in a queue, so an empty list is reported.
            return System.Linq.Enumerable.Empty<Task>();
        }

        protected override void QueueTask(Task task)
        {
            var worker = new System.Threading.Thread(() => TryExecuteTask(task));
            // Background threads do not keep the process alive once foreground threads end.
            worker.IsBackground = true;
            worker.Start();
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return TryExecuteTask(task);
        }
    }
}
