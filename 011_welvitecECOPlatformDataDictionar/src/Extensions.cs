/*
 * Extension helpers that convert between the data dictionary's own types: database field records
 * into source provider columns, Exchange items into mail wrappers and storage items, BlackBerry
 * service contracts into Exchange service values and a joined field string, hashtables into
 * storage field collections, and a search order into column indexes. A display name builder
 * assembles a contact name from field values supplied by a callback. Most helpers throw
 * ArgumentNullException on a null receiver, then project element by element with LINQ and build
 * arrays where an array is returned.
 */
using System.Linq;
using welvitec.ECOPlatform.DataDictionary.ContactSource;
using welvitec.ECOPlatform.DataDictionary.Database;
using welvitec.ECOPlatform.ExchangeProvider.Content;
using System;
using welvitec.ECOPlatform.DataDictionary.Exchange;
using welvitec.ECOPlatform.DataDictionary.StorageData;
using welvitec.ECOPlatform.DataDictionary.Merge;
using System.Collections;
using System.Collections.Generic;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;

namespace welvitec.ECOPlatform.DataDictionary
{
    internal static class Extensions
    {
        #region base extensions
        internal static SourceProviderColumn ToSourceColumn(this tOutlookFieldDDC record)
        {
            if (record == null)
                throw new ArgumentNullException("Record");

            // The integer ExchangeType and ExchangeValueType columns are cast straight to their
            // enums, so an out-of-range number becomes an undefined enum value rather than an
            // error.
            return new SourceProviderColumn(record.id, record.FieldName,
                                            (ExchangeSourceType)record.ExchangeType, 
                                            record.ExchangeId, 
                                            record.ExchangePropID, 
                                            record.ExchangePropGUID, 
                                            (welvitec.Core.Redemption.RDOPropType)record.ExchangeValueType, 
                                            record.ActiveDirectoryAttr, 
                                            record.OleAttr, 
                                            record.MapiName);
        }
        internal static SourceProviderColumnCollection ToColumnCollection(this IEnumerable<tOutlookFieldDDC> recordCollection)
        {
            if (recordCollection == null)
                throw new ArgumentNullException("RecordCollection");

            // A null record inside the sequence throws from ToSourceColumn when it is converted.
            return new SourceProviderColumnCollection(recordCollection.Select(record => record.ToSourceColumn()));
        }
        internal static SourceProviderColumnCollection ToColumnCollection(this IEnumerable<SourceProviderColumn> itemCollection)
        {
            if (itemCollection == null)
                throw new ArgumentNullException("ItemCollection");

            return new SourceProviderColumnCollection(itemCollection);
        }
        #endregion

        #region conversion extensions
        internal static ExchangeMailMCR ToMcrMail(this ExchangeItem item)
        {
            if (item == null)
                throw new ArgumentNullException("Item");

            return new ExchangeMailMCR(item);
        }
        internal static ExchangeMailACS ToAcsMail(this ExchangeItem item)
        {
            if (item == null)
                throw new ArgumentNullException("Item");

            return new ExchangeMailACS(item);
        }
        internal static ExchangeMailACS[] ToAcsMailArray(this ExchangeItem[] array)
        {
            if (array == null)
                throw new ArgumentNullException("Array");

            return array.Select(item => item.ToAcsMail()).ToArray();
        }
        internal static ExchangeMailBES[] ToBesMailArray(this ExchangeItem[] array)
        {
            if (array == null)
                throw new ArgumentNullException("Array");

            return array.Select(item => new ExchangeMailBES(item)).ToArray();
        }
        internal static StorageBlackberryServerConnector[] ToBesStorageArray(this ExchangeMailBES[] array)
        {
            if (array == null)
                throw new ArgumentNullException("Array");

            return array.Select(item => item.ToStorageItem()).ToArray();
        }

        internal static string ToExchangeFieldValue(this ExchangeBesService[] besServices)
        {
            if (besServices == null)
                throw new ArgumentNullException("BesServices");

            // Joins the string form of each service with the configured separator character; an
            // empty array gives an empty string.
            return string.Join(DataDictionaryContainer.eData.BlackberryServiceOrderSeparator.ToString(), besServices);
        }
        internal static ExchangeBesService[] ToExchangeBesServiceArray(this BlackberryServerService[] besServices)
        {
            if (besServices == null)
                throw new ArgumentNullException("BesServices");

            return besServices.Select(item => ExchangeBesService.FromContract(item)).ToArray();
        }

        internal static string ExtractContactDisplayName(this DataDictionaryBaseLock contactFields, Func<string, string> getFieldFalue)
        {
            if (contactFields == null)
                throw new ArgumentNullException("ContactFields");
            if (getFieldFalue == null)
                throw new ArgumentNullException("GetFieldFalue");

            // The whole assembly runs as a single delegate passed to ExecRead on contactFields, so
            // every callback read happens inside that one call.
            return contactFields.ExecRead(() =>
            {
                // Names are joined with ", " in the order first, last, middle, skipping empty
                // ones. The first non-empty of email1, email2 and email3 is appended, in
                // parentheses only when a name was found. Example: firstName Ann, lastName Lee, no
                // middle name, email1 empty, email2 a@b gives "Ann, Lee (a@b)". With no names it
                // gives just "a@b", and with nothing at all it gives an empty string.
                string displayName = string.Empty;

                AddFieldValue(getFieldFalue, "firstName", ref displayName);
                AddFieldValue(getFieldFalue, "lastName", ref displayName, displayName.Length > 0 ? ", " : string.Empty);
                AddFieldValue(getFieldFalue, "middleName", ref displayName, displayName.Length > 0 ? ", " : string.Empty);

                string emailStart = string.IsNullOrEmpty(displayName) ? string.Empty : " (";
                string emailEnd = string.IsNullOrEmpty(displayName) ? string.Empty : ")";
                // email2 is read only when email1 is empty, and email3 only when both are.
                if (!AddFieldValue(getFieldFalue, "email1", ref displayName, emailStart, emailEnd))
                    if (!AddFieldValue(getFieldFalue, "email2", ref displayName, emailStart, emailEnd))
                        AddFieldValue(getFieldFalue, "email3", ref displayName, emailStart, emailEnd);

                return displayName;
            });
        }
        /// <summary>
        /// Appends textBefore, the value and textAfter to baseText only when the callback returns a
        /// non-empty value. It reports whether it appended, and that result drives the email
        /// fallback chain.
        /// </summary>
        private static bool AddFieldValue(Func<string, string> getFieldFalue, string fieldName, ref string baseText, string textBefore = "", string textAfter = "")
        {
            var fieldValue = getFieldFalue(fieldName);
            if (string.IsNullOrEmpty(fieldValue))
                return false;

            baseText += (textBefore + fieldValue + textAfter);
            return true;
        }

        internal static StorageFieldCollection ToStorageFieldCollection(this Hashtable fieldTable)
        {
            if (fieldTable == null)
                throw new ArgumentNullException("FieldTable");

            StorageFieldCollection collection = new StorageFieldCollection();
            foreach (DictionaryEntry entry in fieldTable)
                collection.Add(new StorageField((entry.Key as long?).Value, entry.Value as string));

            return collection;
        }

        internal static long[] ToColumnIndexes(this PortalContactsSearchOrder order, StorageColumnCollection columns)
        {
            List<long> result = new List<long>();
            // Orders other than LastFirst and FirstLast produce an empty array.
            if (order == PortalContactsSearchOrder.LastFirst)
            {
                result.Add(columns.IndexOf("lastName") ?? -1);
                result.Add(columns.IndexOf("firstName") ?? -1);
            }
            else if (order == PortalContactsSearchOrder.FirstLast)
            {
                result.Add(columns.IndexOf("firstName") ?? -1);
                result.Add(columns.IndexOf("lastName") ?? -1);
            }

            // A column that is not found gives a null index, which is mapped to -1 and filtered
            // out here. The result therefore holds zero, one or two indexes in sort priority
            // order.
            return result.Where(item => item > -1).ToArray();
        }
        #endregion
    }
}
