using welvitec.ECOPlatform.DataDictionary;
using welvitec.ECOPlatform.ExchangeProvider;

namespace welvitec.ECOPlatform.Service.Core.Runtime
{
    /// <summary>
    /// Starts and stops the libraries the host runs on, with the settings of its app.config.
    /// </summary>
    public static class RuntimeObjectsContainer
    {
        /// <summary>
        /// Hands the Exchange settings to ExchangeProviderCreator (with RDO as the default provider
        /// this logs the global RDO session on; a failure there is only traced), then the data
        /// dictionary settings to DataDictionaryContainer.
        /// </summary>
        public static void GlobalInit()
        {
            ExchangeProviderCreator.GlobalInit(new ExchangeProviderExternalData());
            DataDictionaryContainer.GlobalInit(new DataDictionaryExternalData());
        }

        /// <summary>Logs the global RDO session off.</summary>
        public static void GlobalRelease()
        {
            ExchangeProviderCreator.GlobalRelease();
        }
    }
}
