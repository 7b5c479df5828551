/*
 * Represents one item in a folder, identified by the folder and item entry IDs passed to the
 * shared provider on every call. Field writes take two paths. The ExchangeFieldValue overloads
 * merge into the local list through AddOrSetFieldValue(s) and add unknown fields. The string-keyed
 * overloads only update fields already loaded and skip the rest. In both cases the local field
 * objects change before SetFolderItemValue is called, so a failing provider call leaves them
 * changed. Attachment and contact-picture operations are forwarded to the provider without local
 * state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace welvitec.ECOPlatform.ExchangeProvider.Content
{
    public class ExchangeItem : ExchangeObjectFields
    {
        public ExchangeItem(IExchangeProvider exchangeProvider, string folderEntryID, string itemEntryID, ExchangeFieldValue[] fields)
            : base(exchangeProvider, folderEntryID, itemEntryID, fields)
        {

        }



        /// <summary>
        /// Returns the item entry ID given at construction, whatever kind of ID the caller
        /// supplied.
        /// </summary>
        public string LongTermEntryID
        {
            get { return _itemEntryID; }
        }



        public void SetFieldValue(ExchangeFieldValue fieldValue)
        {
            _exchangeProvider.SetFolderItemValue(_folderEntryID, _itemEntryID, new[] { AddOrSetFieldValue(fieldValue) });
        }

        /// <summary>
        /// Returns false without contacting the provider when no loaded field has this name; with
        /// duplicates, only the first match is changed.
        /// </summary>
        public bool SetFieldValue(string fieldName, string newValue)
        {
            bool result = false;
            // Fields is a new array holding the same objects, so setting Value below changes the
            // item's own stored field.
            ExchangeFieldValue fieldValue = Fields.FirstOrDefault(f => (f.FieldName == fieldName));
            if (fieldValue != null)
            {
                fieldValue.Value = newValue;
                _exchangeProvider.SetFolderItemValue(_folderEntryID, _itemEntryID, new[] { fieldValue });
                result = true;
            }
            return result;
        }

        public void SetFieldValues(ExchangeFieldValue[] fieldValues)
        {
            _exchangeProvider.SetFolderItemValue(_folderEntryID, _itemEntryID, AddOrSetFieldValues(fieldValues));
        }

        /// <summary>
        /// Example: with keys A and B but only A loaded, A is updated, one field is sent and 1 is
        /// returned. With no matches nothing is sent and 0 is returned. A key given twice adds the
        /// same object twice with its last value, and counts 2.
        /// </summary>
        public int SetFieldValues(KeyValuePair<string, string>[] newValues)
        {
            int countProperties = 0;
            List<ExchangeFieldValue> fieldsToModify = new List<ExchangeFieldValue>();

            ExchangeFieldValue searchedField;
            foreach (var value in newValues)
            {
                searchedField = Fields.FirstOrDefault(f => (f.FieldName == value.Key));
                if (searchedField != null)
                {
                    searchedField.Value = value.Value;
                    fieldsToModify.Add(searchedField);
                    countProperties++;
                }
            }

            if (countProperties > 0)
            {
                _exchangeProvider.SetFolderItemValue(_folderEntryID, _itemEntryID, fieldsToModify.ToArray());
            }

            return countProperties;
        }


        /// <summary>
        /// The path must exist locally before the provider is called; values are passed through as
        /// extra fields for the new attachment.
        /// </summary>
        public ExchangeAttachment AddAttachment(string fileName, params ExchangeFieldValue[] values)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("FileName");
            }

            if (!File.Exists(fileName))
            {
                throw new ArgumentException("File not found", "FileName");
            }

            return _exchangeProvider.AddAttachment(_folderEntryID, _itemEntryID, fileName, values);
        }

        public int GetAttachmentsCount()
        {
            return _exchangeProvider.GetAttachmentsCount(_folderEntryID, _itemEntryID);
        }

        public ExchangeAttachment GetAttachment(int index, bool isLoadData = true, ExchangeField[] properties = null)
        {
            // Data and fields are fetched only on request. With properties null, DisplayName and
            // AttachLongFileName read as empty strings, and with isLoadData false, SaveAsFile
            // throws.
            byte[] data = (isLoadData) ? _exchangeProvider.GetAttachmentData(_folderEntryID, _itemEntryID, index) : null;
            ExchangeFieldValue[] fields = (properties != null) ? _exchangeProvider.GetAttachmentFields(_folderEntryID, _itemEntryID, index, properties) : null;
            return new ExchangeAttachment(_exchangeProvider, _folderEntryID, _itemEntryID, index, data, fields);
        }

        public void RemoveAttachment(int index)
        {
            _exchangeProvider.RemoveAttachment(_folderEntryID, _itemEntryID, index);
        }


        /// <summary>
        /// Picture operations go straight to the provider by folder and item ID; this class does
        /// not check that the item is a contact.
        /// </summary>
        public void AddPictureToContact(string filePath)
        {
            _exchangeProvider.AddPictureFromFile(_folderEntryID, _itemEntryID, filePath);
        }

        public Bitmap GetPictureOfContact()
        {
            return _exchangeProvider.GetPicture(_folderEntryID, _itemEntryID);
        }

        public void RemovePictureFromContact()
        {
            _exchangeProvider.RemovePicture(_folderEntryID, _itemEntryID);
        }
    }
}
