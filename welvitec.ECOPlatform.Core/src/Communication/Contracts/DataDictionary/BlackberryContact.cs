namespace welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary
{
    /// <summary>A contact of a BlackBerry service, with the connector and service it came from.</summary>
    public class BlackberryContact : SourceContact
    {
        public BlackberryContact(DataDictionaryField[] fields, string connectorName, string serviceName)
            : base(fields)
        {
            ConnectorName = connectorName;
            ServiceName = serviceName;
        }

        public string ConnectorName { get; set; }
        public string ServiceName { get; set; }
    }
}
