/*
 * Wraps the recipient collection of a mail and keeps track of the recipient wrappers it hands out,
 * so that disposing the list also releases them. The constructor reads the mail's Recipients.
 * AddEx creates a RedemptionRecipient and records it in _addedRecipients, and DisposeContent later
 * disposes each one that is not marked IsCustomDispose. Enumeration goes through a nested
 * enumerator that walks 1-based indexes and keeps one wrapper per EntryID. Count throws once the
 * object is disposed, while CountSafe swallows failures and returns -1.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Linq;

using Redemption;

using welvitec.Core.Diagnostics;

namespace welvitec.Core.Redemption
{
    /// <summary>
    /// Represents Redemption RDO Recipients that is property of Mail
    /// </summary>
    public class RedemptionRecipientList : RedemptionObject<IRDORecipients>, IRedemptionRecipientList
    {
        /// <summary>
        /// Instantiates Redemption RDO Recipients for specified Redemption RDO Mail
        /// </summary>
        /// <param name="rdoMail">Redemption RDO Mail</param>
        internal RedemptionRecipientList(IRDOMail rdoMail)
        {
            InitRDORecipients(rdoMail);
        }

        #region Dispose

        /// <summary>
        /// Disposes Redemption Recipients
        /// </summary>
        /// <param name="disposing">False if called from finalizer, true otherwise</param>
        public override void DisposeContent(bool disposing)
        {
            // Wrappers are touched only on explicit disposal; the finalizer path goes straight to
            // the base cleanup.
            if (disposing)
            {
                // Recipients flagged IsCustomDispose are left for their own owner to release.
                // Clearing the list afterwards means a second dispose has nothing left to release
                // here.
                foreach (IRedemptionRecipient addedRecipient in _addedRecipients)
                    if (!addedRecipient.IsCustomDispose)
                        addedRecipient.Dispose();
                _addedRecipients.Clear();
            }
            base.DisposeContent(disposing);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An System.Collections.IEnumerator object that can be used to iterate through the collection.</returns>
        public IEnumerator GetEnumerator()
        {
            RaiseObjectDisposedExceptionIfNecessary();
            // Each call builds a fresh enumerator with its own wrapper cache. Because it
            // implements IDisposable, foreach disposes it at the end of the loop, which also
            // disposes the wrappers it returned unless they are flagged IsCustomDispose.
            return new RedemptionRecipientEnumerator(_rdoObject);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Number of Redemption RDO Recipients
        /// </summary>
        public int CountSafe
        {
            get
            {
                // -1 signals that Count could not be read, for example after disposal or when the
                // underlying call fails.
                int count = -1;
                try
                {
                    count = Count;
                }
                catch (System.Threading.ThreadAbortException)
                {
                    // Thread aborts are rethrown; every other exception is swallowed so the getter
                    // never throws.
                    throw;
                }
                catch (Exception)
                {
                }
                return count;
            }
        }

        #endregion

        #region Redemption RDO Methods

        /// <summary>
        /// Adds recipient to Redemption RDO Recipients
        /// </summary>
        /// <param name="name">Input by user name</param>
        /// <param name="address">E-mail address</param>
        /// <param name="addressType">Address type</param>
        /// <returns>Redemption Recipient instantiated for RDO Recipient that exists in Redemption RDO Recipients</returns>
        public IRedemptionRecipient AddEx(string name, string address, string addressType)
        {
            return InitAddEx(name, address, addressType);
        }

        #endregion

        #region Redemption RDO Properties

        /// <summary>
        /// Number of Recipients in Redemption RDO Recipients
        /// </summary>
        public int Count
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                return _rdoObject.Count;
            }
        }

        #endregion

        /// <summary>
        /// Type.Missing for both arguments leaves the library's optional parameters at their
        /// defaults.
        /// </summary>
        public bool ResolveAll()
        {
            return _rdoObject.ResolveAll(Type.Missing, Type.Missing);
        }

        private void InitRDORecipients(IRDOMail rdoMail)
        {
            RaiseObjectDisposedExceptionIfNecessary();
            try
            {
                _rdoObject = rdoMail.Recipients;
                // CountSafe is used here so that a failing count cannot abort construction just
                // for a trace message.
                Tracer.TraceMessage("RDORecipients was instantiated and contains " + CountSafe.ToString() + " recipients", EntryType.Debug);
            }
            catch (System.Threading.ThreadAbortException)
            {
                // The wrapper disposes itself before rethrowing, so a half-built instance is not
                // left holding state.
                Dispose();
                throw;
            }
            catch (Exception ex)
            {
                Dispose();
                throw CreateSameTypeWrapperException("Can't instantiate RDORecipients", ex);
            }
        }

        private IRedemptionRecipient InitAddEx(string name, string address, string addressType)
        {
            RaiseObjectDisposedExceptionIfNecessary();
            IRedemptionRecipient rdoRecipient;
            try
            {
                // The RedemptionRecipient constructor performs the AddEx call itself and disposes
                // itself on failure. Its exception is wrapped here in this object's exception
                // type.
                rdoRecipient = new RedemptionRecipient(_rdoObject, name, address, addressType);
                Tracer.TraceMessage("New Recipient was added to RDO Recipients", EntryType.Debug);
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw CreateSameTypeWrapperException("Can't add new Recipient to RDORecipients", ex);
            }
            // The recipient is recorded only after a successful add, and DisposeContent releases
            // everything in this list.
            _addedRecipients.Add(rdoRecipient);
            return rdoRecipient;
        }

        #region Fields

        private List<IRedemptionRecipient> _addedRecipients = new List<IRedemptionRecipient>();

        #endregion

        private sealed class RedemptionRecipientEnumerator : IDisposable, IEnumerator
        {
            #region IDispose

            public void Dispose()
            {
                // EntryIDs are collected first because removing items from the list while
                // iterating over it would throw. Each wrapper is then found again by its EntryID
                // before it is removed and disposed.
                var itemsToDispose = new List<string>();
                foreach (var item in _redemptionRecipients)
                    if (!item.IsCustomDispose)
                        itemsToDispose.Add(item.EntryID);
                foreach (var entryID in itemsToDispose)
                {
                    var itemToDispose = _redemptionRecipients.FirstOrDefault(x => x.EntryID == entryID);
                    if (itemToDispose != null)
                    {
                        _redemptionRecipients.Remove(itemToDispose);
                        itemToDispose.Dispose();
                    }
                }
            }

            #endregion

            #region IEnumerator

            public object Current
            {
                get
                {
                    // Every read opens the recipient at the current index. If a cached wrapper has
                    // the same EntryID, the new one is disposed and the cached one is returned, so
                    // reading Current twice at index 2 yields the same object.
                    var currentRecipient = new RedemptionRecipient(_rdoRecipients, _currentIndex);
                    var existingRecipient = _redemptionRecipients.FirstOrDefault(x => x.EntryID == currentRecipient.EntryID);

                    if (existingRecipient != null)
                    {
                        currentRecipient.Dispose();
                        return existingRecipient;
                    }
                    else
                    {
                        existingRecipient = currentRecipient;
                        _redemptionRecipients.Add(existingRecipient);
                        return existingRecipient;
                    }
                }
            }

            public bool MoveNext()
            {
                // Starting from 0, the first call moves to index 1. With Count 3, indexes 1, 2 and
                // 3 return true and the fourth call (index 4) returns false. Count is read again
                // on every call.
                _currentIndex++;
                return (_currentIndex <= _rdoRecipients.Count);
            }

            public void Reset()
            {
                _currentIndex = 0;
            }

            #endregion

            #region Methods

            /// <summary>
            /// Initializes enumerator for specified Redemption RDO Recipients
            /// </summary>
            /// <param name="rdoRecipients">Redemption RDO Recipients</param>
            internal RedemptionRecipientEnumerator(IRDORecipients rdoRecipients)
            {
                _rdoRecipients = rdoRecipients;
                Reset();
            }
            #endregion

            #region Fields

            /// <summary>
            /// Wrappers handed out by Current, matched by EntryID; Dispose releases them.
            /// </summary>
            private List<RedemptionRecipient> _redemptionRecipients = new List<RedemptionRecipient>();
            private IRDORecipients _rdoRecipients;
            private int _currentIndex;

            #endregion
        }
    }
}
