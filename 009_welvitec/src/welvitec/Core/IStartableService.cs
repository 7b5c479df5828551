using System;

namespace welvitec.Core
{
    /// <summary>
    /// Describes a named service.
    /// </summary>
    public interface IService : IDisposable
    {
        /// <summary>
        /// The name of this service.
        /// </summary>
        string Name { get; }
    }

    /// <summary>
    /// Describes a service that can be started and stopped.
    /// </summary>
    public interface IStartableService : IService, IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether the service is active or not.
        /// </summary>
        bool Active { get; }

        /// <summary>
        /// Starts the service.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops the service.
        /// </summary>
        void Stop();

        /// <summary>
        /// Occurs when the service has been started.
        /// </summary>
        event EventHandler<EventArgs> Started;

        /// <summary>
        /// Occurs when the service has been stopped.
        /// </summary>
        event EventHandler<EventArgs> Stopped;
    }
}
