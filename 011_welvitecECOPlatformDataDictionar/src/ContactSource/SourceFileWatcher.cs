/*
 * Watches one named file in one directory through a FileSystemWatcher and turns its notifications
 * into two events: Updated when the file appears or changes, and Deleted when it disappears. The
 * constructor checks its arguments, then builds the watcher, creating the directory if needed.
 * Notifications stay off until a caller sets EnableRaisingEvents to true. Before raising Updated,
 * the handlers poll until they can open the file exclusively, waiting longer between each try, so
 * subscribers read only a file that is no longer being written.
 */
using System;
using System.IO;
using System.Threading;
using welvitec.Core.Diagnostics;

namespace welvitec.ECOPlatform.DataDictionary.ContactSource
{
    /// <summary>
    /// Watches specific file to track with changes.
    /// Is based on FileSystemWatcher class.
    /// </summary>
    public sealed class SourceFileWatcher
    {
        private String
            _fileName;

        private String
            _directoryPath;

        private FileSystemWatcher
            _watcher;

        /// <summary>
        /// First delay in milliseconds between access attempts in CheckFileAccess; the delay
        /// doubles after each failed attempt.
        /// </summary>
        private Int32
            _reloadWaitInterval;

        /// <summary>
        /// Occurs when file was deleted.
        /// </summary>
        public event EventHandler<EventArgs> Deleted;

        /// <summary>
        /// Occurs when file was updated.
        /// </summary>
        public event EventHandler<EventArgs> Updated;

        /// <summary>
        /// Gets or sets a value indicating whether the component is enabled.
        /// </summary>
        /// <returns>
        /// true if the component is enabled; otherwise, false. The default is false.
        /// </returns>
        public Boolean EnableRaisingEvents
        {
            // Both accessors pass through to the underlying watcher, which InitializeWatcher
            // leaves disabled, so nothing is raised until a caller sets this to true.
            get { return (this._watcher.EnableRaisingEvents); }
            set { this._watcher.EnableRaisingEvents = value; }
        }

        /// <summary>
        /// Initializes a new instance of the SourceFileWatcher class.
        /// </summary>
        /// <param name="directoryPath">The directory to monitor, in standard or Universal naming convention.</param>
        /// <param name="fileName">The file to monitor, could not be empty or contain wildcards.</param>
        /// <param name="reloadWaitInterval">Wait interval to reload saved file in milliseconds</param>
        public SourceFileWatcher(String directoryPath, String fileName, Int32 reloadWaitInterval)
        {
            if (directoryPath == null)
            {
                throw new ArgumentNullException("directoryPath");
            }
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            if (directoryPath == String.Empty)
            {
                throw new ArgumentException("directoryPath cannot be equal to String.Empty");
            }
            if (fileName == String.Empty)
            {
                throw new ArgumentException("fileName cannot be equal to String.Empty");
            }
            // A zero or negative value is rejected because it becomes the Thread.Sleep delay that
            // is doubled on each retry.
            if (reloadWaitInterval <= 0)
            {
                throw new ArgumentException("reloadWaiInterval cannot be less or equal to zero");
            }            

            this._directoryPath = directoryPath;
            this._fileName = fileName;
            this._reloadWaitInterval = reloadWaitInterval;

            // This must come after the fields are assigned, because InitializeWatcher reads the
            // directory path and file name.
            this._watcher = this.InitializeWatcher();
        }

        /// <summary>
        /// Initializes source file watcher. 
        /// </summary>
        private FileSystemWatcher InitializeWatcher()
        {
            FileSystemWatcher watcher = new FileSystemWatcher();

            watcher.EnableRaisingEvents = false;

            DirectoryInfo directoryInfo = new DirectoryInfo(this._directoryPath);
            // Creating a missing directory lets the Path assignment below succeed, since
            // FileSystemWatcher rejects a directory that does not exist.
            if (!directoryInfo.Exists)
            {
                directoryInfo.Create();
            }

            watcher.Path = directoryInfo.FullName;
            // FileName covers create, delete and rename notifications, and LastWrite produces
            // Changed when the content is saved.
            watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;
            // The filter narrows notifications to the watched name, but watcher_Renamed still
            // compares the old and new names itself to tell which way the rename went.
            watcher.Filter = this._fileName;
            watcher.Changed += new FileSystemEventHandler(this.watcher_Event);
            watcher.Created += new FileSystemEventHandler(this.watcher_Event);
            watcher.Deleted += new FileSystemEventHandler(this.watcher_Event);
            watcher.Renamed += new RenamedEventHandler(this.watcher_Renamed);

            return (watcher);
        }

        /// <summary>
        /// Checks file access. 
        /// </summary>
        /// <param name="fullPath">The full path of the file to check</param>
        /// <returns>True if file is not busy</returns>
        private Boolean CheckFileAccess(String fullPath)
        {
            const int numOfAttempts = 10;

            Boolean isFileAccessible = false;
            Int32 waitInterval = this._reloadWaitInterval;

            // The loop runs for index 0 through 10, which is 11 attempts. With an interval of 100
            // it waits 100, 200, and so on up to 51200 ms, giving up after 102300 ms in total.
            for (Int32 index = 0; index <= numOfAttempts; index++)
            {
                FileStream stream = null;

                try
                {
                    // FileShare.None succeeds only when no other handle has the file open, so
                    // success shows the writer has finished. The stream is opened only as a test
                    // and is closed in finally.
                    stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);

                    isFileAccessible = true;
                    break;
                }
                catch (IOException)
                {
                    // After the last failed attempt there is no sleep; the loop ends and false is
                    // returned. Only IOException is retried, and other exceptions propagate out of
                    // the handler.
                    if (index < numOfAttempts)
                    {
                        Tracer.TraceMessage(this._fileName + " file is busy, waiting for " + waitInterval.ToString() + 
                                                " milliseconds", EntryType.Warning);

                        Thread.Sleep(waitInterval);
                        waitInterval *= 2;
                    }
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Dispose();
                    }
                }
            }

            return (isFileAccessible);
        }

        void watcher_Event(object sender, FileSystemEventArgs e)
        {
            Tracer.TraceMessage(this._fileName + " file was " + e.ChangeType + " by outside", EntryType.Information);

            // Renames arrive through watcher_Renamed instead, and any other change type is
            // ignored.
            switch (e.ChangeType)
            {
                case WatcherChangeTypes.Created:
                case WatcherChangeTypes.Changed:
                    // Created and Changed are handled the same way, and every notification that
                    // passes the access check raises Updated once.
                    if (this.CheckFileAccess(e.FullPath))
                    {
                        if (this.Updated != null)
                        {
                            this.Updated(this, EventArgs.Empty);
                        }
                    }
                    else
                    {
                        Tracer.TraceMessage(this._fileName + " file was busy too long, failed to update memory cache", EntryType.Warning);
                    }
                    break;
                case WatcherChangeTypes.Deleted:
                    // Deleted is raised without an access check because there is no file left to
                    // open.
                    if (this.Deleted != null)
                    {
                        this.Deleted(this, EventArgs.Empty);
                    }

                    Tracer.TraceMessage(this._fileName + " memory cache was cleared", EntryType.Information);
                    break;
            }
        }

        private void watcher_Renamed(object sender, RenamedEventArgs e)
        {
            Tracer.TraceMessage("XML file " + e.OldName + " was renamed to " + e.Name, EntryType.Information);

            // Names are compared without regard to case. When the new name matches, the file has
            // been moved into place and is treated like an update. When only the old name matches,
            // the file has been moved away and is treated like a deletion. If both names match,
            // the update branch wins.
            if (String.Compare(e.Name, this._fileName, true) == 0)
            {
                if (this.CheckFileAccess(e.FullPath))
                {
                    if (this.Updated != null)
                    {
                        this.Updated(this, EventArgs.Empty);
                    }
                }
                else
                {
                    Tracer.TraceMessage(this._fileName + " file was busy too long, failed to update memory cache", EntryType.Warning);
                }
            }
            else if (String.Compare(e.OldName, this._fileName, true) == 0)
            {
                if (this.Deleted != null)
                {
                    this.Deleted(this, EventArgs.Empty);
                }

                Tracer.TraceMessage(this._fileName + " memory cache was cleared", EntryType.Information);
            }
        }
        
    }
}
