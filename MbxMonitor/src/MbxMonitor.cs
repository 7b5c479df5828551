using System;
using System.Runtime.InteropServices;

using NLog;
using Redemption;
using welvitec.ECOPlatform.Service.DataStorage.Upsync;
using welvitec.Upsync;

namespace MbxMonitor
{
    /// <summary>
    /// Scans the Contacts folder of one mailbox for changes since the folder's saved sync anchor,
    /// records them through the DataHandler, then writes the Salesforce id of each contact the
    /// connector committed back into its Exchange item.
    /// Id is the user's UserId, Name the mailbox alias (Users.MailboxId); Args[0] is the connection
    /// string, Args[1] the MAPIOBJECT of the service's logged-on session.
    /// </summary>
    public class MbxMonitor : Job
    {
        private static Logger _logger = LogManager.GetLogger("MbxMonitor");

        private const int PR_SOURCE_KEY = 0x65E00102;

        /// <summary>
        /// The named property (PS_PUBLIC_STRINGS) that holds the contact's Salesforce id; the
        /// DataHandler reads it under the same name.
        /// </summary>
        private const string WelvitecUniqueId = "http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/welvitecUniqueID";

        /// <summary>
        /// E_UNEXPECTED, "Catastrophic failure": the service looks for that text in lower case to
        /// log its session on again.
        /// </summary>
        private const int E_UNEXPECTED = unchecked((int)0x8000FFFF);

        protected override void Run()
        {
            try
            {
                Scan();
            }
            catch (COMException ex)
            {
                if (ex.HResult != E_UNEXPECTED)
                    throw;
                throw new COMException(ex.Message.ToLowerInvariant(), ex.HResult);
            }
        }

        private void Scan()
        {
            DataHandler dataHandler = new DataHandler((string)Args[0]);

            // The session shares the service's logon, so it is not logged off here.
            RDOSession session = RedemptionLoader.new_RDOSession();
            session.MAPIOBJECT = Args[1];

            RDOFolder folder = session.GetSharedDefaultFolder(Name, rdoDefaultFolders.olFolderContacts);
            string folderKey = Hex(folder[PR_SOURCE_KEY]);
            _logger.Debug("scanning {0} ({1}), folder {2}", Name, Id, folderKey);

            User user = dataHandler.GetUser(Id);
            string anchor = user.ReloadContactsEX ? "" : dataHandler.GetSyncAnchor(folderKey, Id);

            RDOSyncMessagesCollection changes = ((IRDOFolder2)folder).ExchangeSynchronizer.SyncItems(anchor);
            for (int i = 1; i <= changes.Count; i++)
            {
                RDOSyncMessageItem change = changes.Item(i);
                if (change.Kind == rdoSyncItemKind.sikDeleted)
                {
                    dataHandler.HandleContactDelete(change.SourceKey, folderKey, Id, Name);
                }
                else if (change.Kind == rdoSyncItemKind.sikChanged)
                {
                    // distribution lists are not contacts and are skipped
                    RDOContactItem contact = change.Item as RDOContactItem;
                    if (contact != null)
                        dataHandler.HandleContactChange(contact, Convert.ToString(contact[WelvitecUniqueId]), change.SourceKey, folderKey, Id, Name);
                }
            }
            _logger.Debug("{0}: {1} changes", Name, changes.Count);

            dataHandler.SaveSyncAnchor(changes.SyncData, folderKey, Id, user.ReloadContactsEX);

            WriteBackTargetIds(dataHandler, folder);
        }

        /// <summary>
        /// Each Committed row gets its TargetId written into the Exchange item it came from and is
        /// then Posted; a row whose item is gone stays Committed.
        /// </summary>
        private void WriteBackTargetIds(DataHandler dataHandler, RDOFolder folder)
        {
            RDOItems items = folder.Items;
            foreach (ExchangeContact row in dataHandler.GetUserCommitList(Id))
            {
                // ItemId is NChar(75): SQL Server pads it with spaces.
                string itemId = row.ItemId.Trim();
                for (int i = 1; i <= items.Count; i++)
                {
                    RDOMail item = items[i];
                    if (Hex(item[PR_SOURCE_KEY]) == itemId)
                    {
                        item[WelvitecUniqueId] = row.TargetId;
                        item.Save();
                        dataHandler.SetContactStatus(row.ChangeId, ExchangeContactStatus.Posted);
                        _logger.Info("wrote TargetId {0} into {1} of {2}", row.TargetId, row.FullName, Name);
                        break;
                    }
                }
            }
        }

        private static string Hex(object bytes)
        {
            return BitConverter.ToString((byte[])bytes).Replace("-", "");
        }
    }
}
