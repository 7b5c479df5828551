/*
 * Checks the singleton QueueManager. Jobs queued with QueueItem run on its worker threads, raise
 * OnStarted and then OnCompleted or OnError, and stay on the active list until a handler calls
 * RemoveActive. Every test gets the manager through Queue(), which sets MaxThreads to 1, so jobs
 * run one at a time. Because all tests share the one manager, the collection turns parallel runs
 * off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using welvitec.Upsync;
using Xunit;

namespace Enterprise.Tests.Upsync
{
    /// <summary>
    /// DisableParallelization keeps this collection from running beside any other collection.
    /// </summary>
    [CollectionDefinition("queue", DisableParallelization = true)]
    public class QueueCollection { }

    [Collection("queue")]
    public class JobQueueTests
    {
        /// <summary>
        /// Counts each run; when Failure is set, Run throws after counting, so a failing job still
        /// records its one run.
        /// </summary>
        private class CountingJob : Job
        {
            public Exception Failure;
            public int Runs;

            protected override void Run()
            {
                Runs++;
                if (Failure != null)
                    throw Failure;
            }
        }

        private static QueueManager Queue()
        {
            // MaxThreads is reset to 1 on every call, so each test has a single worker whatever an
            // earlier test left.
            QueueManager queue = QueueManager.GetInstance();
            queue.MaxThreads = 1;
            return queue;
        }

        [Fact]
        public void C11_EveryJobRunsOnceAndRaisesOneEndEvent()
        {
            // With every 1000th job failing, indices 0, 1000, …, 20000 give 21 failures among
            // 20500 jobs.
            const int count = 20500;
            int started = 0, completed = 0, errors = 0;
            CountingJob[] jobs = new CountingJob[count];
            using (CountdownEvent done = new CountdownEvent(count))
            {
                for (int i = 0; i < count; i++)
                {
                    CountingJob job = new CountingJob { Id = i, Name = "job" + i };
                    if (i % 1000 == 0)
                        job.Failure = new Exception("catastrophic failure " + new string('x', 400));
                    job.OnStarted += (s, e) => Interlocked.Increment(ref started);
                    // Each handler removes its job from the active list itself, and done counts
                    // down once per job, whichever end event fires.
                    job.OnCompleted += (s, e) => { Interlocked.Increment(ref completed); Queue().RemoveActive(e.Job); done.Signal(); };
                    // The state must already be Error when OnError is raised.
                    job.OnError += (s, e) => { Assert.Equal(QueueJobState.Error, e.State); Interlocked.Increment(ref errors); Queue().RemoveActive(e.Job); done.Signal(); };
                    jobs[i] = job;
                }
                foreach (CountingJob job in jobs)
                    Queue().QueueItem(job);
                // The two-minute bound keeps a lost job from hanging the run; the message shows
                // how many jobs never ended.
                Assert.True(done.Wait(TimeSpan.FromMinutes(2)), "jobs left: " + done.CurrentCount);
            }
            Assert.Equal(count, started);
            Assert.Equal(21, errors);
            Assert.Equal(count - 21, completed);
            // No job ran twice or was skipped.
            Assert.All(jobs, j => Assert.Equal(1, j.Runs));
            // Error keeps the start of the message, cut to 300 characters.
            Assert.Equal(300, jobs[0].Error.Length);
            Assert.StartsWith("catastrophic failure", jobs[0].Error);
            Assert.Null(jobs[1].Error);
        }

        [Fact]
        public void U9_JobsRunInQueueOrderOnBackgroundWorkersAndAQueuedJobIsQueuedOnce()
        {
            List<string> ran = new List<string>();
            List<Thread> threads = new List<Thread>();
            using (ManualResetEventSlim release = new ManualResetEventSlim())
            using (CountdownEvent done = new CountdownEvent(5))
            {
                // Handlers run on worker threads, so the names and threads are recorded under a
                // lock in start order.
                EventHandler<QueueJobEventArgs> started = (s, e) => { lock (ran) { ran.Add(e.Job.Name); threads.Add(Thread.CurrentThread); } };
                EventHandler<QueueJobEventArgs> ended = (s, e) => { Queue().RemoveActive(e.Job); done.Signal(); };
                CountingJob blocking = new CountingJob { Name = "first" };
                // The first job holds the single worker in its start handler, so a, b and c are
                // all queued before any of them runs.
                blocking.OnStarted += (s, e) => release.Wait(TimeSpan.FromSeconds(30));
                CountingJob[] jobs = { blocking, new CountingJob { Name = "a" }, new CountingJob { Name = "b" }, new CountingJob { Name = "c" } };
                foreach (CountingJob job in jobs)
                {
                    job.OnStarted += started;
                    job.OnCompleted += ended;
                }
                foreach (CountingJob job in jobs)
                    Queue().QueueItem(job);
                // b is queued again while it is still waiting in the queue; this second entry is
                // expected to be ignored.
                Queue().QueueItem(jobs[2]);
                release.Set();
                // The countdown is five but only four jobs exist here, so the wait must time out;
                // a fifth end would mean b ran twice.
                Assert.False(done.Wait(TimeSpan.FromSeconds(3)), "a job queued twice ran twice");

                // off the active list, the same job can run again
                Queue().QueueItem(jobs[2]);
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            }
            Assert.Equal(new[] { "first", "a", "b", "c", "b" }, ran);
            // The workers are background threads, so they don't keep the process alive.
            Assert.All(threads, t => Assert.True(t.IsBackground));
            // With MaxThreads at 1, every job ran on the same worker.
            Assert.True(threads.Distinct().Count() <= Queue().MaxThreads);
        }

        [Fact]
        public void U9_AJobQueuedAfterClearQueueRuns()
        {
            using (CountdownEvent done = new CountdownEvent(1))
            {
                CountingJob before = new CountingJob { Name = "before the clear" };
                before.OnCompleted += (s, e) => Queue().RemoveActive(e.Job);
                Queue().QueueItem(before);
                // By the time ClearQueue(true) returns, the job queued before it has run once, as
                // the next assert checks.
                Queue().ClearQueue(true);
                Assert.Equal(1, before.Runs);

                CountingJob after = new CountingJob { Name = "after the clear" };
                after.OnCompleted += (s, e) => { Queue().RemoveActive(e.Job); done.Signal(); };
                // The queue still accepts and runs jobs after being cleared.
                Queue().QueueItem(after);
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "the job queued after ClearQueue did not run");
            }
        }

        [Fact]
        public void U9_AJobQueuedAgainWhileStillActiveLeavesTheWorkerRunning()
        {
            // Clearing first means this test starts with no queued jobs.
            Queue().ClearQueue(true);
            using (ManualResetEventSlim ran = new ManualResetEventSlim())
            using (CountdownEvent done = new CountdownEvent(1))
            {
                CountingJob active = new CountingJob { Name = "still active" };
                // This handler doesn't call RemoveActive, so the job stays active after it runs.
                active.OnCompleted += (s, e) => ran.Set();
                Queue().QueueItem(active);
                Assert.True(ran.Wait(TimeSpan.FromSeconds(30)));

                // Queuing the still-active job again must neither run it nor stop the worker; the
                // next job has to run.
                Queue().QueueItem(active);
                CountingJob next = new CountingJob { Name = "next" };
                next.OnCompleted += (s, e) => { Queue().RemoveActive(e.Job); done.Signal(); };
                Queue().QueueItem(next);
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "the job queued after an active one did not run");
                Assert.Equal(1, active.Runs);
                // Takes the job off the active list so it doesn't stay there for later tests.
                Queue().RemoveActive(active);
            }
        }

        [Fact]
        public void C11_AHandlerThatThrowsDoesNotStopTheWorker()
        {
            using (CountdownEvent done = new CountdownEvent(2))
            {
                CountingJob first = new CountingJob { Name = "throwing handler" };
                // The start handler throws, yet the job must still run and complete.
                first.OnStarted += (s, e) => throw new InvalidOperationException("handler");
                // Signal comes before the throw, so this job is counted despite the exception.
                first.OnCompleted += (s, e) => { Queue().RemoveActive(e.Job); done.Signal(); throw new InvalidOperationException("handler"); };
                CountingJob second = new CountingJob { Name = "after" };
                second.OnCompleted += (s, e) => { Queue().RemoveActive(e.Job); done.Signal(); };
                Queue().QueueItem(first);
                Queue().QueueItem(second);
                // Both jobs ending shows the worker kept going after the handler exceptions.
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
                Assert.Equal(1, first.Runs);
                Assert.Equal(1, second.Runs);
            }
        }
    }
}
