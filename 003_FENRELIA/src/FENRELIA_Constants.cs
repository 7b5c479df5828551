using System;

namespace FENRELIA
{
    /// <summary>
    /// Values start at 1, so an uninitialised field (zero) is not a valid column type.
    /// </summary>
    public enum FENRELIA_ColumnType
    {
        /// <summary>
        /// Simple 4-byte int
        /// </summary>
        FENRELIA_COLUMN_TYPE_LONG = 0x00000001,
        /// <summary>
        /// Variable length string
        /// </summary>
        FENRELIA_COLUMN_TYPE_STRING = 0x00000002,
    }

    /// <summary>
    /// Numeric values are part of the contract with the service, so existing values must not be
    /// renumbered. Members are not in numeric order; BOOLEAN (0x000B) sits after UNICODE (0x001F).
    /// </summary>
    [Serializable()]
    public enum FENRELIA_FieldType
    {
        /// <summary>
        /// Field type is not valid
        /// </summary>
        FENRELIA_FIELD_TYPE_INVALID = 0x0000,
        /// <summary>
        /// 16-bit integer
        /// </summary>
        FENRELIA_FIELD_TYPE_PT_I2 = 0x0002,
        /// <summary>
        /// 32-bit integer
        /// </summary>
        FENRELIA_FIELD_TYPE_PT_LONG = 0x0003,
        /// <summary>
        /// Single precision real
        /// </summary>
        FENRELIA_FIELD_TYPE_PT_R4 = 0x0004,
        /// <summary>
        /// 64-bit integer
        /// </summary>
        FENRELIA_FIELD_TYPE_PT_I8 = 0x0014,
        /// <summary>
        /// String data
        /// </summary>
        FENRELIA_FIELD_TYPE_PT_STRING8 = 0x001E,
        /// <summary>
        /// Unicode data
        /// </summary>
        FENRELIA_FIELD_TYPE_PT_UNICODE = 0x001F,
        /// <summary>
        /// Boolean
        /// </summary>
        FENRELIA_FIELD_TYPE_PT_BOOLEAN = 0x000B,
        /// <summary>
        /// Time
        /// </summary>
        FENRELIA_FIELD_TYPE_PT_SYSTIME = 0x0040,
        /// <summary>
        /// Binary data
        /// </summary>
        FENRELIA_FIELD_TYPE_PT_BINARY = 0x0102,
        /// <summary>
        /// Multi value string data
        /// </summary>
        FENRELIA_FIELD_TYPE_PT_MV_STRING8 = 0x101e,
    }

    /// <summary>
    /// Values 0 to 5 are sent as plain numbers, so their order must stay as shown.
    /// </summary>
    [Serializable()]
    public enum FENRELIA_Operator
    {
        RELOP_LT = 0,
        RELOP_LE = 1,
        RELOP_GT = 2,
        RELOP_GE = 3,
        RELOP_EQ = 4,
        RELOP_NE = 5,
    }

    /// <summary>
    /// Numbering starts at 1, so a default value of zero matches no member.
    /// </summary>
    public enum FENRELIA_ServiceErrors
    {
        FENRELIA_SERVICE_NOT_RESPONDING = 1,
        FENRELIA_SERVICE_TIMEDOUT = 2,
        FENRELIA_SERVICE_CLIENT_CLEARED = 3,
        FENRELIA_SERVICE_UNKNOWN_ERROR = 4
    }

    /// <summary>
    /// Implemented by request types so a request can be rendered as text, for example when it is
    /// logged.
    /// </summary>
    internal interface FENRELIARequestObject
    {
        string GetPrintable();
    }
}
