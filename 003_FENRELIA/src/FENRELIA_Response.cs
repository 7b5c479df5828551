using System;
using System.Collections;

namespace FENRELIA
{
    /// <summary>
    /// A property: a tagged one (Tag, the whole MAPI tag) or, with Tag 0, a named one of the property
    /// set PropSetGuid, whose PropId is a hex number or a name. Type is the MAPI type of its values.
    /// </summary>
    [Serializable()]
    public class FENRELIA_Field
    {
        public int Tag { get; set; }
        public string PropSetGuid { get; set; }
        public string PropId { get; set; }
        public FENRELIA_FieldType Type { get; set; }
    }

    /// <summary>
    /// A value of a field. FENRELIA_COLUMN_TYPE_LONG carries PT_I2, PT_LONG and PT_BOOLEAN (0/1) in
    /// LongValue; everything else is text in StringValue: PT_SYSTIME as "high,low" (the halves of the
    /// UTC FILETIME), PT_BINARY as upper-case hex, PT_I8 and PT_R4 as invariant text, PT_MV_STRING8 as
    /// lines joined with "\n". A null StringValue is no value.
    /// </summary>
    [Serializable()]
    public class FENRELIA_FieldValue
    {
        public FENRELIA_Field Field { get; set; }
        public FENRELIA_ColumnType ColumnType { get; set; }
        public int LongValue { get; set; }
        public string StringValue { get; set; }
    }

    /// <summary>Compares the field's value with Value.</summary>
    [Serializable()]
    public class FENRELIA_Restriction
    {
        public FENRELIA_Field Field { get; set; }
        public FENRELIA_Operator Operator { get; set; }
        public FENRELIA_FieldValue Value { get; set; }
    }

    /// <summary>One item: its hex entry ID and the values of the fields asked for (null where absent).</summary>
    [Serializable()]
    public class FENRELIA_Row
    {
        public string EntryID { get; set; }
        public FENRELIA_FieldValue[] Values { get; set; }
    }

    [Serializable()]
    public class FENRELIA_FolderInfo
    {
        public string EntryID { get; set; }
        public string Name { get; set; }
        public string FolderClass { get; set; }
        public string Path { get; set; }
        public int ItemCount { get; set; }
        public bool HasSubFolders { get; set; }
    }

    /// <summary>
    /// The service's answer to one request. Error is set when the request failed, with ErrorText.
    /// </summary>
    [Serializable()]
    public class FENRELIA_Response
    {
        public FENRELIA_ServiceErrors? Error { get; set; }
        public string ErrorText { get; set; }
        public Hashtable Data { get; set; }
        public FENRELIA_Row[] Rows { get; set; }
        public FENRELIA_FolderInfo[] Folders { get; set; }
        public byte[] Bytes { get; set; }
        public string EntryID { get; set; }
        public int Count { get; set; }
    }
}
