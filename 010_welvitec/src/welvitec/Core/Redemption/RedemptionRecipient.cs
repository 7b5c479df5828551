using System;
using System.Reflection;

using Redemption;

using welvitec.Core.Common;
using welvitec.Core.Diagnostics;

namespace welvitec.Core.Redemption
{
    /// <summary>
    /// Represents Redemption RDO Recipient
    /// </summary>
    public class RedemptionRecipient : RedemptionObject<IRDORecipient>, IRedemptionRecipient
    {
        /// <summary>
        /// Instantiates new Redemption RDO Recipient and adds it to Redemption RDO Recipients
        /// </summary>
        /// <param name="rdoRecipients">Redemption RDO Recipients</param>
        /// <param name="name">Input by user name</param>
        /// <param name="address">E-mail address</param>
        /// <param name="addressType">Address type</param>
        internal RedemptionRecipient(IRDORecipients rdoRecipients, string name, string address, string addressType)
        {
            InitRDORecipients(rdoRecipients, name, address, addressType);
        }
        
        /// <summary>
        /// Instantiates Redemption RDO Recipient that exists in Redemption RDO Recipients
        /// </summary>
        /// <param name="rdoRecipients">Redemption RDO Recipients</param>
        /// <param name="recipientIndex">Recipient index in RDO collection</param>
        internal RedemptionRecipient(IRDORecipients rdoRecipients, int recipientIndex)
        {
            InitRDORecipients(rdoRecipients, recipientIndex);
        }

        /// <summary>
        /// EntryID
        /// </summary>
        public string EntryID
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                return Utils.ArrayToHexString(_rdoObject.EntryID);
            }
        }

        /// <summary>
        /// E-mail address
        /// </summary>
        public string Address
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                return _rdoObject.Address;
            }
        }

        /// <summary>
        /// Adds a new recipient to the collection; the wrapper then holds the added RDO recipient.
        /// </summary>
        private void InitRDORecipients(IRDORecipients rdoRecipients, string name, string address, string addressType)
        {
            // Throws at once if this wrapper was already disposed, before anything is added.
            RaiseObjectDisposedExceptionIfNecessary();
            try
            {
                // Type.Missing leaves the last optional argument of AddEx unset.
                _rdoObject = rdoRecipients.AddEx(name, address, addressType, Type.Missing);
                Tracer.TraceMessage("New RDO Recipient was added to RDORecipients", EntryType.Debug);
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Disposing before rethrowing releases this wrapper, because the caller never
                // receives the object.
                Dispose();
                throw;
            }
            catch (Exception ex)
            {
                Dispose();
                throw CreateSameTypeWrapperException("Can't add new Recipient to RDORecipients", ex);
            }
        }

        /// <summary>
        /// Binds to a recipient that already exists, chosen by its index in the collection.
        /// </summary>
        private void InitRDORecipients(IRDORecipients rdoRecipients, int recipientIndex)
        {
            RaiseObjectDisposedExceptionIfNecessary();
            try
            {
                _rdoObject = rdoRecipients[recipientIndex];
                // Reading Address here calls back into the RDO object, so a failure while tracing
                // also disposes the wrapper and rethrows.
                Tracer.TraceMessage("#" + recipientIndex.ToString() + " [" + Address + "] RDORecipient was instantiated", EntryType.Debug);
            }
            catch (System.Threading.ThreadAbortException)
            {
                Dispose();
                throw;
            }
            catch (Exception ex)
            {
                Dispose();
                throw CreateSameTypeWrapperException("Can't instantiate #" + recipientIndex.ToString() + " RDORecipient", ex);
            }
        }

    }
}
