/*
 * Wraps a Redemption recipient, exposing only its read-only entry ID and address.
 */
using Redemption;

namespace welvitec.Core.Redemption
{
    public interface IRedemptionRecipient : IRedemptionObject<IRDORecipient>, IRedemptionObjectCustomDispose
    {
        string EntryID { get; }
        string Address { get; }
    }
}
