/*
 * Adds file-based change tracking to an OLE source whose connection string names a file in its
 * Data Source key. IsUpdateNeeded compares that file's last write time with the last fetch time.
 * StartNotify watches the file, so an update or deletion reloads every contact and hands the whole
 * list to SourceContactsChanged subscribers. StartNotify must run before StopNotify, because only
 * StartNotify creates the watcher.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using welvitec.Core.Diagnostics;
using welvitec.ECOPlatform.Core.ContactSourceNotifications;

namespace welvitec.ECOPlatform.DataDictionary.ContactSource
{
    public class AlternateOleFileSourceProvider : AlternateOleSourceProvider, ITotallyUpdatable, INotifySourceTotallyChanged
    {
        public AlternateOleFileSourceProvider(string sourceName, Action<int> setCompletion, int minCompletion,
                                              int maxCompletion, string[] specificColumns, string connectionString, string querry)
            : base(sourceName, setCompletion, minCompletion, maxCompletion, specificColumns, connectionString, querry)
        {
        }

        #region ITotallyUpdatable

        IEnumerable<SourceProviderContact> ITotallyUpdatable.LoadContacts()
        {
            return LoadContacts();
        }

        bool ITotallyUpdatable.IsUpdateNeeded(DateTime dateTimeUtc)
        {
            var result = false;
            // Only IOException is caught and traced as a warning, leaving the result false; if the
            // connection string has no Data Source key, the builder's indexer throws
            // ArgumentException, which passes out.
            try
            {
                {
                    var connection = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = ConnectionString };
                    var info = new FileInfo((string)connection["Data Source"]);
                    // The comparison is strictly later, so a file written exactly at dateTimeUtc
                    // counts as unchanged.
                    if (info.LastWriteTimeUtc > dateTimeUtc)
                    {
                        result = true;
                        Tracer.TraceMessage("Last modification time [{0}] is more than last fetch time [{1}] of source [{2}], contacts will be re-fetched", info.LastWriteTimeUtc, dateTimeUtc, info.FullName);
                    }
                }
            }
            catch (IOException ex)
            {
                Tracer.TraceException(new Exception("Not able to check source modification time", ex), EntryType.Warning);
            }
            return result;
        }
        #endregion

        #region INotifySourceTotallyChanged

        private SourceFileWatcher _fileWatcher;

        void INotifySourceTotallyChanged.StartNotify()
        {
            var path = ConnectionToFilePath(ConnectionString);
            var folder = Path.GetDirectoryName(path);
            var file = Path.GetFileName(path);

            // The watcher covers only this file name in its folder; each call builds a new watcher
            // and replaces the field.
            _fileWatcher = new SourceFileWatcher(folder, file, 100);
            // Updates and deletions share one handler, so both lead to a full reload.
            _fileWatcher.Updated += fileWatcher_Changed;
            _fileWatcher.Deleted += fileWatcher_Changed;

            _fileWatcher.EnableRaisingEvents = true;
        }

        void INotifySourceTotallyChanged.StopNotify()
        {
            _fileWatcher.EnableRaisingEvents = false;
        }

        private EventHandler<welvitec.Core.EventArgs<IEnumerable<SourceProviderContact>>> _sourceContactsChanged;

        event EventHandler<welvitec.Core.EventArgs<IEnumerable<SourceProviderContact>>> INotifySourceTotallyChanged.SourceContactsChanged
        {
            add { _sourceContactsChanged += value; }
            remove { _sourceContactsChanged -= value; }
        }

        private void fileWatcher_Changed(object sender, EventArgs e)
        {
            // With no subscribers the file is not reloaded at all.
            if (_sourceContactsChanged != null)
            {
                _sourceContactsChanged.Invoke(this, new welvitec.Core.EventArgs<IEnumerable<SourceProviderContact>>(LoadContacts()));
            }
        }
        #endregion

        /// <summary>
        /// Uses the same Data Source lookup as IsUpdateNeeded and returns the raw value as the
        /// watched path.
        /// </summary>
        private string ConnectionToFilePath(string connectionString)
        {
            {
                var conn = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = connectionString };
                return (string)conn["Data Source"];
            }
        }
    }
}
