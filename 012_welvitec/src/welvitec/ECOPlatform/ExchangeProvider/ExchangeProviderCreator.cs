/*
 * Builds IExchangeProvider instances of the RDO, FENRELIA or EWS kind from settings held in one
 * static IExchangeProviderExternalData object. GlobalInit must run first: it stores that object
 * and, when the default provider is RDO, opens a shared RDO session. Until the object is set,
 * every factory method throws. Each factory fills a missing store or provider type from the stored
 * defaults, passes the matching settings to that provider's constructor, and traces before and
 * after. GlobalRelease closes the shared RDO session and logs failures instead of rethrowing them.
 */
using System;
using welvitec.Core.Diagnostics;
using FENRELIA;
using System.Security;
using Microsoft.Exchange.WebServices.Data;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;

namespace welvitec.ECOPlatform.ExchangeProvider
{
    public static class ExchangeProviderCreator
    {
	    /// <summary>
	    /// Guards the write of _eData in GlobalInit and the null check at the start of each factory
	    /// method.
	    /// </summary>
	    static object _initDataLockObject = new object();
	    /// <summary>
	    /// Null until GlobalInit runs, and replaced on each later GlobalInit call. GlobalRelease
	    /// leaves it set.
	    /// </summary>
	    static IExchangeProviderExternalData _eData = null;

        /// <summary>
        /// Unlocked read of the stored settings, used by the factory methods after their null
        /// check.
        /// </summary>
        internal static IExchangeProviderExternalData eData
        {
            get 
            { 
                return _eData; 
            }
        }
    
        /// <summary>
        /// Builds a provider for an explicit user and server. The RDO and FENRELIA cases get both
        /// values; the EWS case ignores serverName and uses userName only as the autodiscover
        /// address.
        /// </summary>
        public static IExchangeProvider CreateInstance(string userName, string serverName, ExchangeStoreType? storeType = null, ExchangeProviderType? providerType = null)
        {
            // Fails fast with a plain Exception when GlobalInit has not yet stored the settings.
            lock (_initDataLockObject)
            {
                if (_eData == null)
                    throw new Exception("Exchange Provider wasn't initialized yet");
            }
            Tracer.TraceMessage("Creating Exchange Provider with specified credentials");

            // A null argument means use the configured default; a value given here overrides it
            // for this call only.
            ExchangeStoreType store = storeType == null ? eData.DefaultStoreType : storeType.Value;
            ExchangeProviderType provider = providerType == null ? eData.DefaultProviderType : providerType.Value;

            IExchangeProvider exchangeProvider = null;
            switch (provider)
            {
                case ExchangeProviderType.RDO:
                    exchangeProvider = new RDOProvider(userName, serverName, store);
                    Tracer.TraceMessage("RDO Exchange Provider with specified credentials was created successfully");
                    break;

                case ExchangeProviderType.FENRELIA2:
                    exchangeProvider = new FENRELIAProvider(userName, serverName, store, eData.FENRELIAConnectionParams, eData.FENRELIAConfigName, eData.ExchangeFieldFirstName, eData.ExchangeFieldLastName, eData.ExchangeFieldEmail1);
                    Tracer.TraceMessage("FENRELIA Exchange Provider with specified credentials was created successfully");
                    break;

                case ExchangeProviderType.EWS:
                    // A null or empty userName falls back to the configured autodiscover address;
                    // otherwise the user name itself is used as the address.
                    string autodiscoverEmail = string.IsNullOrEmpty(userName) ? eData.EWSAutodiscoverEmail : userName;
                    string serviceURL = eData.EWSServiceURL;
                    ExchangeStoreType exchangeStoreType = store;
                    string credentialUserName = eData.EWSUserName;
                    SecureString credentialPassword = eData.EWSPassword;
                    string credentialDomain = eData.EWSDomain;
                    string credentialImpersonateEmail = eData.EWSImpersonateUserEmail;
                    // A negative configured version means no version is requested and gives null;
                    // zero or above is cast straight to ExchangeVersion. So -1 gives null, and 0
                    // gives the enum member whose value is 0.
                    ExchangeVersion? credentialClientRequestedServerVersion = eData.EWSExchangeVersion < 0 ? null : (ExchangeVersion?)eData.EWSExchangeVersion;

                    exchangeProvider = new EWSProvider(autodiscoverEmail, serviceURL, exchangeStoreType, credentialUserName, credentialPassword, credentialDomain, credentialImpersonateEmail, credentialClientRequestedServerVersion, true);
                    Tracer.TraceMessage("EWS Exchange Provider with specified credentials was created successfully");
			        break;

		        default:
			        // Reached only for a value outside RDO, FENRELIA2 and EWS, for example one
			        // cast from an integer; the message names that value.
			        throw new ArgumentException("[" + provider.ToString() + "] is an invalid value", typeof (ExchangeProviderType).FullName);
            }
            return exchangeProvider;
        }

        /// <summary>
        /// Builds a provider from a profile name. Only RDO supports this; FENRELIA2 and EWS always
        /// throw.
        /// </summary>
        public static IExchangeProvider CreateInstance(string profileName, ExchangeStoreType? storeType = null, ExchangeProviderType? providerType = null)
        {
            lock (_initDataLockObject)
            {
                if (_eData == null)
                    throw new Exception("Exchange Provider wasn't initialized yet");
            }
            Tracer.TraceMessage("Creating Exchange Provider with specified profile");

            ExchangeStoreType store = storeType == null ? eData.DefaultStoreType : storeType.Value;
            ExchangeProviderType provider = providerType == null ? eData.DefaultProviderType : providerType.Value;

            IExchangeProvider exchangeProvider = null;
            switch (provider)
            {
                case ExchangeProviderType.RDO:
                    // Only the profile name and store are passed to RDO here; none of the
                    // configured RDO profile, server or alias settings are used.
                    exchangeProvider = new RDOProvider(profileName, store);
                    Tracer.TraceMessage("RDO Exchange Provider with specified profile was created successfully");
                    break;

                case ExchangeProviderType.FENRELIA2:
                    // Thrown as a plain Exception with a NotImplementedException as its
                    // InnerException, so a catch must inspect InnerException to tell this case
                    // apart.
                    throw new Exception("FENRELIA Exchange Provider cannot be initialized by profile", new NotImplementedException());

                case ExchangeProviderType.EWS:
                    throw new Exception("EWS Exchange Provider cannot be initialized by profile", new NotImplementedException());

                default:
                    throw new ArgumentException("[" + provider.ToString() + "] is an invalid value", typeof(ExchangeProviderType).FullName);
            }
            return exchangeProvider;
        }

        /// <summary>
        /// Builds a provider from configuration alone; a call with no arguments resolves to this
        /// overload with isLogin true. The RDO case takes its profile, server and alias from the
        /// stored settings.
        /// </summary>
        public static IExchangeProvider CreateInstance(bool isLogin=true, ExchangeStoreType? storeType = null, ExchangeProviderType? providerType = null)
        {
            lock (_initDataLockObject)
            {
                if (_eData == null)
                    throw new Exception("Exchange Provider wasn't initialized yet");
            }
            Tracer.TraceMessage("Creating Exchange Provider");

            ExchangeStoreType store = storeType == null ? eData.DefaultStoreType : storeType.Value;
            ExchangeProviderType provider = providerType == null ? eData.DefaultProviderType : providerType.Value;

            IExchangeProvider exchangeProvider = null;
            switch (provider)
            {
                case ExchangeProviderType.RDO:
                    exchangeProvider = new RDOProvider(isLogin, store, eData.RDOIsUserExchangeProfile, eData.RDOExchangeProfile, eData.RDOExchangeServerName, eData.RDOExchangeAlias);
                    Tracer.TraceMessage("RDO Exchange Provider was created successfully");
                    break;

                case ExchangeProviderType.FENRELIA2:
                    // Null user and server make FENRELIA rely on the configured connection parameters
                    // alone.
                    exchangeProvider = new FENRELIAProvider(null, null, store, eData.FENRELIAConnectionParams, eData.FENRELIAConfigName, eData.ExchangeFieldFirstName, eData.ExchangeFieldLastName, eData.ExchangeFieldEmail1);
                    Tracer.TraceMessage("FENRELIA Exchange Provider was created successfully");
                    break;

                case ExchangeProviderType.EWS:
                    // Unlike the user-and-server overload, the autodiscover address always comes
                    // from the settings here.
                    string autodiscoverEmail = eData.EWSAutodiscoverEmail;
                    string serviceURL = eData.EWSServiceURL;
                    ExchangeStoreType exchangeStoreType = store;
                    string credentialUserName = eData.EWSUserName;
                    SecureString credentialPassword = eData.EWSPassword;
                    string credentialDomain = eData.EWSDomain;
                    string credentialImpersonateEmail = eData.EWSImpersonateUserEmail;
                    ExchangeVersion? credentialClientRequestedServerVersion = eData.EWSExchangeVersion < 0 ? null : (ExchangeVersion?)eData.EWSExchangeVersion;

                    exchangeProvider = new EWSProvider(autodiscoverEmail, serviceURL, exchangeStoreType, credentialUserName, credentialPassword, credentialDomain, credentialImpersonateEmail, credentialClientRequestedServerVersion, true);
                    Tracer.TraceMessage("EWS Exchange Provider with default credentials was created successfully");
                    break;

                default:
                    throw new ArgumentException("[" + provider.ToString() + "] is an invalid value", typeof(ExchangeProviderType).FullName);
            }
            return exchangeProvider;
        }

        /// <summary>
        /// Always builds an FENRELIA provider, whatever DefaultProviderType says. A null
        /// fenreliaConnectionParams falls back to the configured parameters; an empty array is passed on
        /// as given.
        /// </summary>
        public static IExchangeProvider CreateInstanceFENRELIA(string userName, string serverName, ExchangeStoreType? storeType = null, FENRELIA_ConnectionParams[] fenreliaConnectionParams = null)
        {
            lock (_initDataLockObject)
            {
                if (_eData == null)
                    throw new Exception("Exchange Provider wasn't initialized yet");
            }
            Tracer.TraceMessage("Creating FENRELIA Exchange Provider");

            // The store falls back to DefaultStoreType as in the other factories; the config name
            // and field mappings always come from the stored object.
            IExchangeProvider exchangeProvider = new FENRELIAProvider(userName, serverName, storeType == null ? eData.DefaultStoreType : storeType.Value, fenreliaConnectionParams == null? eData.FENRELIAConnectionParams:fenreliaConnectionParams, eData.FENRELIAConfigName, eData.ExchangeFieldFirstName, eData.ExchangeFieldLastName, eData.ExchangeFieldEmail1);
            Tracer.TraceMessage("FENRELIA Exchange Provider was created successfully");
            return exchangeProvider;
        }

	    /// <summary>
	    /// Stores the settings under the lock before anything else, so factory calls made after
	    /// this point pass their check even if the RDO session setup below fails.
	    /// </summary>
	    public static void GlobalInit(IExchangeProviderExternalData eData)
	    {
		    lock (_initDataLockObject)
		    {
			    _eData = eData;
		    }
		    // Reads the parameter, not the stored field. Only an RDO default triggers extra setup;
		    // the other provider types need none here.
		    ExchangeProviderType provider = eData.DefaultProviderType;
		    switch (provider)
		    {
		        case ExchangeProviderType.RDO:
			        try
			        {
				        RDOProvider.InitRDOSession(eData.RDOIsUserExchangeProfile, eData.RDOExchangeProfile, eData.RDOExchangeServerName, eData.RDOExchangeAlias);
			        }
			        catch (Exception ex)
			        {
				        // A failed RDO session start is traced as an error and swallowed, so
				        // GlobalInit still returns normally.
				        Tracer.TraceException(new Exception("Can't initialize Global RDO Session", ex), EntryType.Error);
			        }
			        break;
		    }
	    }

	    /// <summary>
	    /// Releases the shared RDO session whatever the default provider type is. The stored
	    /// settings remain, so factory methods still pass their initialization check afterwards.
	    /// </summary>
	    public static void GlobalRelease()
	    {
		    try
		    {
			    Tracer.TraceMessage("Releasing global RDO Session");
                RDOProvider.ReleaseRDOSession();
			    Tracer.TraceMessage("Global RDO Session was released successfully");
		    }
		    catch (Exception ex)
		    {
			    // Failures are traced as errors and not rethrown.
			    Tracer.TraceException(new Exception("Can't release Global RDO Session", ex), EntryType.Error);
		    }
	    }
    }
}
