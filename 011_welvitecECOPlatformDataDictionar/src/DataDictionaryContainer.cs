/*
 * Holds the global data-dictionary state: the external settings set by GlobalInit and a lazily
 * created storage singleton. GlobalInit must run before Instance is first read, or creation
 * throws. Storage upgrades are allowed only while no instance exists yet.
 */
using System;
using welvitec.Core.Common;
using welvitec.ECOPlatform.DataDictionary.BinaryCache;
using welvitec.ECOPlatform.DataDictionary.ContactSource;
using welvitec.ECOPlatform.DataDictionary.Exchange;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;

namespace welvitec.ECOPlatform.DataDictionary
{
    /// <summary>
    /// DataDictionary General Container
    /// </summary>
    public static class DataDictionaryContainer
    {
        private static readonly object _initDataLockObject = new object();
        private static IDataDictionaryExternalData _eData = null;
        /// <summary>
        /// Throws instead of returning null when GlobalInit has not been called.
        /// </summary>
        internal static IDataDictionaryExternalData eData
        {
            get
            {
                if (_eData == null)
                    throw new NullReferenceException("DataDictionary ExternalData wasn't initialized");

                return _eData;
            }
        }

        /// <summary>
        /// Update dictionary storage to the last version
        /// </summary>
        public static void UpdateStorageToActualVersion()
        {
            // Upgrading is refused once the singleton exists; the upgrade itself runs outside the
            // lock.
            lock (_instanceLockObject)
            {
                if (_instance != null)
                    throw new Exception("Can't update Storage because Storage is instantiated already");
            }

            CacheStorage.UpdateStorageToActualVersion();
        }

        /// <summary>
        /// Initialize DataDictionary settings
        /// </summary>
        /// <param name="eData"></param>
        public static void GlobalInit(IDataDictionaryExternalData eData)
        {
            // Calling this again replaces the settings, but a storage instance that already exists
            // is kept.
            lock (_initDataLockObject)
                _eData = eData;
        }

        private static IDataDictionaryStorage CreateInstance()
        {
            lock (_initDataLockObject)
            {
                if (_eData == null)
                    throw new Exception("Data Dictionary wasn't initialized yet or initialized incorrectly");
            }

            return new CacheStorage();
        }

        /// <summary>Gets the exchange source.</summary>
        /// <returns></returns>
        public static ExchangeSource GetExchangeSource()
        {
            // Creates a new source with automatic store type on every call; nothing is cached.
            return new ExchangeSource(null, null, ExchangeStoreType.Auto);
        }

        private static object _instanceLockObject = new object();
        private static IDataDictionaryStorage _instance = null;
        public static IDataDictionaryStorage Instance
        {
            get
            {
                // The unlocked fast path returns the instance once it is set. The locked second
                // check makes sure only one CacheStorage is ever created.
                if (_instance != null)
                    return _instance;

                lock (_instanceLockObject)
                {
                    if (_instance == null)
                        _instance = CreateInstance();

                    return _instance;
                }
            }
        }
    }
}
