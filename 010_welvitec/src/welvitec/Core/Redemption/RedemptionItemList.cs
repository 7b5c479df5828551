/*
 * Wraps a folder's item collection and the folder's default item type, which controls what may be
 * added and what kind of wrapper enumeration hands out. The MAPI table is created on first access
 * and cached. Contacts found by query are cached per query text. Mails and contacts created
 * through the list are kept in lists. All of these are disposed with the list unless flagged
 * IsCustomDispose. The nested enumerator walks 1-based positions and keeps one wrapper per
 * EntryID, which it disposes when the enumerator is disposed.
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
	public class RedemptionItemList : RedemptionObject<IRDOItems>, IRedemptionItemList
	{
		/// <summary>
		/// Keyed by the exact query text, so a repeated FindContact with the same string returns
		/// the same wrapper without querying again.
		/// </summary>
		private Dictionary<string, IRedemptionContact> _foundContacts = new Dictionary<string, IRedemptionContact>();
		/// <summary>
		/// Set once from the folder's DefaultItemType; it gates AddMail and AddContact and picks
		/// the wrapper type in the enumerator.
		/// </summary>
		private OlItemType _itemType;
		/// <summary>
		/// Stays null until MapiTable is first read.
		/// </summary>
		private RedemptionMapiTable _mapiTable;
		private List<IRedemptionMail> _addedMails = new List<IRedemptionMail>();
		private List<IRedemptionContact> _addedContacts = new List<IRedemptionContact>();

		internal RedemptionItemList(IRDOFolder rdoFolder)
		{
			InitRDOItems(rdoFolder);
		}

		public override void DisposeContent(bool disposing)
		{
			if (disposing)
			{
				// Owned wrappers flagged IsCustomDispose are skipped here and in the loops below,
				// leaving their disposal to whoever set the flag.
				if (_mapiTable != null && !_mapiTable.IsCustomDispose)
					Utils.DisposeNull(ref _mapiTable);

				foreach (var foundContact in _foundContacts.Values)
				{
					if (!foundContact.IsCustomDispose)
					{
						foundContact.Dispose();
					}
				}
				_foundContacts.Clear();

				foreach (var addedMail in _addedMails)
				{
					if (!addedMail.IsCustomDispose)
					{
						addedMail.Dispose();
					}
				}
				_addedMails.Clear();

				foreach (var addedContact in _addedContacts)
				{
					if (!addedContact.IsCustomDispose)
					{
						addedContact.Dispose();
					}
				}
				_addedContacts.Clear();
			}
			base.DisposeContent(disposing);
		}

		/// <summary>
		/// Each call builds a new enumerator. foreach disposes an enumerator that implements
		/// IDisposable, so wrappers it cached are released when the loop ends.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			RaiseObjectDisposedExceptionIfNecessary();
			return new RedemptionItemEnumerator(_rdoObject, _itemType);
		}

		/// <summary>
		/// Returns -1 instead of throwing when Count fails for any reason other than a thread
		/// abort, so it can be used in trace text.
		/// </summary>
		public int CountSafe
		{
			get
			{
				int result = -1;
				try
				{
					result = Count;
				}
				catch (System.Threading.ThreadAbortException)
				{
					throw;
				}
				catch (Exception)
				{
				}
				return result;
			}
		}

		public IRedemptionMapiTable MapiTable
		{
			get { return InitMapiTable(); }
		}

		public IRedemptionContact FindContact(string sqlCommand)
		{
			return InitFindContact(sqlCommand);
		}

		public IRedemptionMail AddMail(string mailClass = null)
		{
			return InitAddMail(mailClass);
		}

		public IRedemptionContact AddContact()
		{
			return InitAddContact();
		}

		public int Count
		{
			get
			{
				RaiseObjectDisposedExceptionIfNecessary();
				return _rdoObject.Count;
			}
		}

		private void InitRDOItems(IRDOFolder rdoFolder)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			try
			{
				_rdoObject = rdoFolder.Items;

				_itemType = (OlItemType)rdoFolder.DefaultItemType;

				// CountSafe keeps a failing Count from turning a successful load into a failure.
				Tracer.TraceMessage("RDOItems was instantiated and contains " + CountSafe + " items");
			}
			catch (System.Threading.ThreadAbortException)
			{
				Dispose();
				throw;
			}
			catch (Exception ex)
			{
				// The partly built wrapper is disposed before the wrapped exception leaves the
				// constructor.
				Dispose();
				throw CreateSameTypeWrapperException("Can't instantiate RDOItems", ex);
			}
		}

		private IRedemptionMapiTable InitMapiTable()
		{
			RaiseObjectDisposedExceptionIfNecessary();
			// Created lazily; on failure the field is reset to null so the next access tries
			// again.
			if (_mapiTable == null)
			{
				try
				{
					_mapiTable = new RedemptionMapiTable(_rdoObject);
				}
				catch (System.Threading.ThreadAbortException)
				{
					_mapiTable = null;
					throw;
				}
				catch (Exception ex)
				{
					_mapiTable = null;
					throw CreateSameTypeWrapperException("Can't instantiate MAPI Table of ItemList", ex);
				}
			}
			return _mapiTable;
		}

		private IRedemptionContact InitFindContact(string sqlCommand)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			// A missing key yields a default pair whose Value is null, which triggers a new query
			// below.
			var foundContact = _foundContacts.FirstOrDefault(x => x.Key == sqlCommand);
			var redemptionContact = foundContact.Value;
			if (redemptionContact == null)
			{
				try
				{
					redemptionContact = new RedemptionContact(_rdoObject, sqlCommand);
				}
				catch (System.Threading.ThreadAbortException)
				{
					throw;
				}
				catch (Exception ex)
				{
					throw CreateSameTypeWrapperException("Can't found Contact using [" + sqlCommand + "] SQL query", ex);
				}
				// Cached only after the query succeeded, so a failed query is retried on the next
				// call.
				_foundContacts.Add(sqlCommand, redemptionContact);
			}
			return redemptionContact;
		}

		private IRedemptionMail InitAddMail(string mailClass)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			// Only folders whose default item type is mail accept new mails; the check runs before
			// anything is created.
			if (_itemType != OlItemType.olMailItem)
			{
				throw new InvalidOperationException("Can't add mail to Exchange folder with [" + _itemType + "] default item");
			}
			IRedemptionMail result;
			try
			{
				result = new RedemptionMail(_rdoObject, mailClass);

				Tracer.TraceMessage("New Mail was added to RDO Items");
			}
			catch (System.Threading.ThreadAbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw CreateSameTypeWrapperException("Can't add new Mail to RDOItems", ex);
			}
			// Kept so DisposeContent releases the new mail along with the list.
			_addedMails.Add(result);
			return result;
		}

		private IRedemptionContact InitAddContact()
		{
			RaiseObjectDisposedExceptionIfNecessary();
			if (_itemType != OlItemType.olContactItem)
			{
				throw new InvalidOperationException("Can't add contact to Exchange folder with [" + _itemType + "] default item");
			}
			IRedemptionContact result;
			try
			{
				result = new RedemptionContact(_rdoObject);

				Tracer.TraceMessage("New Contact was added to RDO Items");
			}
			catch (System.Threading.ThreadAbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw CreateSameTypeWrapperException("Can't add new Contact to RDOItems", ex);
			}
			_addedContacts.Add(result);
			return result;
		}

		private sealed class RedemptionItemEnumerator : IEnumerator, IDisposable
		{
			private readonly IRDOItems _rdoItems;

			private readonly OlItemType _itemType;

			private int _currentIndex;

			/// <summary>
			/// Wrappers already returned from Current, at most one per EntryID, so repeated reads
			/// of the same item share one object.
			/// </summary>
			private List<IRedemptionMessage<IRDOMail>> _redemptionItems = new List<IRedemptionMessage<IRDOMail>>();

			internal RedemptionItemEnumerator(IRDOItems rdoItems, OlItemType itemType)
			{
				_rdoItems = rdoItems;
				_itemType = itemType;
				Reset();
			}

			/// <summary>
			/// Collects EntryIDs first and removes afterwards, because removing from the list while
			/// iterating over it would break the foreach.
			/// </summary>
			public void Dispose()
			{
				var entryIDs = new List<string>();
				foreach (var redemptionItem in _redemptionItems)
				{
					if (!redemptionItem.IsCustomDispose)
						entryIDs.Add(redemptionItem.EntryID);
				}

				foreach (var entryID in entryIDs)
				{
					var historyItem = _redemptionItems.FirstOrDefault(x => x.EntryID == entryID);
					if (historyItem != null)
					{
						_redemptionItems.Remove(historyItem);
						historyItem.Dispose();
					}
				}
			}

			/// <summary>
			/// Each read builds a fresh wrapper for the current position. If a wrapper with the
			/// same EntryID was handed out before, the fresh one is disposed and the earlier one
			/// returned. Types other than mail and contact throw NotImplementedException.
			/// </summary>
			public object Current
			{
				get
				{
					IRedemptionMessage<IRDOMail> newItem = null;
					switch (_itemType)
					{
						case OlItemType.olMailItem:
							newItem = new RedemptionMail(_rdoItems, _currentIndex);
							break;
						case OlItemType.olContactItem:
							newItem = new RedemptionContact(_rdoItems, _currentIndex);
							break;
						case OlItemType.olAppointmentItem:
						default:
							throw new NotImplementedException("Unknown OlItemType [" + _itemType + "]");
					}

					var oldItem = _redemptionItems.FirstOrDefault(x => x.EntryID == newItem.EntryID);
					if (oldItem == null)
					{
						oldItem = newItem;
						_redemptionItems.Add(oldItem);
					}
					else
					{
						newItem.Dispose();
					}
					return oldItem;
				}
			}

			/// <summary>
			/// Positions are 1-based: after Reset the index is 0, so with Count 3 MoveNext returns
			/// true for 1, 2 and 3 and false at 4. Count is reread on every call.
			/// </summary>
			public bool MoveNext()
			{
				_currentIndex++;
				return _currentIndex <= _rdoItems.Count;
			}

			public void Reset()
			{
				_currentIndex = 0;
			}
		}
	}
}
