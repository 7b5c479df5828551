/*
 * Takes the Filter of a MAPITable at construction and hands out lazily built AND and OR
 * restriction wrappers over it, plus Clear on the filter itself. If construction fails, the
 * wrapper disposes itself before rethrowing. Both restriction wrappers are released only on an
 * explicit Dispose, and only when they are not marked for custom disposal.
 */
using System;
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;
using Redemption;

namespace welvitec.Core.Redemption
{
	/// <summary>
	/// Wraps the filter of a MAPI table. KindAnd and KindOr are created on first use and owned here;
	/// each replaces the filter's restriction when it is created.
	/// </summary>
	public class RedemptionTableFilter : RedemptionObject<ITableFilter>, IRedemptionTableFilter
	{
		private RedemptionRestrictionAnd _kindAnd;
		private RedemptionRestrictionOr _kindOr;

		internal RedemptionTableFilter(MAPITable mapiTable)
		{
			InitTableFilter(mapiTable);
		}

		/// <summary>
		/// Gives other code in the assembly the raw filter. It throws once the wrapper is disposed.
		/// </summary>
		internal ITableFilter RdoTableFilter
		{
			get
			{
				RaiseObjectDisposedExceptionIfNecessary();
				return _rdoObject;
			}
		}

		public override void DisposeContent(bool disposing)
		{
			if (disposing)
			{
				if (_kindAnd != null && !_kindAnd.IsCustomDispose)
					Utils.DisposeNull(ref _kindAnd);
				if (_kindOr != null && !_kindOr.IsCustomDispose)
					Utils.DisposeNull(ref _kindOr);
			}
			base.DisposeContent(disposing);
		}

		public IRedemptionRestrictionAnd KindAnd
		{
			get
			{
				RaiseObjectDisposedExceptionIfNecessary();
				return _kindAnd ?? (_kindAnd = new RedemptionRestrictionAnd(_rdoObject));
			}
		}

		public IRedemptionRestrictionOr KindOr
		{
			get
			{
				RaiseObjectDisposedExceptionIfNecessary();
				return _kindOr ?? (_kindOr = new RedemptionRestrictionOr(_rdoObject));
			}
		}

		public void Clear()
		{
			RaiseObjectDisposedExceptionIfNecessary();
			// Clear acts only on the underlying filter. The cached KindAnd and KindOr wrappers are
			// kept and returned again later.
			_rdoObject.Clear();
		}

		private void InitTableFilter(MAPITable mapiTable)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			try
			{
				_rdoObject = mapiTable.Filter;

				Tracer.TraceMessage("Table Filter of MAPITable was instantiated", EntryType.Debug);
			}
			catch (System.Threading.ThreadAbortException)
			{
				Dispose();
				throw;
			}
			catch (Exception ex)
			{
				Dispose();
				throw CreateSameTypeWrapperException("Can't instantiate Table Filter of MAPITable", ex);
			}
		}
	}
}
