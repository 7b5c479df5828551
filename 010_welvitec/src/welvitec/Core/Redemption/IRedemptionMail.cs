/*
 * Message wrapper whose underlying object is an IRDOMail.
 */
using Redemption;

namespace welvitec.Core.Redemption
{
    public interface IRedemptionMail : IRedemptionMessage<IRDOMail>
    {
    }
}
