/*
 * Takes the session's Stores object in the constructor and exposes its count, the default store
 * and enumeration, each checking disposal first. If getting Stores fails, the wrapper disposes
 * itself and rethrows; a thread abort is rethrown as is, and anything else is wrapped. The default
 * store is built on first request and reused afterwards.
 */
using System;
using System.Collections;
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;
using Redemption;

namespace welvitec.Core.Redemption
{
	/// <summary>
	/// Wraps the session's stores. The default store is wrapped once and owned here; stores yielded
	/// by enumeration are new wrappers the caller disposes.
	/// </summary>
	public class RedemptionStoreList : RedemptionObject<iRDOStores>, IRedemptionStoreList
	{
		private RedemptionStore _defStore;

		internal RedemptionStoreList(IRDOSession rdoSession)
		{
			InitRDOStores(rdoSession);
		}

		public override void DisposeContent(bool disposing)
		{
			if (disposing)
			{
				// From the finalizer (disposing false), the default store is not touched. A store
				// with IsCustomDispose set is not disposed here.
				if (_defStore != null && !_defStore.IsCustomDispose)
					Utils.DisposeNull(ref _defStore);
			}
			base.DisposeContent(disposing);
		}

		public IEnumerator GetEnumerator()
		{
			RaiseObjectDisposedExceptionIfNecessary();
			// Indexes are one-based, from 1 through Count. Count is re-read before every step, so
			// a change in the number of stores during enumeration changes how far it goes.
			for (int index = 1; index <= Count; index++)
				yield return new RedemptionStore(_rdoObject, index);
		}

		public int CountSafe
		{
			get
			{
				// -1 means Count threw. The constructor's trace line uses this value, so a failing
				// count cannot abort construction.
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

		public IRedemptionStore DefStore
		{
			get { return InitDefStore(); }
		}

		public int Count
		{
			get
			{
				RaiseObjectDisposedExceptionIfNecessary();
				return _rdoObject.Count;
			}
		}

		private void InitRDOStores(IRDOSession rdoSession)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			try
			{
				_rdoObject = rdoSession.Stores;

				Tracer.TraceMessage("RDOStores was instantiated and contains " + CountSafe + " stores");
			}
			catch (System.Threading.ThreadAbortException)
			{
				Dispose();
				throw;
			}
			catch (Exception ex)
			{
				Dispose();
				throw CreateSameTypeWrapperException("Can't instantiate RDOStores", ex);
			}
		}

		private IRedemptionStore InitDefStore()
		{
			RaiseObjectDisposedExceptionIfNecessary();
			if (_defStore == null)
			{
				try
				{
					// Built from the Stores object with no index, unlike the indexed wrappers from
					// enumeration. A failure leaves _defStore null, so the next call tries again.
					_defStore = new RedemptionStore(_rdoObject);
				}
				catch (System.Threading.ThreadAbortException)
				{
					_defStore = null;
					throw;
				}
				catch (Exception ex)
				{
					_defStore = null;
					throw CreateSameTypeWrapperException("Can't instantiate Default Store of StoreList", ex);
				}
			}
			return _defStore;
		}
	}
}
