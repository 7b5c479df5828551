using Redemption;

namespace welvitec.Core.Redemption
{
    /// <summary>
    /// AND Redemption Restriction and combines several restrictions (both or simultaneously)
    /// </summary>
    public class RedemptionRestrictionAnd : RedemptionRestrictionCollection<IRestrictionAnd>, IRedemptionRestrictionAnd
    {
        /// <summary>
        /// Sets specified Redemption Table Filter to AND kind
        /// </summary>
        /// <param name="tableFilter">Redemption Table Filter</param>
        internal RedemptionRestrictionAnd(ITableFilter tableFilter)
        {
            // Turns the filter's root into an AND restriction; children are added afterwards with
            // AddContent or AddProperty.
            InitRestrictionSetKind(tableFilter, RestrictionKind.RES_AND);
        }
    }
}
