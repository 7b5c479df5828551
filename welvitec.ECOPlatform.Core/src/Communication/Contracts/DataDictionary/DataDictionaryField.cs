namespace welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary
{
    /// <summary>A field of a contact: the column index and the value.</summary>
    public class DataDictionaryField
    {
        public DataDictionaryField(long index, string value)
        {
            Index = index;
            Value = value;
        }

        public long Index { get; set; }
        public string Value { get; set; }
    }
}
