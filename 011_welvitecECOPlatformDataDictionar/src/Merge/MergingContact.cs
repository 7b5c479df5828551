/*
 * Wraps one source contact's fields for merging and extracts its three email values, lowercased,
 * by comparing each field index with column ids that are looked up once for the type from
 * DataDictionaryContainer. The emails default to empty strings, so InternalMerger's empty checks
 * skip the absent ones. EqualsByEmailsAndStorage supplies the value equality that InternalMerger
 * uses to find a contact again.
 */
using System;
using welvitec.Core.Diagnostics;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.ECOPlatform.DataDictionary.StorageData;

namespace welvitec.ECOPlatform.DataDictionary.Merge
{
    /// <summary>
    /// Contact, which can be merged
    /// </summary>
    public class MergingContact
    {
        #region STATIC FIELDS

        /// <summary>
        /// Any index whose lookup did not finish before an exception keeps the default 0.
        /// </summary>
        private static readonly long email1Index;
        private static readonly long email2Index;
        private static readonly long email3Index;
        private static readonly long proxySmtpIndex;

        #endregion

        #region STATIC C-TOR

        /// <summary>
        /// STATIC C-TOR
        /// </summary>
        static MergingContact()
        {
            try
            {
                email1Index = DataDictionaryContainer.Instance.GetColumnByName("email1", true).Id.Value;
                email2Index = DataDictionaryContainer.Instance.GetColumnByName("email2", true).Id.Value;
                email3Index = DataDictionaryContainer.Instance.GetColumnByName("email3", true).Id.Value;
                proxySmtpIndex = DataDictionaryContainer.Instance.GetColumnByName("proxyAddressesSMTP", true).Id.Value;
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // A failed lookup is only traced as a warning, so the type still loads.
                Tracer.TraceException(new Exception("Can't determine indexes of Email's fields", ex), EntryType.Warning);
            }
        }

        #endregion

        /// <summary>
        /// Initializes the <see cref="MergingContact"/>.
        /// </summary>
        internal MergingContact(int index, StorageFieldCollection fields, int trustRanking, StorageColumnCollection columns, string storageName, DataDictionaryItemType storageType)
        {
            Processed = false;
            Index = index;
            Fields = fields;
            TrustRanking = trustRanking;
            Columns = columns;
            StorageName = storageName;
            StorageType = storageType;
            // The emails start empty rather than null, so a missing email compares equal in
            // EqualsByEmailsAndStorage and is dropped by string.IsNullOrEmpty in InternalMerger.
            Email1 = string.Empty;
            Email2 = string.Empty;
            Email3 = string.Empty;

            // Counts matched fields among the three emails and proxy SMTP; once the count reaches
            // 4, the loop stops early.
            var counter = 0;

            foreach (var field in Fields)
            {
                if (field.Index == email1Index)
                {
                    Email1 = field.Value.ToLower();
                    ++counter;
                }
                else if (field.Index == email2Index)
                {
                    Email2 = field.Value.ToLower();
                    ++counter;
                }
                else if (field.Index == email3Index)
                {
                    Email3 = field.Value.ToLower();
                    ++counter;
                }
                else if (field.Index == proxySmtpIndex)
                {
                    // The proxy SMTP field counts only toward IsValid; its value is not kept.
                    ++counter;
                }
                if (counter == 4)
                {
                    break;
                }
            }

            // At least one matched field makes the contact valid; for example, fields email1 and
            // proxy SMTP give counter 2 and IsValid true, with Email2 and Email3 left empty.
            IsValid = counter > 0;
        }

        public override string ToString()
        {
            return "{" + Email1 + "," + Email2 + "," + Email3 + "}";
        }

        /// <summary>
        /// Emails are compared in their lowercased form, so case differences in the source do not
        /// matter.
        /// </summary>
        public bool EqualsByEmailsAndStorage(MergingContact contact)
        {
            return Email1 == contact.Email1 &&
                   Email2 == contact.Email2 &&
                   Email3 == contact.Email3 &&
                   StorageType == contact.StorageType &&
                   StorageName == contact.StorageName;
        }

        #region naive properties

        internal bool Processed { get; set; }
        internal int Index { get; private set; }
        internal StorageFieldCollection Fields { get; private set; }
        internal int TrustRanking { get; private set; }
        internal StorageColumnCollection Columns { get; private set; }
        internal string StorageName { get; private set; }
        internal DataDictionaryItemType StorageType { get; private set; }
        internal string Email1 { get; private set; }
        internal string Email2 { get; private set; }
        internal string Email3 { get; private set; }
        internal bool IsValid { get; set; }

        #endregion
    }
}
