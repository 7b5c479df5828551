/*
 * Internal extension methods that turn provider-specific values into the shared ExchangeFolder,
 * ExchangeStoreType and ContactActionType forms, and back, for the RDO and EWS providers. The
 * query helpers chain together: ToIDsArray yields property IDs, ToQueryColumnArray quotes each
 * one, and ToSelectQueryColumns joins them into a column list. The time helpers split a 64-bit
 * FILETIME into its two 32-bit halves and rebuild it. Each switch-based mapper throws for values
 * it does not list, while both folder converters swallow read errors and fall back to defaults.
 */
using System;
using System.Linq;
using welvitec.Core.Redemption;
using welvitec.ECOPlatform.ExchangeProvider.Content;
using System.Drawing;
using Microsoft.Exchange.WebServices.Data;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;

namespace welvitec.ECOPlatform.ExchangeProvider
{
    /// <summary>
    /// Conversions between RDO, FENRELIA and EWS forms of folders, item types, property tags, store
    /// kinds, events and timestamps.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Wraps the number in double quotes; for example, 12345 becomes "12345" with both quote
        /// marks included in the text.
        /// </summary>
        internal static string ToQueryColumn(this int propertyIDs)
        {
            return "\"" + propertyIDs.ToString() + "\"";
        }

        /// <summary>
        /// Joins the columns with a comma and a space, so quoted columns "1" and "2" give "1", "2".
        /// An empty array gives an empty string; null throws.
        /// </summary>
        internal static string ToSelectQueryColumns(this string[] queryColumnArray)
        {
            if (queryColumnArray == null)
                throw new ArgumentNullException("QueryColumnArray");
            return String.Join(", ", queryColumnArray);
        }

        /// <summary>
        /// Maps each field through ToIDs against the given folder and keeps the original order.
        /// </summary>
        internal static int[] ToIDsArray(this ExchangeField[] outlookFieldArray, IRedemptionFolder exchangeFolder)
        {
            return outlookFieldArray.Select(item => item.ToIDs(exchangeFolder)).ToArray();
        }

        internal static string[] ToQueryColumnArray(this int[] propertyIDsArray)
        {
            return propertyIDsArray.Select(item => item.ToQueryColumn()).ToArray();
        }

        /// <summary>
        /// Only the seven listed Outlook item types have names. Any other value throws, which also
        /// makes the RDO folder conversion fail.
        /// </summary>
        private static string GetDefaultItemTypeFriendlyName(OlItemType itemType)
        {
            switch(itemType)
            {
                case OlItemType.olMailItem:
                    return "Mail";
                case OlItemType.olAppointmentItem:
                    return "Appointment";
                case OlItemType.olContactItem:
                    return "Contact";
                case OlItemType.olTaskItem:
                    return "Task";
                case OlItemType.olJournalItem:
                    return "Journal";
                case OlItemType.olNoteItem:
                    return "Note";
                case OlItemType.olPostItem:
                    return "Post";
                default:
                    throw new InvalidOperationException("[" + itemType.ToString() + "] is unknown type of DefaultItemType Exchange Item");
            }
        }

        /// <summary>
        /// Name, entry ID and default item type are read without protection, so their errors reach
        /// the caller.
        /// </summary>
        internal static ExchangeFolder ToExchangeFolder(this IRedemptionFolder redemptionFolder, RDOProvider rdoProvider)
        {
            string folderName = redemptionFolder.Name;
            string folderEntryId = redemptionFolder.EntryID;
            string folderDefaultItemType = GetDefaultItemTypeFriendlyName(redemptionFolder.DefaultItemType);
            bool folderHasSubFolders = false;
            // If a folder's lists cannot be read because of UnauthorizedAccessException, it
            // reports no subfolders and zero items. Other exceptions are not caught.
            try { folderHasSubFolders = redemptionFolder.FolderList.Count > 0; }
            catch (System.UnauthorizedAccessException ex) { } 
            int folderItemsCount = 0;
            try { folderItemsCount = redemptionFolder.ItemList.Count; }
            catch (System.UnauthorizedAccessException ex) { }
            return new ExchangeFolder(rdoProvider, folderName, folderEntryId, folderDefaultItemType, folderHasSubFolders, folderItemsCount);
        }

        /// <summary>
        /// Gives the FENRELIA store entry ID names to search; Default means both mailbox and public
        /// stores, mailbox first.
        /// </summary>
        internal static string[] ToStringArray(this ExchangeStoreType storeType)
        {
            switch (storeType)
            {
                case ExchangeStoreType.MailboxStore:
                    return new string[] {"FENRELIA_MAILBOX_STORE_ENTRYID"};
                case ExchangeStoreType.PublicStore:
                    return new string[] {"FENRELIA_PF_STORE_ENTRYID"};
                case ExchangeStoreType.Auto:
                    return new string[] { "FENRELIA_MAILBOX_STORE_ENTRYID", "FENRELIA_PF_STORE_ENTRYID" };
                default:
                    throw new ArgumentException("[" + storeType.ToString() + "] is unknown Exchange Storage Type", "StoreType");
            }
        }

        /// <summary>
        /// Parses text of the form "high,low" holding the two 32-bit halves of a FILETIME. For
        /// example, "0,10000000" gives 10,000,000 ticks of 100 ns, one second past the FILETIME
        /// epoch, returned as UTC.
        /// </summary>
        internal static DateTime ToDateTime(this string sysTime)
        {
            if(sysTime == null)
                throw new ArgumentNullException("systime", "systime cannot be NULL");
            try
            {
                string[] dateSplit = sysTime.Split(new char[] { ',' });
                long[] dateConvert = new long[] { long.Parse(dateSplit[0]), long.Parse(dateSplit[1]) }; // [0],[1] 는 64비트를 32비트로 나눈 값 (dwHighDateTime, dwLowDateTime)

                // 8바이트 파일형식으로 변환 (날짜계산 변수화)
                long fileTime = (dateConvert[0] << 32) + dateConvert[1];

                // 리턴값 (long => DateTime)
                return DateTime.FromFileTime(fileTime).ToUniversalTime();
            }
            catch (Exception ex)
            {
                // Too few parts, non-numeric text, overflow or an out-of-range file time are all
                // rethrown as ArgumentException with the original as the inner exception. Parts
                // after the second are ignored.
                throw new ArgumentException("systime has incorrect format: " + sysTime, ex);
            }
        }

        /// <summary>
        /// Splits the UTC file time into halves; for example, 4294967297 gives high 1 and low 1.
        /// The low half is cast to int, so values of 2^31 and above come out negative while keeping
        /// their bit pattern.
        /// </summary>
        internal static System.Runtime.InteropServices.ComTypes.FILETIME ToFILETIME(this DateTime dateTime)
        {
            System.Runtime.InteropServices.ComTypes.FILETIME fTime = new System.Runtime.InteropServices.ComTypes.FILETIME(); 
            long fileTimeUtc = dateTime.ToFileTimeUtc();

            fTime.dwHighDateTime = (int)(fileTimeUtc >> 32);
            fTime.dwLowDateTime = (int)(fileTimeUtc & 0xFFFFFFFFL);
            return fTime;
        }

        /// <summary>
        /// Expands Auto to the mailbox store and then the public store, the same order
        /// ToStringArray uses. A single store type comes back as a one-element array.
        /// </summary>
        internal static ExchangeStoreType[] ToArray(this ExchangeStoreType storeType)
        {
            switch (storeType)
            {
                case ExchangeStoreType.MailboxStore:
                case ExchangeStoreType.PublicStore:
                    return new ExchangeStoreType[] {storeType};
                case ExchangeStoreType.Auto:
                    return new ExchangeStoreType[] { ExchangeStoreType.MailboxStore, ExchangeStoreType.PublicStore };
                default:
                    throw new ArgumentException("[" + storeType.ToString() + "] is unknown Exchange Storage Type", "StoreType");
            }
        }

        /// <summary>
        /// Splits the packed value into a tag from the upper 16 bits and a type from the lower 16;
        /// for example, 0x3001001F gives tag 0x3001 and type value 0x001F.
        /// </summary>
        internal static ExtendedPropertyDefinition ToExtendedPropertyDefinition(this RDOProperties rdoProperty)
        {
            int propertyTag = (int)rdoProperty / 65536;
            // A tag of zero or less, as from a value below 65536 or one with the top bit set, is
            // only logged as a warning, and the definition is still built.
            if (propertyTag <= 0)
            {
                welvitec.Core.Diagnostics.Tracer.TraceMessage("Tag of [" + rdoProperty.ToString() + "] RDO Property is invalid", welvitec.Core.Diagnostics.EntryType.Warning);
            }
            RDOPropType rdoType = (RDOPropType)((int)rdoProperty - propertyTag * 65536);
            return new ExtendedPropertyDefinition(propertyTag, rdoType.ToMapiPropertyType());
        }

        internal static MapiPropertyType ToMapiPropertyType(this RDOPropType rdoType)
        {
            // PT_STRING8 and PT_UNICODE both map to String. Types not listed, including
            // multi-valued ones other than PT_MV_UNICODE, throw.
            MapiPropertyType mapiPropType = MapiPropertyType.Null;
            switch (rdoType)
            {
                case RDOPropType.PT_I2:
                    mapiPropType = MapiPropertyType.Short;
                    break;
                case RDOPropType.PT_LONG:
                    mapiPropType = MapiPropertyType.Integer;
                    break;
                case RDOPropType.PT_FLOAT:
                    mapiPropType = MapiPropertyType.Float;
                    break;
                case RDOPropType.PT_DOUBLE:
                    mapiPropType = MapiPropertyType.Double;
                    break;
                case RDOPropType.PT_CURRENCY:
                    mapiPropType = MapiPropertyType.Currency;
                    break;
                case RDOPropType.PT_BOOLEAN:
                    mapiPropType = MapiPropertyType.Boolean;
                    break;
                case RDOPropType.PT_STRING8:
                    mapiPropType = MapiPropertyType.String;
                    break;
                case RDOPropType.PT_UNICODE:
                    mapiPropType = MapiPropertyType.String;
                    break;
                case RDOPropType.PT_SYSTIME:
                    mapiPropType = MapiPropertyType.SystemTime;
                    break;
                case RDOPropType.PT_BINARY:
                    mapiPropType = MapiPropertyType.Binary;
                    break;
                case RDOPropType.PT_MV_UNICODE:
                    mapiPropType = MapiPropertyType.StringArray;
                    break;
                default:
                    throw new ArgumentException("[" + rdoType.ToString() + "] is unknown item of RDOPropType enum", "MapiPropertyType");
            }
            return mapiPropType;
        }

        /// <summary>
        /// Each property read that throws gets a fallback: an empty name, and -1 for the item and
        /// child counts, unlike the 0 used by the RDO conversion. A child count of -1 counts as no
        /// subfolders.
        /// </summary>
        internal static ExchangeFolder ToExchangeFolder(this Folder folder, EWSProvider ewsProvider, ExchangeStoreType folderStoreType)
        {
            string folderDisplayName;
            try { folderDisplayName = folder.DisplayName; }
            catch { folderDisplayName = string.Empty; }

            int folderItemsCount;
            try { folderItemsCount = folder.TotalCount; }
            catch { folderItemsCount = -1; }

            int folderChildrenCount;
            try { folderChildrenCount = folder.ChildFolderCount; }
            catch { folderChildrenCount = -1; }

            // The folder ID and the two provider lookups are not guarded, so their failures reach
            // the caller.
            return new ExchangeFolder(ewsProvider, folderDisplayName, ewsProvider.UniqueIdToEntryId(folder.Id.UniqueId, folderStoreType, null), ewsProvider.GetDefaultItemTypeFriendlyName(folder.FolderClass), (folderChildrenCount > 0), folderItemsCount);
        }

        /// <summary>
        /// Wraps attachment.Content in a stream that is not disposed here, since GDI+ needs the
        /// source stream open for the whole lifetime of the Bitmap.
        /// </summary>
        internal static Bitmap GetBitmap(this FileAttachment attachment)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream(attachment.Content);
            return new Bitmap(ms);
        }

        /// <summary>
        /// Only Created, Modified and Deleted map to a contact action; any other EventType, such as
        /// Moved or Copied, throws ArgumentException.
        /// </summary>
        internal static Core.ContactSourceNotifications.ContactActionType ToActionType(this EventType type)
        {
            switch (type)
            {
                case EventType.Created:
                    return Core.ContactSourceNotifications.ContactActionType.Add;
                case EventType.Modified:
                    return Core.ContactSourceNotifications.ContactActionType.Update;
                case EventType.Deleted:
                    return Core.ContactSourceNotifications.ContactActionType.Delete;
                default:
                    throw new ArgumentException(String.Format("{0} is unknown EventType", type));
            }
        }
    }
}
