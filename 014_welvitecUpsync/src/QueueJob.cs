using System;
using NLog;

namespace welvitec.Upsync
{
    /// <summary>
    /// Enum to represent the particular job state
    /// </summary>
    public enum QueueJobState
    {
        /// <summary>
        /// Started is zero, so a new QueueJobEventArgs reports Started until State is assigned.
        /// </summary>
        Started = 0,
        Completed = 1,
        Error = 2
    }

    /// <summary>
    /// Event arguments for passing data between jobs and other objects
    /// </summary>
    public class QueueJobEventArgs : EventArgs
    {
        public Job Job;
        public QueueJobState State;
    }
}
