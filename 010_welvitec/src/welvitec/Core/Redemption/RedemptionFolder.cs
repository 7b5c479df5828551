/*
 * Wraps a Redemption RDO folder. The folder can be opened from a store root, a default folder, a
 * collection index or an entry ID, or created new, and callers then reach its subfolders, items
 * and MAPI tables through wrappers built on first use. Each constructor hands off to one Init
 * method that fills _rdoObject; on any failure that method disposes the half-built wrapper before
 * rethrowing, so a failed constructor leaves nothing for the caller to clean up. Child wrappers
 * and subfolders found by FindSubFolder are cached on first request and released together in
 * DisposeContent. The Safe properties turn read failures into a fallback value instead of an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;
using Redemption;

namespace welvitec.Core.Redemption
{
    /// <summary>
    /// Folder contract; FindSubFolder searches this folder and everything below it, not only direct
    /// children.
    /// </summary>
    public interface IRedemptionFolder : IRedemptionObjectProperty<IRDOFolder>
    {
        /// <summary>
        /// Same as Name, but returns RedemptionConst.ErrorValue instead of throwing when the read
        /// fails.
        /// </summary>
        string NameSafe { get; }
        string Name { get; set; }
        /// <summary>
        /// Hex string built from the raw PR_ENTRYID property; Equals and EntryID searches compare
        /// this form.
        /// </summary>
        string EntryID { get; }
        /// <summary>
        /// Entry ID as reported directly by the RDO folder object, unlike EntryID, which is built
        /// from the property bytes.
        /// </summary>
        string FolderEntryID { get; }
        string FolderPath { get; }
        string FolderPathSafe { get; }
        OlItemType DefaultItemType { get; }
        IRedemptionFolderList FolderList { get; }
        IRedemptionItemList ItemList { get; }
        IRedemptionMapiTable MapiTableFolders { get; }
        IRedemptionMapiTable MapiTableItems { get; }

        /// <summary>
        /// Only EntryID and Name keys are handled; other keys throw NotImplementedException, and a
        /// folder that is not found raises an exception rather than returning null.
        /// </summary>
        IRedemptionFolder FindSubFolder(RedemptionFolderFindKey findKey, object findValue);
    }

    public class RedemptionFolder : RedemptionObjectProperty<IRDOFolder>, IRedemptionFolder
    {
        /// <summary>
        /// Child wrappers stay null until their property is first read, then are reused and
        /// released in DisposeContent.
        /// </summary>
        RedemptionFolderList _folderList = null;
        RedemptionItemList _itemList = null;
        RedemptionMapiTable _mapiTableFolders = null;
        RedemptionMapiTable _mapiTableItems = null;

        /// <summary>
        /// FindSubFolder results keyed by the (key, value) pair that was asked for, so a repeated
        /// search skips the recursive walk.
        /// </summary>
        Dictionary<KeyValuePair<RedemptionFolderFindKey, object>, IRedemptionFolder> _subFolders = new Dictionary<KeyValuePair<RedemptionFolderFindKey, object>, IRedemptionFolder>();

        internal RedemptionFolder(IRDOStore rdoStore)
        {
            InitRDOFolderRoot(rdoStore);
        }

        internal RedemptionFolder(IRDOSession rdoSession, rdoDefaultFolders defaultFolderType)
        {
            InitRDOFolderDefault(rdoSession, defaultFolderType);
        }

        internal RedemptionFolder(IRDOStore rdoStore, rdoDefaultFolders defaultFolderType)
        {
            InitRDOFolderDefault(rdoStore, defaultFolderType);
        }

        /// <summary>
        /// Opens the folder at folderIndex in an RDO folders collection; the enumerator in
        /// RedemptionFolderList passes indices from 1 to Count.
        /// </summary>
        internal RedemptionFolder(IRDOFolders rdoFolders, int folderIndex)
        {
            InitRDOFolderIndex(rdoFolders, folderIndex);
        }

        internal RedemptionFolder(IRDOSession rdoSession, string entryID)
        {
            InitRDOFolderEntryID(rdoSession, entryID);
        }

        internal RedemptionFolder(IRDOStore rdoStore, string entryID)
        {
            InitRDOFolderEntryID(rdoStore, entryID);
        }

        /// <summary>
        /// Creates a new subfolder named folderName; a null or empty folderClass omits the class
        /// argument.
        /// </summary>
        internal RedemptionFolder(IRDOFolders rdoFolders, string folderName, string folderClass)
        {
            InitRDOFolderAdd(rdoFolders, folderName, folderClass);
        }

        /// <summary>
        /// Two folders are equal when their hex EntryID strings match, so separate wrappers over
        /// the same folder compare equal. The disposal check runs outside the try, so a disposed
        /// wrapper throws. A non-RedemptionFolder argument returns false, and any other error while
        /// reading entry IDs is traced and treated as not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            RaiseObjectDisposedExceptionIfNecessary();

            try
            {
                var obj2 = obj as RedemptionFolder;
                if (obj2 == null)
                    return false;

                return EntryID == obj2.EntryID;
            }
            catch (System.Threading.ThreadAbortException)
            { throw; }
            catch (Exception e)
            {
                Tracer.TraceException(new Exception(
                    String.Format("Can't compare two [{0}] objects", GetType().ToString()), e));
                return false;
            }
            finally
            { }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Releases cached subfolders first, then the MAPI tables, the item list and the folder
        /// list, and finally lets the base class run. Children with IsCustomDispose set are skipped
        /// and left to whoever owns them. Only the managed pass (disposing true) touches these
        /// wrappers.
        /// </summary>
        public override void DisposeContent(bool disposing)
        {
            if (disposing)
            {
                foreach (var item in _subFolders.Values)
                {
                    if (!item.IsCustomDispose)
                        item.Dispose();
                }
                _subFolders.Clear();

                if (_mapiTableItems != null && !_mapiTableItems.IsCustomDispose)
                    Utils.DisposeNull(ref _mapiTableItems);
                if (_mapiTableFolders != null && !_mapiTableFolders.IsCustomDispose)
                    Utils.DisposeNull(ref _mapiTableFolders);
                if (_itemList != null && !_itemList.IsCustomDispose)
                    Utils.DisposeNull(ref _itemList);
                if (_folderList != null && !_folderList.IsCustomDispose)
                    Utils.DisposeNull(ref _folderList);
            }

            base.DisposeContent(disposing);
        }

        /// <summary>
        /// Any failure except a thread abort yields RedemptionConst.ErrorValue. This is why the
        /// lazy Init methods can use it while building their own exception text without throwing a
        /// second time.
        /// </summary>
        public string NameSafe
        {
            get
            {
                var name = String.Empty;
                try
                { name = Name; }
                catch (System.Threading.ThreadAbortException)
                { throw; }
                catch (Exception)
                { name = RedemptionConst.ErrorValue; }

                return name;
            }
        }

        /// <summary>
        /// Same fallback pattern as NameSafe, applied to FolderPath.
        /// </summary>
        public string FolderPathSafe
        {
            get
            {
                var path = String.Empty;
                try
                { path = FolderPath; }
                catch (System.Threading.ThreadAbortException)
                { throw; }
                catch (Exception)
                { path = RedemptionConst.ErrorValue; }

                return path;
            }
        }

        /// <summary>
        /// This and the next three properties build their wrapper on first access and return the
        /// same instance afterwards.
        /// </summary>
        public IRedemptionFolderList FolderList
        {
            get { return InitFolderList(); }
        }

        public IRedemptionItemList ItemList
        {
            get { return InitItemList(); }
        }

        public IRedemptionMapiTable MapiTableFolders
        {
            get { return InitMapiTableFolders(); }
        }

        public IRedemptionMapiTable MapiTableItems
        {
            get { return InitMapiTableItems(); }
        }

        public IRedemptionFolder FindSubFolder(RedemptionFolderFindKey findKey, Object findValue)
        { return InitSubFolder(findKey, findValue); }

        public string Name
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                return _rdoObject.Name;
            }
            set
            {
                RaiseObjectDisposedExceptionIfNecessary();
                _rdoObject.Name = value;
            }
        }

        public string EntryID
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();

                // Reads PR_ENTRYID through the property accessor and converts the byte array to
                // hex text, the form that Equals and the subfolder search compare.
                return Utils.ArrayToHexString(this.Property[PropertyId.PR_ENTRYID].Value);
            }
        }

        public string FolderEntryID
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                return _rdoObject.EntryID;
            }
        }

        public string FolderPath
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                // FolderPath is reached through the IRDOFolder2 interface, hence the cast.
                var rdoFolder2 = _rdoObject as IRDOFolder2;
                return rdoFolder2.FolderPath;
            }
        }

        public OlItemType DefaultItemType
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                // Casts the library's numeric default item type to OlItemType.
                return (OlItemType)_rdoObject.DefaultItemType;
            }
        }

        /// <summary>
        /// Raw RDO items collection for use inside the assembly, bypassing the ItemList wrapper.
        /// </summary>
        internal RDOItems FolderItems
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                return _rdoObject.Items;
            }
        }

        /// <summary>
        /// All Init methods share one shape: assign _rdoObject, trace success, and on failure
        /// dispose this wrapper before the exception leaves the constructor, because the caller
        /// never receives a reference it could dispose. A thread abort is rethrown as is; other
        /// errors are wrapped by CreateSameTypeWrapperException with a message naming the source.
        /// </summary>
        private void InitRDOFolderRoot(IRDOStore rdoStore)
        {
            RaiseObjectDisposedExceptionIfNecessary();

            try
            {
                _rdoObject = rdoStore.RootFolder;
                Tracer.TraceMessage("Root RDOFolder was instantiated");
            }
            catch (System.Threading.ThreadAbortException)
            {
                Dispose();
                throw;
            }
            catch (Exception e)
            {
                Dispose();
                throw CreateSameTypeWrapperException("Can't instantiate Root RDOFolder", e);
            }
            finally
            { }
        }

        private void InitRDOFolderDefault(IRDOSession rdoSession, rdoDefaultFolders defaultFolderType)
        {
            RaiseObjectDisposedExceptionIfNecessary();

            try
            {
                _rdoObject = rdoSession.GetDefaultFolder(defaultFolderType);
                Tracer.TraceMessage(String.Format("Default {0} RDOFolder of RDOSession was instantiated", defaultFolderType));
            }
            catch (System.Threading.ThreadAbortException)
            {
                Dispose();
                throw;
            }
            catch (Exception e)
            {
                Dispose();
                throw CreateSameTypeWrapperException(String.Format("Can't instantiate {0} RDOFolder of RDOSession", defaultFolderType), e);
            }
            finally
            { }
        }

        private void InitRDOFolderDefault(IRDOStore rdoStore, rdoDefaultFolders defaultFolderType)
        {
            RaiseObjectDisposedExceptionIfNecessary();

            try
            {
                _rdoObject = rdoStore.GetDefaultFolder(defaultFolderType);
                Tracer.TraceMessage(String.Format("Default {0} RDOFolder of RDOStore was instantiated", defaultFolderType));
            }
            catch (System.Threading.ThreadAbortException)
            {
                Dispose();
                throw;
            }
            catch (Exception e)
            {
                Dispose();
                throw CreateSameTypeWrapperException(String.Format("Can't instantiate {0} RDOFolder of RDOStore", defaultFolderType), e);
            }
            finally
            { }
        }

        private void InitRDOFolderIndex(IRDOFolders rdoFolders, int folderIndex)
        {
            RaiseObjectDisposedExceptionIfNecessary();

            try
            {
                _rdoObject = rdoFolders[folderIndex];
                Tracer.TraceMessage(String.Format("#{0} RDOFolder was instantiated", folderIndex));
            }
            catch (System.Threading.ThreadAbortException)
            {
                Dispose();
                throw;
            }
            catch (Exception e)
            {
                Dispose();
                throw CreateSameTypeWrapperException(String.Format("Can't instantiate #{0} RDOFolder", folderIndex), e);
            }
            finally
            { }
        }

        private void InitRDOFolderEntryID(IRDOSession rdoSession, string entryID)
        {
            RaiseObjectDisposedExceptionIfNecessary();

            try
            {
                // The two Type.Missing arguments leave the optional parameters of GetFolderFromID
                // unset, so only entryID selects the folder.
                _rdoObject = rdoSession.GetFolderFromID(entryID, Type.Missing, Type.Missing);
                Tracer.TraceMessage(String.Format("RDOSession's RDOFolder with [{0}] EntryID was instantiated", entryID));
            }
            catch (System.Threading.ThreadAbortException)
            {
                Dispose();
                throw;
            }
            catch (Exception e)
            {
                Dispose();
                throw CreateSameTypeWrapperException(String.Format("Can't instantiate RDOSession's RDOFolder with [{0}]", entryID), e);
            }
            finally
            { }
        }

        private void InitRDOFolderEntryID(IRDOStore rdoStore, string entryID)
        {
            RaiseObjectDisposedExceptionIfNecessary();

            try
            {
                _rdoObject = rdoStore.GetFolderFromID(entryID, Type.Missing);
                Tracer.TraceMessage(String.Format("RDOStore's RDOFolder with [{0}] EntryID was instantiated", entryID));
            }
            catch (System.Threading.ThreadAbortException)
            {
                Dispose();
                throw;
            }
            catch (Exception e)
            {
                Dispose();
                throw CreateSameTypeWrapperException(String.Format("Can't instantiate RDOStore's RDOFolder with [{0}]", entryID), e);
            }
            finally
            { }
        }

        private void InitRDOFolderAdd(IRDOFolders rdoFolders, string folderName, string folderClass)
        {
            RaiseObjectDisposedExceptionIfNecessary();

            try
            {
                // Null and empty folderClass are treated alike; either way Type.Missing is passed
                // instead of a class.
                var hasFolderClass = !String.IsNullOrEmpty(folderClass);
                if (!hasFolderClass)
                    _rdoObject = rdoFolders.Add(folderName, Type.Missing);
                else
                    _rdoObject = rdoFolders.Add(folderName, folderClass);

                // With name "Archive" and class "X" this traces "[Archive] folder of [X] class was
                // added to IRDOFolders"; with no class the middle part is empty, giving "[Archive]
                // folder was added to IRDOFolders". The trailing space inside the class fragment
                // supplies the gap before "was".
                Tracer.TraceMessage(String.Format("[{0}] folder {1}was added to IRDOFolders", folderName, hasFolderClass ? String.Format("of [{0}] class ", folderClass) : String.Empty));
            }
            catch (System.Threading.ThreadAbortException)
            {
                Dispose();
                throw;
            }
            catch (Exception e)
            {
                Dispose();
                throw CreateSameTypeWrapperException(String.Format("Can't add [{0}] folder to IRDOFolders", folderName), e);
            }
            finally
            { }
        }

        /// <summary>
        /// Creates the subfolder list over this RDO folder once. On failure the field is reset to
        /// null so the next access retries instead of returning a broken object. InitItemList and
        /// both MAPI table methods follow the same pattern.
        /// </summary>
        private IRedemptionFolderList InitFolderList()
        {
            RaiseObjectDisposedExceptionIfNecessary();

            if (_folderList == null)
            {
                try
                { _folderList = new RedemptionFolderList(_rdoObject); }
                catch (System.Threading.ThreadAbortException)
                {
                    _folderList = null;
                    throw;
                }
                catch (Exception e)
                {
                    _folderList = null;
                    throw CreateSameTypeWrapperException(String.Format("Can't instantiate Folder List of [{0}] RDOFolder", NameSafe), e);
                }
                finally
                { }
            }

            return _folderList;
        }

        private IRedemptionItemList InitItemList()
        {
            RaiseObjectDisposedExceptionIfNecessary();

            if (_itemList == null)
            {
                try
                { _itemList = new RedemptionItemList(_rdoObject); }
                catch (System.Threading.ThreadAbortException)
                {
                    _itemList = null;
                    throw;
                }
                catch (Exception e)
                {
                    _itemList = null;
                    throw CreateSameTypeWrapperException(String.Format("Can't instantiate Item List of [{0}] RDOFolder", NameSafe), e);
                }
                finally
                { }
            }

            return _itemList;
        }

        private IRedemptionMapiTable InitMapiTableFolders()
        {
            RaiseObjectDisposedExceptionIfNecessary();

            if (_mapiTableFolders == null)
            {
                try
                { _mapiTableFolders = new RedemptionMapiTable(_rdoObject, RedemptionMapiTableSourceType.Folders); }
                catch (System.Threading.ThreadAbortException)
                {
                    _mapiTableFolders = null;
                    throw;
                }
                catch (Exception e)
                {
                    _mapiTableFolders = null;
                    throw CreateSameTypeWrapperException(String.Format("Can't instantiate folders MAPI Table of [{0}] Folder", NameSafe), e);
                }
                finally
                { }
            }

            return _mapiTableFolders;
        }

        private IRedemptionMapiTable InitMapiTableItems()
        {
            RaiseObjectDisposedExceptionIfNecessary();

            if (_mapiTableItems == null)
            {
                try
                { _mapiTableItems = new RedemptionMapiTable(_rdoObject, RedemptionMapiTableSourceType.Items); }
                catch (System.Threading.ThreadAbortException)
                {
                    _mapiTableItems = null;
                    throw;
                }
                catch (Exception e)
                {
                    _mapiTableItems = null;
                    throw CreateSameTypeWrapperException(String.Format("Can't instantiate items MAPI Table of [{0}] Folder", NameSafe), e);
                }
                finally
                { }
            }

            return _mapiTableItems;
        }

        /// <summary>
        /// Returns the cached result for (findKey, findValue) if there is one. Otherwise it
        /// searches this folder and its whole subtree, caches the hit and returns it. A miss is
        /// raised as a NullReferenceException and then wrapped, so callers get either a folder or
        /// an exception.
        /// </summary>
        private IRedemptionFolder InitSubFolder(RedemptionFolderFindKey findKey, Object findValue)
        {
            RaiseObjectDisposedExceptionIfNecessary();

            // The key is validated before the cache lookup, so unsupported keys fail even when
            // nothing is cached.
            switch (findKey)
            {
                case RedemptionFolderFindKey.EntryID:
                case RedemptionFolderFindKey.Name:
                    break;
                default:
                    throw new NotImplementedException(String.Format(@"Processing of [{0}] type is not implemented", findKey.ToString()));
            }

            // Values are compared through "as String", so any non-string findValue compares as
            // null on its side.
            var item = _subFolders.FirstOrDefault(x => { return x.Key.Key == findKey && (x.Key.Value as String) == (findValue as String); });
            // When nothing matches, FirstOrDefault returns a default pair whose Value is null,
            // which is what signals a cache miss.
            var subFolder = item.Value;
            if (subFolder == null)
            {
                try
                {
                    subFolder = FindSubFolder(this, findKey, findValue);
                    if (subFolder == null)
                        throw new NullReferenceException(String.Format("[{0}] subfolder of [{1}] RDOFolder was not found by {2}",
                            findValue.ToString(), NameSafe, findKey.ToString()));
                }
                catch (System.Threading.ThreadAbortException)
                { throw; }
                catch (Exception e)
                {
                    throw CreateSameTypeWrapperException(String.Format("Can't find [{0}] subfolder of [{1}] RDOFolder by {2}",
                        findValue.ToString(), NameSafe, findKey.ToString()), e);
                }
                finally
                { }

                // Only reached after a successful search; failed searches are not cached, so a
                // later call searches again.
                _subFolders.Add(new KeyValuePair<RedemptionFolderFindKey, object>(findKey, findValue), subFolder);
            }

            return subFolder;
        }

        /// <summary>
        /// Depth-first search that checks the parent itself first, so searching for this folder's
        /// own name or entry ID returns this folder. Otherwise each child from FolderList is
        /// searched recursively, and the first hit in enumeration order wins. Given Root &gt; A
        /// &gt; Inbox and Root &gt; B &gt; Inbox, searching Name "Inbox" returns the one under A
        /// when A is enumerated before B. Reading FolderList builds and caches a folder list on
        /// every folder visited.
        /// </summary>
        private IRedemptionFolder FindSubFolder(IRedemptionFolder parentFolder, RedemptionFolderFindKey findKey, Object findValue)
        {
            RaiseObjectDisposedExceptionIfNecessary();

            IRedemptionFolder resultFolder = null;
            switch (findKey)
            {
                case RedemptionFolderFindKey.EntryID:
                    // Matches against the hex EntryID property, not FolderEntryID.
                    if ((findValue as String) == parentFolder.EntryID)
                        resultFolder = parentFolder;
                    break;
                case RedemptionFolderFindKey.Name:
                    if ((findValue as String) == parentFolder.Name)
                        resultFolder = parentFolder;
                    break;
                default:
                    throw new NotImplementedException(String.Format(@"Processing of [{0}] type is not implemented", findKey.ToString()));
            }

            if (resultFolder == null)
            {
                foreach (IRedemptionFolder subFolder in parentFolder.FolderList)
                {
                    resultFolder = FindSubFolder(subFolder, findKey, findValue);
                    if (resultFolder != null)
                        break;
                }
            }
            return resultFolder;
        }
    }
}
