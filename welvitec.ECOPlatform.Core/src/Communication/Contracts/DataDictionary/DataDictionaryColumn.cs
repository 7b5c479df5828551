namespace welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary
{
    /// <summary>A column of a data dictionary item: its index in the contact fields and its name.</summary>
    public class DataDictionaryColumn
    {
        public DataDictionaryColumn(long index, string name)
        {
            Index = index;
            Name = name;
        }

        public long Index { get; set; }
        public string Name { get; set; }
    }
}
