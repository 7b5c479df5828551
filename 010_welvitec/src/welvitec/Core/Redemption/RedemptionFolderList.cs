/*
 * Wraps an RDO folders collection. It counts the child folders, enumerates them as
 * RedemptionFolder wrappers, exposes a MAPI table built on first use, and creates new subfolders.
 * The nested enumerator builds a wrapper for each position, reuses an earlier one with the same
 * EntryID, and disposes the wrappers it handed out when it is itself disposed. Folders created
 * through AddFolder are remembered by name and released with the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;
using Redemption;

namespace welvitec.Core.Redemption
{
    public interface IRedemptionFolderList : IRedemptionObject<IRDOFolders>, IEnumerable
    {
        int CountSafe { get; }
        int Count { get; }
        IRedemptionMapiTable MapiTable { get; }

        IRedemptionFolder AddFolder(String folderName, String folderClass = null);
    }

    public class RedemptionFolderList : RedemptionObject<IRDOFolders>, IRedemptionFolderList
    {
        /// <summary>
        /// Walks 1-based positions: Reset sets the index to 0 and MoveNext increments before
        /// comparing with Count. A collection of 3 therefore yields indices 1, 2 and 3 and stops
        /// when the index reaches 4; Count is reread on every MoveNext.
        /// </summary>
        private sealed class RedemptionFolderEnumerator : IEnumerator, IDisposable
        {
            IRDOFolders _rdoFolders = null;
            Int32 _currentIndex;
            /// <summary>
            /// Wrappers already returned by Current; the enumerator owns them and disposes them in
            /// Dispose.
            /// </summary>
            List<RedemptionFolder> _redemptionFolders = new List<RedemptionFolder>();

            internal RedemptionFolderEnumerator(IRDOFolders rdoFolders)
            {
                _rdoFolders = rdoFolders;
                Reset();
            }

            /// <summary>
            /// Entry IDs are gathered first and the list is changed in a second loop, because
            /// removing from a List while a foreach walks it would throw. Wrappers with
            /// IsCustomDispose set stay in the list undisposed. A foreach over the folder list
            /// calls this Dispose when the loop ends.
            /// </summary>
            public void Dispose()
            {
                List<String> entryIDs = new List<string>();
                foreach (var item in _redemptionFolders)
                {
                    if (!item.IsCustomDispose)
                        entryIDs.Add(item.EntryID);
                }

                foreach (var entryID in entryIDs)
                {
                    var item = _redemptionFolders.FirstOrDefault(x => { return x.EntryID == entryID; });
                    if (item != null)
                    {
                        _redemptionFolders.Remove(item);
                        item.Dispose();
                    }
                }
            }

            public Object Current
            {
                get
                {
                    // Each read opens the folder at the current index anew. If a wrapper with the
                    // same EntryID was already returned, the fresh one is disposed and the earlier
                    // instance is returned, so repeated reads of Current give the same object.
                    var newFolder = new RedemptionFolder(_rdoFolders, _currentIndex);

                    var redemptionFolder = _redemptionFolders.FirstOrDefault(x => { return x.EntryID == newFolder.EntryID; });
                    if (redemptionFolder != null)
                        newFolder.Dispose();
                    else
                    {
                        redemptionFolder = newFolder;
                        _redemptionFolders.Add(redemptionFolder);
                    }

                    return redemptionFolder;
                }
            }

            public Boolean MoveNext()
            {
                _currentIndex++;
                return _currentIndex <= _rdoFolders.Count;
            }

            public void Reset()
            {
                _currentIndex = 0;
            }
        }


        RedemptionMapiTable _mapiTable = null;
        /// <summary>
        /// Folders created by AddFolder, keyed by name; the map blocks a second add of the same
        /// name on this list and owns the wrappers for disposal.
        /// </summary>
        Dictionary<String, IRedemptionFolder> _addedFolders = new Dictionary<String, IRedemptionFolder>();

        public override void DisposeContent(bool disposing)
        {
            if (disposing)
            {
                if (_mapiTable != null && !_mapiTable.IsCustomDispose)
                    Utils.DisposeNull(ref _mapiTable);

                foreach (var item in _addedFolders.Values)
                {
                    if (!item.IsCustomDispose)
                        item.Dispose();
                }

                _addedFolders.Clear();
            }

            base.DisposeContent(disposing);
        }

        internal RedemptionFolderList(IRDOFolder rdoFolder)
        {
            InitRDOFolders(rdoFolder);
        }

        public IEnumerator GetEnumerator()
        {
            RaiseObjectDisposedExceptionIfNecessary();

            return new RedemptionFolderEnumerator(_rdoObject);
        }

        /// <summary>
        /// Returns -1 instead of throwing when Count cannot be read, which lets InitRDOFolders put
        /// it in a trace line safely.
        /// </summary>
        public Int32 CountSafe
        {
            get
            {
                Int32 count = -1;
                try
                { count = Count; }
                catch (System.Threading.ThreadAbortException)
                { throw; }
                catch (Exception)
                { }

                return count;
            }
        }

        public IRedemptionMapiTable MapiTable
        {
            get { return InitMapiTable(); }
        }

        public IRedemptionFolder AddFolder(String folderName, String folderClass = null)
        { return InitAddFolder(folderName, folderClass); }

        public Int32 Count
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                return _rdoObject.Count;
            }
        }

        private void InitRDOFolders(IRDOFolder rdoFolder)
        {
            RaiseObjectDisposedExceptionIfNecessary();

            // On failure the wrapper disposes itself before the exception leaves the constructor,
            // since the caller never gets a reference.
            try
            {
                _rdoObject = rdoFolder.Folders;
                Tracer.TraceMessage(String.Format("RDOFolders was instantiated and contains {0} folders", CountSafe));
            }
            catch (System.Threading.ThreadAbortException)
            {
                Dispose();
                throw;
            }
            catch (Exception e)
            {
                Dispose();
                throw CreateSameTypeWrapperException("Can't instantiate RDOFolders", e);
            }
            finally
            { }
        }

        private IRedemptionMapiTable InitMapiTable()
        {
            RaiseObjectDisposedExceptionIfNecessary();

            // On failure the field is reset to null so a later read retries.
            if (_mapiTable == null)
            {
                try
                { _mapiTable = new RedemptionMapiTable(_rdoObject); }
                catch (System.Threading.ThreadAbortException)
                {
                    _mapiTable = null;
                    throw;
                }
                catch (Exception e)
                {
                    _mapiTable = null;
                    throw CreateSameTypeWrapperException("Can't instantiate MAPI Table of FolderList", e);
                }
                finally
                { }
            }

            return _mapiTable;
        }

        private IRedemptionFolder InitAddFolder(String folderName, String folderClass)
        {
            RaiseObjectDisposedExceptionIfNecessary();

            // The duplicate check covers only folders added through this list instance, and it
            // throws ArgumentException before any RDO call is made.
            if (_addedFolders.ContainsKey(folderName))
                throw new ArgumentException(String.Format("[{0}] folder was already added", folderName), "FolderName");

            RedemptionFolder redemptionFolder;
            try
            {
                redemptionFolder = new RedemptionFolder(_rdoObject, folderName, folderClass);
                Tracer.TraceMessage("New Folder was added to RDO Folders");
            }
            catch (System.Threading.ThreadAbortException)
            { throw; }
            catch (Exception e)
            {
                throw CreateSameTypeWrapperException("Can't add new Folder to RDOFolders", e);
            }
            finally
            { }

            // Cached only after the RDO add succeeded, so a failed add can be retried with the
            // same name.
            _addedFolders.Add(folderName, redemptionFolder);
            return redemptionFolder;
        }
    }
}
