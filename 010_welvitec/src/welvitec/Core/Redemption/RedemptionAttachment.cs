/*
 * Wraps one Redemption attachment of a message, either an existing one looked up by position or a
 * new one added from a file, and exposes its fields as read-through properties. Each constructor
 * hands its work to an InitRDOAttachment overload, which stores the COM object in _rdoObject and,
 * on failure, disposes the half-built wrapper and rethrows. Every accessor runs the inherited
 * disposal guard before touching _rdoObject. Flags and Number are not typed COM properties: they
 * are read through the inherited Property indexer with the tag constants declared here. The Safe
 * variants turn read failures into fallback values.
 */
using System;
using System.Linq;
using System.Reflection;
using Redemption;
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;

namespace welvitec.Core.Redemption
{
    public class RedemptionAttachment : RedemptionObjectProperty<IRDOAttachment>, IRedemptionAttachment
    {
        /// <summary>
        /// Property tags passed to the inherited Property indexer; Flags reads and writes the
        /// first, and Number only reads the second.
        /// </summary>
        const int PR_ATTACH_FLAGS = 0x37140003;
        const int PR_ATTACH_NUM = 0x0E210003;

        #region Constructors

        /// <summary>
        /// attachmentIndex is used as-is as the position in the Redemption collection;
        /// RedemptionAttachmentList passes one-based positions, 1 for the first attachment.
        /// </summary>
        internal RedemptionAttachment(IRDOAttachments rdoAttachments, long attachmentIndex)
            : base()
        {
            InitRDOAttachment(rdoAttachments, attachmentIndex);
        }

        internal RedemptionAttachment(IRDOAttachments rdoAttachments, string filePath, string attachmentName)
            : base()
        {
            InitRDOAttachment(rdoAttachments, filePath, attachmentName);
        }

        #endregion



        #region Properties

        /// <summary>
        /// Returns RedemptionConst.ErrorValue in place of any exception from DisplayName, except a
        /// thread abort, which is rethrown.
        /// </summary>
        public string DisplayNameSafe
        {
            get
            {
                string result = string.Empty;
                try
                {
                    result = DisplayName;
                }
                catch (System.Threading.ThreadAbortException)
                {
                    throw;
                }
                catch (Exception)
                {
                    result = RedemptionConst.ErrorValue;
                }
                return result;
            }
        }
        /// <summary>
        /// Yields -1 when Number throws for any reason other than a thread abort.
        /// </summary>
        public long NumberSafe
        {
            get
            {
                long result = -1;
                try
                {
                    result = Number;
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
        public string DisplayName
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                return _rdoObject.DisplayName;
            }
            set
            {
                RaiseObjectDisposedExceptionIfNecessary();
                _rdoObject.DisplayName = value;
            }
        }
        public bool Hidden
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                return _rdoObject.Hidden;
            }
            set
            {
                RaiseObjectDisposedExceptionIfNecessary();
                _rdoObject.Hidden = value;
            }
        }
        public string ContentID
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                return _rdoObject.ContentID;
            }
            set
            {
                RaiseObjectDisposedExceptionIfNecessary();
                _rdoObject.ContentID = value;
            }
        }
        /// <summary>
        /// The Value stored under the flags tag is unboxed to int?, so a null Value reads as null;
        /// assigning null stores null through a new property object.
        /// </summary>
        public int? Flags
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                return (int?)this.Property[PR_ATTACH_FLAGS].Value;
            }
            set
            {
                RaiseObjectDisposedExceptionIfNecessary();
                this.Property[PR_ATTACH_FLAGS].Value = value;
            }
        }
        public string MimeTag
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                return _rdoObject.MimeTag;
            }
            set
            {
                RaiseObjectDisposedExceptionIfNecessary();
                _rdoObject.MimeTag = value;
            }
        }
        public rdoAttachmentType Type
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                return _rdoObject.Type;
            }
        }
        /// <summary>
        /// The stored value must be a boxed int for the cast to succeed; it is then widened to
        /// long. The enumerator in RedemptionAttachmentList compares these numbers to recognise an
        /// attachment it has already returned.
        /// </summary>
        public long Number
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                return (int)this.Property[PR_ATTACH_NUM].Value;
            }
        }
        public string FileName
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                return _rdoObject.FileName;
            }
            set
            {
                RaiseObjectDisposedExceptionIfNecessary();
                _rdoObject.FileName = value;
            }
        }
        /// <summary>
        /// Typed object so the COM value passes through untouched in both directions.
        /// </summary>
        public object AsArray
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                return _rdoObject.AsArray;
            }
            set
            {
                RaiseObjectDisposedExceptionIfNecessary();
                _rdoObject.AsArray = value;
            }
        }
        public string AsText
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                return _rdoObject.AsText;
            }
            set
            {
                RaiseObjectDisposedExceptionIfNecessary();
                _rdoObject.AsText = value;
            }
        }

        #endregion



        #region Methods
        public void SaveAsFile(string path)
        {
            RaiseObjectDisposedExceptionIfNecessary();
            _rdoObject.SaveAsFile(path);
        }
        #endregion



        private void InitRDOAttachment(IRDOAttachments rdoAttachments, long attachmentIndex)
        {
            // rdoAttachments[ (object)attachmentIndex] must be use for proper works
            try
            {
                _rdoObject = rdoAttachments[(object)attachmentIndex];

                Tracer.TraceMessage("#" + attachmentIndex + " RDOAttachment was instantiated");
            }
            catch (System.Threading.ThreadAbortException)
            {
                // The constructor fails here, so the caller never gets a reference to dispose; the
                // wrapper disposes itself first, and a thread abort is rethrown unchanged rather
                // than wrapped.
                base.Dispose();
                throw;
            }
            catch (Exception ex)
            {
                base.Dispose();
                // CreateSameTypeWrapperException builds an exception of the inner exception's
                // runtime type, so callers catching a specific type still match it, now with the
                // position in the message.
                throw CreateSameTypeWrapperException(
                    "Can't instantiate #" + attachmentIndex + " RDOAttachment"
                    , ex
                    );
            }
        }

        private void InitRDOAttachment(IRDOAttachments rdoAttachments, string filePath, string attachmentName)
        {
            try
            {
                // Passing Missing.Value leaves those optional COM arguments out; attachmentName
                // becomes the display name.
                _rdoObject = rdoAttachments.Add(
                        filePath
                        , Missing.Value    // The Type parameter specifies the representation type for the attachment that is being created.
                        , Missing.Value    // Position: The Position argument allows you to specify which attachment index it should assume in the attachment list. 
                        , attachmentName    // optional DisplayName
                    );
                Tracer.TraceMessage("[" + attachmentName + "] RDOAttachment was added from [" + filePath + "] file");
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
                    "Can't instantiate [" + attachmentName + "] RDOAttachment from [" + filePath + "] file"
                    , ex
                    );
            }
        }
    }
}
