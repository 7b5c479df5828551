/*
 * Answers each IExchangeProviderExternalData query with a fixed value, so a provider under test
 * gets the same RDO, FENRELIA and EWS settings on every run. Only the FENRELIA binary port comes
 * from outside, through the constructor, and the members keep no other state.
 */
using System.Collections.Generic;
using System.Security;
using FENRELIA;
using welvitec.Core.Redemption;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.ExchangeProvider;
using welvitec.ECOPlatform.ExchangeProvider.Content;

namespace Enterprise.Tests.ExchangeProvider
{
    /// <summary>
    /// The caller's settings that GlobalInit takes: RDO by alias jdoe on server "standin", FENRELIA
    /// at the in-process stand-in's port, EWS by autodiscover of jdoe@example.test, the mailbox store.
    /// </summary>
    public sealed class TestExternalData : IExchangeProviderExternalData
    {
        public TestExternalData(int fenreliaBinPort)
        {
            // One connection entry on the loopback address. Three of its ports are fixed, and only
            // the last one is the caller's.
            FENRELIAConnectionParams = new[] { new FENRELIA_ConnectionParams("127.0.0.1", 18121, 18122, 18123, fenreliaBinPort) };
        }

        public ExchangeStoreType DefaultStoreType { get { return ExchangeStoreType.MailboxStore; } }
        public ExchangeProviderType DefaultProviderType { get { return ExchangeProviderType.RDO; } }

        public IEnumerable<ExchangeField> GetDefaultColums(ExchangeProviderType providerType)
        {
            // providerType is not read, so every provider type gets these same three columns.
            return new[] { ExchangeFieldFirstName, ExchangeFieldLastName, ExchangeFieldEmail1 };
        }

        public FENRELIA_ConnectionParams[] FENRELIAConnectionParams { get; private set; }
        public string FENRELIAConfigName { get { return "Default"; } }

        public bool RDOIsUserExchangeProfile { get { return false; } }
        public string RDOExchangeProfile { get { return null; } }
        public string RDOExchangeServerName { get { return "standin"; } }
        public string RDOExchangeAlias { get { return "jdoe"; } }

        /// <summary>
        /// Each read builds a new ExchangeField. The first two fields carry a numeric property tag,
        /// while email1 has a null tag and is named by the id "8083" within the given property set.
        /// </summary>
        public ExchangeField ExchangeFieldFirstName { get { return new ExchangeField("firstName", 0x3A06001F, null, null, RDOPropType.PT_STRING8, null); } }
        public ExchangeField ExchangeFieldLastName { get { return new ExchangeField("lastName", 0x3A11001F, null, null, RDOPropType.PT_STRING8, null); } }
        public ExchangeField ExchangeFieldEmail1 { get { return new ExchangeField("email1", null, "8083", "{00062004-0000-0000-C000-000000000046}", RDOPropType.PT_STRING8, null); } }

        /// <summary>
        /// The EWS user name, password, domain and service URL are all null, so only the
        /// autodiscover address is set.
        /// </summary>
        public string EWSUserName { get { return null; } }
        public SecureString EWSPassword { get { return null; } }
        public string EWSDomain { get { return null; } }
        public string EWSAutodiscoverEmail { get { return "jdoe@example.test"; } }
        public string EWSServiceURL { get { return null; } }

        public string GetEmailFromAlias(string alias)
        {
            // Plain concatenation without checks: the RDO alias above yields the autodiscover
            // address, and a null alias yields only the suffix.
            return alias + "@example.test";
        }

        public string EWSImpersonateUserEmail { get { return null; } }
        public int EWSExchangeVersion { get { return -1; } }
    }
}
