/*
 * Contract that relates source contacts from alternate contact sources and BlackBerry servers into
 * merging contacts. It then combines them into merged contacts.
 */
using System.Collections.Generic;
using welvitec.ECOPlatform.DataDictionary.StorageData;

namespace welvitec.ECOPlatform.DataDictionary.Merge
{
    public interface IContactsMerger
    {
        /// <summary>
        /// customColumnIndex is passed by ref, so the implementation can advance it and the caller
        /// sees the new value for the next call.
        /// </summary>
        StorageMergedContact GetMergedContact(IEnumerable<MergingContact> mergingContacts, ref long customColumnIndex);

        /// <summary>
        /// Сопоставить контакты
        /// </summary>
        /// <returns>Список MergedContact</returns>
        List<StorageMergedContact> MergeContacts();
        
        ICollection<MergingContact> MakeRelationsACS(StorageSourceContactCollection sourceContacts, StorageAlternateContactSource source);

        /// <summary>
        /// The BES variant also receives the phone-number column indexes and the radio-phone column
        /// index.
        /// </summary>
        ICollection<MergingContact> MakeRelationsBES(
            StorageSourceContactCollection sourceContacts, StorageBlackberryServerConnector source,
            List<long> phoneNumberColumnIndexArray, long radioPhoneColumnIndex);
    }
}
