/*
 * Adds the merged contact rows to the type, name and columns handed to the DataDictionaryItem
 * base; the array is stored as passed.
 */
namespace welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary
{
    /// <summary>The merged contact list.</summary>
    public class MergedContacts : DataDictionaryItem
    {
        public MergedContacts(DataDictionaryItemType type, string name, DataDictionaryColumn[] columns, MergedContact[] contacts)
            : base(type, name, columns)
        {
            Contacts = contacts;
        }

        public MergedContact[] Contacts { get; set; }
    }
}
