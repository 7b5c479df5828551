namespace welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary
{
    /// <summary>An item of the data dictionary: its type, name and columns.</summary>
    public class DataDictionaryItem
    {
        public DataDictionaryItem(DataDictionaryItemType type, string name, DataDictionaryColumn[] columns)
        {
            Type = type;
            Name = name;
            Columns = columns;
        }

        public DataDictionaryItemType Type { get; set; }
        public string Name { get; set; }
        public DataDictionaryColumn[] Columns { get; set; }
    }
}
