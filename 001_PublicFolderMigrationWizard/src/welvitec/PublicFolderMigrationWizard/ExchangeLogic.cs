/*
 * Reads folders and contacts from Exchange through two providers, one for the mailbox store and
 * one for the public store, which every constructor creates together for the same account. Each
 * constructor also builds the list of fields to request from the data dictionary for its provider
 * type, adds Keywords, and keeps the matching columns for Columns. GetFolderContacts picks the
 * provider by store type, requests those fields, and wraps each item's fields as an
 * ExchangeContactItem. Email1 and Category are then parsed on first access from the property list
 * and cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welvitec.ECOPlatform.ExchangeProvider;
using welvitec.ECOPlatform.ExchangeProvider.Content;
using welvitec.ECOPlatform.DataDictionary.ContactSource;
using welvitec.ECOPlatform.DataDictionary;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.DataDictionary.Database;
using FENRELIA;

namespace welvitec.PublicFolderMigrationWizard
{
    public sealed class ExchangeContactItem
    {
        private readonly List<Property> _properties;
        private string _email1;
        private string[] _category;

        public ExchangeContactItem(List<Property> properties)
        {
            if (properties == null) throw new NullReferenceException("properties");
            _properties = properties;
        }

        public List<Property> Properties
        {
            get { return _properties; }

        }

        public String Email1
        {
            get { return InitEmail1(); }
        }

        public String[] Category
        {
            get { return InitCategory(); }
        }

        /// <summary>
        /// Looks for the first property whose name is exactly "email1" (case-sensitive) and caches
        /// its value as text. If none is found the cache stays null, so each later access searches
        /// again and returns null.
        /// </summary>
        private String InitEmail1()
        {
            if (_email1 == null && _properties != null)
            {
                Property primaryEmailPropertyAddress = _properties.
                    Where(w=>w.PropertyName!=null && w.PropertyName.Equals(
                    "email1")).FirstOrDefault();
                if (primaryEmailPropertyAddress != null && primaryEmailPropertyAddress.Value != null)
                {
                    _email1=primaryEmailPropertyAddress.Value.ToString();
                }
            }
            return _email1;
        }

        /// <summary>
        /// Splits the Keywords value into categories: on ", " when that occurs, otherwise on
        /// Environment.NewLine. For example "A, B" gives {"A","B"}, a plain "A" gives {"A"}, and an
        /// empty string gives one empty entry, since StringSplitOptions.None keeps empty parts. A
        /// value with both separators is split only on ", ".
        /// </summary>
        private String[] InitCategory()
        {
            if (_category == null && _properties != null)
            {
                Property categoryPropery = _properties.
                    Where(w=>w.PropertyName!=null && 
                    w.PropertyName.Equals(ExchangeField.Keywords.FieldName)).FirstOrDefault();
                if (categoryPropery != null && categoryPropery.Value!=null)
                {
                    var categoryStr = categoryPropery.Value.ToString();
                    if (categoryStr.Contains(", "))
                    {
                        _category = categoryStr.Split(new string[] { ", " }, StringSplitOptions.None);
                    }
                    else
                    {
                        _category = categoryStr.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                    }
                }
            }
            return _category;
        }
        
        /// <summary>
        /// Holds one field of an item. Tag stays -1 when the constructor without a tag number is
        /// used.
        /// </summary>
        public class Property
        {
            public string ID;
            public object Value;
            public int Tag = -1;
            public string PropertyName;

            public Property(int PropTag, string PropID, object PropValue,string propertyName)
            {
                Tag = PropTag;
                ID = PropID;
                Value = PropValue;
                PropertyName = propertyName;
            }

            public Property(string PropID, object PropValue,string propertyName)
            {
                ID = PropID;
                Value = PropValue;
                PropertyName = propertyName;
            }
        }

       
    }

    public sealed class ExchangeLogic
    {
        private readonly IExchangeProvider _exchangeProviderDefaultStore;
        private readonly IExchangeProvider _exchangeProviderPublicFolder;
        private List<ExchangeField> _properties;
        private SourceProviderColumnCollection _columns;
        /// <summary>
        /// Both providers get the same user and server. The fields are looked up for the given
        /// provider type.
        /// </summary>
        public ExchangeLogic(String userName, String serverName, ExchangeProviderType providerType)
        {
            _exchangeProviderDefaultStore = ExchangeProviderCreator.CreateInstance(userName, serverName
                , ExchangeStoreType.MailboxStore, providerType);
            _exchangeProviderPublicFolder = ExchangeProviderCreator.CreateInstance(userName, serverName
                , ExchangeStoreType.PublicStore, providerType);
            
            _properties = GetProperties(providerType,ExchangeSourceType.AnyPublicFolder,out _columns);
        }
        public ExchangeLogic(String profile)
        {
            _exchangeProviderDefaultStore = ExchangeProviderCreator.CreateInstance(profile, ExchangeStoreType.MailboxStore);
            _exchangeProviderPublicFolder = ExchangeProviderCreator.CreateInstance(profile, ExchangeStoreType.PublicStore);

            // The field list for a profile-based connection is always built for the RDO provider
            // type.
            _properties = GetProperties(ExchangeProviderType.RDO, ExchangeSourceType.AnyPublicFolder, out _columns);
        }
        public ExchangeLogic(String userName, String serverName, FENRELIA_ConnectionParams[] connectionParams)
        {
            _exchangeProviderDefaultStore = ExchangeProviderCreator.CreateInstanceFENRELIA(userName, serverName
                , ExchangeStoreType.MailboxStore, connectionParams);
            _exchangeProviderPublicFolder = ExchangeProviderCreator.CreateInstanceFENRELIA(userName, serverName
                , ExchangeStoreType.PublicStore, connectionParams);
            
            // The providers here are created from the given connection parameters, and the field
            // list is built for the matching provider type.
            _properties = GetProperties(ExchangeProviderType.FENRELIA2, ExchangeSourceType.AnyPublicFolder, out _columns);
        }

        /// <summary>
        /// With no entry id, the mailbox store returns the children of "Top of Information Store"
        /// (matched ignoring case) when that folder is among the root's children, and otherwise the
        /// root's children as they are. With an entry id, the mailbox store lists that folder's
        /// children directly, and the public store does so for any entry id. Any other store type
        /// throws.
        /// </summary>
        public ExchangeFolder[] GetFolderSubFoldersByProviderType(ExchangeStoreType storeType, string entryId=null)
        {
            ExchangeFolder[] folders = null;
            switch (storeType)
            {
                case ExchangeStoreType.MailboxStore:
                    if (entryId==null)
                    {
                        var resultFolders = _exchangeProviderDefaultStore.GetFolderSubFolders(entryId);
                        var superRootFolder = resultFolders.
                            FirstOrDefault(f => f.Name.Equals("Top of Information Store", StringComparison.InvariantCultureIgnoreCase));
                        if (superRootFolder!=null)
                        {
                            folders = _exchangeProviderDefaultStore.GetFolderSubFolders(superRootFolder.EntryID);
                        }
                        else
                        {
                            folders = resultFolders;
                        }
                    }
                    else
                    {
                        folders = _exchangeProviderDefaultStore.GetFolderSubFolders(entryId);

                    }
                    break;
                case ExchangeStoreType.PublicStore:
                    folders = _exchangeProviderPublicFolder.GetFolderSubFolders(entryId);
                    break;
                default:
                    throw new Exception("Unknown value of ExchangeStoreType enum.");
            }
            return folders;
        }

        public ExchangeContactItem[] GetFolderContacts(string folderEntryID, ExchangeStoreType storeType)
        {
            IExchangeProvider exchangeProvider;
            if (storeType == ExchangeStoreType.MailboxStore)
            {
                exchangeProvider = _exchangeProviderDefaultStore;
            }
            else if (storeType == ExchangeStoreType.PublicStore)
            {
                exchangeProvider = _exchangeProviderPublicFolder;
            }
            else
            {
                throw new Exception("Not supported value of ExchangeStoreType enum.");
            }

            // Each returned field becomes a Property. When TagNum is present it is converted to
            // int and kept as Tag; otherwise Tag stays -1. The requested fields include Keywords,
            // which Category later reads by field name.
            return exchangeProvider.GetFolderItems(folderEntryID, _properties.ToArray()).Select(
                itemContact => new ExchangeContactItem(itemContact.Fields.Select(
                    itemField => itemField.TagNum != null ? new ExchangeContactItem.Property(Convert.ToInt32(itemField.TagNum.Value), itemField.PropID, itemField.Value, itemField.FieldName) : new ExchangeContactItem.Property(itemField.PropID, itemField.Value, itemField.FieldName)).ToList())).ToArray();
        }

        public SourceProviderColumnCollection Columns { get { return _columns; } }

        /// <summary>
        /// Creates a temporary RDO provider for the public store only to read its profile names,
        /// copies them into a new list, and disposes the provider.
        /// </summary>
        public static List<String> GetUserProfiles()
        {
            List<String> profiles=new List<string>();
            using (var exchangeProvider = ExchangeProviderCreator.CreateInstance(false, ExchangeStoreType.PublicStore, ExchangeProviderType.RDO))
            {
                foreach (var profile in exchangeProvider.Profiles)
                {
                    profiles.Add(profile);
                }
            }
             return profiles;
        }


        /// <summary>
        /// Builds the requested fields from the dictionary columns and appends Keywords last
        /// through the collection initializer. The columns themselves are passed back through the
        /// out parameter. If the dictionary already holds Keywords, it appears in the list twice.
        /// </summary>
        private static List<ExchangeField> GetProperties(ExchangeProviderType exchangeProviderType, ExchangeSourceType exchangeSourceType,out SourceProviderColumnCollection columns)
        {
            columns = DataDictionaryContainer.Instance.GetColumnsByType(exchangeProviderType, exchangeSourceType);
            return new List<ExchangeField>(columns.ToExchangeFieldArray()) { 
                ExchangeField.Keywords
            };
        }
    }
}
