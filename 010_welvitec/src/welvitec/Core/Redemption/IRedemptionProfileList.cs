using Redemption;
using System.Collections;

namespace welvitec.Core.Redemption
{
    /// <summary>
    /// Walking the profiles does not require a logged-on mailbox, so this list can be used before
    /// choosing a profile.
    /// </summary>
    public interface IRedemptionProfileList : IRedemptionObject<IRDOProfiles>, IRedemptionObjectCustomDispose, IEnumerable
    {
        /// <summary>
        /// Safe counter, read without the exceptions Count can throw, for loops that must not
        /// abort.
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
        /// Name of the profile used when logging on without naming one; it may be empty if none is
        /// configured.
        /// </summary>
        string DefaultProfileName { get; }
    }
}
