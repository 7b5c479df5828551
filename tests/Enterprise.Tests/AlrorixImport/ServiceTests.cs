/*
 * Runs the service's remote calls end to end. Each test connects a client proxy to the service's
 * facade through AlrorixService.Connect and starts its own AlrorixServer on AlrorixService.Port,
 * whose Log writer collects one line per row it receives; Dispose stops that server and hands the
 * URI back. The tests assert the counts and errors the calls return, the members the server holds
 * and the row order. They also check the task schedule, read by reflection through NextRun, and
 * the task list in Storage. AlrorixService is static and started once, so tests that change a
 * Storage key, the timer interval or the reference file restore it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using AlrorixWebService;
using Xunit;
using Remote = AlrorixImportRemoting.AlrorixImportRemoting;

namespace Enterprise.Tests.AlrorixImport
{
    /// <summary>
    /// Jobs S1-S9 of the AlrorixImport service, called over http://127.0.0.1:3308/alrorixremoting
    /// as 017 calls them, with a fresh Alrorix stand-in per test. MCL Sales (3) holds Anna (SMTP),
    /// Bob (SMTP and PIN, also in Support), Dora (mobile phone only), Emil (no id) and Fay (PIN, no
    /// mobile phone); Carla is in Support only.
    /// </summary>
    [Collection("remoting")]
    public class ServiceTests : IDisposable
    {
        /// <summary>
        /// Member ids as the server keys them: two SMTP addresses, a mobile phone number and a PIN,
        /// following the rule SMTP, else PIN, else mobile.
        /// </summary>
        private const string Anna = "anna.berg@example.test", Bob = "bob.stone@example.test", Dora = "5550100123", Fay = "2002";
        private readonly Remote _client;
        /// <summary>
        /// A new writer per test instance, so ExportRows sees only the rows taken during this test.
        /// </summary>
        private readonly StringWriter _rows = new StringWriter();
        private readonly AlrorixServer _alrorix;

        public ServiceTests()
        {
            _client = AlrorixService.Connect();
            // Login, Password and OrgName match the L, P and O that SaveTbl writes into every TBL
            // key, so only a key saved with another password is refused.
            _alrorix = new AlrorixServer { Port = AlrorixService.Port, Login = "L", Password = "P", OrgName = "O", Log = _rows };
            _alrorix.Start();
        }

        public void Dispose()
        {
            // Release puts RemoteServer's own facade back at the URI, so the next test's Connect
            // starts from the same state.
            _alrorix.Stop();
            AlrorixService.Release();
        }

        /// <summary>Action and External Id of each row the stand-in took, in order.</summary>
        private string[] ExportRows()
        {
            // Keeps lines whose second character is a space (a one-letter action, then a space),
            // cuts each at its last colon and turns spaces into commas; a line such as "B
            // x@y:rest" becomes "B,x@y". A kept line with no colon would make Substring throw.
            return _rows.ToString().Split('\n').Where(l => l.Length > 2 && l[1] == ' ').Select(l => l.Substring(0, l.LastIndexOf(':')).Replace(' ', ',')).ToArray();
        }

        private int[] LoadEBData(string tbl, out string errors)
        {
            // The four out values come back in call order; a refused login gives {1,0,0,0}, so the
            // first counts errors.
            _client.LoadEBData(tbl, out int ce, out int cok, out int ced, out int cokd, out errors);
            return new[] { ce, cok, ced, cokd };
        }

        private static string[] Tasks()
        {
            // ChildNodes[1] skips the XML declaration that AlrorixService.Xml puts before every
            // saved root, so the task names come back in stored order.
            return AlrorixService.Storage.LoadXml("tasks").ChildNodes[1].ChildNodes.Cast<XmlNode>().Select(n => n.Attributes["name"].Value).ToArray();
        }

        [Fact]
        public void S1_StartPublishesTheFacadeAndSchedulesTheStoredTasks()
        {
            // -1 is an index under which no process was started, so the service answers with its
            // not-started message.
            _client.GetProgress(-1, false, out int cur, out int max, out string error);
            Assert.Equal("Process is not started", error);

            // Both keys are saved with all seven days and 08:30:00, so the next run is today at
            // 08:30 if that is still ahead, else tomorrow; run at 10:00, the expected value is
            // tomorrow at 08:30.
            DateTime next = DateTime.Today.AddHours(8.5);
            Assert.Equal(next < DateTime.Now ? next.AddDays(1) : next, AlrorixService.NextRun("sales"));
            // The log is LastPath\Logs\<Ddd>\service_alrorix.log.
            Assert.Contains("IA Everbride Service", AlrorixService.Log);
        }

        /// <summary>Also the rules of the rows: member id (SMTP, else PIN, else mobile), phones split per country, B then C rows, groups of every TBL.</summary>
        [Fact]
        public void S2_LoadEBDataUploadsBAndCRowsForEachMemberOfTheMcl()
        {
            // The Sales MCL holds five people, but the one without any id is not uploaded, which
            // leaves four members and no errors.
            Assert.Equal(new[] { 0, 4, 0, 4 }, LoadEBData("sales", out string errors));
            Assert.Equal("", errors);

            IReadOnlyDictionary<string, Member> members = _alrorix.Members;
            // Ordinal order puts digits before letters: the PIN 2002, then the mobile number, then
            // the two addresses.
            Assert.Equal(new[] { Fay, Dora, Anna, Bob }, members.Keys.OrderBy(k => k, StringComparer.Ordinal));
            Func<string, string[]> phone = id => new[] { "Mobile Phone", "Mobile Phone Country Calling Code", "Mobile Phone Ext" }.Select(members[id].Field).ToArray();
            Assert.Equal(new[] { "2079460000", "44", "" }, phone(Anna));
            Assert.Equal(new[] { "5550100199", "1", "12" }, phone(Bob));
            Assert.Equal(new[] { "5550100123", "1", "" }, phone(Dora));
            Assert.Equal(new[] { "", "", "" }, phone(Fay));
            Assert.Equal("Fox", members[Dora].Field("Last Name"));
            // A member present in both MCLs gets the groups of every TBL, not just the one being
            // loaded.
            Assert.Equal(new[] { "Sales", "Support" }, members[Bob].Groups);
            Assert.Equal(new[] { "Sales" }, members[Fay].Groups);
            // Each member's B row comes before its C row, one member after another.
            Assert.Equal(new[] { "B," + Anna, "C," + Anna, "B," + Bob, "C," + Bob, "B," + Dora, "C," + Dora, "B," + Fay, "C," + Fay }, ExportRows());
            Assert.Contains("Finish LoadEBData to Alrorix for file TBL='Sales list' MCL='Sales' Total records=4 Errors=0", AlrorixService.Log);
        }

        [Fact]
        public void S2_ARefusedLoginIsCountedAsAnError()
        {
            // A second key for the same MCL whose password differs from the server's P, so the
            // server refuses its login.
            AlrorixService.SaveTbl("wrong", "Sales", "1111111", "08:30:00", "wrong password");
            Assert.Equal(new[] { 1, 0, 0, 0 }, LoadEBData("wrong", out string errors));
            Assert.Contains("status=FAILURE message=Invalid login", errors);
            Assert.Empty(_alrorix.Members);
        }

        [Fact]
        public void S2_AnUnreachableAlrorixIsCountedAsAnError()
        {
            // Stopped before the call, so the connection itself fails rather than the login.
            _alrorix.Stop();
            Assert.Equal(new[] { 1, 0, 0, 0 }, LoadEBData("sales", out string errors));
            Assert.NotEqual("", errors);
        }

        [Fact]
        public void S2_ValuesWithACommaOrAnAccentReachAlrorixWhole()
        {
            string source = Path.Combine(AlrorixService.AgentFolder, "Reference", "SourceMCL.xml");
            string shipped = File.ReadAllText(source);
            // The shipped reference file is shared by every test, hence the restore in finally.
            File.WriteAllText(source, shipped.Replace("FirstName='Dora' LastName='Fox'", "FirstName='D\u00f3ra' LastName='Fox, Jr.'"));
            try
            {
                LoadEBData("sales", out string errors);
                // The comma and the accented letter reach the server inside one field, not split
                // or replaced.
                Assert.Equal(new[] { "D\u00f3ra", "Fox, Jr.", "5550100123" }, new[] { "First Name", "Last Name", "Mobile Phone" }.Select(_alrorix.Members[Dora].Field));
            }
            finally
            {
                File.WriteAllText(source, shipped);
            }
        }

        [Fact]
        public void S3_StartExportUploadsOnAThread()
        {
            // StartExport returns at once and uploads on another thread, so Wait polls up to 150
            // times 100 ms, about 15 s.
            Assert.True(_client.StartExport("support") >= 0);
            AlrorixService.Wait(() => _alrorix.Members.Count == 2, "the Support upload");
            Assert.Equal(new[] { Bob, "carla.diaz@example.test" }, _alrorix.Members.Keys.OrderBy(k => k, StringComparer.Ordinal));
        }

        [Fact]
        public void S4_TheTimerUploadsATaskWhoseTimeHasCome()
        {
            // Two seconds ahead; formatting with HH:mm:ss drops the fraction of a second.
            DateTime due = DateTime.Now.AddSeconds(2);
            AlrorixService.SaveTbl("support", "Support", "1111111", due.ToString("HH:mm:ss"), "P");
            // UpdateExport reloads the key, so the task is rescheduled to the new time.
            _client.UpdateExport("support");
            // A 200 ms interval lets the timer see the due task quickly; finally restores 60000.
            AlrorixService.Timer.Interval = 200;
            try
            {
                AlrorixService.Wait(() => _alrorix.Members.Count == 2, "the scheduled upload");
                // After the upload, the next run moves to the following day at the same whole
                // second, e.g. due 14:05:07.6 gives tomorrow 14:05:07.
                Assert.Equal(due.Date.AddDays(1) + TimeSpan.Parse(due.ToString("HH:mm:ss")), AlrorixService.NextRun("support"));
            }
            finally
            {
                AlrorixService.Timer.Interval = 60000;
                // Puts the shared support key back to 08:30 so later tests see the start state.
                AlrorixService.SaveTbl("support", "Support", "1111111", "08:30:00", "P");
                _client.UpdateExport("support");
            }
        }

        [Fact]
        public void S5_AddUpdateAndDeleteExportKeepTheTaskList()
        {
            AlrorixService.SaveTbl("s5", "Support", "1111111", "23:59:59", "P");
            _client.AddExport("s5");
            // Adding the same key twice leaves it once in the list.
            _client.AddExport("s5");
            Assert.Equal(new[] { "sales", "support", "s5" }, Tasks());
            Assert.Equal(DateTime.Today.Add(new TimeSpan(23, 59, 59)), AlrorixService.NextRun("s5"));

            AlrorixService.SaveTbl("s5", "Support", "1111111", "00:00:00", "P");
            _client.UpdateExport("s5");
            // 00:00:00 has always passed today, so the next run is tomorrow at midnight.
            Assert.Equal(DateTime.Today.AddDays(1), AlrorixService.NextRun("s5"));

            _client.DeleteExport("s5");
            Assert.Equal(new[] { "sales", "support" }, Tasks());
        }

        /// <summary>The next run is the first day from today (Sunday = index 0) whose bit is set, at the TBL's time, once that time has not passed.</summary>
        [Fact]
        public void S5_NextRunIsTheFirstChosenDayAtTheTime()
        {
            AlrorixService.SaveTbl("days", "Support", "0000000", "00:00:00", "P");
            _client.AddExport("days");
            try
            {
                // With no day chosen the task is never due, shown as DateTime.MaxValue.
                Assert.Equal(DateTime.MaxValue, AlrorixService.NextRun("days"));
                // Tomorrow's day; today's day once today's time has passed.
                foreach (int ahead in new[] { 1, 7 })
                {
                    char[] days = "0000000".ToCharArray();
                    // DayOfWeek counts Sunday as 0; with today a Wednesday (3), ahead 1 sets index
                    // 4, and ahead 7 sets index 3 again, whose midnight has passed, so the run is
                    // a week later.
                    days[(int)DateTime.Today.AddDays(ahead).DayOfWeek] = '1';
                    AlrorixService.SaveTbl("days", "Support", new string(days), "00:00:00", "P");
                    _client.UpdateExport("days");
                    Assert.Equal(DateTime.Today.AddDays(ahead), AlrorixService.NextRun("days"));
                }
            }
            finally
            {
                _client.DeleteExport("days");
            }
        }

        [Fact]
        public void S6_FixEBDataDeletesThenAddsEachListedMemberWithItsGroups()
        {
            LoadEBData("sales", out string errors);
            // One member that is loaded and one address that matches nobody.
            _client.FixEBData("sales", new Dictionary<string, string> { { Bob, "Support" }, { "nobody@example.test", "Sales" } },
                out int ce, out int cok, out int ced, out int cokd, out errors);

            // Only the loaded member is counted; the unknown address adds to no count.
            Assert.Equal(new[] { 0, 1, 0, 1 }, new[] { ce, cok, ced, cokd });
            Assert.Equal(new[] { "Support" }, _alrorix.Members[Bob].Groups);
            Assert.Equal("5550100199", _alrorix.Members[Bob].Field("Mobile Phone"));
            // Skip(8) passes over the two rows each of the four members from the load above,
            // leaving the delete row and then the add row.
            Assert.Equal(new[] { "D," + Bob, "A," + Bob }, ExportRows().Skip(8));
        }

        [Fact]
        public void S7_DeleteMembersDeletesOnlyTheMembersOfTheTblsMclAndReachesItsMax()
        {
            // Support is loaded first so that its member outside Sales must survive the deletion.
            LoadEBData("support", out string errors);
            LoadEBData("sales", out errors);
            // DeleteMembers runs in the background and returns the index that GetProgress reports
            // on.
            int index = _client.DeleteMembers("sales");
            int cur = 0, max = 0;
            AlrorixService.Wait(() => { _client.GetProgress(index, false, out cur, out max, out errors); return max > 0 && cur == max; }, "the progress to reach its max");
            // Max is the four Sales members.
            Assert.Equal(4, max);
            Assert.Equal("", errors);
            Assert.Equal(new[] { "carla.diaz@example.test" }, _alrorix.Members.Keys);
        }

        [Fact]
        public void S7_AnUnreachableAlrorixEndsTheDeletionWithAnError()
        {
            _alrorix.Stop();
            int index = _client.DeleteMembers("sales");
            string error = "";
            // Waits until the progress of that index carries an error text.
            AlrorixService.Wait(() => { _client.GetProgress(index, false, out int cur, out int max, out error); return error != ""; }, "the error");
        }

        [Fact]
        public void S8_PurgeDeletesTheListedIds()
        {
            LoadEBData("sales", out string errors);
            // One address that was uploaded and one that matches no member.
            _client.Purge("sales", new List<string> { Anna, "nobody@example.test" }, out int ce, out int cok, out errors);

            Assert.Equal(new[] { 1, 1 }, new[] { ce, cok });
            // Each failure adds its message followed by CRLF.
            Assert.Equal("Member not found\r\n", errors);
            Assert.Equal(new[] { Fay, Dora, Bob }, _alrorix.Members.Keys.OrderBy(k => k, StringComparer.Ordinal));
        }

        [Fact]
        public void S9_ProgressCarriesTheErrorOfAnUnknownTbl()
        {
            // No Storage key has this name.
            int index = _client.DeleteMembers("no-such-tbl");
            string error = "";
            int cur = -1, max = -1;
            AlrorixService.Wait(() => { _client.GetProgress(index, false, out cur, out max, out error); return error != ""; }, "the error");
            Assert.Equal("File is not founded: no-such-tbl", error);
            // Nothing was started, so both current and max stay at 0.
            Assert.Equal(new[] { 0, 0 }, new[] { cur, max });
        }
    }
}
