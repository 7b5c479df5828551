/*
 * Pairs one source provider contact with the ContactActionType that says what happened to it; both
 * are fixed at construction.
 */
using welvitec.ECOPlatform.Core.ContactSourceNotifications;

namespace welvitec.ECOPlatform.DataDictionary.ContactSource
{
    public class ChangedSourceContact
    {
        public ChangedSourceContact(SourceProviderContact contact, ContactActionType actionType)
        {
            Contact = contact;
            ActionType = actionType;
        }

        public SourceProviderContact Contact { get; private set; }
        public ContactActionType ActionType { get; private set; }
    }
}
