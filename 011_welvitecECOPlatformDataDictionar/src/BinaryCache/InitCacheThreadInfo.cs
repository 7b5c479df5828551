/*
 * Bundles what one cache-initialization thread needs into a single object (the cache item, the
 * path and load delegates, and a wait handle), so all of it fits the single object argument of a
 * ParameterizedThreadStart method.
 */
using System;
using System.Threading;

namespace welvitec.ECOPlatform.DataDictionary.BinaryCache
{
    internal sealed class InitCacheThreadInfo<TTypeToLoad>
    {
        /// <summary>
        /// Every argument except loadCollection must be non-null, or ArgumentNullException is
        /// thrown before any property is set; loadCollection alone may stay null.
        /// </summary>
        internal InitCacheThreadInfo(object cacheItem, MethodGetPath getPath, MethodLoadObject<TTypeToLoad> loadObject, MethodLoadCollection<TTypeToLoad> loadCollection, EventWaitHandle resetEvent)
        {
            if (cacheItem == null)
            {
                throw new ArgumentNullException("CacheItem");
            }
            if (getPath == null)
            {
                throw new ArgumentNullException("GetPath");
            }
            if (loadObject == null)
            {
                throw new ArgumentNullException("GetJSON");
            }
            if (resetEvent == null)
            {
                throw new ArgumentNullException("ResetEvent");
            }
            CacheItem = cacheItem;
            GetPath = getPath;
            LoadObject = loadObject;
            LoadCollection = loadCollection;
            ResetEvent = resetEvent;
        }

        internal object CacheItem { get; private set; }

        internal MethodGetPath GetPath { get; private set; }

        internal MethodLoadObject<TTypeToLoad> LoadObject { get; private set; }

        [Obsolete("Let this live till we simplify the cache reading")]
        internal MethodLoadCollection<TTypeToLoad> LoadCollection { get; private set; }

        internal EventWaitHandle ResetEvent { get; private set; }
    }
}
