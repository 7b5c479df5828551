using System.Collections;

namespace welvitec.Core.Redemption
{
    /// <summary>
    /// Rows of a MAPI table that pass its filter; each row maps a column to its value.
    /// </summary>
    public interface IRedemptionRowList : IRedemptionObjectCustomDispose, IEnumerable
    {
    }
}
