using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Enterprise.Tests.Exchange;
using Enterprise.Tests.ExchangeProvider;
using ExchangeStandIn;
using welvitec.Core.Common;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.DataDictionary;
using welvitec.ECOPlatform.ExchangeProvider;
using Xunit.Abstractions;
using Xunit.Sdk;

// The collections share process-wide state (trace listeners, the stand-in's mailbox folder, the
// singletons); under Mono a run in parallel with the AppDomain tests sometimes left the storage's
// BES cache uninitialized and T05 waiting for good. One collection at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Enterprise.Tests.DataDictionary
{
    /// <summary>
    /// The host's part, once per test process (the storage is a process-wide singleton): data
    /// folders in a temp directory, with old-version files and the cache of tests/data/datadictionary
    /// (the ACS list and the items Partners and Suppliers, gzip'ed as BinaryManager writes them), and
    /// GlobalInit with the test external data. Exchange can't be reached until StartExchange sets up
    /// a copy of tests/data/exchange and 012's GlobalInit.
    /// </summary>
    public sealed class DataDictionaryHost : IDisposable
    {
        private ExchangeStore _exchange;

        public DataDictionaryHost()
        {
            Root = Path.Combine(Path.GetTempPath(), "datadictionary-" + Guid.NewGuid().ToString("N"));
            Runtime.DataPath = Path.Combine(Root, "Data");
            Runtime.DataDictionaryPath = Path.Combine(Root, "Data", "DataDictionary");
            Runtime.IAReferencePath = Path.Combine(Root, "Reference");
            Runtime.PicturesPath = Path.Combine(Root, "Pictures");
            foreach (string dir in new[] { Runtime.DataPath, Runtime.DataDictionaryPath })
                foreach (string name in new[] { "a_v1.dat", "a_v2.dat", "b.dat" })
                    File.WriteAllText(Path.Combine(dir, name), "old");
            foreach (string name in new[] { "ACSList", "Partners", "Suppliers" })
                WriteCacheFile(name);

            Store.Directory = Path.Combine(Root, "no-exchange");
            Data = new TestDataDictionaryExternalData();
            DataDictionaryContainer.GlobalInit(Data);
        }

        public string Root { get; private set; }

        public TestDataDictionaryExternalData Data { get; private set; }

        public string CacheFile(string name)
        {
            return Path.Combine(Runtime.DataDictionaryPath, name + "_v2.dat");
        }

        private void WriteCacheFile(string name)
        {
            string json = File.ReadAllText(Path.Combine(ExchangeStore.DataDir, "..", "datadictionary", name + ".json"));
            using (var file = File.Create(CacheFile(name)))
            using (var gzip = new GZipStream(file, CompressionMode.Compress))
            using (var writer = new StreamWriter(gzip))
                writer.Write(json);
        }

        /// <summary>Exchange from here on: the stand-in's test mailboxes, RDO logged on as jdoe.</summary>
        public void StartExchange()
        {
            if (_exchange != null)
                return;
            _exchange = new ExchangeStore();
            ExchangeProviderCreator.GlobalInit(new TestExternalData(0));
            using (IExchangeProvider provider = ExchangeProviderCreator.CreateInstance(true, ExchangeStoreType.PublicStore))
                Data.McrFolderEntryID = provider.GetFolderEntryID(TestDataDictionaryExternalData.McrPath);
        }

        public ExchangeStore Exchange
        {
            get { return _exchange; }
        }

        public void Dispose()
        {
            if (_exchange != null)
            {
                ExchangeProviderCreator.GlobalRelease();
                _exchange.Dispose();
            }
            else
                Store.Directory = null;
            Directory.Delete(Root, true);
        }
    }

    /// <summary>Runs the tests of a class in the order of their names.</summary>
    public sealed class ByNameOrderer : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            return testCases.OrderBy(testCase => testCase.TestMethod.Method.Name, StringComparer.Ordinal);
        }
    }
}
