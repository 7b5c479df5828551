/*
 * Represents one attachment of an item, holding its raw bytes and any field values supplied when
 * it was built, and can write those bytes to disk. The display name and long file name are read
 * lazily from the inherited field list through GetFieldValue. The first non-null result is cached
 * in a backing field, so later reads skip the lookup and ignore later field changes. SaveAsFile
 * needs loaded data, so an attachment built without data cannot be saved.
 */
using System;
using System.IO;

namespace welvitec.ECOPlatform.ExchangeProvider.Content
{
    public class ExchangeAttachment : ExchangeObjectFields
    {
        // copy-read only (.ctor)
        private readonly int _attachmentIndex;
        private readonly byte[] _data;

        private string _displayName;
        private string _attachLongFileName;



        public ExchangeAttachment(IExchangeProvider exchangeProvider, string folderEntryID, string itemEntryID, int attachmentIndex, byte[] data, ExchangeFieldValue[] fields)
            : base(exchangeProvider, folderEntryID, itemEntryID, fields)
        {
            _attachmentIndex = attachmentIndex;
            _data = data;
        }




        public byte[] Data
        {
            get { return _data; }
        }

        public string DisplayName
        {
            get 
            {
                // The converter passes the text through unchanged; with no DisplayName field the
                // result is an empty string, which is cached and returned.
                _displayName = this.GetFieldValue<string>(
                                       ExchangeField.DisplayName.FieldName,
                                       _displayName,
                                       value => { return value; });
                return _displayName;
            }
        }

        public string AttachLongFileName
        {
            get
            {
                _attachLongFileName = this.GetFieldValue<string>(
                                       ExchangeField.AttachmentLongFileName.FieldName,
                                       _attachLongFileName,
                                       value => { return value; });
                return _attachLongFileName;
            }
        }


        public void SaveAsFile(string path)
        {
            // Both null and zero-length data throw ArgumentNullException, so an attachment fetched
            // from ExchangeItem.GetAttachment with isLoadData false fails here.
            if (Data == null || Data.Length <= 0)
            {
                throw new ArgumentNullException("Data");
            }

            // FileMode.Create replaces any existing file at the path, and FileShare.None blocks
            // other opens until the write is done.
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                fs.Write(Data, 0, (int)Data.Length);
            }
        }
    }
}
