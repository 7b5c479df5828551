/*
 * Wraps the session's profile collection, exposing its count and default profile name. Enumeration
 * yields the raw profile items by 1-based position, without wrapping or caching them. Load
 * failures dispose the wrapper and rethrow, wrapping everything except thread aborts.
 */
using System;
using System.Collections;
using welvitec.Core.Diagnostics;
using Redemption;

namespace welvitec.Core.Redemption
{
	public class RedemptionProfileList : RedemptionObject<IRDOProfiles>, IRedemptionProfileList
	{
		internal RedemptionProfileList(IRDOSession rdoSession)
		{
			InitRDOProfiles(rdoSession);
		}

		public IEnumerator GetEnumerator()
		{
			RaiseObjectDisposedExceptionIfNecessary();
			return new RedemptionProfileEnumerator(_rdoObject);
		}

		/// <summary>
		/// Returns -1 instead of throwing when Count fails, except on a thread abort; used for
		/// trace text.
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

		public int Count
		{
			get
			{
				RaiseObjectDisposedExceptionIfNecessary();
				return _rdoObject.Count;
			}
		}

		public string DefaultProfileName
		{
			get
			{
				RaiseObjectDisposedExceptionIfNecessary();
				return _rdoObject.DefaultProfileName;
			}
		}

		private void InitRDOProfiles(IRDOSession rdoSession)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			try
			{
				_rdoObject = rdoSession.Profiles;

				// CountSafe keeps a failing Count from failing the load.
				Tracer.TraceMessage("RDOProfiles was instantiated and contains " + CountSafe + " profiles");
			}
			catch (System.Threading.ThreadAbortException)
			{
				Dispose();
				throw;
			}
			catch (Exception ex)
			{
				Dispose();
				throw CreateSameTypeWrapperException("Can't instantiate RDOProfiles", ex);
			}
		}

		private sealed class RedemptionProfileEnumerator : IEnumerator
		{
			private readonly IRDOProfiles _rdoProfiles;

			private int _currentIndex;

			internal RedemptionProfileEnumerator(IRDOProfiles rdoProfiles)
			{
				_rdoProfiles = rdoProfiles;
				Reset();
			}

			public object Current
			{
				get
				{
					// Every read calls Item again for the current position.
					return _rdoProfiles.Item(_currentIndex);
				}
			}

			public bool MoveNext()
			{
				_currentIndex++;
				// 1-based: with Count 2, MoveNext is true for 1 and 2 and false at 3.
				return _currentIndex <= _rdoProfiles.Count;
			}

			public void Reset()
			{
				_currentIndex = 0;
			}
		}
	}
}
