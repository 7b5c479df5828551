/*
 * Runs MbxMonitor jobs with a session logged on through Redemption to the test's Exchange store,
 * and checks the job states raised and the monitor's Error text. Each test gets a new
 * ExchangeStore, which is disposed afterwards. The xunit collection keeps these tests from running
 * in parallel with other tests in the "Exchange store" collection.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Enterprise.Tests.Exchange;
using Redemption;
using welvitec.Upsync;
using Xunit;

namespace Enterprise.Tests.Upsync
{
    /// <summary>
    /// The mailbox monitor's job contract, with the service's session logged on to the Exchange
    /// stand-in and a database that cannot be reached.
    /// </summary>
    [Collection("Exchange store")]
    public class MbxMonitorTests : IDisposable
    {
        private const string UnreachableDb = "Data Source=127.0.0.1,14339;Initial Catalog=Upsync;User ID=upsync;Password=upsync;Connect Timeout=1;Pooling=False";

        private readonly ExchangeStore _store = new ExchangeStore();

        public void Dispose()
        {
            _store.Dispose();
        }

        /// <summary>Runs a monitor as the service queues it and returns the states it raised.</summary>
        private static List<QueueJobState> Execute(MbxMonitor.MbxMonitor monitor)
        {
            // The monitor's Args are the connection string followed by the logged-on session's
            // MAPIOBJECT.
            RDOSession service = RedemptionLoader.new_RDOSession();
            service.LogonExchangeMailbox("agent", "standin");
            monitor.Args = new object[] { UnreachableDb, service.MAPIOBJECT };
            List<QueueJobState> states = new List<QueueJobState>();
            // Asserts that every event carries this monitor as its Job, and records the states in
            // the order they were raised.
            EventHandler<QueueJobEventArgs> record = (s, e) => { Assert.Same(monitor, e.Job); states.Add(e.State); };
            monitor.OnStarted += record;
            monitor.OnCompleted += record;
            monitor.OnError += record;
            // The states are read as soon as Execute returns, so every event must have been raised
            // by then.
            monitor.Execute();
            return states;
        }

        [Fact]
        public void U5_AScanEndsInOnErrorWithTheDatabaseError()
        {
            string sqlError;
            try
            {
                using (SqlConnection connection = new SqlConnection(UnreachableDb))
                    connection.Open();
                throw new InvalidOperationException("the database was reached");
            }
            catch (SqlException e)
            {
                sqlError = e.Message;
            }

            // Unlike the next test's mailbox, this name gets past the mailbox lookup, so the error
            // comes from the database.
            MbxMonitor.MbxMonitor monitor = new MbxMonitor.MbxMonitor { Id = 1, Name = "jdoe" };
            Assert.Equal("Started Error", string.Join(" ", Execute(monitor)));
            Assert.Equal(sqlError, monitor.Error);
        }

        [Fact]
        public void U5_AnUnknownMailboxFailsBeforeTheDatabase()
        {
            MbxMonitor.MbxMonitor monitor = new MbxMonitor.MbxMonitor { Id = 2, Name = "nobody" };
            Assert.Equal("Started Error", string.Join(" ", Execute(monitor)));
            // The missing mailbox is reported before any database call, so Error holds no
            // SqlException text.
            Assert.Equal("Mailbox [nobody] was not found", monitor.Error);
        }
    }
}
