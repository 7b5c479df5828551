/*
 * Runs each provider job through ExchangeProviderCreator for the RDO, FENRELIA2 and EWS types,
 * mostly as theories with one case per type, so every backend must give the same results. Setup
 * follows a fixed order: the field initializers copy the store and build the FENRELIA server, then
 * the constructor starts the server and builds TestExternalData from its port. GlobalInit is
 * called last. Dispose undoes the steps in reverse. Field definitions for first name, last name
 * and e-mail come from TestExternalData, and the Create helper opens a provider on the mailbox
 * store unless another store is asked for.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Enterprise.Tests.Exchange;
using ExchangeStandIn;
using FENRELIA;
using FENRELIA.StandIn;
using welvitec.Core.Redemption;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.ExchangeProvider;
using welvitec.ECOPlatform.ExchangeProvider.Content;
using Xunit;

namespace Enterprise.Tests.ExchangeProvider
{
    /// <summary>
    /// The jobs of the provider library (012) through ExchangeProviderCreator, after GlobalInit with
    /// the caller's settings, for each provider: RDO over the Redemption replacement, FENRELIA over
    /// the in-process FENRELIA stand-in, EWS over the EWS replacement, all on a copy of
    /// tests/data/exchange. Then the rules the jobs rest on.
    /// </summary>
    [Collection("Exchange store")]
    public class ExchangeProviderTests : IDisposable
    {
        /// <summary>
        /// The path from the mailbox root to the contacts folder, given as folder display names.
        /// </summary>
        private static readonly string[] ContactsPath = { "Top of Information Store", "Contacts" };
        /// <summary>
        /// Fields built directly from property tags, for the body and the message class, which the
        /// tests need as plain ExchangeField values.
        /// </summary>
        private static readonly ExchangeField Body = new ExchangeField("Body", 0x1000001F, null, null, RDOPropType.PT_STRING8, null);
        private static readonly ExchangeField MessageClass = new ExchangeField("MessageClass", 0x001A001F, null, null, RDOPropType.PT_STRING8, null);
        private readonly ExchangeStore _store = new ExchangeStore();
        /// <summary>
        /// Port 0 asks for any free port; the port really bound is read from BinPort after Start.
        /// </summary>
        private readonly FenreliaStandInServer _fenrelia = new FenreliaStandInServer(new NameValueCollection { { "BinPort", "0" } });
        private readonly TestExternalData _data;

        public ExchangeProviderTests()
        {
            // Must run before TestExternalData is built, since the settings take the port the
            // started server is bound to.
            _fenrelia.Start();
            _data = new TestExternalData(_fenrelia.BinPort);
            // Called for each test instance and undone in Dispose, so every test runs with
            // settings for its own server and store copy.
            ExchangeProviderCreator.GlobalInit(_data);
        }

        public void Dispose()
        {
            // Released before the server stops and the store copy is deleted, the reverse of the
            // setup order.
            ExchangeProviderCreator.GlobalRelease();
            _fenrelia.Stop();
            _store.Dispose();
        }

        private static IExchangeProvider Create(ExchangeProviderType type, ExchangeStoreType store = ExchangeStoreType.MailboxStore)
        {
            // Defaults to the mailbox store; tests pass PublicStore or Auto to reach the other
            // choices.
            return ExchangeProviderCreator.CreateInstance(true, store, type);
        }

        private ExchangeFieldValue LastName(string value)
        {
            return new ExchangeFieldValue(_data.ExchangeFieldLastName, value);
        }

        /// <summary>The contact Anna Berg of jdoe's Contacts folder.</summary>
        private ExchangeItem Berg(IExchangeProvider provider, params ExchangeField[] fields)
        {
            // Resolves the contacts folder, reads the given fields, or the first name when none
            // are given, from contacts whose last name equals "Berg". Single throws unless exactly
            // one contact matches.
            return provider.GetFolderItems(provider.GetFolderEntryID(ContactsPath), fields.Length > 0 ? fields : new[] { _data.ExchangeFieldFirstName }, new[] { LastName("Berg") }).Single();
        }

        private string WriteFile(string name, string text)
        {
            string path = Path.Combine(_store.Dir, name);
            // Files are written inside the store copy, so they are deleted along with it.
            File.WriteAllText(path, text);
            return path;
        }

        [Theory]
        [InlineData(ExchangeProviderType.RDO, null)]
        [InlineData(ExchangeProviderType.RDO, "agent")]
        [InlineData(ExchangeProviderType.FENRELIA2, null)]
        [InlineData(ExchangeProviderType.FENRELIA2, "agent")]
        [InlineData(ExchangeProviderType.EWS, null)]
        [InlineData(ExchangeProviderType.EWS, "agent@example.test")]
        public void X1_LogsOnAsTheSettingsUserOrAsTheGivenOne(ExchangeProviderType type, string user)
        {
            // Without a user the provider logs on with the settings' user. With a user, FENRELIA2
            // goes through its own factory and the others through CreateInstance. EWS is given a
            // full SMTP address, while RDO and FENRELIA2 take the alias.
            using (IExchangeProvider provider = user == null ? Create(type)
                : type == ExchangeProviderType.FENRELIA2 ? ExchangeProviderCreator.CreateInstanceFENRELIA(user, "standin")
                : ExchangeProviderCreator.CreateInstance(user, "standin", null, type))
            {
                Assert.Equal(user == null ? "jdoe@example.test" : "agent@example.test", provider.CurrentUser.SMTPAddress);
            }
        }

        [Fact]
        public void X1_RdoLogsOnByProfile()
        {
            // The overload with a single string logs on to RDO by profile name.
            using (IExchangeProvider provider = ExchangeProviderCreator.CreateInstance("Agent"))
                Assert.Equal("agent@example.test", provider.CurrentUser.SMTPAddress);
        }

        [Theory]
        [InlineData(ExchangeProviderType.RDO)]
        [InlineData(ExchangeProviderType.FENRELIA2)]
        [InlineData(ExchangeProviderType.EWS)]
        public void X2_ListsProfiles(ExchangeProviderType type)
        {
            // Created without a logon; only RDO lists profiles, and the other types return an
            // empty list.
            using (IExchangeProvider provider = ExchangeProviderCreator.CreateInstance(false, null, type))
                Assert.Equal(type == ExchangeProviderType.RDO ? new[] { "Default", "Agent" } : new string[0], provider.Profiles);
        }

        [Theory]
        [InlineData(ExchangeProviderType.RDO)]
        [InlineData(ExchangeProviderType.FENRELIA2)]
        [InlineData(ExchangeProviderType.EWS)]
        public void X3_BrowsesTheFolderTreeOfEachStore(ExchangeProviderType type)
        {
            using (IExchangeProvider provider = Create(type))
            {
                // Called without a folder ID, GetFolderSubFolders lists the top level of the
                // store.
                ExchangeFolder top = provider.GetFolderSubFolders().Single(f => f.Name == "Top of Information Store");
                Assert.True(top.HasSubFolders);
                ExchangeFolder contacts = top.GetSubFolders().Single(f => f.Name == "Contacts");
                // Every provider returns folder entry IDs as 40 upper-case hex characters, so IDs
                // compare equal across calls and across providers.
                Assert.Matches("^[0-9A-F]{40}$", contacts.EntryID);
                // Packing several values into one array gives a single assertion that shows all of
                // them when it fails.
                Assert.Equal(new object[] { "Contact", 3, false }, new object[] { contacts.DefaultItemTypeName, contacts.CountItems, contacts.HasSubFolders });
                Assert.Equal("Contacts", provider.GetFolderName(contacts.EntryID));
                Assert.Equal(3, provider.GetFolderItemsCount(contacts.EntryID));
                Assert.EndsWith(@"\Contacts", contacts.GetFolderPath());
                Assert.Equal("jdoe@example.test", contacts.GetOwner());
            }
            using (IExchangeProvider provider = Create(type, ExchangeStoreType.PublicStore))
            {
                ExchangeFolder shared = Assert.Single(provider.GetFolderSubFolders());
                // The top level of the public store holds exactly one folder, and it has two
                // contacts.
                Assert.Equal(new object[] { "Shared Contacts", "Contact", 2 }, new object[] { shared.Name, shared.DefaultItemTypeName, shared.CountItems });
            }
        }

        [Theory]
        [InlineData(ExchangeProviderType.RDO)]
        [InlineData(ExchangeProviderType.FENRELIA2)]
        [InlineData(ExchangeProviderType.EWS)]
        public void X4_FindsOrCreatesAFolderByPath(ExchangeProviderType type)
        {
            string[] path = { "Top of Information Store", "IA", "MCR" };
            List<string> calls = new List<string>();
            using (IExchangeProvider provider = Create(type))
            {
                // The lookup with only a path just searches: a missing path gives null and creates
                // nothing.
                Assert.Null(provider.GetFolderEntryID(path));
                // With classes and callbacks the lookup creates each missing level. The class
                // array runs alongside the path, so IA gets IPF.Note and MCR gets IPF.Contact. The
                // callbacks fire around each creation and skip the top folder, which already
                // exists.
                string id = provider.GetFolderEntryID(path, ExchangeStoreType.MailboxStore, new[] { null, "IPF.Note", "IPF.Contact" }, name => calls.Add("before " + name), name => calls.Add("after " + name));

                Assert.Equal(new[] { "before IA", "after IA", "before MCR", "after MCR" }, calls);
                // Each part of the path is matched without regard to case, and a call count still
                // at four shows the second lookup created nothing.
                Assert.Equal(id, provider.GetFolderEntryID(new[] { "top of information store", "ia", "mcr" }, ExchangeStoreType.MailboxStore));
                Assert.Equal(4, calls.Count);
                // The only subfolder of IA is MCR, whose IPF.Contact class shows up as the type
                // name Contact.
                Assert.Equal("Contact", provider.GetFolderSubFolders(provider.GetFolderEntryID(new[] { "Top of Information Store", "IA" })).Single().DefaultItemTypeName);

                ExchangeFolder added = provider.AddFolder(id, "Pictures", "IPF.Note");
                // IPF.Note shows up as the type name Mail, and a new folder starts with no items.
                Assert.Equal(new object[] { "Pictures", "Mail", 0 }, new object[] { provider.GetFolderName(added.EntryID), added.DefaultItemTypeName, added.CountItems });
            }
        }

        [Theory]
        [InlineData(ExchangeProviderType.RDO)]
        [InlineData(ExchangeProviderType.FENRELIA2)]
        [InlineData(ExchangeProviderType.EWS)]
        public void X5_ReadsTheFieldsOfTheItemsThatMatchTheFilter(ExchangeProviderType type)
        {
            using (IExchangeProvider provider = Create(type))
            {
                // Fields come back in the order they were asked for, which the next assertion
                // depends on.
                ExchangeItem anna = Berg(provider, _data.ExchangeFieldFirstName, _data.ExchangeFieldEmail1, ExchangeField.Keywords);

                // The multi-valued Keywords field is returned as one string with its values joined
                // by Environment.NewLine.
                Assert.Equal(new[] { "Anna", "anna@example.test", "Friends" + Environment.NewLine + "Work" }, anna.Fields.Select(f => f.Value));
                Assert.Matches("^[0-9A-F]{40}$", anna.LongTermEntryID);
            }
        }

        [Theory]
        [InlineData(ExchangeProviderType.RDO)]
        [InlineData(ExchangeProviderType.FENRELIA2)]
        [InlineData(ExchangeProviderType.EWS)]
        public void X6_AddsChangesAndDeletesItems(ExchangeProviderType type)
        {
            using (IExchangeProvider provider = Create(type))
            {
                string inbox = provider.GetFolderEntryID(new[] { "Top of Information Store", "Inbox" });
                // The last argument sets the message class when the mail is created; the next call
                // changes only the subject.
                string mailId = provider.AddMailItem(inbox, new[] { new ExchangeFieldValue(ExchangeField.Subject, "Config") }, new ExchangeFieldValue(MessageClass, "IPM.Note.Config"));
                provider.SetFolderItemValue(inbox, mailId, new[] { new ExchangeFieldValue(ExchangeField.Subject, "Config 2") });
                // Inbox holds no mail in the data files, so the new mail is the only item. Asking
                // for LongTermEntryID as a field returns the ID that AddMailItem gave.
                ExchangeItem mail = Assert.Single(provider.GetFolderItems(inbox, new[] { ExchangeField.Subject, MessageClass, ExchangeField.LongTermEntryID }));
                Assert.Equal(new[] { "Config 2", "IPM.Note.Config", mailId }, mail.Fields.Select(f => f.Value));

                string contacts = provider.GetFolderEntryID(ContactsPath);
                string contactId = provider.AddContactItem(contacts, new ExchangeContact { FirstName = "Dan", LastName = "Moss", Email1Address = "dan@example.test" });
                // Filtering on LongTermEntryID finds exactly the new contact, whose display name
                // is built from its first and last names.
                ExchangeItem dan = Assert.Single(provider.GetFolderItems(contacts, new[] { ExchangeField.DisplayName, _data.ExchangeFieldEmail1 }, new[] { new ExchangeFieldValue(ExchangeField.LongTermEntryID, contactId) }));
                Assert.Equal(new[] { "Dan Moss", "dan@example.test" }, dan.Fields.Select(f => f.Value));

                provider.DeleteFolderItems(contacts, new[] { new ExchangeFieldValue(ExchangeField.LongTermEntryID, contactId) });
                // Deleting by entry ID brings the folder back to its three original contacts.
                Assert.Equal(3, provider.GetFolderItemsCount(contacts));
            }
        }

        [Theory]
        [InlineData(ExchangeProviderType.RDO)]
        [InlineData(ExchangeProviderType.FENRELIA2)]
        [InlineData(ExchangeProviderType.EWS)]
        public void X7_AddsAndReadsAnAttachment(ExchangeProviderType type)
        {
            using (IExchangeProvider provider = Create(type))
            {
                ExchangeItem anna = Berg(provider);
                // The extra field values set the attachment's display name and hidden flag; the
                // hidden flag is written as "TRUE".
                anna.AddAttachment(WriteFile("notes.txt", "first"), new ExchangeFieldValue(ExchangeField.DisplayName, "Notes"), new ExchangeFieldValue(ExchangeField.AttachmentHidden, "TRUE"));

                Assert.Equal(1, anna.GetAttachmentsCount());
                ExchangeAttachment attachment = anna.GetAttachment(0, true, new[] { ExchangeField.DisplayName, ExchangeField.AttachmentHidden });
                Assert.Equal("first", Encoding.UTF8.GetString(attachment.Data));
                // Boolean fields read back as "True" or "False", whatever case was written.
                Assert.Equal(new[] { "Notes", "True" }, attachment.Fields.Select(f => f.Value));
            }
        }

        [Theory]
        [InlineData(ExchangeProviderType.RDO)]
        [InlineData(ExchangeProviderType.FENRELIA2)]
        [InlineData(ExchangeProviderType.EWS)]
        public void X8_AddsReadsAndRemovesAContactPicture(ExchangeProviderType type)
        {
            using (IExchangeProvider provider = Create(type))
            {
                ExchangeItem anna = Berg(provider);
                // The picture is added through the item object. The HasPicture checks read through
                // a fresh query, so they see what was stored.
                anna.AddPictureToContact(_store.PicturePath);

                Assert.Equal("True", Berg(provider, ExchangeField.HasPicture).Fields[0].Value);
                using (System.Drawing.Bitmap picture = anna.GetPictureOfContact())
                    Assert.True(picture.Width > 0);

                anna.RemovePictureFromContact();
                // After removal the getter returns null instead of throwing.
                Assert.Null(anna.GetPictureOfContact());
                Assert.Equal("False", Berg(provider, ExchangeField.HasPicture).Fields[0].Value);
            }
        }

        [Theory]
        [InlineData(ExchangeProviderType.RDO)]
        [InlineData(ExchangeProviderType.FENRELIA2)]
        [InlineData(ExchangeProviderType.EWS)]
        public void X9_SendsAMessageWithAnInlineImage(ExchangeProviderType type)
        {
            using (IExchangeProvider provider = Create(type))
            {
                // The HTML body refers to the image by cid with the attachment's key, logo.jpg;
                // each Attachments entry pairs that key with a file path.
                provider.SendMessage(new ExchangeMessage
                {
                    Subject = "Hello",
                    Body = "<img src=\"cid:logo.jpg\">",
                    BodyFormat = ExchangeMessageBodyFormat.HTML,
                    Recipients = new[] { new KeyValuePair<string, string>("Bob Stone", "bob@example.test") },
                    Attachments = new[] { new KeyValuePair<string, string>("logo.jpg", _store.PicturePath) },
                });

                string sent = provider.GetFolderEntryID(new[] { "Top of Information Store", "Sent Items" });
                ExchangeItem mail = Assert.Single(provider.GetFolderItems(sent, new[] { ExchangeField.Subject }));
                Assert.Equal("Hello", mail.Fields[0].Value);
                // The attachment is read from the sent mail by its entry ID and index 0. Its key
                // became the display name, and it is marked hidden.
                Assert.Equal(new[] { "logo.jpg", "True" }, provider.GetAttachmentFields(sent, mail.LongTermEntryID, 0, new[] { ExchangeField.DisplayName, ExchangeField.AttachmentHidden }).Select(f => f.Value));
            }
        }

        [Theory]
        [InlineData(ExchangeProviderType.RDO)]
        [InlineData(ExchangeProviderType.FENRELIA2)]
        [InlineData(ExchangeProviderType.EWS)]
        public void FolderPath_BothStoresFindEitherAndCreateOnlyInTheStoreAsked(ExchangeProviderType type)
        {
            // Three providers are opened side by side on the same store copy: Auto covers both
            // stores, and the other two cover one store each.
            using (IExchangeProvider both = Create(type, ExchangeStoreType.Auto))
            using (IExchangeProvider mailbox = Create(type))
            using (IExchangeProvider publicStore = Create(type, ExchangeStoreType.PublicStore))
            {
                // Auto finds a mailbox path even when PublicStore is named, so the store argument
                // does not limit the search. In the lines that follow, it decides where a missing
                // folder gets created.
                Assert.Equal(mailbox.GetFolderEntryID(ContactsPath), both.GetFolderEntryID(ContactsPath, ExchangeStoreType.PublicStore));
                Assert.Equal(publicStore.GetFolderEntryID(new[] { "Shared Contacts" }), both.GetFolderEntryID(new[] { "Shared Contacts" }));

                string team = both.GetFolderEntryID(new[] { "Team" }, ExchangeStoreType.PublicStore);
                Assert.Equal("Team", publicStore.GetFolderSubFolders().Single(f => f.EntryID == team).Name);
                Assert.Null(mailbox.GetFolderEntryID(new[] { "Team" }));

                // Auto has no single top level to list, so a listing without a folder ID throws
                // ArgumentException; a null path throws ArgumentNullException.
                Assert.Throws<ArgumentException>(() => both.GetFolderSubFolders());
                Assert.Throws<ArgumentNullException>(() => both.GetFolderEntryID(null));
            }
        }

        [Theory]
        [InlineData(ExchangeProviderType.RDO)]
        [InlineData(ExchangeProviderType.FENRELIA2)]
        [InlineData(ExchangeProviderType.EWS)]
        public void Filters_ReadWithAllEqualsDeleteWithAnyAndNeverWithoutOne(ExchangeProviderType type)
        {
            ExchangeField[] firstName = { _data.ExchangeFieldFirstName };
            using (IExchangeProvider provider = Create(type))
            {
                string contacts = provider.GetFolderEntryID(ContactsPath);
                // When reading, all filter values must match: the first name of one contact and
                // the last name of another find nothing.
                Assert.Empty(provider.GetFolderItems(contacts, firstName, new[] { new ExchangeFieldValue(_data.ExchangeFieldFirstName, "Anna"), LastName("Stone") }));
                Assert.Single(provider.GetFolderItems(contacts, firstName, new[] { new ExchangeFieldValue(_data.ExchangeFieldFirstName, "Anna"), LastName("Berg") }));

                // An empty filter deletes nothing; all three contacts remain.
                provider.DeleteFolderItems(contacts, new ExchangeFieldValue[0]);
                Assert.Equal(3, provider.GetFolderItems(contacts, firstName).Length);

                // When deleting, a contact matching any value goes, so both named last names are
                // removed and only the third contact is left.
                provider.DeleteFolderItems(contacts, new[] { LastName("Berg"), LastName("Stone") });
                Assert.Equal(new[] { "Carla" }, provider.GetFolderItems(contacts, firstName).Select(i => i.Fields[0].Value));
            }
        }

        [Theory]
        [InlineData(ExchangeProviderType.RDO)]
        [InlineData(ExchangeProviderType.FENRELIA2)]
        [InlineData(ExchangeProviderType.EWS)]
        public void LongValues_AreReadInFullWithoutAskingForTheEntryID(ExchangeProviderType type)
        {
            // 300 characters, written and then read back with only the body field requested and no
            // entry ID, and it must come back whole.
            string text = new string('x', 300);
            using (IExchangeProvider provider = Create(type))
            {
                ExchangeItem anna = Berg(provider);
                // The entry ID from the first read picks the item the long body is written to.
                provider.SetFolderItemValue(provider.GetFolderEntryID(ContactsPath), anna.LongTermEntryID, new[] { new ExchangeFieldValue(Body, text) });

                Assert.Equal(text, Berg(provider, Body).Fields.Single().Value);
            }
        }

        [Theory]
        [InlineData(ExchangeProviderType.RDO)]
        [InlineData(ExchangeProviderType.FENRELIA2)]
        [InlineData(ExchangeProviderType.EWS)]
        public void Attachments_AfterARemovalTheIndexNamesTheNextOne(ExchangeProviderType type)
        {
            using (IExchangeProvider provider = Create(type))
            {
                ExchangeItem anna = Berg(provider);
                anna.AddAttachment(WriteFile("a.txt", "a"));
                anna.AddAttachment(WriteFile("b.txt", "b"));
                // GetAttachment with only an index still returns the data.
                Assert.Equal("a", Encoding.UTF8.GetString(anna.GetAttachment(0).Data));

                // Removal shifts the later attachment down to index 0; index 1 is then past the
                // end and throws ArgumentOutOfRangeException.
                anna.RemoveAttachment(0);
                Assert.Equal(1, anna.GetAttachmentsCount());
                Assert.Equal("b", Encoding.UTF8.GetString(anna.GetAttachment(0).Data));
                Assert.Throws<ArgumentOutOfRangeException>(() => anna.GetAttachment(1));
            }
        }

        [Theory]
        [InlineData(ExchangeProviderType.RDO)]
        [InlineData(ExchangeProviderType.FENRELIA2)]
        [InlineData(ExchangeProviderType.EWS)]
        public void Recipients_TakeTheKeyAsNameAndTheValueAsAddress(ExchangeProviderType type)
        {
            using (IExchangeProvider provider = Create(type))
            {
                provider.SendMessage(new ExchangeMessage
                {
                    Subject = "Hello",
                    Body = "Hi",
                    BodyFormat = ExchangeMessageBodyFormat.PlainText,
                    Recipients = new[] { new KeyValuePair<string, string>("Bob Stone", "bob@example.test"), new KeyValuePair<string, string>("Emil Gray", "emil@example.test") },
                });
            }

            // Read straight from the ExchangeStandIn store after the provider has been disposed:
            // the user's SentMail default folder must hold exactly one submitted mail.
            Item mail = Store.Open().Logon("jdoe").Store.GetDefaultFolder("SentMail").GetItems().Single();
            Assert.True(mail.Submitted);
            // Each KeyValuePair's key became the recipient's name and its value the address.
            Assert.Equal(new[] { "Bob Stone <bob@example.test>", "Emil Gray <emil@example.test>" }, mail.Recipients.Select(r => r.Name + " <" + r.Address + ">"));
        }

        [Fact]
        public void Fenrelia_ANotAnsweringPortGivesNotResponding()
        {
            // Binds loopback port 0 and stops at once, which leaves a port number that was just
            // free and now has no listener.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // Creating the provider does not throw. Reading CurrentUser first reaches the service,
            // and that read fails with the not-responding error.
            using (IExchangeProvider provider = ExchangeProviderCreator.CreateInstanceFENRELIA("jdoe", "standin", null, new[] { new FENRELIA_ConnectionParams("127.0.0.1", 18121, 18122, 18123, closedPort) }))
                Assert.Equal(FENRELIA_ServiceErrors.FENRELIA_SERVICE_NOT_RESPONDING, Assert.Throws<FENRELIA_ServiceException>(() => provider.CurrentUser).Error);
        }
    }
}
