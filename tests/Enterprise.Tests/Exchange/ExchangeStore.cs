/*
 * Gives each test its own writable copy of the mailbox data tree. The constructor finds the data
 * directory by walking up from the test binaries, copies it into a new temp directory and points
 * the static Store.Directory at the copy. Dispose clears that setting and deletes the copy.
 * Store.Directory is one static value, so a second instance overwrites the setting of the first.
 */
using System;
using System.IO;
using ExchangeStandIn;

namespace Enterprise.Tests.Exchange
{
    /// <summary>
    /// A copy of tests/data/exchange in a temp directory, set as the stand-in's store directory for
    /// the life of a test.
    /// </summary>
    public sealed class ExchangeStore : IDisposable
    {
        public ExchangeStore()
        {
            // The "N" format gives 32 hex digits without hyphens, so each instance gets a
            // directory name of its own.
            Dir = Path.Combine(Path.GetTempPath(), "exchange-" + Guid.NewGuid().ToString("N"));
            Copy(DataDir, Dir);
            Store.Directory = Dir;
        }

        public string Dir { get; private set; }

        public static string DataDir
        {
            get
            {
                // Starts at the test binary directory and moves up one parent at a time until a
                // directory contains tests/data/exchange, so the lookup works at any depth below
                // it.
                for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
                {
                    string data = Path.Combine(dir.FullName, "tests", "data", "exchange");
                    if (Directory.Exists(data))
                        return data;
                }
                // Thrown only when no directory up to and including the root has the data folder.
                throw new DirectoryNotFoundException("tests/data/exchange");
            }
        }

        public string PicturePath
        {
            get { return Path.Combine(Dir, "picture.jpg"); }
        }

        public string ContactsDir
        {
            get { return Path.Combine(Dir, "jdoe", "Top of Information Store", "Contacts"); }
        }

        /// <summary>
        /// Files are copied first, then each subdirectory is copied recursively under the same
        /// name; File.Copy does not overwrite, and the fresh target has no files to collide with.
        /// </summary>
        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from))
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        public void Dispose()
        {
            // Cleared before the delete, so the store no longer names a directory that is about to
            // vanish.
            Store.Directory = null;
            Directory.Delete(Dir, true);
        }
    }
}
