/*
 * Wraps a single message store as a property-bearing object, so it has Property, Save and
 * AutoSaveProperties from IRedemptionObjectProperty. It gives the store's name and entry ID, its
 * root folder, and its default Contacts and Drafts folders, each as a folder wrapper.
 */
using Redemption;

namespace welvitec.Core.Redemption
{
    // http://www.contextmagic.com/redemption-sdk/reference/RDOStore/default.htm

    public interface IRedemptionStore : IRedemptionObjectProperty<IRDOStore>, IRedemptionObjectCustomDispose
    {
        // http://www.contextmagic.com/redemption-sdk/reference/RDOStore/RDOStore.m.html#RDOStore.Name
        string Name { get; set; }
        /// <summary>
        /// Read-only, unlike Name, and named like CountSafe and SubjectSafe in these interfaces.
        /// </summary>
        string NameSafe { get; }

        // http://www.contextmagic.com/redemption-sdk/reference/RDOStore/RDOStore.m.html#RDOStore.EntryID
        string EntryID { get; }

        // http://www.contextmagic.com/redemption-sdk/reference/RDOStore/RDOStore.m.html#RDOStore.RootFolder
        IRedemptionFolder RootFolder { get; }

        // http://www.contextmagic.com/redemption-sdk/reference/RDOStore/RDOStore.m.html#RDOStore.GetDefaultFolder(Redemption.rdoDefaultFolders).Contacts
        IRedemptionFolder DefaultFolderContacts { get; }

        // http://www.contextmagic.com/redemption-sdk/reference/RDOStore/RDOStore.m.html#RDOStore.GetDefaultFolder(Redemption.rdoDefaultFolders).Drafts
        IRedemptionFolder DefaultFolderDrafts { get; }

        /// <summary>
        /// These lookups are scoped to this store and match the session-wide GetFolderByEntryID,
        /// GetMailByEntryID and GetContactByEntryID.
        /// </summary>
        IRedemptionFolder GetFolderByEntryID(string entryID);
        IRedemptionMail GetMailByEntryID(string entryID);
        IRedemptionContact GetContactByEntryID(string entryID);
    }
}
