using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Redemption;
using Xunit;

namespace Enterprise.Tests.Exchange
{
    /// <summary>
    /// The store rules and Redemption members that other parts rest on: 007's table filter, the
    /// monitor's synchronizer, IDs written back into hand-written files, mailboxes made on logon.
    /// </summary>
    [Collection("Exchange store")]
    public class StoreTests : IDisposable
    {
        private const int PR_SUBJECT = 0x0037001E, PR_MESSAGE_CLASS = 0x001A001E, PR_LONGTERM_ENTRYID_FROM_TABLE = 0x66700102;
        private readonly ExchangeStore _store = new ExchangeStore();

        public void Dispose()
        {
            _store.Dispose();
        }

        private static RDOSession Logon(string alias)
        {
            RDOSession session = RedemptionLoader.new_RDOSession();
            session.LogonExchangeMailbox(alias, "standin");
            return session;
        }

        [Fact]
        public void HandWrittenItemsGetTheirIDsWrittenBack()
        {
            string file = Path.Combine(_store.ContactsDir, "anna-berg.xml");
            Assert.Null(XElement.Load(file).Attribute("entryId"));

            RDOMail anna = Logon("jdoe").GetDefaultFolder(rdoDefaultFolders.olFolderContacts).Items[1];
            XElement item = XElement.Load(file);
            Assert.Equal(anna.EntryID, (string)item.Attribute("entryId"));
            Assert.Equal(44, ((string)item.Attribute("sourceKey")).Length);
            Assert.Equal("Anna", ((RDOContactItem)anna).FirstName);
        }

        [Fact]
        public void AMailboxWithoutADirectoryGetsItsDefaultFoldersOnFirstLogon()
        {
            Assert.False(Directory.Exists(Path.Combine(_store.Dir, "agent")));
            RDOSession session = Logon("agent");
            Assert.Equal("Inbox", session.GetDefaultFolder(rdoDefaultFolders.olFolderInbox).Name);
            Assert.True(File.Exists(Path.Combine(_store.Dir, "agent", "Top of Information Store", "Sent Items", "folder.xml")));
            Assert.Equal("All Public Folders", session.GetDefaultFolder(rdoDefaultFolders.olPublicFoldersAllPublicFolders).Name);
        }

        [Fact]
        public void ATableFilterOfTwoContentRestrictionsFindsTheMessageAndRowsGiveBytes()
        {
            RDOSession session = Logon("agent");
            RDOFolder folder = session.Stores.DefaultStore.RootFolder.Folders.Add("welvitecAgentInfo", null);
            foreach (string subject in new[] { "Other", "Alrorix provider Configuration" })
            {
                RDOMail mail = folder.Items.Add("welvitec.Provider.Alrorix");
                mail.Subject = subject;
                mail.Save();
            }

            MAPITable table = folder.Items.MAPITable;
            table.Columns = new object[] { PR_LONGTERM_ENTRYID_FROM_TABLE, PR_SUBJECT, PR_MESSAGE_CLASS };
            RestrictionAnd and = table.Filter.SetKind(RestrictionKind.RES_AND) as RestrictionAnd;
            RestrictionContent bySubject = and.Add(RestrictionKind.RES_CONTENT) as RestrictionContent;
            bySubject.lpProp = "alrorix PROVIDER configuration";
            bySubject.ulFuzzyLevel = ContentFuzzyLevel.FL_IGNORECASE;
            bySubject.ulPropTag = PR_SUBJECT;
            RestrictionContent byClass = and.Add(RestrictionKind.RES_CONTENT) as RestrictionContent;
            byClass.lpProp = "welvitec.provider.alrorix";
            byClass.ulFuzzyLevel = ContentFuzzyLevel.FL_IGNORECASE;
            byClass.ulPropTag = PR_MESSAGE_CLASS;

            Assert.True(table.Filter.FindFirst(true));
            object[] row = (object[])table.GetRow();
            Assert.Equal("Alrorix provider Configuration", row[1]);
            string id = string.Concat(((object[])row[0]).Select(b => ((byte)b).ToString("x2")));
            RDOMail found = session.GetMessageFromID(id, "", 0x10);
            Assert.True(found.Store.CompareEntryIDs(found.EntryID, id));
            Assert.False(table.Filter.FindNext(true));
        }

        [Fact]
        public void TheSynchronizerReportsChangedAndDeletedItemsSinceItsState()
        {
            RDOSession service = Logon("agent");
            RDOSession monitor = RedemptionLoader.new_RDOSession();
            monitor.MAPIOBJECT = service.MAPIOBJECT;
            RDOFolder contacts = monitor.GetSharedDefaultFolder("jdoe", rdoDefaultFolders.olFolderContacts);
            Assert.Equal(22, ((byte[])contacts[0x65E00102]).Length);

            RDOSyncMessagesCollection first = ((IRDOFolder2)contacts).ExchangeSynchronizer.SyncItems("");
            Assert.Equal(3, first.Count);
            Assert.All(Enumerable.Range(1, 3).Select(first.Item), i => Assert.Equal(rdoSyncItemKind.sikChanged, i.Kind));

            RDOMail bob = contacts.Items[2];
            bob["http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/welvitecUniqueID"] = "T-1";
            bob.Save();
            string annaKey = first.Item(1).SourceKey;
            contacts.Items[1].Delete(redDeleteFlags.dfHardDelete);

            RDOSyncMessagesCollection second = ((IRDOFolder2)contacts).ExchangeSynchronizer.SyncItems(first.SyncData);
            Assert.Equal(2, second.Count);
            Assert.Equal("T-1", second.Item(1).Item["http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/welvitecUniqueID"]);
            Assert.Equal(rdoSyncItemKind.sikDeleted, second.Item(2).Kind);
            Assert.Equal(annaKey, second.Item(2).SourceKey);
            Assert.Equal(0, ((IRDOFolder2)contacts).ExchangeSynchronizer.SyncItems(second.SyncData).Count);
        }
    }
}
