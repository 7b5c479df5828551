using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NLog;

namespace welvitec.Upsync
{
    /// <summary>
    /// This is a syingleton that manages the queueing up and execution of jobs. Jobs are queued up and executed in a thread. You can designate
    /// the maximum number of threads the queue will use to manage itself.
    /// </summary>
    public class QueueManager : IDisposable
    {
        #region lists
        /// <summary>
        /// Queue list of the actual queue, guarded by the lock object. This is a first-in-first-out list of jobs
        /// </summary>
        private static Queue<Job>_jobQ = new Queue<Job>();

        /// <summary>
        /// list of active jobs that are currently being executed and haven't finished their tasks yet.
        /// </summary>
        private static List<Job> _activeList = new List<Job>();
        #endregion

        /// <summary>
        /// Standard NLog instance
        /// </summary>
        private static Logger _logger = LogManager.GetLogger("QueueManager");

        /// <summary>
        /// Singleton QueueManager instance
        /// </summary>
        static QueueManager _instance = null;

        /// <summary>
        /// Lock object guarding instance creation and the queue lists
        /// </summary>
        static readonly object _locker = new object();

        /// <summary>
        /// Array of running threads managing the actual queue manging
        /// </summary>
        private static Thread[] _workers = null;

        /// <summary>
        /// Maximum number of threads the queue will use to manage jobs
        /// </summary>
        private static int _maxThreads = 2;

        /// <summary>
        /// Maximum number of threads the queue will use to manage jobs. This must be set before the first job is queued to take effect.
        /// </summary>
        public int MaxThreads
        {
            get { return _maxThreads; }
            set { _logger.Debug("set_MaxThreads: {0}", value); _maxThreads = value; }
        }

        /// <summary>
        /// Gets the single instance of the queueManager, creating it on first use
        /// </summary>
        /// <returns>the QueueManager</returns>
        public static QueueManager GetInstance()
        {
            lock (_locker)
            {
                if (_instance == null)
                {
                    _instance = new QueueManager();
                }
            }
            return _instance;
        }

        /// <summary>
        /// Starts up the managing threads for the queue, this is called by the QueueItem method.
        /// </summary>
        private static void InitThreads()
        {
            if (_workers == null)
            {
                _workers = new Thread[_maxThreads];

                for (int i = 0; i < _maxThreads; i++)
                {
                    _workers[i] = new Thread(ExecuteJob);
                    _workers[i].IsBackground = true;
                    _workers[i].Name = i.ToString();
                    _workers[i].Start();
                }
            }
        }

        /// <summary>
        /// This is the main background thread method that will match up with a job and execute the job's job method
        /// </summary>
        private static void ExecuteJob()
        {
            // A loop instead of a tail call, so the stack does not grow by one frame per job.
            while (true)
            {
            Job job = null;

            lock (_locker)
            {
                while (_jobQ.Count.Equals(0))
                {
                    Thread.Sleep(300);
                    Monitor.Wait(_locker);
                }

                if (_jobQ.Count > 0)
                {
                    job = _jobQ.Dequeue();
                    if ((job == null) || _activeList.Contains(job))
                    {
                        // A job that is still active is dropped and the worker goes on with the
                        // next one; only a null job ends it.
                        if (_activeList.Contains(job))
                        {
                          _logger.Debug("active list contained job {0}", job.Name);
                          continue;
                        }
                        return;
                    }
                    else
                    {
                        _activeList.Add(job);
                    }
                }
            }

            // end execution if a null job was queued
            if (job == null)
                return;

            // execution outside of lock area
            job.Execute();

            _logger.Debug("queue count:{0}; active count:{1}", _jobQ.Count, _activeList.Count);

            // continue on with next job.
            }
        }

        /// <summary>
        /// Removes the passed in job from the active list, this is usually called from a management class and not need for general use
        /// </summary>
        /// <param name="job"></param>
        public void RemoveActive(Job job)
        {
            lock (_locker)
            {
                _activeList.Remove(job);
            }
        }
        
        /// <summary>
        /// Adds to a job to the queue. If the passed job to the function has already been queued (job is already in the queue), it will not induplicate the same job.
        /// If you pass in a null job to this method, one managing thread ends. To stop all managing threads, you can call ClearQueue() before shutting your application down.
        /// </summary>
        /// <param name="job">Job to execute</param>
        public void QueueItem(Job job)
        {
            InitThreads();

            lock (_locker)
            {
                bool found = _jobQ.Contains(job);

                if (!found || job == null)
                {
                    if (job != null)
                        _logger.Debug("adding {0} to queue", job.Id);
                    _jobQ.Enqueue(job);
                    Monitor.Pulse(_locker);
                }
            }
        }

        /// <summary>
        /// This will stop the managing threads once the previously queued jobs are executed
        /// </summary>
        /// <param name="wait">True if we want to halt operation on the calling thread until all queued jobs are finished executing, otherwise false which will allow the calling thread to return immediately</param>
        public void ClearQueue(Boolean wait)
        {
            if (_workers == null)
                return;

            lock (_locker)
            {
                foreach (Thread worker in _workers)
                    QueueItem(null);
            }

            if (wait)
                foreach (Thread worker in _workers)
                    worker.Join();
            _workers = null;
        }

        /// <summary>
        /// Aborts all of the managing queue threads immediately
        /// </summary>
        public void Dispose()
        {
            if (_workers == null)
                return;

            foreach (Thread worker in _workers)
                worker.Abort();
        }
    }
}
