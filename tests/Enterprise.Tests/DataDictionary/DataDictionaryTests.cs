/*
 * Checks the shared data dictionary storage end to end, with each test starting from the state the
 * one before it left. The helpers read that state from outside the storage. FileNames lists a
 * cache folder in a fixed order, and Value turns a column name into the index that keys a
 * contact's fields. ConfigMails reads the configuration mails back from the Exchange folder, and
 * TrustRanking reads the ranking order back from a newly fetched ExchangeSource. SqlSource builds
 * an ACS contract that the later tests add, rename and remove.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Enterprise.Tests.Core;
using welvitec.Core.Common;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.ECOPlatform.DataDictionary;
using welvitec.ECOPlatform.DataDictionary.BinaryCache;
using welvitec.ECOPlatform.DataDictionary.Exchange;
using welvitec.ECOPlatform.DataDictionary.StorageData;
using welvitec.ECOPlatform.ExchangeProvider;
using welvitec.ECOPlatform.ExchangeProvider.Content;
using Xunit;

namespace Enterprise.Tests.DataDictionary
{
    /// <summary>
    /// The jobs of the data dictionary (011) through DataDictionaryContainer as a host joins it:
    /// GlobalInit with the test external data, UpdateStorageToActualVersion, InitStorage, then reads,
    /// sorting and definition changes, and the rules they rest on. The storage is one per process,
    /// so the tests run in the order of their names: first on the cache alone (Exchange can't be
    /// reached), then with the Exchange stand-in. Without the column dictionary (EF4 can't load its
    /// model on Mono) the merge keys are the fields at index 0, so the cached items keep email1 there.
    /// </summary>
    [Collection("Exchange store")]
    [TestCaseOrderer("Enterprise.Tests.DataDictionary.ByNameOrderer", "Enterprise.Tests")]
    public class DataDictionaryTests : IClassFixture<DataDictionaryHost>
    {
        /// <summary>
        /// The reserved repository name; it is used both as an item name and as the expected
        /// subject of its configuration mail.
        /// </summary>
        private const string Mcr = "Master Contact Repository";
        private readonly DataDictionaryHost _host;

        public DataDictionaryTests(DataDictionaryHost host)
        {
            _host = host;
        }

        /// <summary>
        /// Every access returns the one container instance, so changes made in one test are seen by
        /// the next.
        /// </summary>
        private static IDataDictionaryStorage Storage
        {
            get { return DataDictionaryContainer.Instance; }
        }

        private static string[] FileNames(string dir)
        {
            // Ordinal order puts uppercase before lowercase, so "ACSList_v2.dat",
            // "Partners_v2.dat" and "Suppliers_v2.dat" come before "a_v2.dat", matching the fixed
            // arrays below.
            return Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal).ToArray();
        }

        private static string Value(StorageContact contact, StorageColumnCollection columns, string column)
        {
            // Fields are keyed by column index, not by name. The result is null both when the
            // column is unknown and when the contact has no value at that index.
            long? index = columns.IndexOf(column);
            return index.HasValue && contact.Fields.ContainsKey(index.Value) ? contact.Fields[index.Value].Value : null;
        }

        /// <summary>The configuration mails of one class in the IA-Info folder, with the given fields.</summary>
        private static ExchangeItem[] ConfigMails(ExchangeFieldValue mailClass, params ExchangeField[] fields)
        {
            // A public-store provider is created for each query and disposed after it. The
            // one-element class array limits the result to mails of that class.
            using (IExchangeProvider provider = ExchangeProviderCreator.CreateInstance(true, ExchangeStoreType.PublicStore))
                return provider.GetFolderItems(provider.GetFolderEntryID(TestDataDictionaryExternalData.IAInfoPath), fields, new[] { mailClass });
        }

        private static int TrustRanking(string acsName)
        {
            // An ExchangeSource is fetched and disposed for each lookup, and the Index of the
            // named entry in its trust ranking order is returned.
            using (ExchangeSource exchange = DataDictionaryContainer.GetExchangeSource())
                return exchange.TrustRankingOrder[acsName].Index;
        }

        private static AlternateContactSource SqlSource(string name)
        {
            // T09 shows that an item built here ends with trust ranking 10 once it is added.
            return new AlternateContactSource(DataDictionaryItemType.SqlServer, name, null, null, true, DateTime.MinValue, DateTime.MinValue, 0, null,
                                              false, "customers", null, null, null, null, null, "Provider=SQLOLEDB;Data Source=crm", "SELECT * FROM Contacts", null);
        }

        [Fact]
        public void T01_J1_DropsCacheFilesOfOtherVersions()
        {
            // Only the _v2 cache files are left, both in the data folder and in the dictionary
            // folder.
            DataDictionaryContainer.UpdateStorageToActualVersion();

            Assert.Equal(new[] { "a_v2.dat" }, FileNames(Runtime.DataPath));
            Assert.Equal(new[] { "ACSList_v2.dat", "Partners_v2.dat", "Suppliers_v2.dat", "a_v2.dat" }, FileNames(Runtime.DataDictionaryPath));
        }

        [Fact]
        public void T02_J2_BootstrapsFromTheCacheAndLogsTheFailedRefresh()
        {
            using (var trace = new TraceCollector())
            {
                // Exchange isn't started yet, so the ACS list refresh fails and only leaves a
                // trace line; the items still load from the cached files.
                Storage.InitStorage();

                Assert.NotEmpty(trace.Containing("ReloadACSList"));
            }

            AlternateContactSource[] sources = Storage.GetContractGroup<AlternateContactSource>();
            // Each source is shown as Name:count: Partners has three cached contacts and Suppliers
            // one.
            Assert.Equal(new[] { "Partners:3", "Suppliers:1" }, sources.Select(item => item.Name + ":" + item.Contacts.Length).OrderBy(name => name));
            // Four source contacts merge into three, because one e-mail is shared by a Partners
            // contact and a Suppliers contact (see T04).
            Assert.Equal(3, Storage.GetMergedContactsContacts().Count);
            // Once InitStorage has run, the version upgrade throws, so it can only come before
            // initialisation.
            Assert.Throws<Exception>(() => DataDictionaryContainer.UpdateStorageToActualVersion());
        }

        [Fact]
        public void T03_J3_ReadsTheCachedItemsAsContracts()
        {
            AlternateContactSource partners = Storage.GetContractGroup<AlternateContactSource>().Single(item => item.Name == "Partners");

            // The four values are compared as one array, so a failure shows all of them together.
            Assert.Equal(new object[] { DataDictionaryItemType.SqlServer, 10, "partner companies", "Provider=SQLOLEDB;Data Source=crm;Initial Catalog=Partners" },
                         new object[] { partners.Type, partners.TrustRanking, partners.Description, partners.ConnectionString });
            Assert.Equal(new[] { "0:email1", "37:firstName", "38:lastName", "100:uniqueID" }, partners.Columns.OrderBy(c => c.Index).Select(c => c.Index + ":" + c.Name));
            Assert.Contains(partners.Contacts, c => c.Fields.Any(f => f.Index == 100 && f.Value == "p-2") && c.Fields.Any(f => f.Index == 38 && f.Value == "Adams"));
            // 4 is the three Partners contacts plus the one Suppliers contact.
            Assert.Equal(4, Storage.GetStorageItemsSourceContacts(DataDictionaryItemType.AlternateContactSource).Length);
            Assert.Equal(3, Storage.GetContractGroup<MergedContacts>().Single().Contacts.Length);
        }

        [Fact]
        public void T04_MergeGroupsByEmailAndTakesFieldsByTrustRanking()
        {
            StorageMergedContacts merged = Storage.GetMergedContactsItem();
            // The lookup goes through the merge key column email1 and its value.
            StorageMergedContact anna = merged.GetMergedContact("email1", "anna@example.test");

            // Partners (rank 10) wins over Suppliers (rank 11); company comes from Suppliers only.
            Assert.Equal(new[] { "Anna", "Young", "Supplies Inc" }, new[] { "firstName", "lastName", "company" }.Select(c => Value(anna, merged.Columns, c)));
            Assert.Equal(new[] { "Partners", "Suppliers" }, anna.OriginalContacts.Select(o => o.StorageName).OrderBy(n => n));
            // read on a thread of its own, where Mono reports a runaway recursion as an exception
            object rankings = null;
            // The catch turns an exception into its type name, so a runaway recursion shows up as
            // a readable mismatch in the assert below instead of stopping the run.
            Thread read = new Thread(() => { try { rankings = anna.OriginalContacts.OrderBy(o => o.StorageName).Select(o => ((IParent)o).StorageTrustRanking).ToArray(); } catch (Exception e) { rankings = e.GetType().Name; } });
            read.Start();
            read.Join();
            // The rankings are ordered by storage name: Partners 10, then Suppliers 11.
            Assert.Equal(new[] { 10, 11 }, rankings);
            // Max has no e-mail: a merged contact of his own.
            Assert.Single(merged.Contacts, c => Value(c, merged.Columns, "lastName") == "Miller");
        }

        [Fact]
        public void T05_ItemTypeGroupsSelectTheirItems()
        {
            // Both Any and the AlternateContactSource group match the Access item; the SqlServer
            // filter doesn't, so it gives null.
            Assert.Equal(DataDictionaryItemType.Access, Storage.GetStorageItem(DataDictionaryItemType.Any, "Suppliers").Type);
            Assert.Equal(DataDictionaryItemType.Access, Storage.GetStorageItem(DataDictionaryItemType.AlternateContactSource, "Suppliers").Type);
            Assert.Null(Storage.GetStorageItem(DataDictionaryItemType.SqlServer, "Suppliers"));
            // AllACS matches the two cached sources, and no BES item exists yet.
            Assert.Equal(2, Storage.GetStorageItems(DataDictionaryItemType.AllACS).Count());
            Assert.Equal(DataDictionaryItemType.MergedContacts, Storage.GetStorageItems(DataDictionaryItemType.Mrg).Single().Type);
            Assert.Empty(Storage.GetStorageItems(DataDictionaryItemType.AllBES));
            // The merged group shares no bit with the ACS, BES and XML groups (its loader would wait for itself).
            Assert.Equal(DataDictionaryItemType.Unknown, DataDictionaryItemType.Mrg & (DataDictionaryItemType.AllACS | DataDictionaryItemType.AllBES | DataDictionaryItemType.storageReferenceXml));
        }

        [Fact]
        public void T06_J10_SortsContactsAndRewritesTheItemFile()
        {
            // The sort reads its order from the shared external data, so this setting must be made
            // before SortContacts.
            _host.Data.SortOrder = PortalContactsSearchOrder.LastFirst;
            Storage.SortContacts(DataDictionaryItemType.SqlServer, "Partners");

            StorageItem partners = Storage.GetStorageItem(DataDictionaryItemType.SqlServer, "Partners");
            // LastFirst orders by last name: Adams, Miller, Young.
            Assert.Equal(new[] { "Adams", "Miller", "Young" }, Storage.GetStorageItemsSourceContacts(DataDictionaryItemType.SqlServer, "Partners").Select(c => Value(c, partners.Columns, "lastName")));

            // Round trip: the file written by the sort reads back as the item in memory.
            var saved = BinaryManager.Instance.Load<StorageAlternateContactSource>(_host.CacheFile("Partners"));
            // Serializing both contracts to JSON compares every serialized property at once.
            Assert.Equal(Newtonsoft.Json.JsonConvert.SerializeObject(((StorageAlternateContactSource)partners).ToContract()),
                         Newtonsoft.Json.JsonConvert.SerializeObject(saved.ToContract()));
        }

        [Fact]
        public void T07_RemovingASourceTakesItsContactsOutOfTheMergedList()
        {
            _host.StartExchange();

            // True means the item was found and removed.
            Assert.True(Storage.RemoveDataDictionaryItem(DataDictionaryItemType.SqlServer, "Partners"));

            StorageMergedContacts merged = Storage.GetMergedContactsItem();
            StorageMergedContact anna = merged.GetMergedContact("email1", "anna@example.test", true);
            // With Partners gone, the first name comes from Suppliers, now the only original
            // contact.
            Assert.Equal(new[] { "Annie", "Suppliers" }, new[] { Value(anna, merged.Columns, "firstName"), anna.OriginalContacts.Single().StorageName });
            // A contact that came only from Partners no longer has a merged contact.
            Assert.Null(merged.GetMergedContact("email1", "zoe@example.test"));
            Assert.False(File.Exists(_host.CacheFile("Partners")));
        }

        [Fact]
        public void T08_J4_RefreshesTheAcsListFromExchange()
        {
            _host.StartExchange();

            // The cached ACS list is replaced by the one held in Exchange, which holds only Active
            // Directory and the repository.
            Storage.ReloadDataDictionaryItemsList(DataDictionaryItemType.AlternateContactSource);

            AlternateContactSource[] sources = Storage.GetContractGroup<AlternateContactSource>(true).OrderBy(item => item.Name).ToArray();
            // After ordering by name, Active Directory comes first with rank 10, then the
            // repository with rank 1.
            Assert.Equal(new object[] { "Active Directory", DataDictionaryItemType.ActiveDirectory, 10, Mcr, DataDictionaryItemType.Mcr, 1 },
                         sources.SelectMany(s => new object[] { s.Name, s.Type, s.TrustRanking }));
            // sources[1] is the repository, because "Active Directory" sorts before "Master
            // Contact Repository".
            Assert.Equal(_host.Data.McrFolderEntryID, sources[1].FolderEntryID);
            Assert.Equal(Mcr, ConfigMails(_host.Data.MasterContactRepositoryMailClass, ExchangeField.Subject).Single().Fields.Single().Value);
            // Dropping Suppliers from the list also deletes its cache file.
            Assert.False(File.Exists(_host.CacheFile("Suppliers")));
            // The list file on disk holds the same two names.
            Assert.Equal(new[] { "Active Directory", Mcr }, BinaryManager.Instance.Load<List<StorageAlternateContactSource>>(_host.Data.BinaryCacheAcsListFilePath).Select(s => s.Name).OrderBy(n => n));
        }
        [Fact]
        public void T09_J6_AddsRenamesAndRemovesAnAcsDefinition()
        {
            _host.StartExchange();
            TestDataDictionaryExternalData data = _host.Data;
            AlternateContactSource crm = SqlSource("CRM");
            bool remerge;

            // remerge comes back true when a new ACS is added, because the merged list now has a
            // new source.
            Storage.AddOrUpdateDataDictionaryItem(crm, out remerge);

            Assert.True(remerge);
            // The new source takes rank 10 ahead of Active Directory; T11 shows the order with two
            // added sources.
            Assert.Equal(10, crm.TrustRanking);
            Assert.Equal(10, TrustRanking("CRM"));
            ExchangeItem mail = ConfigMails(data.AlternateContactSourceMailClass, ExchangeField.Subject, data.AlternateContactSourceConnectionString).Single();
            Assert.Equal(new[] { "CRM", "Provider=SQLOLEDB;Data Source=crm" }, mail.Fields.Select(f => f.Value));
            // The contract is given the long-term entry ID of the mail written for it.
            Assert.Equal(mail.LongTermEntryID, crm.SourceMailEntryID);
            Assert.True(File.Exists(_host.CacheFile("CRM")));

            crm.Name = "CRM 2";
            // The same contract under a new name renames the single mail, keeps rank 10 and
            // re-keys the stored item.
            Storage.AddOrUpdateDataDictionaryItem(crm, out remerge);
            Assert.Equal("CRM 2", ConfigMails(data.AlternateContactSourceMailClass, ExchangeField.Subject).Single().Fields.Single().Value);
            Assert.Equal(10, TrustRanking("CRM 2"));
            Assert.NotNull(Storage.GetStorageItem(DataDictionaryItemType.SqlServer, "CRM 2"));

            // Removal deletes the mail, the stored item and the cache file together.
            Assert.True(Storage.RemoveDataDictionaryItem(DataDictionaryItemType.SqlServer, "CRM 2"));
            Assert.Empty(ConfigMails(data.AlternateContactSourceMailClass, ExchangeField.Subject));
            Assert.Null(Storage.GetStorageItem(DataDictionaryItemType.SqlServer, "CRM 2"));
            Assert.False(File.Exists(_host.CacheFile("CRM 2")));

            // The MCR and AD names are reserved.
            Assert.Throws<Exception>(() => Storage.AddOrUpdateDataDictionaryItem(SqlSource(Mcr), out remerge));
            Assert.Throws<Exception>(() => Storage.AddOrUpdateDataDictionaryItem(SqlSource("Active Directory"), out remerge));
            // Removing the repository is refused as well.
            Assert.Throws<Exception>(() => Storage.RemoveDataDictionaryItem(DataDictionaryItemType.Mcr, Mcr));
        }

        [Fact]
        public void T10_J6_AddsAndRemovesABesDefinition()
        {
            _host.StartExchange();
            TestDataDictionaryExternalData data = _host.Data;
            // The services are written into one mail field, each as comma-joined values and joined
            // to each other by "|".
            var services = new[]
            {
                new BlackberryServerService("BES01_MAPI", "bes01", "S1", "5.0", null),
                new BlackberryServerService("BES02_MAPI", "bes02", "S2", "5.0", null)
            };
            // The name is passed as null and the storage assigns one, so the returned item's Name
            // is used afterwards.
            var bes = new BlackberryServerConnector(DataDictionaryItemType.BlackberryServerConnector, null, null, null, true, DateTime.MinValue, DateTime.MinValue,
                                                    "SQL", services, "Provider=SQLOLEDB;Data Source=bes-sql", "bes-sql", "BESMgmt", new[] { "mds1@example.test" },
                                                    true, "mds-host", null, null, true, new BlackberryServerMdsIdentity("mds", "secret"));
            bool remerge;

            StorageItem item = Storage.AddOrUpdateDataDictionaryItem(bes, out remerge);

            ExchangeItem mail = ConfigMails(data.BlackberryServerMailClass, data.BlackberryServerDataSource, data.BlackberryServerCatalog,
                                            data.BlackberryServerServices, data.BlackberryServerMDSIdentity).Single();
            // The values come back in the order the fields were asked for.
            Assert.Equal(new[] { "bes-sql", "BESMgmt", "BES01_MAPI,bes01,S1,5.0|BES02_MAPI,bes02,S2,5.0", "mds:secret" }, mail.Fields.Select(f => f.Value));
            BlackberryServerConnector cached = Storage.GetContractGroup<BlackberryServerConnector>().Single();
            Assert.Equal(new object[] { item.Name, "bes02", "mds" }, new object[] { cached.Name, cached.Servers[1].MachineName, cached.MDSIdentity.Name });

            Assert.True(Storage.RemoveDataDictionaryItem(DataDictionaryItemType.BlackberryServerConnector, item.Name));
            // Removal leaves no BES mail in the folder.
            Assert.Empty(ConfigMails(data.BlackberryServerMailClass, ExchangeField.Subject));
            Assert.Empty(Storage.GetContractGroup<BlackberryServerConnector>());
        }

        [Fact]
        public void T11_TrustRankingFollowsTheOrderAndKeepsMcrAndAdApart()
        {
            _host.StartExchange();
            bool remerge;
            AlternateContactSource first = SqlSource("First"), second = SqlSource("Second");
            Storage.AddOrUpdateDataDictionaryItem(first, out remerge);
            Storage.AddOrUpdateDataDictionaryItem(second, out remerge);
            // The repository stays at 1, added sources take 10 and 11 in the order they were
            // added, and Active Directory follows at 12.
            Assert.Equal(new[] { 1, 10, 11, 12 }, new[] { Mcr, "First", "Second", "Active Directory" }.Select(TrustRanking));

            // Asking for rank 10 moves Second ahead of First, which shifts to 11; remerge signals
            // that the merge order changed.
            second.TrustRanking = 10;
            Storage.AddOrUpdateDataDictionaryItem(second, out remerge);

            Assert.True(remerge);
            Assert.Equal(new[] { 1, 11, 10, 12 }, new[] { Mcr, "First", "Second", "Active Directory" }.Select(TrustRanking));
            Storage.RemoveDataDictionaryItem(DataDictionaryItemType.SqlServer, "Second");
            // After Second is removed the ranks close up: First 10, Active Directory 11.
            Assert.Equal(new[] { 1, 10, 11 }, new[] { Mcr, "First", "Active Directory" }.Select(TrustRanking));
            // Removes the last source this test added.
            Storage.RemoveDataDictionaryItem(DataDictionaryItemType.SqlServer, "First");
        }

        [Fact]
        public void T12_J8_GivesTheMcrContactPictureInTheAskedSize()
        {
            _host.StartExchange();
            string dora;
            using (IExchangeProvider provider = ExchangeProviderCreator.CreateInstance(true, ExchangeStoreType.PublicStore))
            {
                string folder = provider.GetFolderEntryID(TestDataDictionaryExternalData.McrPath);
                // The repository contact is found by its subject, and its long-term entry ID is
                // used as its uniqueID.
                dora = provider.GetFolderItems(folder, new[] { ExchangeField.Subject }).Single(item => item.Fields[0].Value == "Dora Fox").LongTermEntryID;
                provider.AddPictureFromFile(folder, dora, _host.Exchange.PicturePath);
            }

            // The contact is looked up by the uniqueID column and that entry ID, and the picture
            // is asked for at 48 pixels.
            byte[] jpeg = Storage.GetMcrContactPicture("uniqueID", dora, 48);

            using (var picture = new Bitmap(new MemoryStream(jpeg)))
                Assert.Equal(new Size(48, 48), picture.Size);
            // Two files are left: the full picture under the entry ID and a resized copy with the
            // _48 suffix.
            Assert.Equal(new[] { dora + ".jpg", dora + "_48.jpg" }, FileNames(Runtime.PicturesPath));
        }
    }
}
