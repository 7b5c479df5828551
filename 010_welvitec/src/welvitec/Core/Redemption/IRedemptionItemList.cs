using Redemption;
using System;
using System.Collections;

namespace welvitec.Core.Redemption
{
    // http://www.contextmagic.com/redemption-sdk/reference/RDOItems/default.htm

    public interface IRedemptionItemList : IRedemptionObject<IRDOItems>, IRedemptionObjectCustomDispose, IDisposable, IEnumerable
    {
        /// <summary>
        /// CountSafe reads the same counter as Count but swallows the COMException Count can raise
        /// when the folder changes underneath, so loops should prefer it.
        /// </summary>
        int CountSafe { get; }

        /// <summary>
        /// Count can throw a COMException error if the folder is changed (New Mail loaded for example) while iterating through this list (big Outlook folders, 100 mails or more)
        ///     Your calling application must handle this exception and work with freshly retrieved items
        /// 
        /// CountSafe - Retrieve the Counter Value without exceptions that Count does throw
        /// </summary>
        int Count { get; }

        /// <summary>
        /// The table is disposable; release it along with this list so the COM rows it exposes are
        /// freed.
        /// </summary>
        IRedemptionMapiTable MapiTable { get; }
        /// <summary>
        /// The argument is a query string, not a display name, and the contact found is a new
        /// wrapper to dispose.
        /// </summary>
        IRedemptionContact FindContact(string sqlCommand);
        /// <summary>
        /// Passing null leaves the message class to the library's default.
        /// </summary>
        IRedemptionMail AddMail(string mailClass = null);
        IRedemptionContact AddContact();
    }
}
