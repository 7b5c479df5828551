using System;
using System.Threading;
using NLog;

namespace welvitec.Upsync
{
    /// <summary>
    /// A unit of work that the QueueManager runs on one of its worker threads.
    /// </summary>
    public abstract class Job
    {
        /// <summary>
        /// Error texts are stored in Users.LastSyncErrorEX, a varchar(300).
        /// </summary>
        private const int MaxErrorLength = 300;

        private static Logger _logger = LogManager.GetLogger("Job");

        public int Id { get; set; }
        public string Name { get; set; }
        public object[] Args { get; set; }
        public string Error { get; protected set; }

        public event EventHandler<QueueJobEventArgs> OnStarted;
        public event EventHandler<QueueJobEventArgs> OnCompleted;
        public event EventHandler<QueueJobEventArgs> OnError;

        /// <summary>
        /// Runs the job: raises OnStarted, then exactly one of OnCompleted and OnError. It never throws.
        /// </summary>
        public void Execute()
        {
            Raise(OnStarted, QueueJobState.Started);
            try
            {
                Run();
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                string message = e.Message ?? "";
                Error = message.Length > MaxErrorLength ? message.Substring(0, MaxErrorLength) : message;
                Raise(OnError, QueueJobState.Error);
                return;
            }
            Raise(OnCompleted, QueueJobState.Completed);
        }

        /// <summary>
        /// The work of the job.
        /// </summary>
        protected abstract void Run();

        private void Raise(EventHandler<QueueJobEventArgs> handler, QueueJobState state)
        {
            if (handler == null)
                return;
            try
            {
                handler(this, new QueueJobEventArgs { Job = this, State = state });
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                _logger.Error(e, "handler of {0} {1} failed", Name, state);
            }
        }
    }
}
