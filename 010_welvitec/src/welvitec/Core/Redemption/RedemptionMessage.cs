using System;
using Redemption;
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;

namespace welvitec.Core.Redemption
{
    /// <summary>
    /// Base Message content-class to work with Redemption's Outlook messaging objects
    /// </summary>
    /// Provides all necessary common properties and methods
    public abstract class RedemptionMessage<T> : RedemptionObjectProperty<T>, IRedemptionMessage<T>
        where T : IRDOMail
    {
        /// <summary>
        /// Performs activity on the Message Attachment List
        /// </summary>
        private RedemptionAttachmentList _attachmentList;

        /// <summary>
        /// Performs activity on the Message Recipient List
        /// </summary>
        private RedemptionRecipientList _recipientList;

        /// <summary>
        /// Parameterless constructor for inheritance purposes
        /// </summary>
        protected RedemptionMessage()
            : base()
        {

        }

        #region Equality And Disposal Overrides

        /// <summary>
        /// Determines whether the specified object is equal to the current Message object
        /// </summary>
        /// <param name="obj">The object to compare with the current object</param>
        /// <returns>True if object is equal to the current one, false otherwise</returns>
        public override bool Equals(object obj)
        {
            // Check for object disposed
            RaiseObjectDisposedExceptionIfNecessary();

            // Any failure while reading either EntryID is traced and reported as "not equal", so a
            // broken or released item never makes Equals throw.
            try
            {
                // Only wrappers with the same closed generic type can match; a
                // RedemptionMessage<IRDOContactItem> never equals a wrapper over a different item
                // interface.
                RedemptionMessage<T> _Message = obj as RedemptionMessage<T>;

                // A null argument or an object of another type compares as unequal, as Equals
                // requires.
                if (_Message == null)
                    return false;
                else
                    return (this.EntryID == _Message.EntryID);

            }
            catch (System.Threading.ThreadAbortException)
            {
                // A thread abort is rethrown untouched so that the general handler below cannot
                // swallow it as a failed comparison.
                throw;
            }
            catch (Exception ex)
            {
                // The original exception is wrapped as the inner exception so the trace keeps both
                // the wrapper type name and the underlying error.
                Tracer.TraceException(new Exception("Can't compare two [" + this.GetType().ToString() + "] objects", ex));
                return false;
            }
        }

        /// <summary>
        /// Serves as a hash function for Message objects
        /// </summary>
        /// <returns>Hash code for the current object</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Disposes unmanaged/managed resources
        /// </summary>
        /// <param name="disposing"></param>
        public override void DisposeContent(bool disposing)
        {
            // Child lists are released only on an explicit Dispose, not from a finalizer, because
            // they are managed wrappers with their own disposal.
            if (disposing)
            {
                // Is [AttachmentList] has been disposed by client earlier?
                if (_attachmentList != null && _attachmentList.IsCustomDispose == false)
                    // Dispose [AttachmentList]
                    Utils.DisposeNull(ref _attachmentList);

                // Is [RecipientList] has been disposed by client earlier?
                if (_recipientList != null && _recipientList.IsCustomDispose == false)
                    // Dispose [RecipientList]
                    Utils.DisposeNull(ref _recipientList);
            }

            // The base class runs last so that the wrapped item is still available while the child
            // lists are being released.
            base.DisposeContent(disposing);
        }

        #endregion

        #region Message Common Properties

        /// <summary>
        /// Gets the Subject safe - returns "Message.Subject" or ERROR incase if "Message.Subject" is not accessible
        /// </summary>
        public string SubjectSafe
        {
            get
            {
                // Starts empty so that a null Subject from the item still comes back as null,
                // while a failing read is replaced by the marker below.
                string _SubjectSafe = string.Empty;
                try
                {
                    // Goes through the Subject property, so a disposed wrapper also lands in the
                    // catch and yields the marker instead of throwing.
                    _SubjectSafe = this.Subject;
                }
                catch (System.Threading.ThreadAbortException)
                {
                    // Aborts are rethrown so that only ordinary failures are masked by the marker.
                    throw;
                }
                catch (Exception)
                {
                    // A fixed marker, never an exception, lets this be used inside trace and error
                    // messages built while the item may already be unusable.
                    _SubjectSafe = RedemptionConst.ErrorValue;
                }

                return _SubjectSafe;
            }
        }

        /// <summary>
        /// Gets the Message.AttachmentList
        /// </summary>
        public IRedemptionAttachmentList AttachmentList
        {
            // Created on first access and then cached, so every call returns the same list
            // instance until disposal.
            get { return this.InitAttachmentList(); }
        }

        /// <summary>
        /// Gets the Message.RecipientList
        /// </summary>
        public IRedemptionRecipientList RecipientList
        {
            // Created on first access and then cached, so every call returns the same list
            // instance until disposal.
            get { return this.InitRecipientList(); }
        }

        /// <summary>
        /// Gets or sets the Message.Subject
        /// </summary>
        public string Subject
        {
            // Get
            get
            {
                // Check for object disposed
                RaiseObjectDisposedExceptionIfNecessary();
                return this._rdoObject.Subject;
            }

            // Set
            set
            {
                // Check for object disposed
                RaiseObjectDisposedExceptionIfNecessary();
                this._rdoObject.Subject = value;
            }
        }

        /// <summary>
        /// Gets the Message.EntryID as a hex-string
        /// </summary>
        public string EntryID
        {
            // The binary entry ID is turned into a hex string; Equals compares these strings, so
            // two wrappers are equal exactly when the hex text matches.
            get
            {
                // Check for object disposed
                RaiseObjectDisposedExceptionIfNecessary();
                // The raw PR_ENTRYID value is read through the property indexer rather than a
                // typed member of the item.
                return Utils.ArrayToHexString(this.Property[PropertyId.PR_ENTRYID].Value);
            }
        }

        /// <summary>
        /// Gets the Message.LongTermEntryID as a hex-string
        /// </summary>
        public string LongTermEntryID
        {
            // Reads the same PR_ENTRYID property as EntryID, so both properties return the same
            // hex string.
            get
            {
                // Check for object disposed
                RaiseObjectDisposedExceptionIfNecessary();
                return Utils.ArrayToHexString(this.Property[PropertyId.PR_ENTRYID].Value);
            }
        }

        /// <summary>
        /// Gets the Message.ReceivedTime
        /// </summary>
        public DateTime ReceivedTime
        {
            // Read-only here; no setter is exposed.
            get
            {
                // Check for object disposed
                RaiseObjectDisposedExceptionIfNecessary();
                return this._rdoObject.ReceivedTime;
            }
        }

        /// <summary>
        /// Gets or sets the Message.BodyFormat
        /// </summary>
        public OlBodyFormat BodyFormat
        {
            // Get
            get
            {
                // Check for object disposed
                RaiseObjectDisposedExceptionIfNecessary();
                // The library stores the format as an int, so it is cast both ways to the
                // OlBodyFormat enum.
                return (OlBodyFormat)this._rdoObject.BodyFormat;
            }

            // Set
            set
            {
                // Check for object disposed
                RaiseObjectDisposedExceptionIfNecessary();
                this._rdoObject.BodyFormat = (int)value;
            }
        }

        /// <summary>
        /// Gets or sets the Message.Body
        /// </summary>
        public string Body
        {
            // Get
            get
            {
                // Check for object disposed
                RaiseObjectDisposedExceptionIfNecessary();
                return _rdoObject.Body;
            }

            // Set
            set
            {
                // Check for object disposed
                RaiseObjectDisposedExceptionIfNecessary();
                _rdoObject.Body = value;
            }
        }

        /// <summary>
        /// Gets or sets the Message.HTMLBody
        /// </summary>
        public string HTMLBody
        {
            // Get
            get
            {
                // Check for object disposed
                RaiseObjectDisposedExceptionIfNecessary();
                return _rdoObject.HTMLBody;
            }

            // Set
            set
            {
                // Check for object disposed
                RaiseObjectDisposedExceptionIfNecessary();
                _rdoObject.HTMLBody = value;
            }
        }

        /// <summary>
        /// Gets or sets the Message.RTFBody
        /// </summary>
        public string RTFBody
        {
            // Get
            get
            {
                // Check for object disposed
                RaiseObjectDisposedExceptionIfNecessary();
                return _rdoObject.RTFBody;
            }

            // Set
            set
            {
                // Check for object disposed
                RaiseObjectDisposedExceptionIfNecessary();
                _rdoObject.RTFBody = value;
            }
        }

        /// <summary>
        /// The Message.Submitted
        /// </summary>
        public bool Submitted
        {
            // Read-only; the wrapper exposes no way to change it directly.
            get
            {
                // Check for object disposed
                RaiseObjectDisposedExceptionIfNecessary();
                return _rdoObject.Submitted;
            }
        }

        #endregion

        #region Message Common Methods

        /// <summary>
        /// Sends the Message
        /// </summary>
        public void Send()
        {
            // Send Message
            _rdoObject.Send();
        }

        /// <summary>
        /// Deletes the Message object
        /// </summary>
        public void Delete()
        {
            // Delete Message
            _rdoObject.Delete(System.Reflection.Missing.Value);
        }

        #endregion

        #region Inner Methods

        /// <summary>
        /// Inits the AttachmentList
        /// </summary>
        private IRedemptionAttachmentList InitAttachmentList()
        {
            // Check for object disposed
            RaiseObjectDisposedExceptionIfNecessary();

            // Is [AttachmentList] has been initialized?
            if (_attachmentList == null)
            {
                // A failed construction leaves the field null so that the next access tries again
                // instead of returning a half-built list.
                try
                {
                    // Instantiate RedemptionAttachmentList
                    _attachmentList = new RedemptionAttachmentList(this._rdoObject);
                }
                catch (System.Threading.ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Reset explicitly so a later call does not see a partly assigned list.
                    _attachmentList = null;
                    // SubjectSafe is used because the item may be the cause of the failure;
                    // reading Subject here could throw a second time and hide the first error.
                    throw CreateSameTypeWrapperException("Can't instantiate Attachmen List of [" + this.SubjectSafe + "] RDOMail", ex);
                }
            }

            // Returns the cached list, which stays owned by this message and is released in
            // DisposeContent unless the client disposed it first.
            return _attachmentList;
        }

        /// <summary>
        /// Inits the RecipientList
        /// </summary>
        private IRedemptionRecipientList InitRecipientList()
        {
            // Check for object disposed
            RaiseObjectDisposedExceptionIfNecessary();

            // Is [RecipientList] has been initialized?
            if (_recipientList == null)
            {
                // Same lazy pattern as the attachment list: create once, reset to null and rethrow
                // on failure.
                try
                {
                    // Instantiate RedemptionRecipientList
                    _recipientList = new RedemptionRecipientList(this._rdoObject);
                }
                catch (System.Threading.ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Reset explicitly so a later call does not see a partly assigned list.
                    _recipientList = null;
                    // SubjectSafe keeps the message build from throwing if the item is the cause
                    // of the failure.
                    throw CreateSameTypeWrapperException("Can't instantiate Recipient List of [" + this.SubjectSafe + "] RDOMail", ex);
                }
            }

            // Returns the cached list, which stays owned by this message and is released in
            // DisposeContent unless the client disposed it first.
            return _recipientList;
        }

        /// <summary>
        /// Inits RDOMessage using IRDOItems.Find
        /// </summary>
        /// <param name="rdoItems">IRDOItems object where Message should be instantiated from</param>
        /// <param name="sqlCommand">Redemption SQL command to identify a Message</param>
        /// <param name="objectType">Object type to use in tracing</param>
        protected void InitRDOMessageSQL(IRDOItems rdoItems, string sqlCommand, string objectType)
        {
            // Check for object disposed
            RaiseObjectDisposedExceptionIfNecessary();

            // Called from constructors, so on any failure the wrapper disposes itself before
            // rethrowing; the caller never receives a partly built object to release.
            try
            {
                // Instantiate Message object from RDOItems
                _rdoObject = (T)rdoItems.Find(sqlCommand);
                // Traced only after the cast to T succeeds; a found item of another interface
                // fails the cast and goes to the catch below.
                Tracer.TraceMessage("IRDOItems's " + objectType + " was found", EntryType.Trivial);
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Aborts also dispose the wrapper, so the owned resources are released even though
                // the exception is not wrapped.
                Dispose();
                throw;
            }
            catch (Exception ex)
            {
                // Dispose object and re-throw
                Dispose();
                // The query text is included in the message so that a failed lookup can be traced
                // back to its search condition.
                throw CreateSameTypeWrapperException("Can't found IRDOItems's " + objectType + " using [" + sqlCommand + "] query", ex);
            }
        }

        /// <summary>
        /// Inits RDOMessage using IRDOStore.GetMessageFromID
        /// </summary>
        /// <param name="rdoStore">IRDOStore object where Message should be instantiated from</param>
        /// <param name="entryID">The EntryID that identifies the object; must be a valid hexadecimal string</param>
        /// <param name="objectType">Object type to use in tracing</param>
        protected void InitRDOMessage(IRDOStore rdoStore, string entryID, string objectType)
        {
            // Check for object disposed
            RaiseObjectDisposedExceptionIfNecessary();

            // Same pattern as the search variant: dispose the wrapper itself on any failure, then
            // rethrow.
            try
            {
                // Instantiate object from RDOStore
                _rdoObject = (T)rdoStore.GetMessageFromID(entryID);
                // The entry ID is logged as given, so a bad hex string shows up in the trace.
                Tracer.TraceMessage("RDOStore's " + objectType + " with [" + entryID + "] EntryID was instantiated", EntryType.Trivial);
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Aborts also dispose the wrapper, so owned resources are released before the
                // abort continues.
                Dispose();
                throw;
            }
            catch (Exception ex)
            {
                // Dispose object and re-throw
                Dispose();
                throw CreateSameTypeWrapperException("Can't instantiate RDOStore's " + objectType + " with [" + entryID + "]", ex);
            }
        }

        /// <summary>
        /// Inits RDOMessage using IRDOSession.GetMessageFromID
        /// </summary>
        /// <param name="rdoSession">IRDOSession object where Message should be instantiated from</param>
        /// <param name="entryID">The EntryID that identifies the object; must be a valid hexadecimal string</param>
        /// <param name="objectType">Object type to use in tracing</param>
        protected void InitRDOMessage(IRDOSession rdoSession, string entryID, string objectType)
        {
            // Check for object disposed
            RaiseObjectDisposedExceptionIfNecessary();

            // Same pattern as the store variant, but the lookup goes through the session instead
            // of a single store.
            try
            {
                // Instantiate object from RDOSession
                _rdoObject = (T)rdoSession.GetMessageFromID(entryID);
                Tracer.TraceMessage("RDOSession's " + objectType + " with [" + entryID + "] EntryID was instantiated", EntryType.Trivial);
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Aborts also dispose the wrapper, so owned resources are released before the
                // abort continues.
                Dispose();
                throw;
            }
            catch (Exception ex)
            {
                // Dispose object and re-throw
                Dispose();
                throw CreateSameTypeWrapperException("Can't instantiate RDOSession's " + objectType + " with [" + entryID + "]", ex);
            }
        }

        /// <summary>
        /// Inits RDOMessage using RDOItems.Add
        /// </summary>
        /// <param name="rdoItems">IRDOItems object where Message should be instantiated from</param>
        /// <param name="itemType">The type of Outlook item, such as "IPM.Note" for an email message or "IPM.Contact" for a contact</param>
        /// <param name="objectType">Object type to use in tracing</param>
        protected void InitRDOMessageAdd(IRDOItems rdoItems, string itemType, string objectType)
        {
            // Check for object disposed
            RaiseObjectDisposedExceptionIfNecessary();

            // Creates a new item of the given message class in the collection; the cast to T fails
            // when the class does not match T.
            try
            {
                // Instantiate object from RDOItems
                _rdoObject = (T)rdoItems.Add(itemType);
                Tracer.TraceMessage("IRDOItems's " + objectType + " was added to itself", EntryType.Trivial);
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Aborts also dispose the wrapper, so owned resources are released before the
                // abort continues.
                Dispose();
                throw;
            }
            catch (Exception ex)
            {
                // Dispose object and re-throw
                Dispose();
                throw CreateSameTypeWrapperException("Can't add IRDOItems's " + objectType + " to itself", ex);
            }
        }

        #endregion
    }
}
