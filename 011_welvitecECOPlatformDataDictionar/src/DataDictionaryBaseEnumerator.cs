/*
 * Wraps an enumerator so that the shared data-dictionary lock is held in read mode for the whole
 * iteration. The read lock is taken when the struct is constructed and released in Dispose, so
 * every instance must be disposed exactly once, as foreach does.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace welvitec.ECOPlatform.DataDictionary
{
    /// <summary>Helper structure for lock/unlock</summary>
    /// <typeparam name="T"></typeparam>
    public struct DataDictionaryBaseEnumerator<T> : IEnumerator<T>
    {
        private IEnumerator<T> _enumerator;
        private readonly DataDictionaryBaseLock _syncLock;

        internal DataDictionaryBaseEnumerator(IEnumerator<T> enumerator, DataDictionaryBaseLock syncLock)
        {
            _enumerator = enumerator;
            _syncLock = syncLock;
            _syncLock.EnterReadLock();
        }

        public T Current
        {
            get { return _enumerator.Current; }
        }

        public void Dispose()
        {
            // The read lock is released before the inner enumerator is disposed.
            _syncLock.ExitReadLock();
            _enumerator.Dispose();
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            return _enumerator.MoveNext();
        }

        public void Reset()
        {
            _enumerator.Reset();
        }
    }
}
