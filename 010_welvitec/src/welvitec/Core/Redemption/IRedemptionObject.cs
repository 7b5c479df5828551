/*
 * Base contract for wrappers around a Redemption object of covariant type T, disposable through
 * the custom-dispose contract.
 */
using Redemption;

namespace welvitec.Core.Redemption
{
    // http://www.contextmagic.com/redemption-sdk/reference/RDOSession/default.htm

    public interface IRedemptionObject<out T> : IRedemptionObjectCustomDispose
    {
        void DoNothing();
    }
}
