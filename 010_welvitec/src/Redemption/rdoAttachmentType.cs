namespace Redemption
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Values 1, 4, 5 and 6 are not contiguous; no value 2 or 3 is declared.
    /// </summary>
    [TypeIdentifier("2d5e2d34-bed5-4b9f-9793-a31e26e6806e", "Redemption.rdoAttachmentType")]
    public enum rdoAttachmentType
    {
        olByReference = 4,
        olByValue = 1,
        olEmbeddedItem = 5,
        olOLE = 6
    }
}
