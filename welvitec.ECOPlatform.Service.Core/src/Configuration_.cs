namespace welvitec.ECOPlatform.Service.Core
{
    /// <summary>
    /// Settings of the service host: the schema version the external SSU database must have, and the
    /// agent's Exchange mailbox (appSettings AgentExchangeAlias and AgentExchangeServerName, null
    /// when absent).
    /// </summary>
    public static class Configuration_
    {
        /// <summary>UpdateTo_1..3 of the wizard's DatabaseManagerExternal are the only steps.</summary>
        public static int ExternalSSUDatabaseActualVersion
        {
            get { return 3; }
        }

        public static string AgentExchangeAlias
        {
            get { return System.Configuration.ConfigurationManager.AppSettings["AgentExchangeAlias"]; }
        }

        public static string AgentExchangeServerName
        {
            get { return System.Configuration.ConfigurationManager.AppSettings["AgentExchangeServerName"]; }
        }
    }
}
