// Host stand-in: the phone's UI thread. Work posted to it runs one item at a time, in order, and
// what it starts continues on it (it is both the scheduler and the synchronization context of that
// work), as on a phone. An error that escapes a posted item is reported, and the thread goes on.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PhoneHost
{
    public class MainThread : TaskScheduler, IDisposable
    {
        readonly Queue<Task> queue = new Queue<Task>();
        readonly Action<Exception> onError;
        readonly Thread thread;
        bool stopped;

        public MainThread(Action<Exception> onError)
        {
            this.onError = onError;
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public override int MaximumConcurrencyLevel => 1;

        /// <summary>
        /// Runs the work on the main thread and waits for its result.
        /// </summary>
        public T Invoke<T>(Func<T> work)
        {
            if (IsCurrent)
                return work();
            return Task.Factory.StartNew(work, CancellationToken.None, TaskCreationOptions.None, this).GetAwaiter().GetResult();
        }

        public void Invoke(Action work) => Invoke(() => { work(); return true; });

        public void Post(Action work)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    onError(ex);
                }
            }, CancellationToken.None, TaskCreationOptions.None, this);
        }

        /// <summary>
        /// Work still waiting is dropped, as when the phone closes the app.
        /// </summary>
        public void Dispose()
        {
            lock (queue)
            {
                stopped = true;
                queue.Clear();
                Monitor.Pulse(queue);
            }
        }

        protected override void QueueTask(Task task)
        {
            lock (queue)
            {
                if (stopped)
                    return;
                queue.Enqueue(task);
                Monitor.Pulse(queue);
            }
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => IsCurrent && TryExecuteTask(task);

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            lock (queue)
                return queue.ToArray();
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext(this));
            while (true)
            {
                Task task;
                lock (queue)
                {
                    while (queue.Count == 0 && !stopped)
                        Monitor.Wait(queue);
                    if (stopped)
                        return;
                    task = queue.Dequeue();
                }
                TryExecuteTask(task);
            }
        }
    }
}
