using System;
using Redemption;
using welvitec.Core.Common;

namespace welvitec.Core.Redemption
{
    /// <summary>
    /// Content-class to work with Redemption's IRDOContactItem object
    /// </summary>
    /// IRDOContactItem object provides primary vCard content that is edited by the Address Book
    /// Provides all necessary properties and methods to work with
    public class RedemptionContact : RedemptionMessage<IRDOContactItem>, IRedemptionContact
    {
        /// <summary>
        /// References possible vCard object forwarded from IRDOContactItem.ForwardAsVCard
        /// </summary>
        private RedemptionMail _asVCard;

        /// <summary>
        /// Inits Redemption's IRDOContactItem object from IRDOItems object using indexer
        /// </summary>
        /// <param name="rdoItems">IRDOItems object to instantiate IRDOContactItem from</param>
        /// <param name="contactIndex">Index of IRDOContactItem to instantiate from IRDOItems</param>
        internal RedemptionContact(IRDOItems rdoItems, int contactIndex)
            : base()
        {
            // An index outside the collection, or an item that is not a contact, makes this
            // constructor dispose the wrapper and throw.
            InitRDOContact(rdoItems, contactIndex);
        }

        /// <summary>
        /// Inits Redemption's IRDOContactItem object from IRDOItems object using SQL command
        /// </summary>
        /// <param name="rdoItems">IRDOItems object to instantiate RedemptionContact from</param>
        /// <param name="sqlCommand">RedemptionContact object identifier</param>
        internal RedemptionContact(IRDOItems rdoItems, string sqlCommand)
            : base()
        {
            // The SQL text must select a contact; any other item type fails the cast to
            // IRDOContactItem during initialisation.
            InitRDOMessageSQL(rdoItems, sqlCommand, "RDOContact");
        }

        /// <summary>
        /// Inits Redemption's IRDOContactItem object from IRDOStore object using EntryID
        /// </summary>
        /// <param name="rdoStore">IRDOStore object to instantiate IRDOContactItem from</param>
        /// <param name="entryID">RedemptionContact object identifier</param>
        /// <remarks>Use a MAPI profile of IRDOSession.Logon to get IRDOStore object</remarks>
        internal RedemptionContact(IRDOStore rdoStore, string entryID)
            : base()
        {
            // The entry ID must be a hexadecimal string naming a contact in this store.
            InitRDOMessage(rdoStore, entryID, "RDOContact");
        }

        /// <summary>
        /// Inits Redemption's IRDOContactItem object from IRDOSession object using EntryID
        /// </summary>
        /// <param name="rdoSession">IRDOSession object to instantiate IRDOContactItem from</param>
        /// <param name="entryID">RedemptionContact object identifier</param>
        internal RedemptionContact(IRDOSession rdoSession, string entryID)
            : base()
        {
            // The session resolves the entry ID across its stores; the result must be a contact.
            InitRDOMessage(rdoSession, entryID, "RDOContact");
        }

        /// <summary>
        /// Create a new RDOContact object in the given IRDOItems object
        /// </summary>
        /// <param name="rdoItems">IRDOItems object to instantiate RedemptionContact from</param>
        internal RedemptionContact(IRDOItems rdoItems)
            : base()
        {
            // "IPM.Contact" is the message class that makes the new item a contact, matching the
            // IRDOContactItem cast in the base class.
            InitRDOMessageAdd(rdoItems, "IPM.Contact", "RDOContact");
        }

        #region RedemptionContact Extended Functionality

        /// <summary>
        /// Disposes unmanaged/managed resources
        /// </summary>
        /// <param name="disposing"></param>
        public override void DisposeContent(bool disposing)
        {
            // The vCard wrapper is owned by this contact and is released only on explicit
            // disposal, unless the client already disposed it.
            if (disposing)
            {
                // Is [AsVCard] has been disposed by client earlier?
                if (_asVCard != null && _asVCard.IsCustomDispose == false)
                    // Dispose [AsVCard]
                    Utils.DisposeNull(ref _asVCard);
            }

            // The base class then releases the recipient and attachment lists and the contact item
            // itself.
            base.DisposeContent(disposing);
        }

        #endregion

        #region IRedemptionContact Custom implementation

        /// <summary>
        /// Gets the IRDOContactItem.AsVCard
        /// </summary>
        public IRedemptionMail AsVCard
        {
            // Created on first access and cached until the picture changes; until then later calls
            // return the same mail wrapper.
            get { return this.InitAsVCard(); }
        }

        /// <summary>
        /// Gets or sets the IRDOContactItem.FirstName
        /// </summary>
        public string FirstName
        {
            // Get
            get
            {
                // Check for object disposed
                RaiseObjectDisposedExceptionIfNecessary();
                return this._rdoObject.FirstName;
            }

            // Set
            set
            {
                // Check for object disposed
                RaiseObjectDisposedExceptionIfNecessary();
                this._rdoObject.FirstName = value;
            }
        }

        /// <summary>
        /// Gets or sets the IRDOContactItem.LastName
        /// </summary>
        public string LastName
        {
            // Get
            get
            {
                // Check for object disposed
                RaiseObjectDisposedExceptionIfNecessary();
                return this._rdoObject.LastName;
            }

            // Set
            set
            {
                // Check for object disposed
                RaiseObjectDisposedExceptionIfNecessary();
                this._rdoObject.LastName = value;
            }
        }

        /// <summary>
        /// Gets or sets the IRDOContactItem.Email1Address
        /// </summary>
        /// <remarks>The Email1Address property can only be set for new RDOContactItem objects (not existing objects) created with IRDOItems.Add("IPM.Contact"). RDOContactItem objects returned by IRDOSession.GetContactFromID cannot set their Email1Address property directly. Instead set the Email1DisplayName, Email1AddrType and Email1OriginalEntryID properties.</remarks>
        public string Email1Address
        {
            // Get
            get
            {
                // Check for object disposed
                RaiseObjectDisposedExceptionIfNecessary();
                return this._rdoObject.Email1Address;
            }

            // Set
            set
            {
                // Check for object disposed
                RaiseObjectDisposedExceptionIfNecessary();
                // Per the remarks above, this succeeds only on contacts created with
                // IRDOItems.Add, so it fails for contacts opened by ID.
                this._rdoObject.Email1Address = value;
            }
        }

        /// <summary>
        /// The RDOContactItem.HasPicture
        /// </summary>
        public bool HasPicture
        {
            get
            {
                // Check for object disposed
                RaiseObjectDisposedExceptionIfNecessary();
                return this._rdoObject.HasPicture;
            }
        }

        /// <summary>
        /// The RDOContactItem.AddPicture
        /// </summary>
        /// <param name="path">
        /// Assigns a picture to a contact, replacing any picture previously assigned to the contact. 
        /// You can only assign a single picture to each contact. 
        /// After you send this contact to the Exchange server, the picture appears on the contact form in Microsoft Outlook.
        /// </param>
        /// <remarks>On success, RDOContactItem.Picture property simultaneously updates and contains the content of the file </remarks>
        public void AddPicture(string path)
        {
            // Check for object disposed
            RaiseObjectDisposedExceptionIfNecessary();
            // Replaces any existing picture, since a contact holds at most one.
            this._rdoObject.AddPicture(path);
            // A vCard forwarded before the change holds the old picture.
            if (_asVCard != null && !_asVCard.IsCustomDispose) Utils.DisposeNull(ref _asVCard);
            _asVCard = null;
        }

        /// <summary>
        /// The RDOContactItem.RemovePicture
        /// </summary>
        public void RemovePicture()
        {
            // Check for object disposed
            RaiseObjectDisposedExceptionIfNecessary();
            this._rdoObject.RemovePicture();
            // A vCard forwarded before the change holds the old picture.
            if (_asVCard != null && !_asVCard.IsCustomDispose) Utils.DisposeNull(ref _asVCard);
            _asVCard = null;
        }

        #endregion

        #region Inner Methods

        /// <summary>
        /// Instantiate Address Contact from RDOItems using indexer
        /// </summary>
        /// <param name="rdoItems">Object containing Address Contact</param>
        /// <param name="contactIndex">Index of Contact by which object will be instantiated</param>
        private void InitRDOContact(IRDOItems rdoItems, int contactIndex)
        {
            // Check for object disposed
            RaiseObjectDisposedExceptionIfNecessary();

            try
            {
                // Instantiate Contact object from RDOItems
                this._rdoObject = (IRDOContactItem)rdoItems[contactIndex];
                // An item that is not a contact fails the cast above and is handled by the catch
                // blocks below.
                Core.Diagnostics.Tracer.TraceMessage("#" + contactIndex.ToString() + " [" + this.SubjectSafe + "] RDOContactItem was instantiated", Core.Diagnostics.EntryType.Trivial);
            }
            catch (System.Threading.ThreadAbortException)
            {
                Dispose();
                throw;
            }
            catch (Exception ex)
            {
                // Dispose object and re-throw
                Dispose();
                // The index is part of the message so a failing position in the collection can be
                // identified from the trace.
                throw CreateSameTypeWrapperException("Can't instantiate #" + contactIndex.ToString() + " RDOContactItem", ex);
            }
        }

        /// <summary>
        /// Inits the AsVCard
        /// </summary>
        /// <returns>RedemptionMail object containing forwarded Contacts as a vCard</returns>
        private IRedemptionMail InitAsVCard()
        {
            // Check for object disposed
            RaiseObjectDisposedExceptionIfNecessary();

            // Is [AsVCard] has been initialized?
            if (_asVCard == null)
            {
                // A failed creation leaves the field null so the next access retries instead of
                // returning a broken vCard.
                try
                {
                    // Instantiate RedemptionMail from forwarded Contact as a vCard object
                    _asVCard = new RedemptionMail(this._rdoObject, this.SubjectSafe);
                }
                catch (System.Threading.ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Reset explicitly so a later call does not see a partly assigned wrapper.
                    _asVCard = null;
                    // SubjectSafe keeps the message build from throwing a second time and hiding
                    // the original error.
                    throw CreateSameTypeWrapperException("Can't forwards [" + this.SubjectSafe + "] contact as a vCard", ex);
                }
            }

            return _asVCard;
        }

        #endregion
    }
}
