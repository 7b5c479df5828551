/*
 * Restriction wrapper. T is covariant and must implement _IRestriction.
 */
using Redemption;

namespace welvitec.Core.Redemption
{
    public interface IRedemptionRestriction<out T> : IRedemptionObject<T>
        where T : _IRestriction
    {
    }
}
