/*
 * Pairs a found directory item with whether it counts as added or updated; `ActiveDirectoryNotify`
 * creates one for each user and hands them to its callbacks.
 */
using welvitec.ECOPlatform.Core.ContactSourceNotifications;

namespace welvitec.ECOPlatform.Core.ActiveDirectory.Notify
{
    /// <summary>A directory object that was added or changed.</summary>
    public class ChangedItem
    {
        public ChangedItem(ActiveDirectoryItem item, ContactActionType actionType)
        {
            Item = item;
            ActionType = actionType;
        }

        public ActiveDirectoryItem Item { get; private set; }
        public ContactActionType ActionType { get; private set; }
    }
}
