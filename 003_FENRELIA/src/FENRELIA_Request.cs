using System;

namespace FENRELIA
{
    /// <summary>
    /// What a request asks the service to do. Each operation names the request members it reads.
    /// </summary>
    public enum FENRELIA_Operation
    {
        /// <summary>User (null: the service's own mailbox). Answers Data with the store keys and FENRELIA_USER_SMTP.</summary>
        Logon = 1,
        /// <summary>FolderEntryID. Answers Folders with that folder.</summary>
        GetFolder,
        /// <summary>FolderEntryID. Answers Folders with its subfolders.</summary>
        GetSubFolders,
        /// <summary>FolderEntryID (parent), Name, FolderClass (null: IPF.Note). Answers Folders with the new folder.</summary>
        AddFolder,
        /// <summary>FolderEntryID, Fields, Filter, FilterIsOr. Answers Rows, one per matching item.</summary>
        GetItems,
        /// <summary>FolderEntryID, ItemEntryID, Values.</summary>
        SetItemValues,
        /// <summary>FolderEntryID, Filter, FilterIsOr; an empty filter deletes nothing. Answers Count.</summary>
        DeleteItems,
        /// <summary>FolderEntryID, MessageClass (null: IPM.Note), Values. Answers EntryID.</summary>
        AddItem,
        /// <summary>Subject, Body, BodyFormat, Recipients, RecipientNames, AttachmentNames, AttachmentData. Answers EntryID (in Sent Items).</summary>
        SendMessage,
        /// <summary>FolderEntryID, ItemEntryID. Answers Count.</summary>
        GetAttachmentCount,
        /// <summary>FolderEntryID, ItemEntryID, AttachmentIndex (0-based), Fields. Answers Bytes and one row of the fields' values.</summary>
        GetAttachment,
        /// <summary>FolderEntryID, ItemEntryID, Name (file name), Data, Values. Answers Count = the attachment's number.</summary>
        AddAttachment,
        /// <summary>FolderEntryID, ItemEntryID, AttachmentIndex (0-based).</summary>
        RemoveAttachment,
        /// <summary>FolderEntryID, ItemEntryID (a contact), Data (the picture).</summary>
        AddPicture,
        /// <summary>FolderEntryID, ItemEntryID. Answers Bytes (null without a picture).</summary>
        GetPicture,
        /// <summary>FolderEntryID, ItemEntryID.</summary>
        RemovePicture,
    }

    /// <summary>
    /// One request to the service, written with BinaryFormatter on its own connection.
    /// </summary>
    [Serializable()]
    public class FENRELIA_Request : FENRELIARequestObject
    {
        public FENRELIA_Request(FENRELIA_Operation operation)
        {
            Operation = operation;
        }

        public FENRELIA_Operation Operation { get; set; }
        /// <summary>Alias or SMTP address of the mailbox; null means the service's own.</summary>
        public string User { get; set; }
        public string Server { get; set; }
        public string ConfigName { get; set; }
        public string FolderEntryID { get; set; }
        public string ItemEntryID { get; set; }
        public string Name { get; set; }
        public string FolderClass { get; set; }
        public string MessageClass { get; set; }
        public int AttachmentIndex { get; set; }
        public byte[] Data { get; set; }
        public FENRELIA_Field[] Fields { get; set; }
        public FENRELIA_FieldValue[] Values { get; set; }
        public FENRELIA_Restriction[] Filter { get; set; }
        public bool FilterIsOr { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        /// <summary>0 unspecified, 1 plain text, 2 HTML, 3 rich text.</summary>
        public int BodyFormat { get; set; }
        /// <summary>SMTP addresses of the recipients.</summary>
        public string[] Recipients { get; set; }
        /// <summary>Display names of the recipients, in the order of Recipients.</summary>
        public string[] RecipientNames { get; set; }
        /// <summary>Each name is the attachment's display name and content ID.</summary>
        public string[] AttachmentNames { get; set; }
        public byte[][] AttachmentData { get; set; }

        public string GetPrintable()
        {
            return string.Format("{0} user=[{1}] folder=[{2}] item=[{3}] fields={4} values={5} filter={6}",
                Operation, User, FolderEntryID, ItemEntryID,
                Fields == null ? 0 : Fields.Length, Values == null ? 0 : Values.Length, Filter == null ? 0 : Filter.Length);
        }
    }
}
