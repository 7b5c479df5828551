/*
 * Wraps the attachment collection of a Redemption message and hands out attachment wrappers in
 * three ways: by zero-based index through the indexer, by adding a file through Add, and by
 * enumeration. Indexed and added wrappers are cached in two dictionaries, one keyed by one-based
 * position and one by name, so repeated requests return the same object. DisposeContent disposes
 * every cached wrapper not marked IsCustomDispose. Enumeration keeps its own list inside a private
 * enumerator, which foreach disposes and which takes its non-custom wrappers with it. Remove
 * empties both caches, and the MAPI table is created once on first request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Redemption;
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;

namespace welvitec.Core.Redemption
{
    /// <summary>
    /// Use IsCustomDispose = true for objects from Enumerator if you store and work with them, else
    /// you can get unexpected results and exceptions "Object was not connected to server"
    /// </summary>
    public class RedemptionAttachmentList : RedemptionObject<IRDOAttachments>, IRedemptionAttachmentList
    {
        /// <summary>
        /// Created lazily by InitMapiTable and disposed with the list unless it is marked
        /// IsCustomDispose.
        /// </summary>
        RedemptionMapiTable _mapiTable;
        /// <summary>
        /// Cache for the indexer, keyed by one-based position: this[0] is stored under key 1.
        /// </summary>
        Dictionary<long, IRedemptionAttachment> _attachmentsByIndex = new Dictionary<long, IRedemptionAttachment>();
        /// <summary>
        /// Cache for Add, keyed by the attachment name passed in; it also decides whether Add
        /// rejects a name as a duplicate.
        /// </summary>
        Dictionary<string, IRedemptionAttachment> _attachmentsByName = new Dictionary<string, IRedemptionAttachment>();
        
        #region Constructor

        internal RedemptionAttachmentList(IRDOMail rdoMail)
            : base()
        {
            InitRDOAttachments(rdoMail);
        }

        #endregion



        #region Overridden Methods

        /// <summary>
        /// Runs from the inherited Dispose before the attachment collection itself is released, so
        /// child wrappers go first. Wrappers marked IsCustomDispose are only dropped from the
        /// caches and are left for their holder to dispose.
        /// </summary>
        public override void DisposeContent(bool disposing)
        {
            if (disposing)
            {
                foreach (IRedemptionAttachment attachment in _attachmentsByIndex.Values)
                {
                    if (!attachment.IsCustomDispose)
                    {
                        attachment.Dispose();
                    }
                }
                _attachmentsByIndex.Clear();

                foreach (IRedemptionAttachment attachment in _attachmentsByName.Values)
                {
                    if (!attachment.IsCustomDispose)
                    {
                        attachment.Dispose();
                    }
                }
                _attachmentsByName.Clear();

                if (_mapiTable != null && !_mapiTable.IsCustomDispose)
                {
                    Utils.DisposeNull(ref _mapiTable);
                }
            }

            base.DisposeContent(disposing);
        }

        #endregion


        #region IEnumerable Members

        /// <summary>
        /// Each call makes a new enumerator, so wrappers from separate enumerations are separate
        /// objects and are not in the list's caches.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return new RedemptionAttachmentEnumerator(_rdoObject);
        }

        #endregion


        /// <summary>
        /// -1 stands for a count that could not be read; the constructor's trace message uses it so
        /// the logging line itself does not throw.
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


        sealed class RedemptionAttachmentEnumerator : IDisposable, IEnumerator
        {
            IRDOAttachments _rdoAttachments;
            int _currentIndex;
            List<RedemptionAttachment> _redemptionAttachments = new List<RedemptionAttachment>();


            internal RedemptionAttachmentEnumerator(IRDOAttachments rdoAttachments)
            {
                _rdoAttachments = rdoAttachments;
                Reset();
            }

            #region IDisposable Members

            /// <summary>
            /// foreach disposes the enumerator when the loop ends. Numbers are gathered first and
            /// removal happens in a second loop, because removing from _redemptionAttachments while
            /// iterating it with foreach would throw. Wrappers marked IsCustomDispose stay in the
            /// list and are not disposed.
            /// </summary>
            public void Dispose()
            {
                var attachmentsNumbers = new List<long>();
                foreach (RedemptionAttachment redAttachment in _redemptionAttachments)
                {
                    if (!redAttachment.IsCustomDispose)
                    {
                        attachmentsNumbers.Add(redAttachment.Number);
                    }
                }
                // clear that collection with enumerator due to don't use these objects anywhere
                foreach (var number in attachmentsNumbers)
                {
                    RedemptionAttachment attchment = _redemptionAttachments.FirstOrDefault(x => x.Number == number);
                    if (attchment != null)
                    {
                        _redemptionAttachments.Remove(attchment);
                        attchment.Dispose();
                    }
                }
            }

            #endregion

            #region IEnumerator Members

            public object Current
            {
                get
                {
                    // Each read builds a fresh wrapper for the current position and matches it by
                    // Number against wrappers already handed out; on a match the fresh one is
                    // disposed and the earlier one returned, so reading Current twice yields the
                    // same object.
                    RedemptionAttachment newAttachment = new RedemptionAttachment(_rdoAttachments, _currentIndex);
                    RedemptionAttachment result = _redemptionAttachments.FirstOrDefault(x => x.Number == newAttachment.Number);
                    if (result != null)
                    {
                        newAttachment.Dispose();
                    }
                    else
                    {
                        result = newAttachment;
                        _redemptionAttachments.Add(result);
                    }
                    return result;
                }
            }

            public bool MoveNext()
            {
                // Positions are one-based: after Reset the index is 0, so the first call moves to
                // 1, and with Count 2 the third call moves to 3 and returns false. An empty
                // collection ends on the first call.
                _currentIndex++;
                return _currentIndex <= _rdoAttachments.Count;
            }

            public void Reset()
            {
                _currentIndex = 0;
            }

            #endregion
        }

        public IRedemptionAttachment this[long index]
        {
            get
            {
                // Callers index from zero while the Redemption collection counts from one, so
                // index 0 becomes position 1.
                return InitAttachmentByIndex(index + 1);
            }
        }

        public IRedemptionAttachment Add(string filePath, string attachmentName)
        {
            return InitNewAttachment(filePath, attachmentName);
        }

        public IRedemptionMapiTable MapiTable
        {
            get
            {
                return InitMapiTable();
            }
        }

        public int Count
        {
            get
            {
                return _rdoObject.Count;
            }
        }

        /// <summary>
        /// Same zero-based to one-based shift as the indexer. Both caches are emptied, because the
        /// positions after a removal point at other attachments.
        /// </summary>
        public void Remove(int index)
        {
            try
            {
                _rdoObject.Remove(index + 1);
                _attachmentsByIndex.Clear();
                _attachmentsByName.Clear();
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw CreateSameTypeWrapperException(
                    "Can't remove #" + index + " Attachment from RDOMail"
                    , ex
                    );
            }
        }



        /// <summary>
        /// Called from the constructor; on failure the list disposes itself, since the caller never
        /// gets the reference.
        /// </summary>
        void InitRDOAttachments(IRDOMail rdoMail)
        {
            try
            {
                _rdoObject = rdoMail.Attachments;

                Tracer.TraceMessage("RDOAttachments was instantiated and contains " + CountSafe + " attachments");
            }
            catch (System.Threading.ThreadAbortException)
            {
                base.Dispose();
                throw;
            }
            catch (Exception ex)
            {
                base.Dispose();
                throw CreateSameTypeWrapperException(
                    "Can't instantiate RDOAttachments"
                    , ex
                    );
            }
        }

        IRedemptionAttachment InitAttachmentByIndex(long index)
        {
            // FirstOrDefault on a dictionary returns a pair with a null Value when the key is
            // absent, which counts as a cache miss. Only a wrapper built without error is cached,
            // so a failed position is tried again on the next request.
            var pair = _attachmentsByIndex.FirstOrDefault(x => x.Key == index);
            IRedemptionAttachment result = pair.Value;
            if (result == null)
            {
                try
                {
                    result = new RedemptionAttachment(_rdoObject, index);
                }
                catch (System.Threading.ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw CreateSameTypeWrapperException(
                        "Can't instantiate #" + index + " Attachment of RDOMail by index"
                        , ex
                        );
                }
                _attachmentsByIndex.Add(index, result);
            }
            return result;
        }

        IRedemptionAttachment InitNewAttachment(string filePath, string attachmentName)
        {
            // Only names added through this list since it was created or last had Remove called
            // are checked; attachments already on the message are not.
            var pair = _attachmentsByName.FirstOrDefault(x => x.Key == attachmentName);
            IRedemptionAttachment result = pair.Value;
            if (result != null)
            {
                throw new InvalidOperationException("Attachment with [" + attachmentName + "] Name already exists");
            }

            try
            {
                result = new RedemptionAttachment(_rdoObject, filePath, attachmentName);
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw CreateSameTypeWrapperException(
                    "Can't add [" + attachmentName + "] Attachment to RDOMail from [" + filePath + "] file"
                    , ex
                    );
            }
            _attachmentsByName.Add(attachmentName, result);
            return result;
        }

        /// <summary>
        /// The table is built once and reused; on failure the field is reset to null so the next
        /// request tries again.
        /// </summary>
        IRedemptionMapiTable InitMapiTable()
        {
            RaiseObjectDisposedExceptionIfNecessary();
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
                    throw CreateSameTypeWrapperException(
                        "Can't instantiate MAPI Table of AttachmentList"
                        , ex
                        );
                }
            }
            return _mapiTable;
        }
    }
}
