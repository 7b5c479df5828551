using Redemption;
using System.Collections;

namespace welvitec.Core.Redemption
{
    // http://www.contextmagic.com/redemption-sdk/reference/RDOStores/default.htm

    public interface IRedemptionStoreList : IRedemptionObject<iRDOStores>, IRedemptionObjectCustomDispose, IEnumerable
    {
        /// <summary>
        /// Safe counter that reads the store count without the exceptions Count can throw.
        /// </summary>
        int CountSafe { get; }
        /// <summary>
        /// Default store of the profile; each read yields a wrapper the caller must dispose.
        /// </summary>
        IRedemptionStore DefStore { get; }

        /// <summary>
        /// Count can throw a COMException error if the folder is changed (New Mail loaded for example) while iterating through this list (big Outlook folders, 100 mails or more)
        ///     Your calling application must handle this exception and work with freshly retrieved items
        /// 
        /// CountSafe - Retrieve the Counter Value without exceptions that Count does throw
        /// </summary>
        int Count { get; }
    }
}
