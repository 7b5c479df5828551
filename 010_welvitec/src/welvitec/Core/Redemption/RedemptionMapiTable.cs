/*
 * Wraps a MAPI table taken from items, folders or attachments, or one built fresh for a folder,
 * with a source type choosing its subfolders or its items. Filter and RowList are created on first
 * access and cached. RowList forces Filter to exist first, because the row list is built on the
 * filter's underlying table filter. ExecSelectSQL points the table at a folder's items and runs a
 * query, keeping each result so that DisposeContent can release it with the filter and row list,
 * skipping any wrapper flagged IsCustomDispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;
using Redemption;

namespace welvitec.Core.Redemption
{
	public class RedemptionMapiTable : RedemptionObject<MAPITable>, IRedemptionMapiTable
	{
		private RedemptionTableFilter _filter;
		private RedemptionRowList _rowList;
		/// <summary>
		/// Each ExecSelectSQL result is appended here; results are never reused between calls.
		/// </summary>
		private List<IRedemptionSelectedRowList> _selectedRowLists = new List<IRedemptionSelectedRowList>();

		internal RedemptionMapiTable(IRDOItems rdoItems)
		{
			InitMapiTable(rdoItems);
		}

		internal RedemptionMapiTable(IRDOFolders rdoFolders)
		{
			InitMapiTable(rdoFolders);
		}

		internal RedemptionMapiTable(IRDOFolder rdoFolder, RedemptionMapiTableSourceType sourceType)
		{
			InitMapiTable(rdoFolder, sourceType);
		}

		internal RedemptionMapiTable(IRDOAttachments rdoAttachments)
		{
			InitMapiTable(rdoAttachments);
		}

		public override void DisposeContent(bool disposing)
		{
			if (disposing)
			{
				if (_filter != null && !_filter.IsCustomDispose)
					Utils.DisposeNull(ref _filter);

				if (_rowList != null && !_rowList.IsCustomDispose)
					Utils.DisposeNull(ref _rowList);

				foreach (var selectedRowList in _selectedRowLists)
				{
					if (!selectedRowList.IsCustomDispose)
					{
						selectedRowList.Dispose();
					}
				}
				_selectedRowLists.Clear();
			}
			base.DisposeContent(disposing);
		}

		public IRedemptionTableFilter Filter
		{
			get { return InitFilter(); }
		}

		public IRedemptionRowList RowList
		{
			get { return InitRowList(); }
		}

		public IRedemptionSelectedRowList ExecSelectSQL(IRedemptionFolder redemptionFolder, string sqlCommand)
		{
			return InitExecSelectSQL(redemptionFolder, sqlCommand);
		}

		public object[] Columns
		{
			get
			{
				RaiseObjectDisposedExceptionIfNecessary();
				// Reads and writes the column array directly on the underlying table, with no
				// caching.
				return _rdoObject.Columns;
			}

			set
			{
				RaiseObjectDisposedExceptionIfNecessary();
				_rdoObject.Columns = value;
			}
		}

		private void InitMapiTable(IRDOItems rdoItems)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			try
			{
				_rdoObject = rdoItems.MAPITable;

				Tracer.TraceMessage("MAPITable of RDO Items was instantiated");
			}
			catch (System.Threading.ThreadAbortException)
			{
				Dispose();
				throw;
			}
			catch (Exception ex)
			{
				Dispose();
				throw CreateSameTypeWrapperException("Can't instantiate MAPITable of RDO Items", ex);
			}
		}

		private void InitMapiTable(IRDOFolders rdoFolders)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			try
			{
				_rdoObject = rdoFolders.MAPITable;

				Tracer.TraceMessage("MAPITable of RDO Folders was instantiated");
			}
			catch (System.Threading.ThreadAbortException)
			{
				Dispose();
				throw;
			}
			catch (Exception ex)
			{
				Dispose();
				throw CreateSameTypeWrapperException("Can't instantiate MAPITable of RDO Folders", ex);
			}
		}

		private void InitMapiTable(IRDOFolder rdoFolder, RedemptionMapiTableSourceType sourceType)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			try
			{
				// A new table is created and then bound to the folder's subfolders or items. An
				// unknown source type throws ArgumentException inside the try, so it is also
				// disposed and wrapped by the general catch.
				_rdoObject = RedemptionLoader.new_MAPITable();
				switch (sourceType)
				{
					case RedemptionMapiTableSourceType.Folders:
						_rdoObject.Item = rdoFolder.Folders;
						break;
					case RedemptionMapiTableSourceType.Items:
						_rdoObject.Item = rdoFolder.Items;
						break;
					default:
						throw new ArgumentException("[" + sourceType + "] is unknown value of RedemptionMapiTableSourceType enum", "sourceType");
				}

				Tracer.TraceMessage("MAPITable of RDO Folder was assigned");
			}
			catch (System.Threading.ThreadAbortException)
			{
				Dispose();
				throw;
			}
			catch (Exception ex)
			{
				Dispose();
				throw CreateSameTypeWrapperException("Can't assign MAPITable of RDO Folder", ex);
			}
		}

		private void InitMapiTable(IRDOAttachments rdoAttachments)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			try
			{
				_rdoObject = rdoAttachments.MAPITable;

				Tracer.TraceMessage("MAPITable of RDO Attachments was instantiated");
			}
			catch (System.Threading.ThreadAbortException)
			{
				Dispose();
				throw;
			}
			catch (Exception ex)
			{
				Dispose();
				throw CreateSameTypeWrapperException("Can't instantiate MAPITable of RDO Attachments", ex);
			}
		}

		private IRedemptionTableFilter InitFilter()
		{
			RaiseObjectDisposedExceptionIfNecessary();
			// Lazy; reset to null on failure so the next access retries.
			if (_filter == null)
			{
				try
				{
					_filter = new RedemptionTableFilter(_rdoObject);
				}
				catch (System.Threading.ThreadAbortException)
				{
					_filter = null;
					throw;
				}
				catch (Exception ex)
				{
					_filter = null;
					throw CreateSameTypeWrapperException("Can't instantiate Table Filter of MAPITable", ex);
				}
			}
			return _filter;
		}

		private IRedemptionRowList InitRowList()
		{
			RaiseObjectDisposedExceptionIfNecessary();
			if (_rowList == null)
			{
				try
				{
					// Reading Filter creates the filter if needed. The cast to
					// RedemptionTableFilter reaches its RdoTableFilter, so the row list and Filter
					// share one filter object.
					_rowList = new RedemptionRowList(_rdoObject, (Filter as RedemptionTableFilter).RdoTableFilter);
				}
				catch (System.Threading.ThreadAbortException)
				{
					_rowList = null;
					throw;
				}
				catch (Exception ex)
				{
					_rowList = null;
					throw CreateSameTypeWrapperException("Can't instantiate Row List of MAPITable", ex);
				}
			}
			return _rowList;
		}

		private IRedemptionSelectedRowList InitExecSelectSQL(IRedemptionFolder redemptionFolder, string sqlCommand)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			// Only the prefix is checked, ignoring case: "select * from x" passes, while " SELECT"
			// with a leading space is rejected.
			if (!sqlCommand.StartsWith("SELECT", StringComparison.OrdinalIgnoreCase))
			{
				throw new ArgumentException("Select command of SQL should be started from 'SELECT' keyword", "sqlCommand");
			}
			IRedemptionSelectedRowList result = null;
			try
			{
				// Item is reassigned on every call, so the table stays bound to this folder's
				// items afterwards. A folder that is not a RedemptionFolder casts to null, and the
				// resulting exception is wrapped by the catch below.
				_rdoObject.Item = (redemptionFolder as RedemptionFolder).FolderItems;
				result = new RedemptionSelectedRowList(_rdoObject.ExecSQL(sqlCommand));
			}
			catch (System.Threading.ThreadAbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw CreateSameTypeWrapperException("Can't instantiate Selected Row List of MAPI Table SQL Command", ex);
			}
			// Tracked only after the query succeeded.
			_selectedRowLists.Add(result);
			return result;
		}
	}
}
