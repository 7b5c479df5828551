/*
 * Wraps one Redemption message store, taken from a store collection (its default store or one by
 * index) or from a session by entry ID. A failure during construction disposes the wrapper and
 * rethrows, wrapped unless it is a thread abort. The root, Contacts and Drafts folders are created
 * on first access and kept, while folders, mails and contacts opened by entry ID go into per-type
 * dictionaries and are opened against this store. Two wrappers are equal when the hex forms of
 * their PR_ENTRYID match, and trace and error messages use NameSafe so that building them does not
 * throw again. DisposeContent releases the caches and the kept folders before the base class.
 */
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;
using Redemption;
using System;
using System.Collections.Generic;
using System.Linq;

namespace welvitec.Core.Redemption
{
	/// <summary>
	/// Represents a RDO Store object for the Redemption library.
	/// </summary>
	public class RedemptionStore : RedemptionObjectProperty< IRDOStore >, IRedemptionStore
	{
		#region Constants

		/// <summary>
		/// Sentinel index: passing it makes InitRDOStore take rdoStores.DefaultStore instead of
		/// indexing the collection.
		/// </summary>
		public static readonly int DefStoreIndex = -1;

		#endregion // Constants

		#region Fields

		/// <summary>
		/// Built lazily by the matching Init helper; null means not built yet, or that the last
		/// attempt failed.
		/// </summary>
		private RedemptionFolder _rootFolder;
		private RedemptionFolder _defaultFolderContacts;
		private RedemptionFolder _defaultFolderDrafts;
		/// <summary>
		/// Entry-ID caches for items opened through this store, kept apart from the session's own
		/// caches.
		/// </summary>
		private Dictionary< string, IRedemptionFolder > _foldersByEntryID = new Dictionary< string, IRedemptionFolder >();
		private Dictionary< string, IRedemptionMail > _mailsByEntryID = new Dictionary< string, IRedemptionMail >();
		private Dictionary< string, IRedemptionContact > _contactsByEntryID = new Dictionary< string, IRedemptionContact >();

		#endregion // Fields

		#region Constructors

		/// <summary>
		/// Opens the collection's default store by passing DefStoreIndex.
		/// </summary>
		internal RedemptionStore( iRDOStores rdoStores )
		{
			InitRDOStore( rdoStores, DefStoreIndex );
		}

		internal RedemptionStore( iRDOStores rdoStores, int storeIndex )
		{
			InitRDOStore( rdoStores, storeIndex );
		}

		/// <summary>
		/// Used by the session's entry-ID lookup; the store is fetched from the session by its ID.
		/// </summary>
		internal RedemptionStore( IRDOSession rdoSession, string entryID )
		{
			InitRDOStore( rdoSession, entryID );
		}

		#endregion // Constructors

		#region Object Overrides

		/// <summary>
		/// Two wrappers are equal when their EntryID strings match, even when they are distinct
		/// objects. A non-RedemptionStore argument gives false. If reading either EntryID throws,
		/// the failure is traced as a warning and false is returned. The disposed check on this
		/// instance runs before the try, so that check is not turned into false.
		/// </summary>
		public override bool Equals( object obj )
		{
			// exception if disposed
			RaiseObjectDisposedExceptionIfNecessary();

			try
			{
				RedemptionStore store = obj as RedemptionStore;

				if( store == null )
				{
					return false;
				}

				return EntryID == store.EntryID;
			}
			catch( System.Threading.ThreadAbortException )
			{
				throw;
			}
			catch( Exception ex )
			{
				Tracer.TraceException( new Exception( "Can't compare two [" + GetType().ToString() + "] objects", ex ), EntryType.Warning );

				return false;
			}
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#endregion // Object Overrides

		#region DisposeContent

		/// <summary>
		/// Releases the folder, mail and contact caches and the default folders.
		/// </summary>
		public override void DisposeContent( bool disposing )
		{
			// Releases the folders, mails and contacts, then the Drafts, Contacts and root
			// folders. Items with IsCustomDispose set are skipped, but they are still dropped from
			// the caches.
			if( disposing )
			{
				foreach( IRedemptionFolder folder in _foldersByEntryID.Values )
				{
					if( !folder.IsCustomDispose )
					{
						folder.Dispose();
					}
				}

				_foldersByEntryID.Clear();

				foreach( IRedemptionMail mail in _mailsByEntryID.Values )
				{
					if( !mail.IsCustomDispose )
					{
						mail.Dispose();
					}
				}

				_mailsByEntryID.Clear();

				foreach( IRedemptionContact contact in _contactsByEntryID.Values )
				{
					if( !contact.IsCustomDispose )
					{
						contact.Dispose();
					}
				}

				_contactsByEntryID.Clear();

				if( _defaultFolderDrafts != null &&
					!_defaultFolderDrafts.IsCustomDispose )
				{
					Utils.DisposeNull( ref _defaultFolderDrafts );
				}

				if( _defaultFolderContacts != null &&
					!_defaultFolderContacts.IsCustomDispose )
				{
					Utils.DisposeNull( ref _defaultFolderContacts );
				}

				if( _rootFolder != null &&
					!_rootFolder.IsCustomDispose )
				{
					Utils.DisposeNull( ref _rootFolder );
				}
			}

			// Always call base class:
			base.DisposeContent( disposing );
		}

		#endregion // DisposeContent

		#region Properties

		/// <summary>
		/// If reading Name throws anything other than a thread abort, RedemptionConst.ErrorValue is
		/// returned instead. This lets messages built inside catch blocks include a name without a
		/// second failure.
		/// </summary>
		public string NameSafe
		{
			get
			{
				string name = string.Empty;

				try
				{
					name = Name;
				}
				catch( System.Threading.ThreadAbortException )
				{
					throw;
				}
				catch( Exception )
				{
					name = RedemptionConst.ErrorValue;
				}

				return name;
			}
		}

		public IRedemptionFolder RootFolder
		{
			get
			{
				return InitRootFolder();
			}
		}

		public IRedemptionFolder DefaultFolderContacts
		{
			get
			{
				return InitDefaultFolderContacts();
			}
		}

		public IRedemptionFolder DefaultFolderDrafts
		{
			get
			{
				return InitDefaultFolderDrafts();
			}
		}

		public IRedemptionFolder GetFolderByEntryID( string entryID )
		{
			return InitFolderByEntryID( entryID );
		}

		public IRedemptionMail GetMailByEntryID( string entryID )
		{
			return InitMailByEntryID( entryID );
		}

		public IRedemptionContact GetContactByEntryID( string entryID )
		{
			return InitContactByEntryID( entryID );
		}

		#endregion // Properties
		
		#region Methods

		public string Name
		{
			get
			{
				// exception if disposed
				RaiseObjectDisposedExceptionIfNecessary();

				return _rdoObject.Name;
			}
			set
			{
				// exception if disposed
				RaiseObjectDisposedExceptionIfNecessary();

				_rdoObject.Name = value;
			}
		}

		/// <summary>
		/// Reads the PR_ENTRYID property bytes through Property and turns them into a hex string;
		/// Equals compares this string.
		/// </summary>
		public string EntryID
		{
			get
			{
				// exception if disposed
				RaiseObjectDisposedExceptionIfNecessary();

				return Utils.ArrayToHexString( Property[ PropertyId.PR_ENTRYID ].Value );
			}
		}

		#endregion // Methods

		#region Helpers

		private void InitRDOStore( iRDOStores rdoStores, int storeIndex )
		{
			// exception if disposed
			RaiseObjectDisposedExceptionIfNecessary();

			try
			{
				// Example: storeIndex -1 takes DefaultStore, while storeIndex 2 takes rdoStores[2]
				// and traces "#2 [name] RDOStore was instantiated".
				if( storeIndex == DefStoreIndex )
				{
					_rdoObject = rdoStores.DefaultStore;

					Tracer.TraceMessage( "Default RDOStore was instantiated", EntryType.Detailed );
				}
				else
				{
					_rdoObject = rdoStores[ storeIndex ];

					// NameSafe is read only after _rdoObject is assigned, and it yields the error
					// marker rather than throwing if the name cannot be read.
					Tracer.TraceMessage( "#" + storeIndex.ToString() + " [" + NameSafe + "] RDOStore was instantiated", EntryType.Detailed );
				}
			}
			catch( System.Threading.ThreadAbortException )
			{
				Dispose();

				throw;
			}
			catch( Exception ex )
			{
				Dispose();

				// The message reports "Default" for the sentinel index and "#n" for any other
				// index.
				throw CreateSameTypeWrapperException( "Can't instantiate " + ( storeIndex == DefStoreIndex ? "Default" : "#" + storeIndex.ToString() ) + " RDOStore", ex );
			}
		}

		private void InitRDOStore( IRDOSession rdoSession, string entryID )
		{
			// exception if disposed
			RaiseObjectDisposedExceptionIfNecessary();

			try
			{
				// The second, optional argument is passed as Missing, and only the entry ID
				// selects the store.
				_rdoObject = rdoSession.GetStoreFromID( entryID, System.Reflection.Missing.Value );

				Tracer.TraceMessage( "RDOSession's RDOStore with [" + entryID + "] EntryID was instantiated", EntryType.Detailed );
			}
			catch( System.Threading.ThreadAbortException )
			{
				Dispose();

				throw;
			}
			catch( Exception ex )
			{
				Dispose();

				throw CreateSameTypeWrapperException( "Can't instantiate RDOSession's RDOStore with [" + entryID + "]", ex );
			}
		}

		/// <summary>
		/// Lazy create-and-cache. A failure resets the field to null, so the next access retries.
		/// </summary>
		private IRedemptionFolder InitRootFolder()
		{
			// exception if disposed
			RaiseObjectDisposedExceptionIfNecessary();

			if( _rootFolder == null )
			{
				try
				{
					// Built from the store alone, with no default-folder kind.
					_rootFolder = new RedemptionFolder( _rdoObject );
				}
				catch( System.Threading.ThreadAbortException )
				{
					throw;
				}
				catch( Exception ex )
				{
					_rootFolder = null;

					throw CreateSameTypeWrapperException( "Can't instantiate Root Folder of [" + NameSafe + "] RDOStore", ex );
				}
			}

			return _rootFolder;
		}

		/// <summary>
		/// Same lazy pattern, opening this store's default Contacts folder.
		/// </summary>
		private IRedemptionFolder InitDefaultFolderContacts()
		{
			// exception if disposed
			RaiseObjectDisposedExceptionIfNecessary();

			if( _defaultFolderContacts == null )
			{
				try
				{
					_defaultFolderContacts = new RedemptionFolder( _rdoObject, rdoDefaultFolders.olFolderContacts );
				}
				catch( System.Threading.ThreadAbortException )
				{
					throw;
				}
				catch( Exception ex )
				{
					_defaultFolderContacts = null;

					throw CreateSameTypeWrapperException( "Can't instantiate Contacts Default Folder of [" + NameSafe + "] RDOStore", ex );
				}
			}

			return _defaultFolderContacts;
		}

		/// <summary>
		/// Same lazy pattern, opening this store's default Drafts folder.
		/// </summary>
		private IRedemptionFolder InitDefaultFolderDrafts()
		{
			// exception if disposed
			RaiseObjectDisposedExceptionIfNecessary();

			if( _defaultFolderDrafts == null )
			{
				try
				{
					_defaultFolderDrafts = new RedemptionFolder( _rdoObject, rdoDefaultFolders.olFolderDrafts );
				}
				catch( System.Threading.ThreadAbortException )
				{
					throw;
				}
				catch( Exception ex )
				{
					_defaultFolderDrafts = null;

					throw CreateSameTypeWrapperException( "Can't instantiate Drafts Default Folder of [" + NameSafe + "] RDOStore", ex );
				}
			}

			return _defaultFolderDrafts;
		}

		private IRedemptionFolder InitFolderByEntryID( string entryID )
		{
			// exception if disposed
			RaiseObjectDisposedExceptionIfNecessary();

			// On a miss the default pair has a null Value, which leads to creation. Keys are
			// compared with case-sensitive string equality.
			KeyValuePair< string, IRedemptionFolder > keyValue = _foldersByEntryID.FirstOrDefault( ( x ) => x.Key == entryID );

			IRedemptionFolder folder = keyValue.Value;

			if( folder == null )
			{
				try
				{
					// Opened against this store's IRDOStore, whereas the session's lookup opens
					// the folder from the session.
					folder = new RedemptionFolder( _rdoObject, entryID );
				}
				catch( System.Threading.ThreadAbortException )
				{
					throw;
				}
				catch( Exception ex )
				{
					// Throwing before the Add keeps a failing entry ID out of the cache, so a
					// later call tries again.
					throw CreateSameTypeWrapperException( "Can't instantiate Folder of [" + NameSafe + "] RDOStore by [" + entryID + "] EntryID", ex );
				}

				_foldersByEntryID.Add( entryID, folder );
			}

			return folder;
		}

		private IRedemptionMail InitMailByEntryID( string entryID )
		{
			// exception if disposed
			RaiseObjectDisposedExceptionIfNecessary();

			KeyValuePair< string, IRedemptionMail > keyValue = _mailsByEntryID.FirstOrDefault( ( x ) => x.Key == entryID );

			IRedemptionMail mail = keyValue.Value;

			if( mail == null )
			{
				try
				{
					// Opened against this store, so the same entry ID looked up through the
					// session is a separate wrapper in the session's own cache.
					mail = new RedemptionMail( _rdoObject, entryID );
				}
				catch( System.Threading.ThreadAbortException )
				{
					throw;
				}
				catch( Exception ex )
				{
					throw CreateSameTypeWrapperException( "Can't instantiate Mail of [" + NameSafe + "] RDOStore by [" + entryID + "] EntryID", ex );
				}

				// A miss adds a new entry; entries are only released when the store is disposed.
				_mailsByEntryID.Add( entryID, mail );
			}

			return mail;
		}

		private IRedemptionContact InitContactByEntryID( string entryID )
		{
			// exception if disposed
			RaiseObjectDisposedExceptionIfNecessary();

			KeyValuePair< string, IRedemptionContact > keyValue = _contactsByEntryID.FirstOrDefault( ( x ) => x.Key == entryID );

			IRedemptionContact contact = keyValue.Value;

			if( contact == null )
			{
				try
				{
					// Contacts have their own dictionary, so one entry ID can also appear in the
					// mail cache as a separate wrapper.
					contact = new RedemptionContact( _rdoObject, entryID );
				}
				catch( System.Threading.ThreadAbortException )
				{
					throw;
				}
				catch( Exception ex )
				{
					// Nothing is added on failure, so the next call with this entry ID opens it
					// again.
					throw CreateSameTypeWrapperException( "Can't instantiate Contact of [" + NameSafe + "] RDOStore by [" + entryID + "] EntryID", ex );
				}

				_contactsByEntryID.Add( entryID, contact );
			}

			return contact;
		}

		#endregion // Helpers
	}
}
