using System;
using System.Threading;
using welvitec.Core;
using welvitec.Core.Diagnostics;

namespace welvitec.ECOPlatform.DataDictionary
{
    /// <summary>
    /// Base abstract class that defines basic thread safe locking and releasing capabilities.
    /// </summary>
    public abstract class DataDictionaryBaseLock : Disposable
    {
        /// <summary>
        /// The synchronization context.
        /// </summary>
        private readonly ReaderWriterLockSlim _syncLock;

        /// <summary>
        /// Default class constructor.
        /// </summary>
        protected DataDictionaryBaseLock()
        {
            // Recursion is allowed so a thread already holding this lock can enter it again, for
            // example when a GetValue override calls another locked member. Every enter must still
            // be matched by its own exit. Taking the write lock while holding only a plain read
            // lock still throws, so a read followed by a write must start from the upgradeable
            // lock.
            _syncLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        }

        /// <summary>
        /// Method to dispose an instance of this class.
        /// </summary>
        /// <param name="disposing">A given value indicating whether the call is made while the object is explicitly disposed, that is managed, or implicitly.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The lock is disposed only on an explicit Dispose. On the finalizer path, when
                // disposing is false, other managed objects must not be touched.
                _syncLock.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Method to trace diagnostic information.
        /// </summary>
        /// <param name="sourceName">The source name</param>
        public void TraceDiagnosticInfo(String sourceName)
        {
            // Only counters that are non-zero and flags that are true are added to the text. An
            // idle lock produces an empty string and nothing is traced. For example, a thread
            // holding one read lock logs " IsReadLockHeld=True RecursiveReadCount=1". The
            // Is...Held and Recursive... values describe the calling thread only.
            String diagnosticStr = String.Empty;
            if (_syncLock.CurrentReadCount > 0)
                diagnosticStr += " CurrentReadCount=" + _syncLock.CurrentReadCount;
            if (_syncLock.IsReadLockHeld)
                diagnosticStr += " IsReadLockHeld=" + _syncLock.IsReadLockHeld;
            if (_syncLock.IsUpgradeableReadLockHeld)
                diagnosticStr += " IsUpgradeableReadLockHeld=" + _syncLock.IsUpgradeableReadLockHeld;
            if (_syncLock.IsWriteLockHeld)
                diagnosticStr += " IsWriteLockHeld=" + _syncLock.IsWriteLockHeld;
            if (_syncLock.RecursiveReadCount > 0)
                diagnosticStr += " RecursiveReadCount=" + _syncLock.RecursiveReadCount;
            if (_syncLock.RecursiveUpgradeCount > 0)
                diagnosticStr += " RecursiveUpgradeCount=" + _syncLock.RecursiveUpgradeCount;
            if (_syncLock.RecursiveWriteCount > 0)
                diagnosticStr += " RecursiveWriteCount=" + _syncLock.RecursiveWriteCount;
            if (_syncLock.WaitingReadCount > 0)
                diagnosticStr += " WaitingReadCount=" + _syncLock.WaitingReadCount;
            if (_syncLock.WaitingUpgradeCount > 0)
                diagnosticStr += " WaitingUpgradeCount=" + _syncLock.WaitingUpgradeCount;
            if (_syncLock.WaitingWriteCount > 0)
                diagnosticStr += " WaitingWriteCount=" + _syncLock.WaitingWriteCount;

            // Tracing is skipped when no counter or flag was set.
            if (diagnosticStr.Length > 0)
                Tracer.TraceMessage(sourceName + ":" + diagnosticStr, EntryType.Instrumentation);
        }

        /// <summary>
        /// Method that locks the source for exclusive read.
        /// </summary>
        internal void EnterUpgradeableReadLock()
        {
            // The disposed check comes first so that use after disposal fails through this object
            // rather than inside the disposed lock.
            RaiseObjectDisposedExceptionIfNecessary();
            _syncLock.EnterUpgradeableReadLock();
        }

        /// <summary>
        /// Method that releases the exclusive read lock.
        /// </summary>
        internal void ExitUpgradeableReadLock()
        {
            RaiseObjectDisposedExceptionIfNecessary();
            _syncLock.ExitUpgradeableReadLock();
        }

        /// <summary>
        /// Method to execute an action within a thread safe upgradable read lock/release context.
        /// </summary>
        /// <param name="action">The given action to execute. Must not be null.</param>
        internal void ExecUpgradeableRead(Action action)
        {
            RaiseObjectDisposedExceptionIfNecessary();

            if (action == null)
                throw new ArgumentNullException("Action");

            // The lock is taken before the try inside ExecAction. If entering fails, the finally
            // block never runs, so it never exits a lock this thread does not hold.
            _syncLock.EnterUpgradeableReadLock();
            ExecAction(action, _syncLock.ExitUpgradeableReadLock);
        }

        /// <summary>
        /// Method to execute a method within a thread safe upgradable read lock/release context.
        /// </summary>
        /// <typeparam name="T">The method return type.</typeparam>
        /// <param name="func">The given method to execute. Must not be null.</param>
        /// <returns>Returns the value returned by the method executed.</returns>
        internal T ExecUpgradeableRead<T>(Func<T> func)
        {
            RaiseObjectDisposedExceptionIfNecessary();

            if (func == null)
                throw new ArgumentNullException("Func");

            _syncLock.EnterUpgradeableReadLock();
            return ExecFunc(func, _syncLock.ExitUpgradeableReadLock);
        }

        /// <summary>
        /// Method that locks the source for read.
        /// </summary>
        internal void EnterReadLock()
        {
            RaiseObjectDisposedExceptionIfNecessary();
            _syncLock.EnterReadLock();
        }

        /// <summary>
        /// Method that releases the read lock.
        /// </summary>
        internal void ExitReadLock()
        {
            RaiseObjectDisposedExceptionIfNecessary();
            _syncLock.ExitReadLock();
        }

        /// <summary>
        /// Method to execute an action within a thread safe read lock/release context.
        /// </summary>
        /// <param name="action">The given action to execute. Must not be null.</param>
        internal void ExecRead(Action action)
        {
            RaiseObjectDisposedExceptionIfNecessary();

            if (action == null)
                throw new ArgumentNullException("Action");

            _syncLock.EnterReadLock();
            ExecAction(action, _syncLock.ExitReadLock);
        }

        /// <summary>
        /// Method to execute a method within a thread safe read lock/release context.
        /// </summary>
        /// <typeparam name="T">The method return type.</typeparam>
        /// <param name="func">The given method to execute. Must not be null.</param>
        /// <returns>Returns the value returned by the method executed.</returns>
        internal T ExecRead<T>(Func<T> func)
        {
            RaiseObjectDisposedExceptionIfNecessary();

            if (func == null)
                throw new ArgumentNullException("Func");

            _syncLock.EnterReadLock();
            return ExecFunc(func, _syncLock.ExitReadLock);
        }

        /// <summary>
        /// Method that locks the source for write.
        /// </summary>
        internal void EnterWriteLock()
        {
            RaiseObjectDisposedExceptionIfNecessary();
            _syncLock.EnterWriteLock();
        }

        /// <summary>
        /// Method that releases the write lock.
        /// </summary>
        internal void ExitWriteLock()
        {
            RaiseObjectDisposedExceptionIfNecessary();
            _syncLock.ExitWriteLock();
        }

        /// <summary>
        /// Method to execute an action within a thread safe write lock/release context.
        /// </summary>
        /// <param name="action">The given action to execute. Must not be null.</param>
        internal void ExecWrite(Action action)
        {
            RaiseObjectDisposedExceptionIfNecessary();

            if (action == null)
                throw new ArgumentNullException("Action");

            _syncLock.EnterWriteLock();
            ExecAction(action, _syncLock.ExitWriteLock);
        }

        /// <summary>
        /// Method to execute a method within a thread safe write lock/release context.
        /// </summary>
        /// <typeparam name="T">The method return type.</typeparam>
        /// <param name="func">The given method to execute. Must not be null.</param>
        /// <returns>Returns the value returned by the method executed.</returns>
        internal T ExecWrite<T>(Func<T> func)
        {
            RaiseObjectDisposedExceptionIfNecessary();

            if (func == null)
                throw new ArgumentNullException("Func");

            _syncLock.EnterWriteLock();
            return ExecFunc(func, _syncLock.ExitWriteLock);
        }

        /// <summary>
        /// Method to execute an action within a given context.
        /// </summary>
        /// <param name="execAction">The action to execute.</param>
        /// <param name="commitAction">The action to commit at the end of the execution.</param>
        private void ExecAction(Action execAction, Action commitAction)
        {
            try
            {
                execAction();
            }
            finally
            {
                // The lock is released in a finally block, so an exception thrown by the action
                // still frees the lock and then reaches the caller unchanged.
                commitAction();
            }
        }

        /// <summary>
        /// Method to execute a method within a given context.
        /// </summary>
        /// <typeparam name="T">The method return type.</typeparam>
        /// <param name="execFunc">The func to execute.</param>
        /// <param name="commitAction">The action to commit at the end of the execution.</param>
        /// <returns>Returns the value returned by the method executed.</returns>
        private T ExecFunc<T>(Func<T> execFunc, Action commitAction)
        {
            try
            {
                return execFunc();
            }
            finally
            {
                // The lock is released after the return value has been computed, so the result is
                // produced entirely under the lock even if the function throws.
                commitAction();
            }
        }
    }
}
