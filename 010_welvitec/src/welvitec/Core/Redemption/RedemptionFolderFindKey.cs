/*
 * Lists the two keys for finding a folder: the entry ID (value 0) or the name (value 1).
 */
namespace welvitec.Core.Redemption
{
    // http://msdn.microsoft.com/en-us/library/ff860311.aspx

    // http://www.contextmagic.com/redemption-sdk/reference/MAPITable/MAPITable.m.html#MAPITable.GetRowset
    public enum RedemptionFolderFindKey
    { 
        EntryID = 0,
        Name = 1,
    }
}
