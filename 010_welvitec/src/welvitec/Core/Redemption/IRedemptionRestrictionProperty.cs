/*
 * Wraps a property restriction, which compares the property named by PropTag with Prop using the
 * relational operator in Relop.
 */
using Redemption;

namespace welvitec.Core.Redemption
{
    // http://www.contextmagic.com/redemption-sdk/reference/RestrictionProperty/default.htm

    public interface IRedemptionRestrictionProperty : IRedemptionRestriction<IRestrictionProperty>
    {
        PropsRelop Relop { get; set; }

        int PropTag { get; set; }

        object Prop { get; set; }
    }
}
