/*
 * Declares a wrapper around a Redemption MAPITable that exposes its filter and row list, runs SQL
 * selects against a given folder, and gets or sets the column set as an object array.
 */
using Redemption;

namespace welvitec.Core.Redemption
{
    // http://www.contextmagic.com/redemption-sdk/reference/MAPITable/default.htm

    public interface IRedemptionMapiTable : IRedemptionObject<MAPITable>, IRedemptionObjectCustomDispose
    {
        IRedemptionTableFilter Filter { get; }
        IRedemptionRowList RowList { get; }

        // http://www.contextmagic.com/redemption-sdk/reference/MAPITable/MAPITable.m.html#MAPITable.ExecSQL = ExecSelectSQL
        IRedemptionSelectedRowList ExecSelectSQL(IRedemptionFolder redemptionFolder, string sqlCommand);

        object[] Columns { get; set; }
    }

    /// <summary>
    /// Internal enum whose two values, Folders (0) and Items (1), name the kind of table source.
    /// </summary>
    internal enum RedemptionMapiTableSourceType
    {
        Folders = 0,
        Items = 1,
    }
}
