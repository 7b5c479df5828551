/*
 * Defines the session-level entry point into the Redemption wrappers. From a session, a caller
 * reaches the server and user names, the public and outbox folders, the store list, the profile
 * list and the current user's address entry, and LoggedOn reports the session's logon state. Items
 * can also be reopened directly from an entry ID string as a store, folder, mail or contact, and
 * each comes back as its own wrapper type. Every wrapper these members return also implements
 * IRedemptionObjectCustomDispose, so the same disposal contract covers the whole object graph
 * reached from here.
 */
using Redemption;

namespace welvitec.Core.Redemption
{
    // http://www.contextmagic.com/redemption-sdk/reference/RDOSession/default.htm

    public interface IRedemptionSession : IRedemptionObject<IRDOSession>, IRedemptionObjectCustomDispose
    {
        // http://www.contextmagic.com/redemption-sdk/reference/RDOSession/RDOSession.m.html#RDOSession.ServerName
        string ServerName { get; }

        // http://www.contextmagic.com/redemption-sdk/reference/RDOSession/RDOSession.m.html#RDOSession.UserName
        string UserName { get; }

        // http://www.contextmagic.com/redemption-sdk/reference/RDOSession/RDOSession.m.html#RDOSession.PublicFolders
        IRedemptionFolder PublicFolder { get; }

        // http://www.contextmagic.com/redemption-sdk/reference/RDOSession/RDOSession.m.html#RDOSession.Outbox
        IRedemptionFolder OutboxFolder { get; }

        // http://www.contextmagic.com/redemption-sdk/reference/RDOSession/RDOSession.m.html#RDOSession.Stores
        IRedemptionStoreList StoreList { get; }

        // http://www.contextmagic.com/redemption-sdk/reference/RDOSession/RDOSession.m.html#RDOSession.GetStoreFromID
        IRedemptionStore GetStoreByEntryID(string entryID);
        // http://www.contextmagic.com/redemption-sdk/reference/RDOSession/RDOSession.m.html#RDOSession.GetFolderFromID
        IRedemptionFolder GetFolderByEntryID(string entryID);
        // http://www.contextmagic.com/redemption-sdk/reference/RDOSession/RDOSession.m.html#RDOSession.GetMessageFromID
        IRedemptionMail GetMailByEntryID(string entryID);
        /// <summary>
        /// Opens the item with this entry ID as a contact wrapper, the contact-typed counterpart of
        /// GetMailByEntryID, so contact-specific members are available without a separate cast.
        /// </summary>
        IRedemptionContact GetContactByEntryID(string entryID);

        // http://www.contextmagic.com/redemption-sdk/reference/RDOSession/RDOSession.m.html#RDOSession.CurrentUser
        IRedemptionAddressEntry CurrentUser { get; }

        // http://www.contextmagic.com/redemption-sdk/reference/RDOSession/RDOSession.m.html#RDOSession.Profiles
        IRedemptionProfileList ProfileList { get; }

        // http://www.contextmagic.com/redemption-sdk/reference/RDOSession/RDOSession.m.html#RDOSession.LoggedOn
        bool LoggedOn { get; }
    }
}
