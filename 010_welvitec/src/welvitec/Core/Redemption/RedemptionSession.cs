/*
 * Wraps a Redemption RDOSession and creates it in one of four ways: without logging on, by taking
 * over another session's MAPIOBJECT, by logging on to a named profile, or by logging on to an
 * Exchange mailbox by alias and server. Each constructor's Init helper creates the COM session; on
 * any failure it disposes the wrapper and rethrows, with every exception except a thread abort
 * wrapped. The public folder, outbox, store list, current user and profile list are built on first
 * access and kept in fields. Stores, folders, mails and contacts fetched by entry ID are cached in
 * per-type dictionaries, so repeated lookups return the same wrapper. These accessors check for
 * disposal first, and DisposeContent releases the cached contacts, mails, folders, store list,
 * public folder, outbox and current user before calling the base class.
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
	/// Represents an RDO Session object for the Redemption library
	/// </summary>
	public class RedemptionSession : RedemptionObject< IRDOSession >, IRedemptionSession
	{
		#region Fields

		/// <summary>
		/// Set only by the alias constructor; together with _userName it selects the server and
		/// user form of SessionDescription.
		/// </summary>
		private string _serverName = string.Empty;
		private string _userName = string.Empty;
		/// <summary>
		/// Set only by the profile constructor and stays empty for the other three.
		/// </summary>
		private string _profileName = string.Empty;
		/// <summary>
		/// Built lazily by the matching Init helper and kept until DisposeContent; null means not
		/// built yet, or that the last attempt failed and will be retried.
		/// </summary>
		private RedemptionFolder _publicFolder;
		private RedemptionFolder _outboxFolder;
		private RedemptionStoreList _storeList;
		/// <summary>
		/// Caches keyed by entry-ID string; a key is added only after its wrapper was built, so a
		/// failed lookup leaves no entry behind.
		/// </summary>
		private Dictionary< string, IRedemptionStore > _storesByEntryID = new Dictionary< string, IRedemptionStore >();
		private Dictionary< string, IRedemptionFolder > _foldersByEntryID = new Dictionary< string, IRedemptionFolder >();
		private Dictionary< string, IRedemptionMail > _mailsByEntryID = new Dictionary< string, IRedemptionMail >();
		private Dictionary< string, IRedemptionContact > _contactsByEntryID = new Dictionary< string, IRedemptionContact >();
		private RedemptionAddressEntry _currentUser;
		private RedemptionProfileList _profileList;

		#endregion // Fields

		#region Constructors

		public RedemptionSession()
		{
			InitRDOSessionNotLogged();
		}

		/// <summary>
		/// Does not keep the passed object: a new RDOSession is created and given the passed
		/// session's MAPIOBJECT.
		/// </summary>
		public RedemptionSession( IRDOSession rdoSession )
		{
			InitRDOSessionFromAssign( rdoSession );
		}

		public RedemptionSession( string profileName )
		{
			InitRDOSessionFromProfile( profileName );
		}

		/// <summary>
		/// Logs on by Exchange alias and server without a profile, so ProfileName stays empty.
		/// </summary>
		public RedemptionSession( string userName, string serverName )
		{
			InitRDOSessionFromAlias( userName, serverName );
		}

		#endregion // Constructors

		#region DisposeContent

		/// <summary>
		/// Releases in a fixed order: contacts, mails and folders, then store list, public folder,
		/// outbox and current user. Items with IsCustomDispose set are not disposed here, but they
		/// are still cleared from the dictionaries, so the session drops its references to them.
		/// The release runs only when disposing is true, and base.DisposeContent runs in both
		/// cases.
		/// </summary>
		public override void DisposeContent( bool disposing )
		{
			if( disposing )
			{
				foreach( IRedemptionContact contact in _contactsByEntryID.Values )
				{
					if( !contact.IsCustomDispose )
					{
						contact.Dispose();
					}
				}

				_contactsByEntryID.Clear();

				foreach( IRedemptionMail mail in _mailsByEntryID.Values )
				{
					if( !mail.IsCustomDispose )
					{
						mail.Dispose();
					}
				}

				_mailsByEntryID.Clear();

				foreach( IRedemptionFolder folder in _foldersByEntryID.Values )
				{
					if( !folder.IsCustomDispose )
					{
						folder.Dispose();
					}
				}

				_foldersByEntryID.Clear();

				if( _storeList != null &&
					!_storeList.IsCustomDispose )
				{
					Utils.DisposeNull( ref _storeList );
				}

				if( _publicFolder != null &&
					!_publicFolder.IsCustomDispose )
				{
					Utils.DisposeNull( ref _publicFolder );
				}

				if( _outboxFolder != null &&
				!_outboxFolder.IsCustomDispose )
				{
					Utils.DisposeNull( ref _outboxFolder );
				}

				if( _currentUser != null &&
					!_currentUser.IsCustomDispose )
				{
					Utils.DisposeNull( ref _currentUser );
				}
			}

			// Always call base class:
			base.DisposeContent( disposing );
		}

		#endregion // DisposeContent

		#region Properties

		public string ServerName
		{
			get
			{
				return _serverName;
			}
		}

		public string UserName
		{
			get
			{
				return _userName;
			}
		}

		public string ProfileName
		{
			get
			{
				return _profileName;
			}
		}

		/// <summary>
		/// Each read goes through InitPublicFolder, so the first read builds the folder and later
		/// reads return the same instance.
		/// </summary>
		public IRedemptionFolder PublicFolder
		{
			get
			{
				return InitPublicFolder();
			}
		}

		public IRedemptionFolder OutboxFolder
		{
			get
			{
				return InitOutboxFolder();
			}
		}

		public IRedemptionStoreList StoreList
		{
			get
			{
				return InitStoreList();
			}
		}

		/// <summary>
		/// Returns the cached wrapper for an entry ID seen before, or opens and caches a new one.
		/// </summary>
		public IRedemptionStore GetStoreByEntryID( string EntryID )
		{
			return InitStoreByEntryID( EntryID );
		}

		public IRedemptionFolder GetFolderByEntryID( string EntryID )
		{
			return InitFolderByEntryID( EntryID );
		}

		public IRedemptionMail GetMailByEntryID( string entryID )
		{
			return InitMailByEntryID( entryID );
		}

		public IRedemptionContact GetContactByEntryID( string entryID )
		{
			return InitContactByEntryID( entryID );
		}

		public IRedemptionAddressEntry CurrentUser
		{
			get
			{
				return InitCurrentUser();
			}
		}

		public IRedemptionProfileList ProfileList
		{
			get
			{
				return InitProfileList();
			}
		}

		#endregion // Properties

		#region Methods

		/// <summary>
		/// Each read goes to the COM session after the disposed check, so the value is never
		/// cached.
		/// </summary>
		public bool LoggedOn
		{
			get
			{
				RaiseObjectDisposedExceptionIfNecessary();

				return _rdoObject.LoggedOn;
			}
		}

		#endregion // Methods

		#region Helpers

		private void InitRDOSessionNotLogged()
		{
			// exception if disposed
			RaiseObjectDisposedExceptionIfNecessary();

			try
			{
				// Set before the COM object exists, so the flag is already in place if the catch
				// blocks below call Dispose.
				IsCallGCOnDispose = true;

				_rdoObject = RedemptionLoader.new_RDOSession();

				Tracer.TraceMessage( "RDOSession was instantiated without logging", EntryType.Detailed );
			}
			catch( System.Threading.ThreadAbortException )
			{
				Dispose();

				throw;
			}
			catch( Exception ex )
			{
				Dispose();

				throw CreateSameTypeWrapperException( "Can't instantiate RDOSession", ex );
			}
		}

		private void InitRDOSessionFromAssign( IRDOSession rdoSession )
		{
			// exception if disposed
			RaiseObjectDisposedExceptionIfNecessary();

			try
			{
				IsCallGCOnDispose = true;

				_rdoObject = RedemptionLoader.new_RDOSession();

				// Only the MAPI object is taken over. The profile, server and user fields stay
				// empty, so SessionDescription reports "(assigned session)".
				_rdoObject.MAPIOBJECT = rdoSession.MAPIOBJECT;

				Tracer.TraceMessage( "RDOSession was assigned", EntryType.Detailed );
			}
			catch( System.Threading.ThreadAbortException )
			{
				Dispose();

				throw;
			}
			catch( Exception ex )
			{
				Dispose();

				throw CreateSameTypeWrapperException( "Can't instantiate RDOSession or assign MAPIObject", ex );
			}
		}

		private void InitRDOSessionFromProfile( string profileName )
		{
			// exception if disposed
			RaiseObjectDisposedExceptionIfNecessary();

			try
			{
				IsCallGCOnDispose = true;

				// Stored before Logon, so the failure message below can still name the profile.
				_profileName = profileName;

				_rdoObject = RedemptionLoader.new_RDOSession();

				_rdoObject.Logon( ProfileName,  // The email profile which this object will log on to. 
								  System.Type.Missing, // Password for primary Exchange account. 
								  false, // Prevents the user from entering a profile; the user can only select a default profile.
								  true,  // If TRUE and ProfileName is empty, displays a dialog box in which the user can select a profile; if there is only one available profile, not dialog displayed. 
								  System.Type.Missing, // The string "MAPIUID" used for the MAPIInitialize() function. When using RDOSession. Logon this parameter is not used and should be empty. 
								  true  // Displays a dialog box for the user to select a preferred address and resolve any name conflicts; if FALSE, no dialog box is displayed and entries are resolved with the preferred address. 
								 );

				Tracer.TraceMessage( "RDOSession was instantiated and was logged with profile [" + ProfileName + "]", EntryType.Detailed );
			}
			catch( System.Threading.ThreadAbortException )
			{
				Dispose();

				throw;
			}
			catch( Exception ex )
			{
				Dispose();

				throw CreateSameTypeWrapperException( "Can't instantiate RDOSession or logon with profile [" + ProfileName + "]", ex );
			}
		}

		private void InitRDOSessionFromAlias( string userName, string serverName )
		{
			// exception if disposed
			RaiseObjectDisposedExceptionIfNecessary();

			try
			{
				IsCallGCOnDispose = true;

				// Saved before the logon attempt, so a failed logon can report both values in the
				// wrapped exception.
				_serverName = serverName;
				_userName = userName;

				_rdoObject = RedemptionLoader.new_RDOSession();

				_rdoObject.LogonExchangeMailbox( UserName,  // The Exchange alias to log on to. 
												 ServerName  // Name of the server and the port number to connect to (in most cases you will use the default port number, which should be 135 or 593). The server name can be in the standard form of input accepted by the Internet applications. See http://support.microsoft.com/kb/832759/en-us for information on the accepted formats and an information about the 593 port number. 
												);

				Tracer.TraceMessage( "RDOSession was instantiated and User [" + UserName + "] was logged into server [" + ServerName + "]", EntryType.Detailed );
			}
			catch( System.Threading.ThreadAbortException )
			{
				Dispose();

				throw;
			}
			catch( Exception ex )
			{
				Dispose();

				throw CreateSameTypeWrapperException( "Can't instantiate RDOSession or logon to [" + ServerName + "] server for [" + UserName + "] user", ex );
			}
		}

		/// <summary>
		/// Lazy create-and-cache. On failure the field is reset to null, so the next read retries
		/// instead of returning a partly built object.
		/// </summary>
		private IRedemptionFolder InitPublicFolder()
		{
			// exception if disposed
			RaiseObjectDisposedExceptionIfNecessary();

			if( _publicFolder == null )
			{
				try
				{
					// Opens the session's all-public-folders default folder.
					_publicFolder = new RedemptionFolder( _rdoObject, rdoDefaultFolders.olPublicFoldersAllPublicFolders );
				}
				catch( System.Threading.ThreadAbortException )
				{
					throw;
				}
				catch( Exception ex )
				{
					_publicFolder = null;

					throw CreateSameTypeWrapperException( "Can't instantiate Public Folder " + SessionDescription, ex );
				}
			}

			return _publicFolder;
		}

		/// <summary>
		/// Same lazy pattern as InitPublicFolder, for the session's default Outbox.
		/// </summary>
		private IRedemptionFolder InitOutboxFolder()
		{
			// exception if disposed
			RaiseObjectDisposedExceptionIfNecessary();

			if( _outboxFolder == null )
			{
				try
				{
					_outboxFolder = new RedemptionFolder( _rdoObject, rdoDefaultFolders.olFolderOutbox );
				}
				catch( System.Threading.ThreadAbortException )
				{
					throw;
				}
				catch( Exception ex )
				{
					_outboxFolder = null;

					throw CreateSameTypeWrapperException( "Can't instantiate Outbox Folder " + SessionDescription, ex );
				}
			}

			return _outboxFolder;
		}

		/// <summary>
		/// Same lazy pattern; the store list is built from the session object.
		/// </summary>
		private IRedemptionStoreList InitStoreList()
		{
			// exception if disposed
			RaiseObjectDisposedExceptionIfNecessary();

			if( _storeList == null )
			{
				try
				{
					_storeList = new RedemptionStoreList( _rdoObject );
				}
				catch( System.Threading.ThreadAbortException )
				{
					throw;
				}
				catch( Exception ex )
				{
					_storeList = null;

					throw CreateSameTypeWrapperException( "Can't instantiate Store List " + SessionDescription, ex );
				}
			}

			return _storeList;
		}

		private IRedemptionStore InitStoreByEntryID( string entryID )
		{
			// exception if disposed
			RaiseObjectDisposedExceptionIfNecessary();

			// On a miss, FirstOrDefault yields a default pair whose Value is null, and that
			// triggers creation. Keys match by case-sensitive string equality, so the same ID in
			// different case gets its own entry.
			KeyValuePair< string, IRedemptionStore > keyValue = _storesByEntryID.FirstOrDefault( ( x ) => x.Key == entryID );

			IRedemptionStore store = keyValue.Value;

			if( store == null )
			{
				try
				{
					store = new RedemptionStore( _rdoObject, entryID );
				}
				catch( System.Threading.ThreadAbortException )
				{
					throw;
				}
				catch( Exception ex )
				{
					// Throwing here skips the Add below, so a failing entry ID is not cached and
					// each later call tries again.
					throw CreateSameTypeWrapperException( "Can't instantiate Store by [" + entryID + "] EntryID " + SessionDescription, ex );
				}

				// The wrapper is added only after it was built, so the dictionary never holds a
				// null value.
				_storesByEntryID.Add( entryID, store );
			}

			return store;
		}

		private IRedemptionFolder InitFolderByEntryID( string entryID )
		{
			// exception if disposed
			RaiseObjectDisposedExceptionIfNecessary();

			// Same lookup, create and add pattern as InitStoreByEntryID, with the folder opened
			// from the session rather than from a store.
			KeyValuePair< string, IRedemptionFolder > keyValue = _foldersByEntryID.FirstOrDefault( ( x ) => x.Key == entryID );

			IRedemptionFolder folder = keyValue.Value;

			if( folder == null )
			{
				try
				{
					folder = new RedemptionFolder( _rdoObject, entryID );
				}
				catch( System.Threading.ThreadAbortException )
				{
					throw;
				}
				catch( Exception ex )
				{
					throw CreateSameTypeWrapperException( "Can't instantiate Folder by [" + entryID + "] EntryID " + SessionDescription, ex );
				}

				_foldersByEntryID.Add( entryID, folder );
			}

			return folder;
		}

		private IRedemptionMail InitMailByEntryID( string entryID )
		{
			// exception if disposed
			RaiseObjectDisposedExceptionIfNecessary();

			// Mails are cached apart from folders and contacts, so one entry ID can have a wrapper
			// in more than one dictionary.
			KeyValuePair< string, IRedemptionMail > keyValue = _mailsByEntryID.FirstOrDefault( ( x ) => x.Key == entryID );

			IRedemptionMail mail = keyValue.Value;

			if( mail == null )
			{
				try
				{
					mail = new RedemptionMail( _rdoObject, entryID );
				}
				catch( System.Threading.ThreadAbortException )
				{
					throw;
				}
				catch( Exception ex )
				{
					throw CreateSameTypeWrapperException( "Can't instantiate Mail by [" + entryID + "] EntryID " + SessionDescription, ex );
				}

				_mailsByEntryID.Add( entryID, mail );
			}

			return mail;
		}

		private IRedemptionContact InitContactByEntryID( string entryID )
		{
			// exception if disposed
			RaiseObjectDisposedExceptionIfNecessary();

			// Same pattern again: the contact is opened from the session and added only after it
			// was built.
			KeyValuePair< string, IRedemptionContact > keyValue = _contactsByEntryID.FirstOrDefault( ( x ) => x.Key == entryID );

			IRedemptionContact contact = keyValue.Value;

			if( contact == null )
			{
				try
				{
					contact = new RedemptionContact( _rdoObject, entryID );
				}
				catch( System.Threading.ThreadAbortException )
				{
					throw;
				}
				catch( Exception ex )
				{
					throw CreateSameTypeWrapperException( "Can't instantiate Contact by [" + entryID + "] EntryID " + SessionDescription, ex );
				}

				_contactsByEntryID.Add( entryID, contact );
			}

			return contact;
		}

		/// <summary>
		/// Lazy create-and-cache of the session's current-user address entry; a failure resets the
		/// field so the next read retries.
		/// </summary>
		private IRedemptionAddressEntry InitCurrentUser()
		{
			// exception if disposed
			RaiseObjectDisposedExceptionIfNecessary();

			if( _currentUser == null )
			{
				try
				{
					_currentUser = new RedemptionAddressEntry( _rdoObject );
				}
				catch( System.Threading.ThreadAbortException )
				{
					throw;
				}
				catch( Exception ex )
				{
					_currentUser = null;

					throw CreateSameTypeWrapperException( "Can't instantiate Current User " + SessionDescription, ex );
				}
			}

			return _currentUser;
		}

		/// <summary>
		/// Same lazy pattern for the profile list.
		/// </summary>
		private IRedemptionProfileList InitProfileList()
		{
			// exception if disposed
			RaiseObjectDisposedExceptionIfNecessary();

			if( _profileList == null )
			{
				try
				{
					_profileList = new RedemptionProfileList( _rdoObject );
				}
				catch( System.Threading.ThreadAbortException )
				{
					throw;
				}
				catch( Exception ex )
				{
					_profileList = null;

					throw CreateSameTypeWrapperException( "Can't instantiate Profile List " + SessionDescription, ex );
				}
			}

			return _profileList;
		}

		/// <summary>
		/// Picks the identity shown in error messages: server and user when both are non-empty,
		/// else the profile, else "(assigned session)". Example: ServerName "mail01", UserName
		/// empty and ProfileName "Work" give "(Profile=[Work])".
		/// </summary>
		private string SessionDescription
		{
			get
			{
				if( !string.IsNullOrEmpty( ServerName ) &&
					!string.IsNullOrEmpty( UserName ) )
				{
					return "(Server=[" + ServerName + "], User=[" + UserName + "])";
				}
				else if( !string.IsNullOrEmpty( ProfileName ) )
				{
					return "(Profile=[" + ProfileName + "])";
				}
				else
				{
					return "(assigned session)";
				}
			}
		}

		#endregion // Helpers
	}
}
