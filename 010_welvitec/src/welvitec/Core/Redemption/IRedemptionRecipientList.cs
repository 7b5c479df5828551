using Redemption;
using System.Collections;

namespace welvitec.Core.Redemption
{
    // http://www.contextmagic.com/redemption-sdk/reference/RDOItems/default.htm

    public interface IRedemptionRecipientList : IRedemptionObject<IRDORecipients>, IRedemptionObjectCustomDispose, IEnumerable
    {
        /// <summary>
        /// Safe counter that does not throw, for the same case as Count.
        /// </summary>
        int CountSafe { get; }

        // http://www.contextmagic.com/redemption-sdk/reference/RDORecipients/RDORecipients.m.html#RDORecipients.AddEx
        IRedemptionRecipient AddEx(string name, string address, string addressType);

        /// <summary>
        /// Count can throw a COMException error if the folder is changed (New Mail loaded for example) while iterating through this list (big Outlook folders, 100 mails or more)
        ///     Your calling application must handle this exception and work with freshly retrieved items
        /// 
        /// CountSafe - Retrieve the Counter Value without exceptions that Count does throw
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Call after adding recipients and before sending; false means at least one address could
        /// not be resolved.
        /// </summary>
        bool ResolveAll();
    }
}
