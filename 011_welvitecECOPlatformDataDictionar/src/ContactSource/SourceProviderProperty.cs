namespace welvitec.ECOPlatform.DataDictionary.ContactSource
{
    /// <summary>
    /// A value read from a source, named by its field or attribute name, or by its MAPI tag and property id.
    /// </summary>
    public class SourceProviderProperty
    {
        public SourceProviderProperty(string id, object value)
        {
            ID = id;
            Value = value;
        }

        public SourceProviderProperty(int tagNum, string propID, object value)
            : this(propID, value)
        {
            TagNum = tagNum;
        }

        public string ID { get; private set; }
        public int? TagNum { get; private set; }
        public object Value { get; private set; }
    }
}
