/*
 * Extends DataDictionaryItem with which reference XML file an item came from and its rows as
 * source contacts. Type, name and columns go to the base constructor, and the rest is stored as
 * passed.
 */
namespace welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary
{
    /// <summary>A reference XML file and its rows.</summary>
    public class ReferenceXmlFile : DataDictionaryItem
    {
        public ReferenceXmlFile(DataDictionaryItemType type, string name, DataDictionaryColumn[] columns, ReferenceXmlFileType fileType,
                                SourceContact[] contacts)
            : base(type, name, columns)
        {
            FileType = fileType;
            Contacts = contacts;
        }

        public ReferenceXmlFileType FileType { get; set; }
        public SourceContact[] Contacts { get; set; }
    }
}
