/*
 * Wraps a Redemption table filter, which exposes And and Or restriction wrappers for building
 * conditions and a Clear that resets the filter.
 */
using Redemption;

namespace welvitec.Core.Redemption
{
    // http://www.contextmagic.com/redemption-sdk/reference/TableFilter/default.htm

    public interface IRedemptionTableFilter : IRedemptionObject<ITableFilter>, IRedemptionObjectCustomDispose
    {
        IRedemptionRestrictionAnd KindAnd { get; }
        IRedemptionRestrictionOr KindOr { get; }

        // http://www.contextmagic.com/redemption-sdk/reference/TableFilter/ITableFilter.m.html#ITableFilter.Clear
        void Clear();
    }
}
