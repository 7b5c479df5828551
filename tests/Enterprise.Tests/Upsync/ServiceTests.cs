/*
 * Copies the service's build output into a fresh temp folder and lowers its NLog level to Debug.
 * It starts welvitecUpsync.exe under mono-service with a lock file, and judges its behaviour only
 * from lines in its log. Start returns after the first Timer_Elapsed line. SetDbConnection
 * rewrites the DbConnection setting in the copied exe.config while the service runs. Dispose kills
 * any process whose id is still in the lock file, then deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace Enterprise.Tests.Upsync
{
    /// <summary>
    /// The Upsync service (013) as a user runs it: a copy of its output folder started with
    /// mono-service, read through its log, stopped through its lock file.
    /// </summary>
    public class ServiceTests : IDisposable
    {
        /// <summary>Reachable-looking: nothing listens on this loopback port, so each database call fails at once.</summary>
        private const string UnreachableDb = "Data Source=127.0.0.1,14339;Initial Catalog=Upsync;User ID=upsync;Password=upsync;Connect Timeout=1";

        /// <summary>
        /// A unique folder per test instance, so tests never share a log or a lock file.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "upsync-" + Guid.NewGuid().ToString("N"));

        public ServiceTests()
        {
            string output = OutputFolder();
            Directory.CreateDirectory(_dir);
            foreach (string file in Directory.GetFiles(output))
                File.Copy(file, Path.Combine(_dir, Path.GetFileName(file)));
            string nlog = Path.Combine(_dir, "NLog.config");
            // Debug level is needed for the Timer_Elapsed lines that Start waits for. If the text
            // is not found exactly, the file stays unchanged and Start times out.
            File.WriteAllText(nlog, File.ReadAllText(nlog).Replace("minlevel=\"Info\"", "minlevel=\"Debug\""));
        }

        private string LockFile
        {
            // mono-service writes the service's process id here; the tests and Dispose parse it.
            get { return Path.Combine(_dir, "welvitecUpsync.lock"); }
        }

        private string Log
        {
            get
            {
                string log = Path.Combine(_dir, "logs", "welvitecUpsync.log");
                // A log that does not exist yet reads as empty, so WaitFor keeps polling.
                return File.Exists(log) ? File.ReadAllText(log) : "";
            }
        }

        /// <summary>013's build output, in the configuration the tests were built in.</summary>
        private static string OutputFolder()
        {
            // For a base directory of bin/Debug/net461, bin.Name is "net461" and configuration is
            // "Debug", so each ancestor is searched for 013_welvitecUpsync/bin/Debug/net461.
            DirectoryInfo bin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            string configuration = bin.Parent.Name;
            for (DirectoryInfo dir = bin; dir != null; dir = dir.Parent)
            {
                string output = Path.Combine(dir.FullName, "013_welvitecUpsync", "bin", configuration, bin.Name);
                if (File.Exists(Path.Combine(output, "welvitecUpsync.exe")))
                    return output;
            }
            throw new DirectoryNotFoundException("013_welvitecUpsync output");
        }

        private void SetDbConnection(string value)
        {
            string config = Path.Combine(_dir, "welvitecUpsync.exe.config");
            XDocument doc = XDocument.Load(config);
            // Single throws unless exactly one setting is named DbConnection.
            doc.Descendants("setting").Single(s => (string)s.Attribute("name") == "DbConnection").Element("value").Value = value;
            doc.Save(config);
        }

        private static void Run(string file, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(file, arguments) { UseShellExecute = false };
            // Mono's MONO_IOMAP=all makes the process resolve paths case-insensitively and accept
            // backslashes.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(start))
            {
                // The command must exit with code 0 within 30 s. Start relies on the service still
                // running after mono-service returns.
                Assert.True(process.WaitForExit(30000), file + " did not return");
                Assert.Equal(0, process.ExitCode);
            }
        }

        private void Start()
        {
            string exe = Path.Combine(_dir, "welvitecUpsync.exe");
            // -d sets the service's working directory and -l sets its lock file.
            Run("mono-service", string.Format("-d:\"{0}\" -l:\"{1}\" \"{2}\"", _dir, LockFile, exe));
            WaitFor("Timer_Elapsed", 30);
        }

        private void WaitFor(string text, int seconds)
        {
            // Rereads the whole log every 200 ms, and fails with the full log once the deadline
            // passes.
            for (DateTime end = DateTime.Now.AddSeconds(seconds); !Log.Contains(text); Thread.Sleep(200))
                Assert.True(DateTime.Now < end, "no \"" + text + "\" in the log:\n" + Log);
        }

        private static int Count(string log, string text)
        {
            // Counts matching lines, not occurrences.
            return log.Split('\n').Count(line => line.Contains(text));
        }

        [Fact]
        public void U1_WaitsForAConnectionStringThenTriesTheDatabaseAtTheNextTick()
        {
            Start();
            Thread.Sleep(2000);
            string[] lines = Log.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            // The first line is not checked; the next two are OnStart and the first tick.
            Assert.Equal(3, lines.Length);
            Assert.Contains("INFO UpsyncService OnStart v.1.0.0.0", lines[1]);
            Assert.Contains("DEBUG UpsyncService Timer_Elapsed", lines[2]);

            // read again from disk at the next tick, 60 s after the first
            SetDbConnection(UnreachableDb);
            // 120 s covers the 60 s wait for the next tick plus the failing database calls.
            WaitFor("CreateAlert error", 120);
            string log = Log;
            // Exactly one sync attempt, and it came from the second tick, the first one after the
            // setting was written.
            Assert.Equal(2, Count(log, "Timer_Elapsed"));
            Assert.Equal(1, Count(log, "INFO UpsyncService Found valid connection string, initiating sync"));
            Assert.Equal(1, Count(log, "INFO UpsyncService instantiated new syncContext"));
            Assert.Equal(1, Count(log, "ERROR DataHandler GetConfiguration failure: System.Data.SqlClient.SqlException"));
            Assert.Equal(1, Count(log, "ERROR DataHandler CreateAlert error System.Data.SqlClient.SqlException"));
        }

        [Fact]
        public void U8_KillWithTheLockFileRunsOnStop()
        {
            Start();
            int pid = int.Parse(File.ReadAllText(LockFile).Trim());
            // kill with no signal option sends SIGTERM, and mono-service handles that by running
            // the service's OnStop.
            Run("kill", pid.ToString());
            WaitFor("OnStop: complete", 30);
            // Waits up to 50 × 200 ms = 10 s for the lock file to be removed.
            for (int i = 0; i < 50 && File.Exists(LockFile); i++)
                Thread.Sleep(200);
            Assert.False(File.Exists(LockFile));
            // Every line containing this prefix counts, longer OnStop messages included.
            Assert.Equal(2, Count(Log, "INFO UpsyncService OnStop"));
        }

        public void Dispose()
        {
            if (File.Exists(LockFile))
            {
                try
                {
                    // A lock file that is still present means the service may still be running;
                    // ArgumentException means no process has that id any more.
                    using (Process service = Process.GetProcessById(int.Parse(File.ReadAllText(LockFile).Trim())))
                    {
                        service.Kill();
                        service.WaitForExit(10000);
                    }
                }
                catch (ArgumentException)
                {
                }
            }
            // Deletes the copy, its log and its config, whether or not a process was found.
            Directory.Delete(_dir, true);
        }
    }
}
