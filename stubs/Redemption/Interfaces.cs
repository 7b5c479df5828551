// Replacement of the Redemption COM library (see README, "Replacements and stand-ins"): the types
// the suite uses that the interop files in 010_welvitec/src/Redemption do not declare.
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace Redemption
{
    public interface _IRestriction
    {
    }

    /// <summary>What SetKind and Add return; the object also implements the interface of its kind.</summary>
    public interface _Restriction : _IRestriction
    {
    }

    public interface IRestrictionAnd : _IRestrictionCollection
    {
    }

    public interface IRestrictionOr : _IRestrictionCollection
    {
    }

    public enum ContentFuzzyLevel
    {
        FL_FULLSTRING = 0,
        FL_SUBSTRING = 1,
        FL_PREFIX = 2,
        FL_IGNORECASE = 0x10000,
    }

    public enum redDeleteFlags
    {
        dfHardDelete = 2,
    }

    public enum rdoSyncItemKind
    {
        sikChanged = 0,
        sikDeleted = 1,
        sikReadStatusChanged = 2,
    }

    public interface IRDOFolder : _MAPIProp
    {
        string Name { get; set; }
        /// <summary>Hex string of PR_ENTRYID.</summary>
        string EntryID { get; }
        /// <summary>An OlItemType value, from the container class.</summary>
        int DefaultItemType { get; }
        RDOItems Items { get; }
        RDOFolders Folders { get; }
    }

    public interface IRDOFolder2 : IRDOFolder
    {
        string FolderPath { get; }
        RDOFolderSynchronizer ExchangeSynchronizer { get; }
    }

    public interface IRDOFolders : IEnumerable
    {
        int Count { get; }
        /// <summary>1-based index or a name (ignoring case).</summary>
        [IndexerName("_Item")]
        RDOFolder this[object Index] { get; }
        /// <summary>As the indexer; null for a name that no subfolder has.</summary>
        RDOFolder Item(object Index);
        /// <summary>Type is the container class; null or Missing gives IPF.Note.</summary>
        RDOFolder Add(string Name, object Type);
        MAPITable MAPITable { get; }
    }

    public interface IRDOAttachments : IEnumerable
    {
        int Count { get; }
        /// <summary>1-based position.</summary>
        RDOAttachment this[object Index] { get; }
        /// <summary>Source is a file path; DisplayName defaults to the file's name.</summary>
        RDOAttachment Add(object Source, object Type, object Position, object DisplayName);
        void Remove(object Index);
        MAPITable MAPITable { get; }
    }

    public interface IRDOAttachment : _MAPIProp
    {
        string DisplayName { get; set; }
        bool Hidden { get; set; }
        string ContentID { get; set; }
        string MimeTag { get; set; }
        string FileName { get; set; }
        /// <summary>The data as byte[].</summary>
        object AsArray { get; set; }
        /// <summary>The data as UTF-8 text.</summary>
        string AsText { get; set; }
        rdoAttachmentType Type { get; }
        void SaveAsFile(string Path);
    }

    public interface IRDOAddressEntry : _MAPIProp
    {
        string SMTPAddress { get; }
    }

    public interface IRDOContactItem : IRDOMail
    {
        void AddPicture(string Path);
        void RemovePicture();
        /// <summary>An unsaved mail whose first attachment is the contact as a vCard.</summary>
        RDOMail ForwardAsVCard();
        DateTime Anniversary { get; set; }
        string AssistantName { get; set; }
        string AssistantTelephoneNumber { get; set; }
        string BillingInformation { get; set; }
        DateTime Birthday { get; set; }
        string Business2TelephoneNumber { get; set; }
        string BusinessAddress { get; set; }
        string BusinessAddressCity { get; set; }
        string BusinessAddressCountry { get; set; }
        string BusinessAddressPostalCode { get; set; }
        string BusinessAddressPostOfficeBox { get; set; }
        string BusinessAddressState { get; set; }
        string BusinessAddressStreet { get; set; }
        string BusinessFaxNumber { get; set; }
        string BusinessHomePage { get; set; }
        string BusinessTelephoneNumber { get; set; }
        string CallbackTelephoneNumber { get; set; }
        string CarTelephoneNumber { get; set; }
        string Categories { get; set; }
        string Children { get; set; }
        string CompanyMainTelephoneNumber { get; set; }
        string CompanyName { get; set; }
        string ComputerNetworkName { get; set; }
        string CustomerID { get; set; }
        string Department { get; set; }
        string Email1Address { get; set; }
        string Email1AddressType { get; set; }
        string Email1DisplayName { get; set; }
        string Email2Address { get; set; }
        string Email2AddressType { get; set; }
        string Email2DisplayName { get; set; }
        string Email3Address { get; set; }
        string Email3AddressType { get; set; }
        string Email3DisplayName { get; set; }
        string FileAs { get; set; }
        string FirstName { get; set; }
        string FTPSite { get; set; }
        string FullName { get; set; }
        string GovernmentIDNumber { get; set; }
        bool HasPicture { get; }
        string Hobby { get; set; }
        string Home2TelephoneNumber { get; set; }
        string HomeAddress { get; set; }
        string HomeAddressCity { get; set; }
        string HomeAddressCountry { get; set; }
        string HomeAddressPostalCode { get; set; }
        string HomeAddressPostOfficeBox { get; set; }
        string HomeAddressState { get; set; }
        string HomeAddressStreet { get; set; }
        string HomeFaxNumber { get; set; }
        string HomeTelephoneNumber { get; set; }
        string IMAddress { get; set; }
        string Initials { get; set; }
        string InternetFreeBusyAddress { get; set; }
        string ISDNNumber { get; set; }
        string JobTitle { get; set; }
        string Language { get; set; }
        string LastName { get; set; }
        string MailingAddress { get; set; }
        string MailingAddressCity { get; set; }
        string MailingAddressCountry { get; set; }
        string MailingAddressPostalCode { get; set; }
        string MailingAddressPostOfficeBox { get; set; }
        string MailingAddressState { get; set; }
        string MailingAddressStreet { get; set; }
        string ManagerName { get; set; }
        string MiddleName { get; set; }
        string Mileage { get; set; }
        string MobileTelephoneNumber { get; set; }
        string NickName { get; set; }
        string OfficeLocation { get; set; }
        string OrganizationalIDNumber { get; set; }
        string OtherAddress { get; set; }
        string OtherAddressCity { get; set; }
        string OtherAddressCountry { get; set; }
        string OtherAddressPostalCode { get; set; }
        string OtherAddressPostOfficeBox { get; set; }
        string OtherAddressState { get; set; }
        string OtherAddressStreet { get; set; }
        string OtherFaxNumber { get; set; }
        string OtherTelephoneNumber { get; set; }
        string PagerNumber { get; set; }
        string PersonalHomePage { get; set; }
        string PrimaryTelephoneNumber { get; set; }
        string Profession { get; set; }
        string RadioTelephoneNumber { get; set; }
        string Spouse { get; set; }
        string Suffix { get; set; }
        string TelexNumber { get; set; }
        string Title { get; set; }
        string TTYTDDTelephoneNumber { get; set; }
        string User1 { get; set; }
        string User2 { get; set; }
        string User3 { get; set; }
        string User4 { get; set; }
        string UserCertificate { get; set; }
        string WebPage { get; set; }
    }

    // The library's creatable objects, as the interfaces a caller holds them by.
    public interface RDOSession : IRDOSession
    {
    }

    public interface RDOStores : iRDOStores
    {
    }

    public interface RDOStore : IRDOStore
    {
    }

    public interface RDOFolder : IRDOFolder2
    {
    }

    public interface RDOFolders : IRDOFolders
    {
    }

    public interface RDOItems : IRDOItems
    {
    }

    public interface RDOMail : IRDOMail
    {
    }

    public interface RDOContactItem : IRDOContactItem, RDOMail
    {
    }

    public interface RDOAttachments : IRDOAttachments
    {
    }

    public interface RDOAttachment : IRDOAttachment
    {
    }

    public interface RDORecipients : IRDORecipients
    {
    }

    public interface RDORecipient : IRDORecipient
    {
    }

    public interface RDOAddressEntry : IRDOAddressEntry
    {
    }

    public interface RDOProfiles : IRDOProfiles
    {
    }

    /// <summary>Creates the library's objects, as its loader does for callers that do not use COM registration.</summary>
    public static class RedemptionLoader
    {
        /// <summary>A new session, not logged on.</summary>
        public static RDOSession new_RDOSession()
        {
            // Redemption's loader loads the library's DLL and creates the object through it; in
            // this stub the session class is constructed directly and no DLL is loaded.
            return new RDOSessionClass();
        }

        /// <summary>A table with no source; set its Item to an RDOItems or RDOFolders.</summary>
        public static MAPITable new_MAPITable()
        {
            return new MAPITable();
        }
    }
}
