/*
 * Exercises the AlrorixImportRemoting facade both as a plain object and over .NET Remoting.
 * RemoteServer publishes one shared server instance on first use and hands out client proxies for
 * each sink kind. The tests attach handlers to that server, call through each proxy, and check
 * that arguments and out values cross the channel. Remoting registration is process-wide, so the
 * tests sit in one xUnit collection, which keeps them from running in parallel with each other,
 * and they put back what they change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welvitec.Utils;
using Xunit;
using Remote = AlrorixImportRemoting.AlrorixImportRemoting;

namespace Enterprise.Tests.Alrorix
{
    /// <summary>
    /// The facade as 004 publishes it (port 3308, "alrorixremoting"). It is created before any
    /// client registration, since afterwards "new" yields a proxy.
    /// </summary>
    public static class RemoteServer
    {
        public static readonly Remote Instance = Publish();

        private static Remote Publish()
        {
            // The AlrorixImport service publishes its own facade at the same URI in OnStart, which
            // must run before any client registration; see AlrorixService.
            AlrorixImport.AlrorixService.Start();
            Remote server = new Remote();
            // The server is published with BinaryIncludeXmlExceptions only. C9 then connects to
            // this one server with every client sink kind.
            RemoteClassUtil.MarshalRemoteClass(3308, "alrorixremoting", server, RemoteClassUtil.SinkProviderType.BinaryIncludeXmlExceptions);
            return server;
        }

        /// <summary>
        /// Registers the client side as 017 does and returns a proxy.
        /// </summary>
        public static Remote Connect(RemoteClassUtil.SinkProviderType kind)
        {
            // Reading Instance runs the static initializer, so the server is published before the
            // client registration below.
            Remote server = Instance;
            RemoteClassUtil.SetConnection("http", "127.0.0.1", 3308, "alrorixremoting");
            RemoteClassUtil.RegisterRemoteClass(typeof(Remote), kind);
            return new Remote();
        }
    }

    [Collection("remoting")]
    public class RemotingTests
    {
        [Fact]
        public void C8_WithoutHandlersDefaultsComeBack()
        {
            // No handler is attached to the facade here, so each call gives its default. C9
            // detaches its handlers in finally, so this holds whichever test runs first.
            Remote facade = new Remote();
            Assert.Equal(-1, facade.StartExport("m.xml"));
            Assert.Equal(-1, facade.DeleteMembers("m.xml"));
            facade.Purge("m.xml", new List<string>(), out int cerror, out int cok, out string error);
            Assert.Equal(0, cerror + cok);
            Assert.Equal("", error);
        }

        [Fact]
        public void C9_CallsOverHttpReachTheHostsHandlers()
        {
            Remote server = RemoteServer.Instance;
            List<string> purged = null;
            Dictionary<string, string> fixedIds = null;
            // Each handler derives its answer from its inputs, so a right reply shows the input
            // arrived. For example, "a.xml" has length 5, and progress echoes ind, with stop true
            // giving "stopped".
            Remote.dRunExport run = file => file.Length;
            Remote.dGetProgress progress = (int ind, bool stop, out int cur, out int max, out string error) => { cur = ind; max = 10; error = stop ? "stopped" : ""; };
            Remote.dPurge purge = (string file, List<string> ids, out int cerror, out int cok, out string error) => { purged = ids; cerror = 0; cok = ids.Count; error = ""; };
            Remote.dFixEBData fix = (string file, Dictionary<string, string> ids, out int ce, out int co, out int ced, out int cod, out string error) => { fixedIds = ids; ce = 1; co = 2; ced = 3; cod = 4; error = "e"; };
            server.runExport += run;
            server.getProgress += progress;
            server.purge += purge;
            server.fixEBData += fix;
            try
            {
                // Registers the client once per sink kind, each time over http to the same URI.
                foreach (RemoteClassUtil.SinkProviderType kind in Enum.GetValues(typeof(RemoteClassUtil.SinkProviderType)))
                {
                    Remote client = RemoteServer.Connect(kind);
                    // A proxy, not the server object itself, must come back, or the calls would
                    // skip the channel.
                    Assert.NotSame(server, client);
                    for (int i = 0; i < 4; i++)
                    {
                        Assert.Equal(5, client.StartExport("a.xml"));
                        client.GetProgress(i, true, out int cur, out int max, out string error);
                        Assert.Equal(new object[] { i, 10, "stopped" }, new object[] { cur, max, error });
                    }
                    client.Purge("a.xml", new List<string> { "1", "2" }, out int cerror, out int cok, out string perror);
                    Assert.Equal(2, cok);
                    client.FixEBData("a.xml", new Dictionary<string, string> { { "g", "h" } }, out int a, out int b, out int c, out int d, out string ferror);
                    Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { a, b, c, d });
                    Assert.Equal("e", ferror);
                    // No handler is attached for DeleteMembers, so even through the proxy it
                    // returns -1, as in C8.
                    Assert.Equal(-1, client.DeleteMembers("a.xml"));
                }
                // purged and fixedIds hold the last call's arguments, so matching contents show
                // that the collections reached the server's handlers.
                Assert.Equal(new[] { "1", "2" }, purged);
                Assert.Equal("h", fixedIds["g"]);
            }
            finally
            {
                // Detaching keeps the shared server free of handlers for later tests such as C8.
                server.runExport -= run;
                server.getProgress -= progress;
                server.purge -= purge;
                server.fixEBData -= fix;
            }
        }

        [Fact]
        public void C9_OnlyHttpIsSupported()
        {
            RemoteClassUtil.SetConnection("tcp", "127.0.0.1", 3308, "alrorixremoting");
            try
            {
                Assert.Throws<NotSupportedException>(() => RemoteClassUtil.RegisterRemoteClass(typeof(Remote), RemoteClassUtil.SinkProviderType.Binary));
            }
            finally
            {
                // Puts back the http settings that the other tests in the collection connect with.
                RemoteClassUtil.SetConnection("http", "127.0.0.1", 3308, "alrorixremoting");
            }
        }
    }
}
