using System;
using System.Threading;
using welvitec.Core.Diagnostics;

namespace welvitec.Core
{
    /// <summary>
    /// Base class for objects that own resources and release them once.
    /// </summary>
    public abstract class Disposable : IDisposable
    {
        #region Fields
        /// <summary>
        /// 0 before disposal, 1 while Dispose(true) runs; a re-entrant or concurrent call returns at once.
        /// </summary>
        private int _disposing;

        private volatile bool _disposed;
        #endregion

        #region Constructors
        protected Disposable()
        {
        }

        ~Disposable()
        {
            try
            {
                this.Dispose(false);
            }
            catch (Exception e)
            {
                // An exception that escapes a finalizer ends the process.
                Tracer.TraceException(e, EntryType.Error);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets a value indicating whether the object has been disposed. It turns true only after Dispose(true) returns.
        /// </summary>
        public bool Disposed
        {
            get { return _disposed; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Releases all resources used by the object.
        /// </summary>
        public void Dispose()
        {
            if (_disposed || Interlocked.CompareExchange(ref _disposing, 1, 0) != 0)
                return;

            try
            {
                this.Dispose(true);
                _disposed = true;
                GC.SuppressFinalize(this);
            }
            finally
            {
                if (!_disposed)
                    _disposing = 0;
            }
        }

        /// <summary>
        /// When overridden, releases all resources used by the object.
        /// </summary>
        /// <param name="disposing">True when called from Dispose, false when called from the finalizer.</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Throws an ObjectDisposedException when the object has been disposed.
        /// </summary>
        protected void RaiseObjectDisposedExceptionIfNecessary()
        {
            if (_disposed)
                throw new ObjectDisposedException(this.GetType().FullName);
        }
        #endregion
    }

    /// <summary>
    /// Base class for named services.
    /// </summary>
    public abstract class Service : Disposable, IService
    {
        /// <summary>
        /// The name of this service.
        /// </summary>
        public abstract string Name { get; }
    }
}
