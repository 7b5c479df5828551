/*
 * Attachment kinds by number; 2 and 3 have no name here.
 */
namespace Redemption
{
    using System.Runtime.InteropServices;

    public enum rdoAttachmentType
    {
        olByReference = 4,
        olByValue = 1,
        olEmbeddedItem = 5,
        olOLE = 6
    }
}
