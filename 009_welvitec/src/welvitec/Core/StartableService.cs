using System;
using JetBrains.Annotations;

namespace welvitec.Core
{
    /// <summary>
    /// Base class for services.
    /// </summary>
    public class StartableService : Service, IStartableService
    {
        #region Fields
        /// <summary>
        /// Holds a value indication whether the service is active or not.
        /// </summary>
        private bool _active = false;

        /// <summary>
        /// This event is raised after the service has been started.
        /// </summary>
        private EventHandler<EventArgs> _startedEvent;

        /// <summary>
        /// This event is raised after the service has been stopped.
        /// </summary>
        private EventHandler<EventArgs> _stoppedEvent;
        #endregion

        #region IService Members
        /// <summary>
        /// The name of this service.
        /// </summary>
        public override string Name
        {
            get
            {
                // Without an override of ToString, the name is the full type name.
                return this.ToString();
            }
        }
        #endregion

        #region IStartableService Members
        /// <summary>
        /// Gets a value indicating whether the service is active or not.
        /// </summary>
        public bool Active
        {
            get
            {
                lock (_lockObject)
                {
                    return _active;
                }
            }
        }

        /// <summary>
        /// Starts the service.
        /// </summary>
        public void Start()
        {
            // Unlocked check first avoids taking the lock when already active; the second check
            // under the lock stops two callers both running OnStart.
            if (!_active)
            {
                lock (_lockObject)
                {
                    // Throws on a disposed service even if another thread is starting it.
                    this.RaiseObjectDisposedExceptionIfNecessary();

                    if (!_active)
                    {
                        _active = this.OnStart();
                    }
                }

                // OnStarted and the Started event run outside the lock, so handlers may call Stop
                // without deadlocking; concurrent Start calls can both raise the event.
                if (_active)
                {
                    this.OnStarted();
                    if (_startedEvent != null)
                        _startedEvent(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Stops the service.
        /// </summary>
        public void Stop()
        {
            // Stop on a disposed service does nothing instead of throwing, which lets Dispose call
            // it safely.
            if (this._active && !Disposed)
            {
                lock (_lockObject)
                {
                    if (this._active && !this.Disposed)
                    {
                        // A failed OnStop leaves the service active, and no Stopped event is
                        // raised.
                        this._active = !this.OnStop();
                    }
                }

                if (!this._active)
                {
                    this.OnStopped();
                    if (_stoppedEvent != null)
                        _stoppedEvent(this, EventArgs.Empty);
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Occurs when the service has been started.
        /// </summary>
        public event EventHandler<EventArgs> Started
        {
            add
            {
                // Subscriptions are not locked, so adding and removing handlers from several
                // threads can race.
                _startedEvent += value;
            }
            remove
            {
                _startedEvent -= value;
            }
        }

        /// <summary>
        /// Occurs when the service has been stopped.
        /// </summary>
        public event EventHandler<EventArgs> Stopped
        {
            add
            {
                _stoppedEvent += value;
            }
            remove
            {
                _stoppedEvent -= value;
            }
        }
        #endregion

        #region lockObject
        /// <summary>
        /// Field initializers run before the base constructor, so the lock exists before any member
        /// can be called.
        /// </summary>
        private Object _lockObject = new Object();
        #endregion

        #region Methods (virtual)
        /// <summary>
        /// Performs the actual process of starting the service.
        /// </summary>
        /// <returns>True if the service is active, otherwise False indicating that the start operation failed.</returns>
        protected virtual bool OnStart() { return true; }

        /// <summary>
        /// Performs post start actions after the service has started.
        /// </summary>
        protected virtual void OnStarted() { }

        /// <summary>
        /// Performs the actual process of stopping the service.
        /// </summary>
        /// <returns>True if the service has been stopped, otherwise false indicating that the stop operation failed.</returns>
        protected virtual bool OnStop() { return true; }

        /// <summary>
        /// Performs post stop actions after the service has stopped.
        /// </summary>
        protected virtual void OnStopped() { }

        /// <summary>
        /// When overridden, releases all resources used by the object.
        /// </summary>
        /// <param name="disposing">True when the object is in the process of being disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // Stop must run before base disposal, since Stop skips its work once Disposed is true.
            if (disposing)
                this.Stop();

            base.Dispose(disposing);
        }

        #endregion
    }
}
