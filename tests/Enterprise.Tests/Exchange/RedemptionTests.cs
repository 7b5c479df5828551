/*
 * Exercises the welvitec.Core.Redemption wrappers, RedemptionSession and the IRedemption
 * interfaces, on a fresh copy of the mailbox files for every test. xUnit builds a new class
 * instance per test, so each test gets a new ExchangeStore and disposes it afterwards. The tests
 * cover logon by alias, by profile or through an existing RDOSession, and browsing stores and
 * folders. They also cover creating folders, properties by tag and by name, table filters, SQL
 * selection, attachments, sending and contact pictures. Results are checked through the wrappers
 * and, where writes happen, directly in the saved XML files; failures are checked by the COM codes
 * that Code pulls from the exception chain.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Redemption;
using welvitec.Core.Redemption;
using welvitec.Core.vCards;
using Xunit;

namespace Enterprise.Tests.Exchange
{
    /// <summary>
    /// The jobs of welvitec.Core.Redemption (010) through its own wrappers over the Redemption
    /// replacement and the Exchange stand-in, started from the mailbox files in tests/data/exchange.
    /// </summary>
    [Collection("Exchange store")]
    public class RedemptionTests : IDisposable
    {
        /// <summary>
        /// MAPI property tags used by the property, table and SQL tests; in the SQL test they
        /// appear as decimal numbers, so PR_SUBJECT 0x0037001F becomes 3604511.
        /// </summary>
        private const int PR_SUBJECT = 0x0037001F, PR_DISPLAY_NAME = 0x3001001F, PR_LONGTERM_ENTRYID_FROM_TABLE = 0x66700102;
        /// <summary>
        /// Property set GUIDs for named properties: the address set with id 0x8083 gives a
        /// contact's e-mail address in X5, and the public strings set holds the string-named
        /// property that X5 writes.
        /// </summary>
        private const string PSETID_Address = "{00062004-0000-0000-C000-000000000046}", PS_PUBLIC_STRINGS = "{00020329-0000-0000-C000-000000000046}";
        /// <summary>
        /// Created as a field, so the store copy exists and Store.Directory points at it before any
        /// test body runs.
        /// </summary>
        private readonly ExchangeStore _store = new ExchangeStore();

        public void Dispose()
        {
            _store.Dispose();
        }

        /// <summary>Reads each wrapper while the list's enumerator holds it; the enumerator disposes them when it ends.</summary>
        private static List<R> All<T, R>(System.Collections.IEnumerable list, Func<T, R> read)
        {
            // Cast and Select are lazy; ToList drives the enumeration to its end inside this call,
            // and the list keeps enumeration order, which the sequence assertions compare against.
            return list.Cast<T>().Select(read).ToList();
        }

        /// <summary>A contact kept beyond the enumeration, as the wrappers document: IsCustomDispose.</summary>
        private static IRedemptionContact Contact(IRedemptionFolder folder, string subject)
        {
            // A linear search in folder order; the first item whose subject is exactly equal wins,
            // and an item whose subject differs only in case does not match.
            foreach (IRedemptionContact contact in folder.ItemList)
            {
                if (contact.Subject == subject)
                {
                    contact.IsCustomDispose = true;
                    return contact;
                }
            }
            // Null when no subject matches; every caller here dereferences the result at once.
            return null;
        }

        /// <summary>
        /// Walks the exception and each inner exception in turn and returns the HResult of the
        /// first COMException whose code is not 0x80004005. This way a code wrapped by another
        /// exception is still found. It returns 0 when there is none, and an assertion against an
        /// expected code then fails.
        /// </summary>
        private static int Code(Exception e)
        {
            for (; e != null; e = e.InnerException)
                if (e is COMException && e.HResult != unchecked((int)0x80004005))
                    return e.HResult;
            return 0;
        }

        [Fact]
        public void X1_OpenSessionByAliasAndServer()
        {
            // Logs on by mailbox alias and server name; the session is already logged on when the
            // constructor returns.
            using (RedemptionSession session = new RedemptionSession("jdoe", "standin"))
            {
                Assert.True(session.LoggedOn);
                Assert.Equal("jdoe@example.test", session.CurrentUser.SMTPAddress);
            }
        }

        [Fact]
        public void X1_OpenSessionByProfileOrTheDefaultProfile()
        {
            // A profile name logs on as that profile's user; the empty string falls back to the
            // default profile, whose user is the same as the alias logon's.
            using (RedemptionSession agent = new RedemptionSession("Agent"))
            using (RedemptionSession byDefault = new RedemptionSession(""))
            {
                Assert.Equal("agent@example.test", agent.CurrentUser.SMTPAddress);
                Assert.Equal("jdoe@example.test", byDefault.CurrentUser.SMTPAddress);
            }
        }

        [Fact]
        public void X1_ASessionSharesAnotherOnesLogonThroughMAPIOBJECT()
        {
            // A raw RDOSession logged on outside the wrappers; the wrapper built from it must show
            // the same user and contents without a logon of its own.
            RDOSession service = RedemptionLoader.new_RDOSession();
            service.LogonExchangeMailbox("jdoe@example.test", "standin");
            using (RedemptionSession shared = new RedemptionSession(service))
            {
                Assert.True(shared.LoggedOn);
                Assert.Equal("jdoe@example.test", shared.CurrentUser.SMTPAddress);
                // Three is the number of contacts in the data files, and every test starts from an
                // untouched copy, so the count holds here.
                Assert.Equal(3, shared.StoreList.DefStore.DefaultFolderContacts.ItemList.Count);
            }
        }

        [Fact]
        public void X2_ProfilesAreListedBeforeLogon()
        {
            // The parameterless constructor leaves the session logged off, yet the profile list
            // can already be read, in the order asserted.
            using (RedemptionSession session = new RedemptionSession())
            {
                Assert.False(session.LoggedOn);
                Assert.Equal(new[] { "Default", "Agent" }, All<string, string>(session.ProfileList, p => p));
                Assert.Equal("Default", session.ProfileList.DefaultProfileName);
            }
        }

        [Fact]
        public void X3_ListStoresAndFolders()
        {
            using (RedemptionSession session = new RedemptionSession("jdoe", "standin"))
            {
                // The mailbox store is listed first and the public folders second; DefStore
                // returns the mailbox.
                Assert.Equal(new[] { "Mailbox - John Doe", "Public Folders" }, All<IRedemptionStore, string>(session.StoreList, s => s.Name));
                IRedemptionStore mailbox = session.StoreList.DefStore;
                Assert.Contains("Top of Information Store", All<IRedemptionFolder, string>(mailbox.RootFolder.FolderList, f => f.Name));

                IRedemptionFolder contacts = mailbox.DefaultFolderContacts;
                // The folder path begins with two backslashes and the store's name, not with the
                // name of the root folder.
                Assert.Equal(@"\\Mailbox - John Doe\Contacts", contacts.FolderPath);
                Assert.Equal(welvitec.Core.Redemption.OlItemType.olContactItem, contacts.DefaultItemType);
                Assert.Equal(new[] { "Anna Berg", "Bob Stone", "Carla Diaz" }, All<IRedemptionContact, string>(contacts.ItemList, c => c.Subject));
                // The entry ID is lower-cased before the lookup, so GetFolderByEntryID must ignore
                // the case of the ID string.
                Assert.Equal("Contacts", session.GetFolderByEntryID(contacts.EntryID.ToLowerInvariant()).Name);

                // PublicFolder lists only the top-level public folders, here a single one.
                Assert.Equal(new[] { "Shared Contacts" }, All<IRedemptionFolder, string>(session.PublicFolder.FolderList, f => f.Name));
            }
        }

        [Fact]
        public void X4_AddAFolderOnceByName()
        {
            using (RedemptionSession session = new RedemptionSession("jdoe", "standin"))
            {
                IRedemptionFolder top = session.StoreList.DefStore.DefaultFolderContacts;
                // Despite the variable name, the folder is created inside Contacts, and the class
                // argument gives it the contact item type.
                IRedemptionFolder added = top.FolderList.AddFolder("Suppliers: 2024", "IPF.Contact");
                Assert.Equal(welvitec.Core.Redemption.OlItemType.olContactItem, added.DefaultItemType);
                // The colon in the folder name turns into an underscore in the directory name, and
                // the folder's metadata sits in folder.xml.
                Assert.True(File.Exists(Path.Combine(_store.ContactsDir, "Suppliers_ 2024", "folder.xml")));

                // A second session reads the new folder from the files. Adding the same name in
                // lower case with no class argument fails, so folder names are compared without
                // regard to case.
                using (RedemptionSession other = new RedemptionSession("jdoe", "standin"))
                {
                    Exception e = Assert.ThrowsAny<Exception>(() => other.StoreList.DefStore.DefaultFolderContacts.FolderList.AddFolder("suppliers: 2024"));
                    Assert.Equal(unchecked((int)0x80040604), Code(e));
                }
            }
        }

        [Fact]
        public void X5_ReadAndWritePropertiesByTagAndByName()
        {
            using (RedemptionSession session = new RedemptionSession("jdoe", "standin"))
            {
                // Contact marks the wrapper custom-disposed, so it stays usable for reads and
                // writes after the folder enumeration has ended.
                IRedemptionContact anna = Contact(session.StoreList.DefStore.DefaultFolderContacts, "Anna Berg");
                Assert.Equal("Anna", anna.FirstName);
                Assert.Equal("Anna Berg", anna.Property[PR_DISPLAY_NAME].Value);
                // A named property given by numeric id, property set and type; for a contact it
                // reads back as the first e-mail address.
                Assert.Equal("anna@example.test", anna.Property[new RedemptionPropertyParameter(0x8083, PSETID_Address, welvitec.Core.Redemption.RDOPropType.PT_UNICODE)].Value);

                // Writing a string-named property creates it and writes the file at once; the file
                // check that follows comes without any Save call.
                anna.Property[new RedemptionPropertyParameter("welvitecUniqueID", PS_PUBLIC_STRINGS, welvitec.Core.Redemption.RDOPropType.PT_UNICODE)].Value = "U-42";
                Assert.Contains("name=\"welvitecUniqueID\"", File.ReadAllText(Path.Combine(_store.ContactsDir, "anna-berg.xml")));
            }
            // A new session opened through the Default profile reads the value from the files,
            // which shows that it lasts across sessions.
            using (RedemptionSession session = new RedemptionSession("Default"))
            {
                IRedemptionContact anna = Contact(session.StoreList.DefStore.DefaultFolderContacts, "Anna Berg");
                Assert.Equal("U-42", anna.Property[new RedemptionPropertyParameter("welvitecUniqueID", PS_PUBLIC_STRINGS, welvitec.Core.Redemption.RDOPropType.PT_UNICODE)].Value);
            }
        }

        [Fact]
        public void X5_AMissingPropertyReadsAsNullAndWritingNullRemovesIt()
        {
            using (RedemptionSession session = new RedemptionSession("jdoe", "standin"))
            {
                IRedemptionContact bob = Contact(session.StoreList.DefStore.DefaultFolderContacts, "Bob Stone");
                // A property the item lacks reports IsNull instead of throwing.
                Assert.True(bob.Property[0x3A08001F].IsNull);
                Assert.Equal("Bob", bob.FirstName);
                // Setting null deletes the property: FirstName then reads null, and the tag is
                // gone from the saved XML, again with no Save.
                bob.Property[0x3A06001F].Value = null;
                Assert.Null(bob.FirstName);
                Assert.DoesNotContain("0x3A06001F", File.ReadAllText(Path.Combine(_store.ContactsDir, "bob-stone.xml")));
            }
        }

        [Fact]
        public void X5_FindItemsThroughATableFilter()
        {
            using (RedemptionSession session = new RedemptionSession("jdoe", "standin"))
            {
                IRedemptionFolder contacts = session.StoreList.DefStore.DefaultFolderContacts;
                // GetIDsFromNames turns the named property into a tag for this folder; the tag
                // serves below both as a column and as a filter tag.
                int email = contacts.GetIDsFromNames(new RedemptionPropertyParameter(0x8083, PSETID_Address, welvitec.Core.Redemption.RDOPropType.PT_UNICODE));
                IRedemptionMapiTable table = contacts.MapiTableItems;
                // Each row carries only these two columns and is read by tag.
                table.Columns = new object[] { PR_SUBJECT, email };

                // Conditions added under KindAnd must all hold. The subject must contain "ST" in
                // any case, and the e-mail address must not be the excluded one. Of the three
                // contacts only one subject contains "st" in any case, and its address differs
                // from the excluded one, so exactly one row is left.
                IRedemptionRestrictionContent byName = table.Filter.KindAnd.AddContent();
                byName.PropTag = PR_SUBJECT;
                byName.FuzzyLevel = ContentFuzzyLevel.FL_SUBSTRING | ContentFuzzyLevel.FL_IGNORECASE;
                byName.Prop = "ST";
                IRedemptionRestrictionProperty byEmail = table.Filter.KindAnd.AddProperty();
                byEmail.PropTag = email;
                byEmail.Relop = PropsRelop.RELOP_NE;
                byEmail.Prop = "carla@example.test";

                // Single throws unless the filter leaves exactly one row.
                RedemptionRow row = All<RedemptionRow, RedemptionRow>(table.RowList, r => r).Single();
                Assert.Equal("Bob Stone", row[PR_SUBJECT]);
                Assert.Equal("bob@example.test", row[email]);
            }
        }

        [Fact]
        public void X5_SelectItemsBySqlWithANamedPropertyTag()
        {
            using (RedemptionSession session = new RedemptionSession("jdoe", "standin"))
            {
                IRedemptionFolder contacts = session.StoreList.DefStore.DefaultFolderContacts;
                int email = contacts.GetIDsFromNames(new RedemptionPropertyParameter(0x8083, PSETID_Address, welvitec.Core.Redemption.RDOPropType.PT_UNICODE));
                // Named-property ids are 0x8000 or higher, so the tag has its top bit set and is
                // negative as an int. The SQL below uses that negative number, quoted, as a column
                // name.
                Assert.True(email < 0);
                // Column names are quoted decimal tags. The address literal uses a different case
                // from the stored address and is still expected to match, so this comparison
                // ignores case.
                string sql = "SELECT \"" + PR_LONGTERM_ENTRYID_FROM_TABLE + "\", \"" + PR_SUBJECT + "\" from folder WHERE \"" + email + "\"='BOB@example.test' OR \"" + PR_SUBJECT + "\"='Carla Diaz'";

                List<string> found = new List<string>();
                foreach (IRedemptionSelectedRowList row in contacts.ItemList.MapiTable.ExecSelectSQL(contacts, sql))
                {
                    // The entry ID is looked up by its field name with the quotes from the SELECT,
                    // while the subject is looked up below by the bare decimal tag. If the field
                    // were missing, the DBNull default would make the string cast throw.
                    string id = (string)row.GetFieldValueOrDefault("\"" + PR_LONGTERM_ENTRYID_FROM_TABLE + "\"", DBNull.Value);
                    // Each entry pairs the row's subject with the subject of the mail opened by
                    // the row's entry ID, so a doubled name shows that the ID leads back to the
                    // same item.
                    found.Add(row.GetFieldValueOrDefault(PR_SUBJECT.ToString(), DBNull.Value) + " " + session.GetMailByEntryID(id).Subject);
                }
                // Rows come back in folder order, one for the address match and one for the
                // subject match.
                Assert.Equal(new[] { "Bob Stone Bob Stone", "Carla Diaz Carla Diaz" }, found);
            }
        }

        [Fact]
        public void X7_AddReadAndRemoveAttachments()
        {
            string entryID;
            using (RedemptionSession session = new RedemptionSession("jdoe", "standin"))
            {
                // AddMail creates the mail in Drafts. The second argument of Add becomes the
                // display name, while FileName keeps the source file's name, as the reads below
                // show.
                IRedemptionMail mail = session.StoreList.DefStore.DefaultFolderDrafts.ItemList.AddMail();
                mail.Subject = "With attachments";
                mail.AttachmentList.Add(_store.PicturePath, "first.jpg");
                mail.AttachmentList.Add(_store.PicturePath, "second.jpg");
                mail.Save();
                // The entry ID is read after Save, and the next block opens a new session, so only
                // what was saved can be read back.
                entryID = mail.EntryID;
            }
            using (RedemptionSession session = new RedemptionSession("jdoe", "standin"))
            {
                IRedemptionMail mail = session.GetMailByEntryID(entryID);
                IRedemptionAttachment first = mail.AttachmentList[0];
                Assert.Equal("first.jpg", first.DisplayName);
                Assert.Equal("picture.jpg", first.FileName);
                // Attachment numbers start at 1 and follow the order in which attachments were
                // added.
                Assert.Equal(1, first.Number);
                Assert.Equal(File.ReadAllBytes(_store.PicturePath), first.AsArray);

                // Remove takes a zero-based index, and the later attachment shifts down to index
                // 0. Numbers are not reused: the survivor keeps 2 and the attachment added again
                // gets 3.
                mail.AttachmentList.Remove(0);
                Assert.Equal("second.jpg", mail.AttachmentList[0].DisplayName);
                mail.AttachmentList.Add(_store.PicturePath, "first.jpg");
                mail.Save();
                Assert.Equal(new long[] { 2, 3 }, All<IRedemptionAttachment, long>(mail.AttachmentList, a => a.Number));
            }
        }

        [Fact]
        public void X9_AddRecipientsAndSendToSentItems()
        {
            using (RedemptionSession session = new RedemptionSession("jdoe", "standin"))
            {
                // The mail is created in the Outbox; Send takes it out, leaving the Outbox count
                // at 0, and stores it in Sent Items under its entry ID.
                IRedemptionMail mail = session.OutboxFolder.ItemList.AddMail();
                mail.Subject = "Hello";
                // AddEx takes a name, an address and an address type; the EX recipient gives a
                // mailbox alias, which ResolveAll resolves against the store's users.
                mail.RecipientList.AddEx("Bob", "bob@example.test", "SMTP");
                mail.RecipientList.AddEx("Agent", "agent", "EX");
                Assert.True(mail.RecipientList.ResolveAll());
                mail.Send();

                // After Send the same wrapper's EntryID names the XML file in Sent Items.
                Assert.True(File.Exists(Path.Combine(_store.Dir, "jdoe", "Top of Information Store", "Sent Items", mail.EntryID + ".xml")));
                Assert.Equal(0, session.OutboxFolder.ItemList.Count);
                IRedemptionMail sent = session.GetMailByEntryID(mail.EntryID);
                Assert.True(sent.Submitted);
                // Each address keeps the form it was added in: the SMTP address in full, the EX
                // address as the alias.
                Assert.Equal(new[] { "bob@example.test", "agent" }, All<IRedemptionRecipient, string>(sent.RecipientList, r => r.Address));

                // An alias that names no mailbox makes ResolveAll return false instead of
                // throwing.
                sent.RecipientList.AddEx("Nobody", "nobody", "EX");
                Assert.False(sent.RecipientList.ResolveAll());
            }
        }

        [Fact]
        public void X8_ContactPictureAndVCard()
        {
            using (RedemptionSession session = new RedemptionSession("jdoe", "standin"))
            {
                IRedemptionFolder contacts = session.StoreList.DefStore.DefaultFolderContacts;
                // The new contact is created in Contacts; Save derives Subject from the first and
                // last names.
                IRedemptionContact added = contacts.ItemList.AddContact();
                added.FirstName = "Fay";
                added.LastName = "Hart";
                added.Email1Address = "fay@example.test";
                added.AddPicture(_store.PicturePath);
                added.Save();
                Assert.Equal("Fay Hart", added.Subject);

                // The contact is looked up again through the folder, so the checks read the saved
                // item rather than the wrapper that added the picture.
                IRedemptionContact fay = Contact(contacts, "Fay Hart");
                Assert.True(fay.HasPicture);
                // AsVCard returns a message whose first attachment holds the vCard text. The vCard
                // class parses that text, and the photo is decoded back into a bitmap.
                string card = fay.AsVCard.AttachmentList[0].AsText;
                Assert.Contains("EMAIL;TYPE=INTERNET:fay@example.test", card);
                // 8 by 6 pixels is the size of picture.jpg, so the photo survives the round trip
                // through the vCard.
                using (Bitmap picture = new vCard(new StringReader(card)).Photos[0].GetBitmap())
                    Assert.Equal(new Size(8, 6), picture.Size);

                fay.RemovePicture();
                fay.Save();
                // A third lookup, made after Save, confirms the removal reached the store.
                Assert.False(Contact(contacts, "Fay Hart").HasPicture);
            }
        }

        [Fact]
        public void Errors_UnknownMailboxOrProfileFailsTheLogon()
        {
            // An unknown alias and an unknown profile fail in the constructor with the same code.
            Assert.Equal(unchecked((int)0x80040111), Code(Assert.ThrowsAny<Exception>(() => new RedemptionSession("nobody", "standin"))));
            Assert.Equal(unchecked((int)0x80040111), Code(Assert.ThrowsAny<Exception>(() => new RedemptionSession("Nobody"))));

            RDOSession session = RedemptionLoader.new_RDOSession();
            session.LogonExchangeMailbox("jdoe", "standin");
            // Opening the default folder of a mailbox that does not exist fails with a code of its
            // own, and the logon stays usable.
            Assert.Equal(unchecked((int)0x8004010F), Code(Assert.ThrowsAny<Exception>(() => session.GetSharedDefaultFolder("nobody", rdoDefaultFolders.olFolderContacts))));
            session.Logoff();
            // After Logoff the session object still exists, and a folder request on it throws
            // another code.
            Assert.Equal(unchecked((int)0x80040605), Code(Assert.ThrowsAny<Exception>(() => session.GetDefaultFolder(rdoDefaultFolders.olFolderInbox))));

            // With no store directory set, even a valid alias cannot log on; Dispose later clears
            // the setting again and deletes the copy.
            ExchangeStandIn.Store.Directory = null;
            Assert.Equal(unchecked((int)0x80040111), Code(Assert.ThrowsAny<Exception>(() => new RedemptionSession("jdoe", "standin"))));
        }
    }
}
