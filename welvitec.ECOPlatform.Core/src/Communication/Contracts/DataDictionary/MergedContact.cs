namespace welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary
{
    /// <summary>A contact of the merged list: its fields and the source contacts it was made from.</summary>
    public class MergedContact
    {
        public MergedContact(DataDictionaryField[] fields, OriginalContact[] originalContacts)
        {
            Fields = fields;
            OriginalContacts = originalContacts;
        }

        public DataDictionaryField[] Fields { get; set; }
        public OriginalContact[] OriginalContacts { get; set; }
    }
}
