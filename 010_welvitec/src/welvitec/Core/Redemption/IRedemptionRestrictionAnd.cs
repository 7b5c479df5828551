/*
 * Restriction collection wrapper over an AND restriction object.
 */
using Redemption;

namespace welvitec.Core.Redemption
{
    public interface IRedemptionRestrictionAnd : IRedemptionRestrictionCollection<IRestrictionAnd>
    {
    }
}
