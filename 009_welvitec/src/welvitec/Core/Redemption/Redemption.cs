/*
 * Declares property type codes, property tag numbers and an error marker string as named
 * constants.
 */
namespace welvitec.Core.Redemption
{
public enum RDOPropType
{
    PT_UNSPECIFIED = 0,
    PT_I2 = 2,
    PT_LONG = 3,
    PT_FLOAT = 4,
    PT_DOUBLE = 5,
    PT_CURRENCY = 6,
    PT_BOOLEAN = 11,
    PT_I8 = 20,
    PT_STRING8 = 30,
    PT_UNICODE = 31,
    PT_SYSTIME = 64,
    PT_BINARY = 258,
    PT_MV_FLAG = 4096,
    /// <summary>
    /// This value is PT_MV_FLAG plus PT_UNICODE (4096 + 31 = 4127).
    /// </summary>
    PT_MV_UNICODE = 4127,
}

public enum RDOProperties
{
    /// <summary>
    /// Every tag is written explicitly, so reordering members changes no value. The members are not
    /// sorted by number.
    /// </summary>
    PR_DISPLAY_NAME = 805371935,
    PR_SUBJECT = 3604510,
    PR_LONGTERM_ENTRYID_FROM_TABLE = 1718616322,
    PR_ENTRYID = 268370178,
    PR_LAST_MODIFICATION_TIME = 805830720,
    PR_CREATION_TIME = 805765184,
    PR_MESSAGE_DELIVERY_TIME = 235274304,
    PR_MESSAGE_SIZE = 235405315,
    PR_SENSITIVITY = 3538947,
    PR_MESSAGE_CLASS = 1703966,
    PR_IMPORTANCE = 1507331,
    PR_RESPONSE_REQUESTED = 6488075,
    PR_BODY = 268435486,
    PR_HAS_NAMED_PROPERTIES = 1716125707,
    PR_CONVERSATION_TOPIC = 7340062,
    PR_CONTAINER_CLASS = 907214878,
    PR_FOLDER_PATHNAME = 1723138079,
    PR_EMAIL_ADDRESS = 805503006,
    PR_SMTP_ADDRESS = 972947486,
    PR_SOURCE_KEY = 1709179138,
    PR_MAILBOX_OWNER_NAME = 1713111070,
    PR_ATTACH_CONTENT_ID = 923926559,
    PR_ATTACH_NUM = 237043715,
    PR_ATTACH_LONG_FILENAME = 923205663,
    PR_ATTACHMENT_CONTACTPHOTO = 2147418123,
    PR_ATTACHMENT_HIDDEN = 2147352587,
    PR_ATTACH_FLAGS = 924057603,
    PR_ATTACH_MIME_TAG = 923664415,
}

public static class RedemptionConst
{
    /// <summary>
    /// Comparing against this constant keeps every use of the marker spelled the same.
    /// </summary>
    public const string ErrorValue = "#ERROR#";
}
}
