using Enterprise.Tests.Alrorix;
using ExchangeStandIn;
using Redemption;
using Xunit;

namespace Enterprise.Tests.AlrorixImport
{
    /// <summary>
    /// Jobs L1-L2 of AgentEmailStorage (007): the key-to-XML store on the agent mailbox's
    /// configuration message, which the service and the mapping tool share from two processes.
    /// </summary>
    [Collection("remoting")]
    public class StorageTests
    {
        public StorageTests()
        {
            // The service's start logs the process's one EmailStorage on to the "agent" mailbox.
            Assert.NotNull(RemoteServer.Instance);
        }

        [Fact]
        public void L1_SavedKeysLoadBackAreSharedThroughTheMailboxAndDeletedKeysReadAsAbsent()
        {
            Assert.Null(AlrorixService.Storage.LoadXml("l1"));
            AlrorixService.Storage.SaveXml("l1", AlrorixService.Xml("<tbl time='08:30:00'/>"));
            Assert.Equal("<?xml version=\"1.0\"?><tbl time=\"08:30:00\" />", AlrorixService.Storage.LoadXml("l1").OuterXml);

            // Another process's session sees the saved value, and its own save is seen here.
            Store.Directory = AlrorixService.ExchangeDir;
            RDOSession other = RedemptionLoader.new_RDOSession();
            other.LogonExchangeMailbox("agent", "localhost");
            Store.Directory = null;
            RDOMail message = other.Stores.DefaultStore.RootFolder.Folders.Item("welvitecAgentInfo").Items[1];
            int tag = message.GetIDsFromNames("{00020329-0000-0000-C000-000000000046}", "ProviderAlrorix.l1") | 0x001E;
            Assert.Equal("<?xml version=\"1.0\"?><tbl time=\"08:30:00\" />", message[tag]);
            message[tag] = "<?xml version=\"1.0\"?><tbl time=\"09:00:00\" />";
            message.Save();
            Assert.Equal("09:00:00", AlrorixService.Storage.LoadXml("l1").ChildNodes[1].Attributes["time"].Value);

            AlrorixService.Storage.DeleteXml("l1");
            Assert.Null(AlrorixService.Storage.LoadXml("l1"));
        }

        [Fact]
        public void L2_TheTblOfAnMclIsFoundWhileItsKeyLoads()
        {
            AlrorixService.Storage.addTBL("a:b/c", "42");
            Assert.Null(AlrorixService.Storage.FindGuidForMCL_ID("42"));
            AlrorixService.Storage.SaveXml("a_b_c", AlrorixService.Xml("<tbl/>"));
            Assert.Equal("a:b/c", AlrorixService.Storage.FindGuidForMCL_ID("42"));
            AlrorixService.Storage.DeleteXml("a_b_c");
            Assert.Null(AlrorixService.Storage.FindGuidForMCL_ID("42"));
        }
    }
}
