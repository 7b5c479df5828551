/*
 * Restriction collection wrapper over an OR restriction object.
 */
using Redemption;

namespace welvitec.Core.Redemption
{
    public interface IRedemptionRestrictionOr : IRedemptionRestrictionCollection<IRestrictionOr>
    {
    }
}
