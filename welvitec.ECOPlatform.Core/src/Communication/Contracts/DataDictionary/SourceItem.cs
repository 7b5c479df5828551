/*
 * Extends DataDictionaryItem with the entry id of the mail that defines the item and the result of
 * its last reload: a success flag plus separate fetch and update times. Type, name and columns go
 * to the base constructor; the rest is stored as passed and stays settable.
 */
using System;

namespace welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary
{
    /// <summary>An item defined by a configuration mail in Exchange, with the state of its last reload.</summary>
    public class SourceItem : DataDictionaryItem
    {
        public SourceItem(DataDictionaryItemType type, string name, DataDictionaryColumn[] columns, string sourceMailEntryID,
                          bool lastUpdateSuccessful, DateTime lastFetchDate, DateTime lastUpdateDate)
            : base(type, name, columns)
        {
            SourceMailEntryID = sourceMailEntryID;
            LastUpdateSuccessful = lastUpdateSuccessful;
            LastFetchDate = lastFetchDate;
            LastUpdateDate = lastUpdateDate;
        }

        public string SourceMailEntryID { get; set; }
        public bool LastUpdateSuccessful { get; set; }
        public DateTime LastFetchDate { get; set; }
        public DateTime LastUpdateDate { get; set; }
    }
}
