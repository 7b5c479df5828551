/*
 * Represents one merged contact: its own fields plus the original contacts it was built from, each
 * of which exposes a source contact. Columns come from the owning StorageMergedContactCollection,
 * so a contact must be attached through SetParent before column-based work succeeds. Lookups by
 * item type, optionally narrowed by a key field, return the first matching original contact.
 * ToPortalContract combines the merged fields with unique ids taken from the ActiveDirectory and
 * Mcr originals, may drop the contact entirely, and resolves a manager name by searching every
 * merged contact of the container for a matching id.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using Newtonsoft.Json;
using welvitec.ECOPlatform.Core.Communication.Contracts.Portal;
using welvitec.Core.Diagnostics;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
    public sealed class StorageMergedContact : StorageContact
    {
        private StorageOriginalContactCollection _originalContacts;
        private StorageMergedContactCollection _parent;
        /// <summary>
        /// Set only by the constructor and carried over unchanged by Clone.
        /// </summary>
        [JsonIgnore]
        private readonly string _primaryKey;

        [JsonConstructor]
        internal StorageMergedContact(StorageFieldCollection fields, StorageOriginalContactCollection originalContacts, string primaryKey)
            : base(fields)
        {
            // Going through the property setter also makes the original contacts point back at
            // this contact.
            OriginalContacts = originalContacts;
            _primaryKey = primaryKey;
        }

        public override string ToString()
        {
            return base.ToString() + "; Count source contacts: " + OriginalContacts.Count + ".";
        }

        protected override void Dispose(bool disposing)
        {
            // Original contacts are disposed only on explicit disposal; the base class then runs
            // its own disposal.
            if (disposing)
                OriginalContacts.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets the columns.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">GetParent</exception>
        [JsonIgnore]
        internal override StorageColumnCollection Columns
        {
            // This delegates to the owning collection, so a contact without a parent, such as a
            // fresh clone, throws here.
            get { return Parent.Columns; }
        }

        internal override ISortingParent GetParent()
        {
            return Parent;
        }

        protected override StorageContact CloneInstance()
        {
            return Clone();
        }

        [JsonProperty(ItemConverterType = typeof(JsonToStorageConverter<StorageOriginalContactCollection, StorageOriginalContact>))]
        public StorageOriginalContactCollection OriginalContacts
        {
            get { return _originalContacts; }
            private set
            {
                // A null argument becomes an empty collection, so Count, ToString and the lookups
                // below never see null.
                _originalContacts = value == null ? new StorageOriginalContactCollection() : value;
                _originalContacts.SetParent(this);
            }
        }

        [JsonIgnore]
        internal StorageMergedContactCollection Parent
        {
            get
            {
                if (_parent == null)
                    throw new ArgumentNullException("GetParent", "Class: " + GetType().FullName);
                return _parent;
            }
            private set
            {
                if (value == null)
                    throw new ArgumentNullException("SetParent", "Class: " + GetType().FullName);
                _parent = value;
            }
        }

        internal string PrimaryKey
        {
            get { return _primaryKey; }
        }

        /// <summary>
        /// Gets the original contact.
        /// </summary>
        /// <param name="originalContactType">Type of the original contact.</param>
        public StorageOriginalContact GetOriginalContact(DataDictionaryItemType originalContactType)
        {
            // Returns the first original of the requested type, or null; later originals of the
            // same type are reachable only through the key-based overloads.
            return OriginalContacts.FirstOrDefault(item => item.StorageType == originalContactType);
        }
        public StorageOriginalContact GetOriginalContact(DataDictionaryItemType originalContactType, long keyColumnIndex, string keyFieldValue, bool ignoreCase = false)
        {
            // Both the type and the key field must match; string.Compare with ignoreCase decides
            // equality, and the first match in collection order wins.
            return OriginalContacts.FirstOrDefault(item => item.StorageType == originalContactType && string.Compare(item.GetSourceFieldValue(keyColumnIndex), keyFieldValue, ignoreCase) == 0);
        }
        public StorageOriginalContact GetOriginalContact(DataDictionaryItemType originalContactType, string keyColumnName, string keyFieldValue, bool ignoreCase = false)
        {
            return OriginalContacts.FirstOrDefault(item => item.StorageType == originalContactType && string.Compare(item.GetSourceFieldValue(keyColumnName), keyFieldValue, ignoreCase) == 0);
        }
        public StorageOriginalContact GetOriginalContact(DataDictionaryItemType originalContactType, StorageColumn keyColumn, string keyFieldValue, bool ignoreCase = false)
        {
            return OriginalContacts.FirstOrDefault(item => item.StorageType == originalContactType && string.Compare(item.GetSourceFieldValue(keyColumn), keyFieldValue, ignoreCase) == 0);
        }

        /// <summary>
        /// Gets the source contact.
        /// </summary>
        /// <param name="originalContactType">Type of the original contact.</param>
        public StorageSourceContact GetSourceContact(DataDictionaryItemType originalContactType)
        {
            var c = GetOriginalContact(originalContactType);
            // The GetSourceContact overloads forward to GetOriginalContact without ignoreCase, so
            // their key match is case-sensitive, and they return null when no original matches.
            return c == null ? null : c.SourceContact;
        }
        public StorageSourceContact GetSourceContact(DataDictionaryItemType originalContactType, long keyColumnIndex, string keyFieldValue)
        {
            var c = GetOriginalContact(originalContactType, keyColumnIndex, keyFieldValue);
            return c == null ? null : c.SourceContact;
        }
        public StorageSourceContact GetSourceContact(DataDictionaryItemType originalContactType, string keyColumnName, string keyFieldValue)
        {
            var c = GetOriginalContact(originalContactType, keyColumnName, keyFieldValue);
            return c == null ? null : c.SourceContact;
        }
        public StorageSourceContact GetSourceContact(DataDictionaryItemType originalContactType, StorageColumn keyColumn, string keyFieldValue)
        {
            var c = GetOriginalContact(originalContactType, keyColumn, keyFieldValue);
            return c == null ? null : c.SourceContact;
        }

        internal void Replace(StorageMergedContact newContact)
        {
            // This contact is updated in place rather than swapped for newContact, so it keeps its
            // own parent link.
            Fields.Replace(newContact.Fields);
            OriginalContacts.Replace(newContact.OriginalContacts);
        }

        internal void SetParent(StorageMergedContactCollection parent)
        {
            Parent = parent;
        }

        public StorageMergedContact Clone()
        {
            // The clone gets cloned fields and originals and the same primary key, but no parent,
            // so Columns and GetParent throw until SetParent is called.
            return new StorageMergedContact(Fields.Clone(), OriginalContacts.Clone(), PrimaryKey);
        }

        public MergedContact ToMergedContract()
        {
            return new MergedContact(Fields.ToContract(), OriginalContacts.ToContract());
        }

        public PortalContact ToPortalContract()
        {
            // Works on fresh contract objects from Fields.ToContract, so the manager name written
            // below does not alter the stored fields.
            var fields = new List<DataDictionaryField>(Fields.ToContract());
            string uid = string.Empty;
            string ssu = string.Empty;
            string manager = string.Empty;
            // Column positions are read from the container's merged-contacts item; IndexOf gives
            // null for a missing column, and every use below checks for null before casting to
            // long.
            var ads = DataDictionaryContainer.Instance.GetMergedContactsItem(false);
            var uniqueIdIndex = ads.Columns.IndexOf("uniqueID");
            var managerSsuIdIndex = ads.Columns.IndexOf("SSU_ManagerSsuId");
            var firstNameIndex = ads.Columns.IndexOf("firstName");
            var lastNameIndex = ads.Columns.IndexOf("lastName");

            // With no originals at all, only a warning is written and the contact is still
            // returned, with an empty uid and ssu.
            if (OriginalContacts.Count <= 0)
            {
                Tracer.TraceMessage("No original contacts found", EntryType.Warning);
            }
            else
            {
                var source = OriginalContacts.FirstOrDefault(x => x.StorageType == DataDictionaryItemType.ActiveDirectory);
                if (source == null)
                {
                    Tracer.TraceMessage("Portal contact doesn't contain AD original contact", EntryType.Warning);
                }
                else
                {
                    // uid comes from the trimmed uniqueID field of the first ActiveDirectory
                    // original's source contact; if that column or field is missing it stays
                    // empty.
                    if (uniqueIdIndex == null || !source.SourceContact.Fields.ContainsKey((long)uniqueIdIndex))
                        Tracer.TraceMessage("AD source contact of Portal contact doesn't contain UniqueID field", EntryType.Warning);
                    else
                        uid = source.SourceContact.Fields[(long)uniqueIdIndex].Value.Trim();
                }

                var manc = OriginalContacts.FirstOrDefault(x => x.StorageType == DataDictionaryItemType.Mcr);

                if (manc == null)
                {
                    Tracer.TraceMessage("[" + DisplayName + "] portal contact doesn't contain MCR original contact", EntryType.Warning);
                }
                else
                {
                    // ssu is filled the same way from the uniqueID field of the first Mcr
                    // original.
                    if (uniqueIdIndex == null || !manc.SourceContact.Fields.ContainsKey((long)uniqueIdIndex))
                        Tracer.TraceMessage("MCR source contact of Portal contact doesn't contain UniqueID field", EntryType.Warning);
                    else
                        ssu = manc.SourceContact.Fields[(long)uniqueIdIndex].Value.Trim();
                }

                // if both are null exclude this Portal contact
                if (source == null && manc == null)
                {
                    Tracer.TraceMessage("AD or/and MCR source contact is empty", EntryType.Warning);
                    return null;
                }

                // A contact that has an ActiveDirectory original is also dropped when HideInPortal
                // returns true; a contact with only an Mcr original is never checked.
                if (source != null && HideInPortal(source))
                    return null;
            }

            // Manager resolution runs whenever the merged fields hold a SSU_ManagerSsuId field,
            // whatever the branch above found.
            if (managerSsuIdIndex != null && Fields.ContainsKey((long)managerSsuIdIndex))
            {
                var managerSsuId = Fields[(long)managerSsuIdIndex].Value.Trim();
                // When the trimmed id is empty, or no contact matches it, only a warning is traced
                // and the contact is returned without a manager.
                if (!string.IsNullOrEmpty(managerSsuId))
                {
                    // Scans every merged contact in the container for one whose first
                    // ActiveDirectory original has a uniqueID field equal to the trimmed manager
                    // id, ignoring case under the invariant culture; the candidate's own value is
                    // compared untrimmed, and the search is linear on each call.
                    StorageMergedContact managerAds = ads.Contacts.FirstOrDefault(c =>
                                                                                     {
                                                                                         if (uniqueIdIndex != null)
                                                                                             if (c.OriginalContacts.FirstOrDefault(x => x.StorageType == DataDictionaryItemType.ActiveDirectory) != null)
                                                                                                 if (
                                                                                                     c.OriginalContacts.FirstOrDefault(x => x.StorageType == DataDictionaryItemType.ActiveDirectory)
                                                                                                         .SourceContact.Fields.ContainsKey((long)uniqueIdIndex))
                                                                                                     return c.OriginalContacts.FirstOrDefault(x => x.StorageType == DataDictionaryItemType.ActiveDirectory)
                                                                                                         .SourceContact.Fields[(long)uniqueIdIndex].Value.Equals(managerSsuId, StringComparison.InvariantCultureIgnoreCase);
                                                                                         return false;
                                                                                     });
                    if (managerAds != null)
                    {
                        string managerName = string.Empty;
                        // The name is the first name, then a space and the last name when present:
                        // first X and last Y give "X Y", and a missing first name gives " Y".
                        if (firstNameIndex != null && managerAds.Fields.ContainsKey((long)firstNameIndex))
                            managerName = managerAds.Fields[(long)firstNameIndex].Value;
                        if (lastNameIndex != null && managerAds.Fields.ContainsKey((long)lastNameIndex))
                            managerName += " " + managerAds.Fields[(long)lastNameIndex].Value;


                        manager = managerName;
                        // The manager name is written into the field with index -2 of the copied
                        // list, updating it if present and appending it otherwise; the same name
                        // is also passed as the manager argument.
                        var field = fields.FirstOrDefault(item => item.Index == -2);
                        if (field != null)
                            field.Value = managerName;
                        else
                            fields.Add(new DataDictionaryField(-2, managerName));
                    }
                    else
                        Tracer.TraceMessage("Contact with unique id = " + managerSsuId + " not found", EntryType.Warning);
                }
                else
                    Tracer.TraceMessage("Manager ssu id index not found", EntryType.Warning);
            }

            var f = fields.ToArray();
            // uid, manager and ssu stay empty strings when they could not be resolved.
            return new PortalContact(f, uid, manager, ssu);
        }

        /// <summary>
        /// Determines whether [has to be hide in portal] [the specified field value].
        /// </summary>
        /// <param name="adOriginalContact">Ad Original Contact</param>
        /// <returns>
        ///   <c>true</c> if [has to be hide in portal] [the specified field value]; otherwise, <c>false</c>.
        /// </returns>
        private bool HideInPortal(StorageOriginalContact adOriginalContact)
        {
            // Column indexes come from the source contact's own columns, so each rule below
            // applies only when its column exists there.
            var msExchAddressBookFlags = adOriginalContact.SourceContact.Columns.IndexOf("msExchAddressBookFlags");
            var msExchHideFromAddressLists = adOriginalContact.SourceContact.Columns.IndexOf("msExchHideFromAddressLists");
            var email1 = adOriginalContact.SourceContact.Columns.IndexOf("email1");
            // If an email1 column exists, a missing or empty email1 field hides the contact.
            if (email1 != null)
            {
                if (adOriginalContact.SourceContact.Fields.ContainsKey((long)email1))
                {
                    var email1Value = adOriginalContact.SourceContact.Fields[(long)email1].Value;
                    if (string.IsNullOrEmpty(email1Value))
                        return true;
                }
                else
                {
                    return true;
                }
            }

            if (msExchAddressBookFlags != null)
            {
                if (adOriginalContact.SourceContact.Fields.ContainsKey((long)msExchAddressBookFlags))
                {
                    var msExchAddressBookFlagsValue = adOriginalContact.SourceContact.Fields[(long)msExchAddressBookFlags].Value;
                    long value;
                    // A value that fails to parse leaves 0, so only a flags value of exactly 1
                    // hides the contact.
                    long.TryParse(msExchAddressBookFlagsValue, out value);
                    if (value == 1)
                        return true;
                }
            }
            if (msExchHideFromAddressLists != null)
            {
                if (adOriginalContact.SourceContact.Fields.ContainsKey((long)msExchHideFromAddressLists))
                {
                    var msExchHideFromAddressListsValue = adOriginalContact.SourceContact.Fields[(long)msExchHideFromAddressLists].Value;
                    bool value;
                    // bool.TryParse accepts "true" in any letter case; anything that fails to
                    // parse counts as false and does not hide the contact.
                    bool.TryParse(msExchHideFromAddressListsValue, out value);
                    if (value)
                        return true;
                }
            }
            // The contact stays visible when no rule fired, including when none of the three
            // columns exists.
            return false;
        }
    }
}
