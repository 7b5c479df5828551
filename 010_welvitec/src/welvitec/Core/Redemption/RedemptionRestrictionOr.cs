using Redemption;

namespace welvitec.Core.Redemption
{
    /// <summary>
    /// Redemption Restriction OR combines two restrictions (either or)
    /// </summary>
    public class RedemptionRestrictionOr : RedemptionRestrictionCollection<IRestrictionOr>, IRedemptionRestrictionOr
    {
        /// <summary>
        /// Sets specified Redemption Table Filter to OR kind
        /// </summary>
        /// <param name="tableFilter">Redemption Table Filter</param>
        internal RedemptionRestrictionOr(ITableFilter tableFilter)
        {
            // Turns the filter's root into an OR restriction; children are added afterwards with
            // AddContent or AddProperty.
            InitRestrictionSetKind(tableFilter, RestrictionKind.RES_OR);
        }
    }
}
