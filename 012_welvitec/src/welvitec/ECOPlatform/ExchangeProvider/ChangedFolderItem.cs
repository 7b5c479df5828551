/*
 * Pairs an Exchange item with the contact action that changed it. Instances can only be built
 * inside this assembly, and outside code can read both properties but not change them.
 */
using welvitec.ECOPlatform.ExchangeProvider.Content;
using welvitec.ECOPlatform.Core.ContactSourceNotifications;
namespace welvitec.ECOPlatform.ExchangeProvider
{
    public class ChangedFolderItem
    {
        internal ChangedFolderItem(ExchangeItem item, ContactActionType actionType)
        {
            Item = item;
            ActionType = actionType;
        }

        /// <summary>
        /// the current value of a folder chenged.
        /// </summary>
        public ExchangeItem Item { get; private set; }

        public ContactActionType ActionType { get; private set; }
    }
}
