/*
 * Wraps an Exchange mail item that carries a data dictionary database as its first attachment,
 * reading GUID, password, ZIP-encryption flag and delivery time through cached field conversions.
 * Items order by delivery time. ExtractDatabase writes the attachment into the import folder as
 * the GUID plus ".dat", unzipping it first when the attachment name ends in ".zip". Extraction is
 * skipped while the local file's creation time is not earlier than the delivery time. The static
 * field arrays are built lazily once, and ColumnsAttachment is passed when fetching the
 * attachment.
 */
using System;
using System.IO;
using welvitec.ECOPlatform.ExchangeProvider.Content;
using welvitec.ECOPlatform.ExchangeProvider;
using welvitec.Core;
using welvitec.Core.Common;
using welvitec.ECOPlatform.Core;

namespace welvitec.ECOPlatform.DataDictionary.Exchange
{
    internal sealed class ExchangeMailXCS : ExchangeItemBase, IDataDictionaryComparable<ExchangeMailXCS>
    {
        /// <summary>
        /// Per-instance lock, so it serializes ExtractDatabase calls on this item only.
        /// </summary>
        private readonly object _extractDatabaseLockObject = new object();

        internal ExchangeMailXCS(ExchangeItem exchangeItem)
            : base(exchangeItem)
        {
        }

        public Int32 CompareTo(Object obj)
        {
            // Any object that is not an ExchangeMailXCS becomes null here, so this item compares
            // as greater.
            return this.CompareTo(obj as ExchangeMailXCS);
        }

        public Int32 CompareTo(ExchangeMailXCS obj)
        {
            // A null item sorts before any real item.
            if (obj == null) return 1;
            // Ascending by delivery time; an unconvertible delivery time becomes DateTime.MinValue
            // and so sorts earliest.
            return this.ReceivedTime.CompareTo(obj.ReceivedTime);
        }

        #region Static

        private static Object _columnsMailLockObject = new Object();
        private static ExchangeField[] _columnsMail = null;
        internal static ExchangeField[] ColumnsMail
        {
            get
            {
                // Double-checked lazy initialization: the array is created once under the lock and
                // reused afterwards.
                if (_columnsMail != null) return _columnsMail;
                lock (_columnsMailLockObject)
                {
                    if (_columnsMail != null) return _columnsMail;
                    _columnsMail = new ExchangeField[] { DataDictionaryContainer.eData.eXternalContactSourceGUID,
                                                     DataDictionaryContainer.eData.eXternalContactSourcePassword,
                                                     DataDictionaryContainer.eData.eXternalContactSourceEncryptZIP,
                                                     ExchangeField.DeliveryTime };
                }
                return _columnsMail;
            }
        }

        private static Object _columnsAttachmentLockObject = new Object();
		private static ExchangeField[] _columnsAttachment = null;
        internal static ExchangeField[] ColumnsAttachment
        {
            get
            {
                if (_columnsAttachment != null) return _columnsAttachment;
                lock (_columnsAttachmentLockObject)
                {
                    if (_columnsAttachment != null) return _columnsAttachment;
                    _columnsAttachment = new ExchangeField[] { ExchangeField.AttachmentLongFileName };
                }
                return _columnsAttachment;
            }
        }

        #endregion

        #region Properties

		internal String GUID
        {
            get
            {
                return this.GetFieldValue<String>(DataDictionaryContainer.eData.eXternalContactSourceGUID.FieldName,
                    new MethodConvertExchangeFieldValue((String exchangeValue) => new ExchangeCachedFieldValue(exchangeValue)));
            }
        }

        internal String Password
        {
            get
            {
                return this.GetFieldValue<String>(DataDictionaryContainer.eData.eXternalContactSourcePassword.FieldName,
                    new MethodConvertExchangeFieldValue((String exchangeValue) => new ExchangeCachedFieldValue(exchangeValue)));
            }
        }

        internal Boolean EncryptZIP
        {
            get
            {
                // A missing or unconvertible value converts to false, so the archive is then
                // opened without a password.
                return this.GetFieldValue<NullableClass<Boolean>>(DataDictionaryContainer.eData.eXternalContactSourceEncryptZIP.FieldName,
                    new MethodConvertExchangeFieldValue((String exchangeValue) => new ExchangeCachedFieldValue(ExchangeProviderBase.ConvertValueTo<Boolean>(exchangeValue, default(Boolean))))).Value;
            }
        }

        internal DateTime ReceivedTime
        {
            get
            {
                return this.GetFieldValue<NullableClass<DateTime>>(ExchangeField.DeliveryTime.FieldName,
                    new MethodConvertExchangeFieldValue((String exchangeValue) => new ExchangeCachedFieldValue(ExchangeProviderBase.ConvertValueTo<DateTime>(exchangeValue, DateTime.MinValue)))).Value;
            }
        }
		
        internal String ExtractDatabase()
        {
            ExchangeAttachment attachment = this.BaseItem.GetAttachment(0, true, ExchangeMailXCS.ColumnsAttachment);
            // Path.GetFileName drops any directory parts from the GUID, which keeps the target
            // inside ImportPath.
            String localFileName = Path.Combine(welvitec.Core.Common.Runtime.ImportPath, Path.GetFileName(this.GUID + ".dat"));
            
            FileInfo localFileInfo = new FileInfo(localFileName);
            // For a file that does not exist, .NET reports the earliest file time, so a missing
            // database always counts as stale.
            DateTime fileCreationTimeUtc = localFileInfo.CreationTimeUtc;
			
            // Fast path without locking: the file was created at or after the mail's delivery, so
            // it is current. A mail delivered after the file was created falls through and is
            // extracted again.
            if (fileCreationTimeUtc >= this.ReceivedTime.ToUniversalTime()) return localFileName;
			
            lock (this._extractDatabaseLockObject)
            {
                // Rechecked under the lock so a concurrent call on this item that already
                // extracted is not repeated.
                if (localFileInfo.CreationTimeUtc < this.ReceivedTime.ToUniversalTime())
                {
                    if (!attachment.AttachLongFileName.EndsWith(".zip"))
                    {
                        attachment.SaveAsFile(localFileName);
                    }
                    else
                    {
                        // GetTempPath ends with a directory separator, so plain concatenation
                        // yields a valid path.
                        String tempFileZIP = Path.GetTempPath() + Path.GetFileName(attachment.AttachLongFileName);
                        attachment.SaveAsFile(tempFileZIP);

                        // The password is supplied only when the mail's EncryptZIP flag is set.
                        String extractedFileName = ZipArchiver.UnZipOneFile(tempFileZIP, welvitec.Core.Common.Runtime.ImportPath, this.EncryptZIP ? this.Password : null);
                        // The archived file must extract to exactly the expected GUID-based path
                        // in ImportPath; any other name throws.
                        if (localFileName != extractedFileName) throw new Exception("[" + localFileName + "] Database path and [" + extractedFileName + "] ZIP-archive file path is not equal");
                    }
                }
                // The path is returned whether or not this call extracted anything.
                return localFileName;
            }
        }

        #endregion
    }
}
