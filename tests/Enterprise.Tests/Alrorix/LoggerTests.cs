/*
 * Exercises the static Logger through its shared settings. SetLogParams fixes a path template,
 * WriteText and WriteException append to the file that template resolves to, and LogFilePath
 * reports the resolved file. Each test works in a fresh folder under the temp path and deletes it
 * afterwards. The "logger" collection keeps these tests from running in parallel with other tests
 * in that collection, since they all change the same static state.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using welvitec.Logging;
using Xunit;

namespace Enterprise.Tests.Alrorix
{
    [Collection("logger")]
    public class LoggerTests
    {
        [Fact]
        public void C12_EachTemplateGetsItsOwnWeekdayFileAtOnce()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // The expected folder is the first three letters of the DayOfWeek enum name, so Monday
            // gives "Mon"; the test relies on the logger expanding <DayOfWeek> the same way.
            string day = DateTime.Today.DayOfWeek.ToString().Substring(0, 3);
            try
            {
                Logger.SetLogParams(Path.Combine(folder, "<DayOfWeek>", "first.log"));
                Logger.WriteText("first line", Logger.InfoImportance.Medium);
                // Debug importance is expected to be dropped at the logger's current level; the
                // later DoesNotContain checks that it never reaches the file.
                Logger.WriteText("debug line", Logger.InfoImportance.Debug);
                // Changing the template between writes must send the next lines to the new file at
                // once, leaving the first file without them.
                Logger.SetLogParams(Path.Combine(folder, "<DayOfWeek>", "second.log"));
                Logger.WriteText("second line", Logger.InfoImportance.Error);
                Logger.WriteException(new InvalidOperationException("broken"), "extra");

                string first = File.ReadAllText(Path.Combine(folder, day, "first.log"));
                string second = File.ReadAllText(Path.Combine(folder, day, "second.log"));
                Assert.Contains("first line", first);
                Assert.DoesNotContain("debug line", first);
                Assert.DoesNotContain("second line", first);
                Assert.Contains("second line", second);
                Assert.Contains("broken", second);
                // LogFilePath follows the template set last, not the first file written.
                Assert.Equal(Path.Combine(folder, day, "second.log"), Logger.LogFilePath);
            }
            finally
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void C12_WhileTheFileIsHeldWritesReturnAndLandOnceItIsFree()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                Logger.SetLogParams(Path.Combine(folder, "held.log"));
                Logger.WriteText("before", Logger.InfoImportance.Error);
                // FileShare.None locks the logger out of its own file until this handle is
                // disposed.
                using (File.Open(Logger.LogFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    Logger.WriteText("first while held", Logger.InfoImportance.Error);
                    // Sleeping past one retry interval means the second write arrives while the
                    // first is still waiting on the lock.
                    Thread.Sleep(1500);
                    Task second = Task.Run(() => Logger.WriteText("second while held", Logger.InfoImportance.Error));
                    // A write that blocked on the held file would outlast the five-second bound
                    // and fail here.
                    Assert.True(second.Wait(TimeSpan.FromSeconds(5)), "a write waited for the held file");
                }

                // the retries come once a second
                Thread.Sleep(3000);
                // After the handle is released and three retry intervals pass, both lines written
                // during the lock must be in the file.
                string text = File.ReadAllText(Logger.LogFilePath);
                Assert.Contains("first while held", text);
                Assert.Contains("second while held", text);
            }
            finally
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
    }
}
