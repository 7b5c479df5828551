/*
 * Checks SourceFileWatcher by having its handlers push event names into a blocking collection that
 * the test reads in order.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using welvitec.ECOPlatform.DataDictionary.ContactSource;
using Xunit;

namespace Enterprise.Tests.DataDictionary
{
    /// <summary>
    /// J12: a watched reference file raises Updated when it is written or renamed to its name, and
    /// Deleted when it is deleted or renamed away; other files of the folder raise nothing.
    /// </summary>
    public class SourceFileWatcherTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "watcher-" + Guid.NewGuid().ToString("N"));
        private readonly BlockingCollection<string> _events = new BlockingCollection<string>();

        /// <summary>
        /// Waits up to waitMs for the next event and returns none on timeout, so a missing or extra
        /// event shows up as a string mismatch.
        /// </summary>
        private string Next(int waitMs = 10000)
        {
            string name;
            return _events.TryTake(out name, waitMs) ? name : "none";
        }

        [Fact]
        public void J12_RaisesUpdatedAndDeletedForTheWatchedFileOnly()
        {
            var watcher = new SourceFileWatcher(_dir, "EPS.xml", 100);
            watcher.Updated += (sender, e) => _events.Add("Updated");
            watcher.Deleted += (sender, e) => _events.Add("Deleted");
            watcher.EnableRaisingEvents = true;
            string path = Path.Combine(_dir, "EPS.xml"), other = Path.Combine(_dir, "other.xml");

            File.WriteAllText(other, "<other/>");
            // A write to another file must raise nothing within half a second.
            Assert.Equal("none", Next(500));

            File.WriteAllText(path, "<eps/>");
            Assert.Equal("Updated", Next());
            // One write may raise more than one Updated, so the queue is drained until half a
            // second passes with no event.
            while (Next(500) != "none") { }

            File.Delete(path);
            Assert.Equal("Deleted", Next());

            // Renaming another file onto the watched name counts as Updated, and renaming it away
            // as Deleted.
            File.Move(other, path);
            Assert.Equal("Updated", Next());

            File.Move(path, other);
            Assert.Equal("Deleted", Next());
            watcher.EnableRaisingEvents = false;
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }
    }
}
