/*
 * Turns Active Directory user objects into contact property lists, one property per configured
 * column, for full loads, lookups by unique ID, incremental loads since a UTC time and live change
 * notifications. The load paths fetch items from the configured trusted domains and pass each item
 * to GetContactProperties. That method splits each column's attribute spec at ':' into a name and
 * an optional key, and ParseAdAttrValue flattens the raw value to text. When one item fails to
 * convert in a load or a notification, the item is traced as a warning and skipped, so the rest of
 * the batch still loads. StartNotify and StopNotify subscribe and unsubscribe NotifyItems per
 * domain, and NotifyItems raises SourceContactsChanged. A nested resolver rewrites ODN-form
 * addresses in finished contact lists to SMTP addresses using one bulk lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data.OleDb;
using System.Data;

using welvitec.Core;
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;

using welvitec.ECOPlatform.Core.ActiveDirectory.Notify;
using welvitec.ECOPlatform.Core.ActiveDirectory;

using welvitec.ECOPlatform.ExchangeProvider;



namespace welvitec.ECOPlatform.DataDictionary.ContactSource
{
	public class ActiveDirectorySourceProvider : ContactSourceProviderBase, IIncrementallyUpdatable, INotifySourceContactsChanged
	{
        /// <summary>
        /// Splitting on each character of Environment.NewLine with RemoveEmptyEntries undoes the
        /// newline joins made by ParseAdAttrValue; with "\r\n" the empty piece between '\r' and
        /// '\n' is dropped.
        /// </summary>
        private static readonly char[] NewlineSplitter = Environment.NewLine.ToCharArray();
        /// <summary>
        /// The caller chooses this value, and every fetcher this provider creates uses it; the
        /// notifier is built from the configured setting instead.
        /// </summary>
        private bool _useRecursiveADDomain;

        #region Notify Properties

        /// <summary>
        /// Created once in the constructor and shared by incremental loading and the per-domain
        /// subscriptions, so StopNotify removes handlers from the same object that StartNotify
        /// added them to.
        /// </summary>
        private ActiveDirectoryNotify _adNotify;

        #endregion Notify Properties

        #region Constructors

        internal ActiveDirectorySourceProvider(Action<int> setCompletion, int minCompletion, int maxCompletion, bool useRecursiveADDomain, string[] specificColumns = null)
			: base(DataDictionaryContainer.eData.ActiveDirectorySourceName, ContactSourceProviderType.ActiveDirectory, setCompletion, minCompletion, maxCompletion, specificColumns)
		{
            _useRecursiveADDomain = useRecursiveADDomain;
            // The notifier gets the distinct attribute names with any ':key' suffix dropped, the
            // same names the full load requests; columns 'proxyAddresses:smtp' and
            // 'proxyAddresses:[0]' give the single name 'proxyAddresses'.
            _adNotify = new ActiveDirectoryNotify(
                Columns.Select(x => x.ActiveDirectoryAttr.Split(':')[0]).Distinct().ToArray(),
                DataDictionaryContainer.eData.ActiveDirectoryUseRecursiveADDomain);
		}

		#endregion Constructors

		#region IIncrementallyUpdatable

        /// <summary>
        /// Converts each change the notifier reports since the given UTC time for the trusted
        /// domains, and keeps its action type. Any other failure, such as the notifier throwing, is
        /// wrapped in a new exception naming the source. The list is fully built before it is
        /// returned.
        /// </summary>
        public IEnumerable<ChangedSourceContact> LoadContacts(DateTime dateTimeUtc)
		{
            Tracer.TraceMessage("ActiveDirectory Incrementally LoadContacts by datetime (UTC) = [{0}] started.", dateTimeUtc);
			try
			{
                string[] domains = DataDictionaryContainer.eData.TrustedActiveDirectoryDomains;
                var changedContacts = new List<ChangedSourceContact>();

                IEnumerable<ChangedItem> items = _adNotify.LoadContacts(dateTimeUtc, domains);
                foreach (var item in items)
                {
                    // ThreadAbortException is rethrown before the general catch so an abort is
                    // never swallowed; any other error only drops this item.
                    try
                    {
                        var props = GetContactProperties(item.Item);
                        var contact = new SourceProviderContact(props);
                        changedContacts.Add(new ChangedSourceContact(contact, item.ActionType));
                    }
                    catch (System.Threading.ThreadAbortException) { throw; }
                    catch (Exception ex)
                    {
                        Tracer.TraceException(new Exception(
                            "Can't retreive properties of " + DisplaySourceName + " contact",
                            ex), EntryType.Warning);
                    }
                }
                
                return changedContacts;
			}
            catch (System.Threading.ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new Exception("Can't retreive " + DisplaySourceName + " or its contacts", ex);
            }
            finally
            {
                // Runs even when the method throws, so every start trace has a matching finish
                // trace.
                Tracer.TraceMessage("ActiveDirectory Incrementally LoadContacts by datetime (UTC) = [{0}] finished.", dateTimeUtc);
            }
		}

		#endregion IIncrementallyUpdatable

		#region SourceProviderBase Members

		protected override IEnumerable<SourceProviderColumn> LoadColumns()
		{
			try
			{
                // Columns come from the shared container for the Active Directory type; a failure
                // is wrapped with the source's display name.
                return DataDictionaryContainer.Instance.GetColumnsByType(ContactSourceProviderType.ActiveDirectory);
			}
            catch (System.Threading.ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new Exception("Can't retreive columns of " + DisplaySourceName, ex);
            }
            
		}
        /// <summary>
        /// Full load: fetches all user objects from the trusted domains with the attribute names of
        /// all columns, and converts each object to a property list.
        /// </summary>
        protected override IEnumerable<SourceProviderContact> LoadContacts()
        {
            Tracer.TraceMessage(string.Format("ActiveDirectory Load all contacts started."), EntryType.Information);
			try
			{
			    var contacts = new List<List<SourceProviderProperty>>();
                // Distinct, because several columns may read one attribute with different keys.
                string[] propNames = Columns.Select(x => x.ActiveDirectoryAttr.Split(':')[0]).Distinct().ToArray();
                string[] domains = DataDictionaryContainer.eData.TrustedActiveDirectoryDomains;

                // A null domain list is only shown as empty in this trace; it is still passed to
                // the fetcher as null.
                Tracer.TraceMessage("=== domains=[" + String.Join(",", domains ?? new string[0]) + "]",
                                    EntryType.Information);
                Tracer.TraceMessage("=== useRecursiveADDomain=[" + _useRecursiveADDomain + "]",
                                    EntryType.Information);
                Tracer.TraceMessage("=== propNames=[" + String.Join(",", propNames) + "]",
                                    EntryType.Information);

				var ouLoader = new ActiveDirectoryFetcher(ObjectClass.User, domains, _useRecursiveADDomain);
				// Set on every fetcher that reads items in this class, for full loads and
				// unique-ID lookups alike.
				ouLoader.IncludeSystemObjects = true;

			    var items = ouLoader.FetchItems(propNames, string.Empty);
				foreach (var item in items)
				{
                    try
                    {
                        contacts.Add(GetContactProperties(item));
                    }
                    catch (System.Threading.ThreadAbortException) { throw; }
                    catch (Exception ex)
                    {
                        Tracer.TraceException(new Exception(
                            "Can't retreive properties of " + DisplaySourceName + " contact",
                            ex), EntryType.Warning);
                    }
				}
                // The count is of fetched items, so it includes any item that was skipped after a
                // conversion error.
                Tracer.TraceMessage(
                    DisplaySourceName + " was loaded and contains " + items.Count() + " contacts"
                    , EntryType.Information);
                // The Select is lazy over the finished list, so SourceProviderContact objects are
                // created when the caller enumerates the result, after this try and its finally
                // trace have run.
                return contacts.Select(props => new SourceProviderContact(props));
			}
            catch (System.Threading.ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new Exception("Can't retreive " + DisplaySourceName + " or its contacts", ex);
            }
            finally
            {
                Tracer.TraceMessage(string.Format("ActiveDirectory Load all contacts finished."), EntryType.Information);
            }
        
        }

        #region Obsolete code

        /// <summary>
        /// Reports -1 instead of querying the directory for a count.
        /// </summary>
        protected override int GetContactsCount()
        {
            return -1;
        }

        #endregion Obsolete code

        /// <summary>
        /// Finds one user by building an equality filter 'attr=value' from the attribute of the
        /// column whose FieldName is 'uniqueID' and the escaped ID. Returns the first match
        /// converted to a contact, or null when nothing matches. A conversion error is not skipped
        /// here but wrapped with the ID in the message.
        /// </summary>
        internal override SourceProviderContact GetContactByUID(string uniqueID, IDictionary<string, string> restrictions = null)
        {
            // Called outside the try, so a disposed-object exception reaches the caller unwrapped.
            base.RaiseObjectDisposedExceptionIfNecessary();

			try
			{
                SourceProviderContact contact = null;

                // With no 'uniqueID' column this is null, and building the filter throws; the
                // catch wraps that error with the ID.
                SourceProviderColumn uidColumn = Columns.FirstOrDefault(c => c.FieldName == "uniqueID");
                string[] domains = DataDictionaryContainer.eData.TrustedActiveDirectoryDomains;
                var ouLoader = new ActiveDirectoryFetcher(ObjectClass.User, domains, _useRecursiveADDomain);
                // Escaping makes the ID match literally: 'a*(b)' becomes 'a\2a\28b\29', so '*' is
                // not a wildcard and ')' cannot close the filter.
                ouLoader.CustomFilter = uidColumn.ActiveDirectoryAttr + "=" + EscapeLdapFilterValue(uniqueID);
                ouLoader.IncludeSystemObjects = true;
                
                IEnumerable<ActiveDirectoryItem> items = ouLoader.FetchItems(Columns.Select(x => x.ActiveDirectoryAttr.Split(':')[0]).Distinct().ToArray(), null);
                ActiveDirectoryItem item = items.FirstOrDefault();
                if (item != null)
                {
                    contact = new SourceProviderContact(GetContactProperties(item));
                }

                return contact;
            }
            catch (System.Threading.ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new Exception("Can't retreive properties of " + DisplaySourceName + " contact with [" + uniqueID + "] Unique ID", ex);
            }
	    }

        /// <summary>
        /// Escapes backslash, asterisk, both parentheses and NUL as a backslash plus two hex
        /// digits, and copies every other character unchanged. Each character is handled once, so
        /// the backslashes it adds are never escaped again. Null gives null.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            if (value == null) return null;
            var sb = new System.Text.StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\5c"); break;
                    case '*': sb.Append("\\2a"); break;
                    case '(': sb.Append("\\28"); break;
                    case ')': sb.Append("\\29"); break;
                    case '\0': sb.Append("\\00"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

		#endregion SourceProviderBase Members

        #region Notify

        /// <summary>
        /// Handler given to the notifier for each domain. It converts the changed items the same
        /// way the incremental load does, and it raises SourceContactsChanged once with the whole
        /// batch, even when every item failed and the batch is empty. A null batch raises nothing.
        /// </summary>
        private void NotifyItems(IEnumerable<ChangedItem> items)
        {
            if (items != null)
            {
                var scUpd = new List<ChangedSourceContact>();

                foreach (ChangedItem item in items)
                {
                    try
                    {
                        var props = GetContactProperties(item.Item);
                        var contact = new SourceProviderContact(props);
                        scUpd.Add(new ChangedSourceContact(contact, item.ActionType));
                    }
                    catch (System.Threading.ThreadAbortException) { throw; }
                    catch (Exception ex)
                    {
                        Tracer.TraceException(new Exception(
                            "Can't retreive properties of " + DisplaySourceName + " contact",
                            ex), EntryType.Warning);
                    }
                }
                // Without subscribers, the converted batch is dropped.
                if (SourceContactsChanged != null)
                {
                    SourceContactsChanged(this, new EventArgs<IEnumerable<ChangedSourceContact>>(scUpd));
                }
            }
        }

        /// <summary>
        /// Builds one property per column, in column order, named by FieldName. Only the text
        /// between the first and second ':' is the key, lower-cased here: 'proxyAddresses:SMTP'
        /// gives the name 'proxyAddresses' and the key 'smtp'.
        /// </summary>
        private List<SourceProviderProperty> GetContactProperties(ActiveDirectoryItem item)
        {
            var properties = new List<SourceProviderProperty>();
            foreach (SourceProviderColumn column in Columns)
            {
                string[] adAttrPair = column.ActiveDirectoryAttr.Split(':');
                string adAttrName = adAttrPair[0];
                string adAttrKey = adAttrPair.Length > 1 ? adAttrPair[1].ToLower() : null;

                object value = ParseAdAttrValue(item, adAttrName, adAttrKey);

                properties.Add(new SourceProviderProperty(column.FieldName, value));
            }

            return properties;
        }

        /// <summary>
        /// Flattens one attribute value. A byte array becomes a hex string whatever the key is.
        /// With a key, the value is filtered, and a single value is first wrapped as a one-element
        /// array. Without a key, an array is joined with newlines and a scalar is returned as it
        /// is. Keyed matches are joined with Environment.NewLine, and no match gives an empty
        /// string.
        /// </summary>
        private object ParseAdAttrValue(ActiveDirectoryItem item, string adAttrName, string adAttrKey)
        {
            object adData = item[adAttrName];
            var adDataAsArray = adData as Array;

            // Tested before the key, so a key on a binary attribute is ignored.
            if (adDataAsArray is byte[])
            {
                adData = Utils.ArrayToHexString(adDataAsArray);
            }
            else if (!string.IsNullOrEmpty(adAttrKey))
            {
                if (adDataAsArray == null)
                {
                    adDataAsArray = new object[] {adData};
                }

                var values = new List<string>();
                // A key such as '[1]' picks by position: on {"a","b","c"} it gives "b". An index
                // that does not parse, or one at or past the end, gives an empty string.
                if (adAttrKey.StartsWith("[") && adAttrKey.EndsWith("]"))
                {
                    int index;
                    if (int.TryParse(adAttrKey.Substring(1, adAttrKey.Length - 2), out index)
                        && index < adDataAsArray.Length)
                    {
                        object val = adDataAsArray.GetValue(index);
                        values.Add(val != null ? val.ToString() : string.Empty);
                    }
                }
                else
                {
                    if (adAttrKey.EndsWith("*"))
                    {
                        // With the trailing '*' removed, the key becomes a prefix: 'smtp*' keeps
                        // the parts after the colon from both "SMTP:a@x" and "smtp:b@x", because
                        // the value's prefix is lower-cased before the comparison.
                        adAttrKey = adAttrKey.Remove(adAttrKey.Length - 1);

                        // Each element is cast to string, and a non-string element throws, which
                        // fails the conversion of the whole item.
                        foreach (string val in adDataAsArray)
                        {
                            if (val != null)
                            {
                                string[] pair = val.Split(new[] {':'});
                                // Only values with exactly one colon qualify; "sip:a:b" splits
                                // into three parts and is skipped.
                                if (pair.Length == 2 && pair[0].ToLower().StartsWith(adAttrKey))
                                {
                                    values.Add(pair[1]);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Exact key match: with the key 'smtp', {"SMTP:a@x","X500:c"} gives only
                        // "a@x".
                        foreach (string val in adDataAsArray)
                        {
                            if (val != null)
                            {
                                string[] pair = val.Split(':');
                                if (pair.Length == 2 && pair[0].ToLower() == adAttrKey)
                                {
                                    values.Add(pair[1]);
                                }
                            }
                        }
                    }
                }

                adData = string.Join(Environment.NewLine, values);
            }
            else if (adDataAsArray != null)
            {
                // Elements are joined through their ToString results.
                adData = string.Join(Environment.NewLine, adDataAsArray.Cast<object>());
            }

            return adData;
        }

        /// <summary>
        /// Rewrites ODN-form addresses in a batch of built contact property lists, changing the
        /// lists in place, using one bulk call to the resolver.
        /// </summary>
        public sealed class BatchContactOdnResolver
        {
            private readonly IActiveDirectoryEmailResolver _adResolver;

            public BatchContactOdnResolver(IActiveDirectoryEmailResolver adResolver)
            {
                _adResolver = adResolver;
            }

            /// <summary>
            /// Gathers every candidate value and resolves all of them in a single call. It then
            /// replaces email1–3 whose value is a key in the map, and moves mapped ODN proxy
            /// addresses into the SMTP list. Example: ODN "A\nB" with only A mapped to "a@x", plus
            /// SMTP "s@x", ends as ODN "B" and SMTP "s@x\na@x".
            /// </summary>
            public void UpdateOdnAddresses(IList<List<SourceProviderProperty>> contacts)
            {
                //получим список ODN для ObjectID's
                var odns = GetOdnEmails(contacts);

                //пакетная обработка ODN ID's для получения набора (ODN ID, email SMTP)
                var odnToSmtpEmails = _adResolver.GetInternalEmailslegacyExchangeDN(odns);
                // An empty map leaves every contact untouched.
                if (odnToSmtpEmails.Count == 0)
                {
                    return;
                }

                //обработка каждого контакта
                foreach (var contact in contacts)
                {
                    //обработка e-mail1,2,3: если у нас нет свойства/id, то оставляем как есть даже если у нас есть email-адрес
                    //потому что мы не можем проверить свойствоcontact (к примеру свойство email1 пришло после обработки).
                    string email1 = GetContactProperty(contact, "email1");
                    string email2 = GetContactProperty(contact, "email2");
                    string email3 = GetContactProperty(contact, "email3");

                    // SetContactProperty removes the old entry and appends the new one, so the
                    // replaced property moves to the end of the list.
                    if (email1 != null && odnToSmtpEmails.ContainsKey(email1)) SetContactProperty(contact, "email1", odnToSmtpEmails[email1]);
                    if (email2 != null && odnToSmtpEmails.ContainsKey(email2)) SetContactProperty(contact, "email2", odnToSmtpEmails[email2]);
                    if (email3 != null && odnToSmtpEmails.ContainsKey(email3)) SetContactProperty(contact, "email3", odnToSmtpEmails[email3]);


                    // An absent property reads as "", so the split gives an empty list.
                    var proxyAddressesSMTP = GetContactProperty(contact, "proxyAddressesSMTP").Split(NewlineSplitter, StringSplitOptions.RemoveEmptyEntries).ToList();
                    var proxyAddressesODN = GetContactProperty(contact, "proxyAddressesODN").Split(NewlineSplitter, StringSplitOptions.RemoveEmptyEntries).ToList();

                    var odnReplaceSmtpAddresses = proxyAddressesODN.Where(odnToSmtpEmails.ContainsKey).ToList();
                    // Both proxy properties are rewritten only when at least one address moved;
                    // otherwise their original text stays.
                    if (odnReplaceSmtpAddresses.Any())
                    {
                        proxyAddressesSMTP.AddRange(odnReplaceSmtpAddresses.Select(odn => odnToSmtpEmails[odn]));
                        // The same key test as the Where above, so every moved entry is removed,
                        // duplicates included.
                        proxyAddressesODN.RemoveAll(odnToSmtpEmails.ContainsKey);

                        // Removing both properties and appending them again leaves a single entry
                        // for each, at the end of the contact.
                        contact.RemoveAll(prop => prop.ID == "proxyAddressesSMTP" || prop.ID == "proxyAddressesODN");
                        contact.Add(new SourceProviderProperty("proxyAddressesODN", string.Join(Environment.NewLine, proxyAddressesODN)));
                        contact.Add(new SourceProviderProperty("proxyAddressesSMTP", string.Join(Environment.NewLine, proxyAddressesSMTP)));
                    }

                }
            }

            /// <summary>
            /// Выгрузка контактных ODN имен по всех полям ODN'ов.
            /// </summary>
            private List<string> GetOdnEmails(IList<List<SourceProviderProperty>> contacts)
            {
                //proxyAddressesODN нам логически должен содержить ODN некст хопа,
                //но там и в primary smtp может быть ODN имя.
                //как следствие - все 4 поля нам нужно проверить.
                //может быть так что, например, первый емэйл проверочного пользователя находится в email2
                var odns = contacts
                    .SelectMany(c => (GetContactProperty(c, "proxyAddressesODN") ?? "").Split(NewlineSplitter, StringSplitOptions.RemoveEmptyEntries))
                    .Where(val => !string.IsNullOrEmpty(val)).ToList();

                // Email values that are not valid email addresses are also sent as ODN candidates.
                // The combined list may hold duplicates.
                var smtps = contacts
                    .SelectMany(c => new List<string>
                                         {
                                             GetContactProperty(c, "email1"), 
                                             GetContactProperty(c, "email2"), 
                                             GetContactProperty(c, "email3")
                                         })
                    .Where(val => !string.IsNullOrEmpty(val) && EmailUtils.IsValidEmail(val) == false).ToList();

                odns.AddRange(smtps);
                return odns;
            }

            /// <summary>
            /// The first property with the ID wins. An absent property gives "", while a present
            /// property whose value is not a string gives null.
            /// </summary>
            public string GetContactProperty(IEnumerable<SourceProviderProperty> contact, string name)
            {
                var property = contact.FirstOrDefault(prop => prop.ID == name);
                if (property == null)
                {
                    return "";
                }
                return (property.Value as string);
            }

            private void SetContactProperty(List<SourceProviderProperty> contact, string property, string value)
            {
                // Removing every match first leaves exactly one property with that ID.
                contact.RemoveAll(prop => prop.ID == property);
                contact.Add(new SourceProviderProperty(property, value));
            }
        }

        /// <summary>
        /// Run notification on AD
        /// </summary>
        public void StartNotify()
        {
            // The fetcher is built only to resolve the domains it would search, and NotifyItems is
            // subscribed once for each of those domains.
            string[] domains = DataDictionaryContainer.eData.TrustedActiveDirectoryDomains;
            var ouLoader = new ActiveDirectoryFetcher(ObjectClass.User, domains, _useRecursiveADDomain);

            foreach (string domain in ouLoader.Domains)
            {
                _adNotify.SubscribeItemsChanged(domain, NotifyItems);
            }
        }

        /// <summary>
        /// Stop notification on AD
        /// </summary>
        public void StopNotify()
        {
            string[] domains = DataDictionaryContainer.eData.TrustedActiveDirectoryDomains;
            // Domains are resolved the same way as in StartNotify, so both methods act on the same
            // set while the configuration is unchanged.
            var ouLoader = new ActiveDirectoryFetcher(ObjectClass.User, domains, _useRecursiveADDomain);

            foreach (string domain in ouLoader.Domains)
            {
                _adNotify.UnsubscribeItemsChanged(domain, NotifyItems);
            }
        }

        #endregion Notify

        #region INotifySourceContactsChanged

        /// <summary>
        /// Raised synchronously inside NotifyItems with each converted batch, on the thread that
        /// called NotifyItems.
        /// </summary>
        public event EventHandler<EventArgs<IEnumerable<ChangedSourceContact>>> SourceContactsChanged;

		#endregion INotifySourceContactsChanged
	}
}
