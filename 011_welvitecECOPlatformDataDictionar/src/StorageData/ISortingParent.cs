/*
 * Extends IParent with sort column indexes and a settable flag recording whether a sort-order
 * error was shown.
 */
namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
    internal interface ISortingParent : IParent
    {
        long[] SortOrderColumnIndexes { get; }
        bool SortOrderErrorIsShowed { get; set; }
    }
}
