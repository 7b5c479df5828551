namespace welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary
{
    /// <summary>A contact of a source: its fields.</summary>
    public class SourceContact
    {
        public SourceContact(DataDictionaryField[] fields)
        {
            Fields = fields;
        }

        public DataDictionaryField[] Fields { get; set; }
    }
}
