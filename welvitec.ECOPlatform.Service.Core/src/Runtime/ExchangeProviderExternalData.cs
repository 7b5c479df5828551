/*
 * Supplies ExchangeProviderCreator with the host's Exchange settings through
 * IExchangeProviderExternalData. The constructor reads appSettings once and stores the results in
 * private-set properties, so later reads return the values parsed at construction.
 * RuntimeObjectsContainer.GlobalInit creates one instance and hands it over. The three field
 * properties instead build a new ExchangeField on each read, and every EWS member returns null or
 * -1.
 */
using System;
using System.Collections.Generic;
using System.Security;
using FENRELIA;
using welvitec.Core.Redemption;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.ExchangeProvider;
using welvitec.ECOPlatform.ExchangeProvider.Content;

namespace welvitec.ECOPlatform.Service.Core.Runtime
{
    /// <summary>
    /// The host's Exchange settings for ExchangeProviderCreator, read once from appSettings:
    /// ExchangeDefaultStoreType and ExchangeDefaultProviderType (enum member names; MailboxStore and
    /// RDO when absent), the RDO session's mailbox (RDOIsUserExchangeProfile, RDOExchangeProfile,
    /// else AgentExchangeAlias at AgentExchangeServerName), FENRELIAService
    /// (host:port1:port2:port3:binPort) and FENRELIAConfigName. The host builds no EWS provider.
    /// </summary>
    internal sealed class ExchangeProviderExternalData : IExchangeProviderExternalData
    {
        /// <summary>
        /// Used only by ExchangeFieldEmail1, which passes it with the string id "8083" where the
        /// other two fields pass a numeric tag.
        /// </summary>
        private const string PSETID_Address = "{00062004-0000-0000-C000-000000000046}";

        public ExchangeProviderExternalData()
        {
            string storeType = Setting("ExchangeDefaultStoreType");
            string providerType = Setting("ExchangeDefaultProviderType");
            string fenreliaService = Setting("FENRELIAService");
            bool isUserExchangeProfile;

            // Enum.Parse is case-sensitive and throws ArgumentException for a name that is not a
            // member. A misspelt setting therefore fails construction, and only a missing or empty
            // value falls back to MailboxStore; the provider type below follows the same rule with
            // RDO.
            DefaultStoreType = string.IsNullOrEmpty(storeType) ? ExchangeStoreType.MailboxStore : (ExchangeStoreType)Enum.Parse(typeof(ExchangeStoreType), storeType);
            DefaultProviderType = string.IsNullOrEmpty(providerType) ? ExchangeProviderType.RDO : (ExchangeProviderType)Enum.Parse(typeof(ExchangeProviderType), providerType);
            // Builds at most one entry: an empty array when FENRELIAService is missing or empty,
            // otherwise the single result of parsing the whole string.
            FENRELIAConnectionParams = string.IsNullOrEmpty(fenreliaService) ? new FENRELIA_ConnectionParams[0] : new[] { FENRELIA_ConnectionParams.Parse(fenreliaService) };
            FENRELIAConfigName = Setting("FENRELIAConfigName");
            // bool.TryParse accepts "true" in any letter case. A missing key, "yes", "1" or any
            // other text gives false instead of an exception.
            RDOIsUserExchangeProfile = bool.TryParse(Setting("RDOIsUserExchangeProfile"), out isUserExchangeProfile) && isUserExchangeProfile;
            RDOExchangeProfile = Setting("RDOExchangeProfile");
            RDOExchangeServerName = Configuration_.AgentExchangeServerName;
            RDOExchangeAlias = Configuration_.AgentExchangeAlias;
        }

        /// <summary>
        /// Returns null for a missing key. IsNullOrEmpty above treats null and "" alike, while
        /// FENRELIAConfigName and RDOExchangeProfile keep whatever comes back.
        /// </summary>
        private static string Setting(string name)
        {
            return System.Configuration.ConfigurationManager.AppSettings[name];
        }

        public ExchangeStoreType DefaultStoreType { get; private set; }
        public ExchangeProviderType DefaultProviderType { get; private set; }

        /// <summary>
        /// Ignores providerType and returns an empty array for every provider.
        /// </summary>
        public IEnumerable<ExchangeField> GetDefaultColums(ExchangeProviderType providerType)
        {
            return new ExchangeField[0];
        }

        public FENRELIA_ConnectionParams[] FENRELIAConnectionParams { get; private set; }
        public string FENRELIAConfigName { get; private set; }

        public bool RDOIsUserExchangeProfile { get; private set; }
        public string RDOExchangeProfile { get; private set; }
        public string RDOExchangeServerName { get; private set; }
        public string RDOExchangeAlias { get; private set; }

        /// <summary>
        /// Each read creates a new ExchangeField, so two reads never return the same instance.
        /// </summary>
        public ExchangeField ExchangeFieldFirstName { get { return new ExchangeField("firstName", 0x3A06001F, null, null, RDOPropType.PT_STRING8, null); } }
        public ExchangeField ExchangeFieldLastName { get { return new ExchangeField("lastName", 0x3A11001F, null, null, RDOPropType.PT_STRING8, null); } }
        public ExchangeField ExchangeFieldEmail1 { get { return new ExchangeField("email1", null, "8083", PSETID_Address, RDOPropType.PT_STRING8, null); } }

        public string EWSUserName { get { return null; } }
        public SecureString EWSPassword { get { return null; } }
        public string EWSDomain { get { return null; } }
        public string EWSAutodiscoverEmail { get { return null; } }
        public string EWSServiceURL { get { return null; } }

        public string GetEmailFromAlias(string alias)
        {
            return null;
        }

        public string EWSImpersonateUserEmail { get { return null; } }
        /// <summary>
        /// An int cannot be null, so -1 is returned where the other EWS members give null.
        /// </summary>
        public int EWSExchangeVersion { get { return -1; } }
    }
}
