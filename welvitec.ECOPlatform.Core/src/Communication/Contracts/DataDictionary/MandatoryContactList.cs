/*
 * Holds one mandatory contact list category as plain data: its item type, category name and id,
 * column definitions and contact rows. The constructor sets all five together, and each stays
 * settable afterwards.
 */
namespace welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary
{
    /// <summary>A mandatory contact list (MCL): one category of the MCL reference files and its rows.</summary>
    public class MandatoryContactList
    {
        public MandatoryContactList(DataDictionaryItemType type, string categoryName, DataDictionaryColumn[] columns, string categoryId,
                                    SourceContact[] contacts)
        {
            Type = type;
            CategoryName = categoryName;
            Columns = columns;
            CategoryId = categoryId;
            Contacts = contacts;
        }

        public DataDictionaryItemType Type { get; set; }
        public string CategoryName { get; set; }
        public DataDictionaryColumn[] Columns { get; set; }
        public string CategoryId { get; set; }
        public SourceContact[] Contacts { get; set; }
    }
}
