// Replacement of the EWS managed API (see README, "Replacements and stand-ins"): the service, logon and ids.
using System;
using System.Runtime.InteropServices;
using ExchangeStandIn;
using StoreFolder = ExchangeStandIn.Folder;
using StoreItem = ExchangeStandIn.Item;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion
    {
        Exchange2007_SP1 = 0,
        Exchange2010 = 1,
        Exchange2010_SP1 = 2,
        Exchange2010_SP2 = 3,
        Exchange2013 = 4,
        Exchange2013_SP1 = 5,
    }

    public enum ConnectingIdType
    {
        SmtpAddress,
    }

    public enum IdFormat
    {
        /// <summary>The EWS id: the entry ID in base64.</summary>
        EwsId,
        HexEntryId,
    }

    public delegate bool AutodiscoverRedirectionUrlValidationCallback(string redirectionUrl);

    /// <summary>
    /// Reaches the Exchange stand-in in-process. Each call opens the store again; the mailbox is the
    /// impersonated SMTP address, else the credentials' user (alias or SMTP), else the autodiscover
    /// e-mail. Passwords are not checked: the stand-in has none.
    /// </summary>
    public sealed class ExchangeService
    {
        private string _autodiscoverEmail;

        public ExchangeService()
            : this(ExchangeVersion.Exchange2013_SP1)
        {
        }

        public ExchangeService(ExchangeVersion requestedServerVersion)
        {
            RequestedServerVersion = requestedServerVersion;
        }

        public ExchangeVersion RequestedServerVersion { get; private set; }
        public WebCredentials Credentials { get; set; }
        /// <summary>Recorded; no request goes over HTTP.</summary>
        public Uri Url { get; set; }
        public ImpersonatedUserId ImpersonatedUserId { get; set; }

        /// <summary>Finds the mailbox of this e-mail address and sets Url; the callback is never asked, as nothing redirects.</summary>
        public void AutodiscoverUrl(string emailAddress, AutodiscoverRedirectionUrlValidationCallback validateRedirectionUrlCallback)
        {
            Mailbox mailbox;
            try
            {
                mailbox = Store.Open().FindMailbox(emailAddress ?? "");
            }
            catch (COMException e)
            {
                throw new AutodiscoverLocalException(e.Message);
            }
            if (mailbox == null)
                throw new AutodiscoverLocalException("The Autodiscover service couldn't be located for [" + emailAddress + "]");
            _autodiscoverEmail = emailAddress;
            Url = new Uri("https://" + mailbox.Smtp.Substring(mailbox.Smtp.IndexOf('@') + 1) + "/EWS/Exchange.asmx");
        }

        /// <summary>Converts between the EWS id (base64) and the hex entry ID.</summary>
        public AlternateId ConvertId(AlternateId id, IdFormat destinationFormat)
        {
            byte[] entryId;
            try
            {
                entryId = id.Format == IdFormat.HexEntryId ? PropertyValues.FromHex(id.UniqueId) : Convert.FromBase64String(id.UniqueId);
            }
            catch (FormatException)
            {
                throw new ServiceResponseException("Id is malformed: [" + id.UniqueId + "]");
            }
            return new AlternateId(destinationFormat, destinationFormat == IdFormat.HexEntryId ? PropertyValues.ToHex(entryId) : ToUniqueId(entryId), id.Mailbox);
        }

        internal Mailbox Connect()
        {
            string user = ImpersonatedUserId != null ? ImpersonatedUserId.Id
                : Credentials != null && !string.IsNullOrEmpty(Credentials.User) ? Credentials.User
                : _autodiscoverEmail;
            try
            {
                return Store.Open().Logon(user);
            }
            catch (COMException e)
            {
                throw new ServiceResponseException(e.Message);
            }
        }

        /// <summary>Root: the mailbox store's root; PublicFoldersRoot: "All Public Folders"; else a folder of either store by id.</summary>
        internal StoreFolder FindFolder(FolderId id)
        {
            Mailbox mailbox = Connect();
            if (id.FolderName == WellKnownFolderName.Root)
                return mailbox.Store.Root;
            MessageStore publicStore = mailbox.Store.Server.PublicStore;
            if (id.FolderName == WellKnownFolderName.PublicFoldersRoot)
                return publicStore.GetDefaultFolder("IpmSubtree");
            string entryId = ToEntryId(id.UniqueId);
            StoreFolder folder = mailbox.Store.FindFolder(entryId) ?? publicStore.FindFolder(entryId);
            if (folder == null)
                throw new ServiceResponseException("The specified folder could not be found in the store: [" + id.UniqueId + "]");
            return folder;
        }

        internal StoreItem FindItem(ItemId id)
        {
            Mailbox mailbox = Connect();
            string entryId = ToEntryId(id.UniqueId);
            StoreItem item = mailbox.Store.FindItem(entryId) ?? mailbox.Store.Server.PublicStore.FindItem(entryId);
            if (item == null)
                throw new ServiceResponseException("The specified object was not found in the store: [" + id.UniqueId + "]");
            return item;
        }

        /// <summary>A new, unsaved item; Save(parent) moves it to its folder.</summary>
        internal StoreItem NewItem(string itemClass)
        {
            return Connect().Store.GetDefaultFolder("Drafts").CreateItem(itemClass);
        }

        internal static string ToUniqueId(byte[] entryId)
        {
            return Convert.ToBase64String(entryId);
        }

        private static string ToEntryId(string uniqueId)
        {
            try
            {
                return PropertyValues.ToHex(Convert.FromBase64String(uniqueId ?? ""));
            }
            catch (FormatException)
            {
                throw new ServiceResponseException("Id is malformed: [" + uniqueId + "]");
            }
        }
    }

    public sealed class WebCredentials
    {
        public WebCredentials(string username, string password, string domain)
        {
            User = username;
        }

        internal string User { get; private set; }
    }

    public sealed class ImpersonatedUserId
    {
        public ImpersonatedUserId(ConnectingIdType idType, string id)
        {
            IdType = idType;
            Id = id;
        }

        public ConnectingIdType IdType { get; private set; }
        public string Id { get; private set; }
    }

    public sealed class AlternateId
    {
        public AlternateId(IdFormat format, string id, string mailbox)
        {
            Format = format;
            UniqueId = id;
            Mailbox = mailbox;
        }

        public IdFormat Format { get; private set; }
        public string UniqueId { get; private set; }
        public string Mailbox { get; private set; }
    }

    public enum WellKnownFolderName
    {
        Root,
        PublicFoldersRoot,
    }

    public abstract class ServiceId
    {
        protected ServiceId(string uniqueId)
        {
            UniqueId = uniqueId;
        }

        public string UniqueId { get; private set; }
    }

    public sealed class FolderId : ServiceId
    {
        public FolderId(WellKnownFolderName folderName)
            : base(null)
        {
            FolderName = folderName;
        }

        public FolderId(string uniqueId)
            : base(uniqueId)
        {
        }

        public WellKnownFolderName? FolderName { get; private set; }
    }

    public sealed class ItemId : ServiceId
    {
        public ItemId(string uniqueId)
            : base(uniqueId)
        {
        }
    }

    /// <summary>The server refused a request: an unknown id or mailbox, or a folder that already exists.</summary>
    public class ServiceResponseException : Exception
    {
        public ServiceResponseException(string message)
            : base(message)
        {
        }
    }

    /// <summary>No mailbox has the e-mail address given to AutodiscoverUrl.</summary>
    public class AutodiscoverLocalException : Exception
    {
        public AutodiscoverLocalException(string message)
            : base(message)
        {
        }
    }
}
