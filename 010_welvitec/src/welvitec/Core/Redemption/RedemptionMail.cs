/*
 * Wraps one mail message, obtained either as a contact forwarded as a vCard, by 1-based position
 * in an item collection, by EntryID from a store or session, or as a new item added to a
 * collection. Each constructor delegates to an Init method that disposes the half-built wrapper on
 * failure and rethrows, wrapping everything except thread aborts.
 */
using System;
using welvitec.Core.Diagnostics;
using Redemption;

namespace welvitec.Core.Redemption
{
	public class RedemptionMail : RedemptionMessage<IRDOMail>, IRedemptionMail
	{
		internal RedemptionMail(IRDOContactItem rdoContact, string contactName)
		{
			InitRDOMail(rdoContact, contactName);
		}

		internal RedemptionMail(IRDOItems rdoItems, int mailIndex)
		{
			InitRDOMail(rdoItems, mailIndex);
		}

		internal RedemptionMail(IRDOStore rdoStore, string entryID)
		{
			InitRDOMessage(rdoStore, entryID, "RDOMail");
		}

		internal RedemptionMail(IRDOSession rdoSession, string entryID)
		{
			InitRDOMessage(rdoSession, entryID, "RDOMail");
		}

		internal RedemptionMail(IRDOItems rdoItems, string mailClass)
		{
			// A null or empty class falls back to "IPM.Note".
			InitRDOMessageAdd(rdoItems, string.IsNullOrEmpty(mailClass) ? "IPM.Note" : mailClass, "RDOMail");
		}


		protected void InitRDOMail(IRDOContactItem rdoContact, string contactName)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			try
			{
				// The wrapped object is the new message returned by ForwardAsVCard, not the
				// contact itself.
				_rdoObject = rdoContact.ForwardAsVCard();

				Tracer.TraceMessage("[" + SubjectSafe + "] RDOMail of [" + contactName + "] RDOContactItem was instantiated");
			}
			catch (System.Threading.ThreadAbortException)
			{
				Dispose();
				throw;
			}
			catch (Exception ex)
			{
				Dispose();
				throw CreateSameTypeWrapperException("Can't instantiate [" + SubjectSafe + "] RDOMail of [" + contactName + "] RDOContactItem", ex);
			}
		}

		protected void InitRDOMail(IRDOItems rdoItems, int mailIndex)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			try
			{
				// The index goes straight to the collection indexer; the item enumerator supplies
				// values starting at 1.
				_rdoObject = rdoItems[mailIndex];

				Tracer.TraceMessage("#" + mailIndex + " [" + SubjectSafe + "] RDOMail was instantiated");
			}
			catch (System.Threading.ThreadAbortException)
			{
				Dispose();
				throw;
			}
			catch (Exception ex)
			{
				Dispose();
				throw CreateSameTypeWrapperException("Can't instantiate #" + mailIndex + " RDOMail", ex);
			}
		}
	}
}
