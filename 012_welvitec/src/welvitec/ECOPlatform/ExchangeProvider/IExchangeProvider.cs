/*
 * Defines the contract for a mail store provider that works on folders, items, attachments and
 * contact pictures, each addressed by entry ID strings. A second interface supplies read-only
 * settings and lookups such as profile details, credentials and default columns. Every member is
 * abstract, so all behaviour lives in implementations. Callers resolve a folder path to an entry
 * ID with GetFolderEntryID and pass that ID to the other members.
 */
using System;
using System.Collections.Generic;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.ExchangeProvider.Content;
using Redemption;
using System.Drawing;

namespace welvitec.ECOPlatform.ExchangeProvider
{
    /// <summary>
    /// Inherits IDisposable, so whoever creates a provider owns it and should dispose it once done.
    /// </summary>
    public interface IExchangeProvider: IDisposable
    {
        string UserName { get; }
        string ServerName { get; }
        ExchangeProviderType ProviderType { get; }
        ExchangeStoreType StoreType { get; }
        ExchangeAddressEntry CurrentUser { get; }
        string[] Profiles { get; }
        void Reset();
        
        /// <summary>
        /// Only folderPath is required; the store type, path classes and both callbacks default to
        /// null, so a plain call passes just the path.
        /// </summary>
        string GetFolderEntryID(string[] folderPath, ExchangeStoreType? createIfAbsent = null, string[] folderPathClasses = null, Action<string> beforeCreate = null, Action<string> afterCreate = null);
        string GetFolderPath(string folderEntryID);
        string GetFolderName(string folderEntryID);
        int GetFolderItemsCount(string folderEntryID);
        ExchangeFolder[] GetFolderSubFolders(string folderEntryID = null);
        ExchangeFolder AddFolder(string parentFolderEntryID, string newFolderName, string newFolderClass = null);

        /// <summary>
        /// The filter and datesAfter parameters are optional and default to null.
        /// </summary>
        ExchangeItem[] GetFolderItems(string folderEntryID, ExchangeField[] properties, ExchangeFieldValue[] filter = null, DateTime? datesAfter = null);
        void SetFolderItemValue(string folderEntryID, string itemEntryID, ExchangeFieldValue[] values);
        void DeleteFolderItems(string folderEntryID, ExchangeFieldValue[] filter);

        void SendMessage(ExchangeMessage message);
        string AddContactItem(string folderEntryID, ExchangeContact contact);
        string AddMailItem(string folderEntryID, ExchangeFieldValue[] properties = null, ExchangeFieldValue mailClass = null);

        /// <summary>
        /// Subscribe and Unsubscribe take the same folder ID and delegate pair, so callers should
        /// keep the delegate instance to pass back when unsubscribing.
        /// </summary>
        bool SubscribeItemsChanged(string folderEntryID, Action<IEnumerable<ChangedFolderItem>> folderItemChanged);
        bool UnsubscribeItemsChanged(string folderEntryID, Action<IEnumerable<ChangedFolderItem>> folderItemChanged);

        ExchangeAttachment AddAttachment(string folderEntryID, string itemEntryID, string filePath, ExchangeFieldValue[] values = null);

        int GetAttachmentsCount(string folderEntryID, string itemEntryID);
        /// <summary>
        /// Attachments are addressed by folder ID, item ID and an int index, and
        /// GetAttachmentsCount reports how many there are.
        /// </summary>
        byte[] GetAttachmentData(string folderEntryID, string itemEntryID, int attachmentIndex);
        ExchangeFieldValue[] GetAttachmentFields(string folderEntryID, string itemEntryID, int attachmentIndex, ExchangeField[] properties);
        void RemoveAttachment(string folderEntryID, string itemEntryID, int attachmentIndex);

        void AddPictureFromFile(string folderEntryID, string contactEntryID, string filePath);
        Bitmap GetPicture(string folderEntryID, string contactEntryID);
        void RemovePicture(string folderEntryID, string contactEntryID);
    }

    /// <summary>
    /// Read-only settings and lookups, with the FENRELIA, RDO and EWS members kept in separate
    /// groups.
    /// </summary>
    public interface IExchangeProviderExternalData
    {
        ExchangeStoreType DefaultStoreType { get; }
        ExchangeProviderType DefaultProviderType { get; }

        IEnumerable<ExchangeField> GetDefaultColums(ExchangeProviderType providerType);

        FENRELIA.FENRELIA_ConnectionParams[] FENRELIAConnectionParams { get; }
        string FENRELIAConfigName { get; }

        bool RDOIsUserExchangeProfile { get; }
        string RDOExchangeProfile { get; }
        string RDOExchangeServerName { get; }
        string RDOExchangeAlias { get; }

        ExchangeField ExchangeFieldFirstName { get; }
        ExchangeField ExchangeFieldLastName { get; }
        ExchangeField ExchangeFieldEmail1 { get; }

        string EWSUserName { get; }
        /// <summary>
        /// The EWS password is held as a SecureString rather than a plain string.
        /// </summary>
        System.Security.SecureString EWSPassword { get; }
        string EWSDomain { get; }
        string EWSAutodiscoverEmail { get; }
        string EWSServiceURL { get; }

        string GetEmailFromAlias(string alias);

        //https://msdn.microsoft.com/en-us/library/office/bb204101(v=exchg.140).aspx
        string EWSImpersonateUserEmail { get; }
        int EWSExchangeVersion { get; }
    }
}
