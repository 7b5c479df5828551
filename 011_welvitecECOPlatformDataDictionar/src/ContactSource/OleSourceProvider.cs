/*
 * Runs one OLE DB query and serves its rows as contacts and its result columns as dictionary
 * columns. The first read of Table fills a DataTable under a lock. LoadColumns, LoadContacts,
 * GetContactsCount and GetContactByUID all reuse that table, so the query runs at most once while
 * it succeeds. Columns are matched to the dictionary entries of ProviderType by field name or OLE
 * attribute, ignoring case. A column with no match keeps its own name. Subclasses can change the
 * column lookup and the value conversion through the two virtual hooks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using welvitec.Core.Diagnostics;
using welvitec.Core.Redemption;
using welvitec.ECOPlatform.DataDictionary.Database;

namespace welvitec.ECOPlatform.DataDictionary.ContactSource
{
    /// <summary>
    /// The rows of a query over an OLE DB connection, read once. Result columns are matched to the
    /// dictionary by field name or OLE attribute.
    /// </summary>
    public abstract class OleSourceProvider : ContactSourceProviderBase
    {
        /// <summary>
        /// The command text for OleDbDataAdapter; it is kept unchanged and run on the first read of
        /// Table.
        /// </summary>
        private readonly string _query;
        /// <summary>
        /// Guards the lazy fill, so that concurrent first reads run the query only once.
        /// </summary>
        private readonly object _tableLockObject = new object();
        /// <summary>
        /// Null until the first successful read of Table; after that, columns, contacts and the
        /// count all come from it.
        /// </summary>
        private DataTable _table;

        protected OleSourceProvider(string sourceName, ContactSourceProviderType providerType, Action<int> setCompletion, int minCompletion,
                                    int maxCompletion, string[] specificColumns, string connectionString, string query)
            : base(sourceName, providerType, setCompletion, minCompletion, maxCompletion, specificColumns)
        {
            ConnectionString = connectionString;
            _query = query;
        }

        protected string ConnectionString { get; private set; }

        private DataTable Table
        {
            get
            {
                lock (_tableLockObject)
                {
                    if (_table == null)
                    {
                        // The table is filled into a local and assigned to _table only after Fill
                        // returns. If the query throws, _table stays null and the next read tries
                        // again.
                        var table = new DataTable();
                        // DataAdapter.Fill opens the closed connection itself and closes it again;
                        // the using blocks then release the connection and the adapter.
                        using (var connection = new OleDbConnection(ConnectionString))
                        using (var adapter = new OleDbDataAdapter(_query, connection))
                            adapter.Fill(table);
                        _table = table;
                    }

                    return _table;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The table is disposed only if it was ever loaded; an unread provider never runs the
            // query.
            if (disposing && _table != null)
                _table.Dispose();
            base.Dispose(disposing);
        }

        protected override IEnumerable<SourceProviderColumn> LoadColumns()
        {
            // These are the dictionary entries for this provider type; every result column is
            // looked up among them.
            SourceProviderColumnCollection dictionary = DataDictionaryContainer.Instance.GetColumnsByType(ProviderType);
            var result = new List<SourceProviderColumn>();
            foreach (DataColumn dataColumn in Table.Columns)
            {
                string name = dataColumn.ColumnName;
                // A result column matches a dictionary entry whose FieldName or OleAttr equals its
                // name, ignoring case. With no match, a column is made with no id, the result name
                // as both field name and OLE attribute, and an unspecified value type.
                SourceProviderColumn column = dictionary.FirstOrDefault(item => string.Equals(item.FieldName, name, StringComparison.OrdinalIgnoreCase) ||
                                                                                string.Equals(item.OleAttr, name, StringComparison.OrdinalIgnoreCase))
                                              ?? new SourceProviderColumn(null, name, ExchangeSourceType.AnyPublicFolder, null, null, null,
                                                                          RDOPropType.PT_UNSPECIFIED, null, name, null);
                // Two result columns can resolve to the same dictionary entry, for example one
                // named after its field and one after its OLE attribute. The first is kept and the
                // later ones are logged as warnings. This comparison is ordinal and
                // case-sensitive.
                SourceProviderColumn sameColumn = result.FirstOrDefault(item => item.FieldName == column.FieldName);
                if (sameColumn != null)
                    Tracer.TraceMessage("Can't add [" + name + "] field to " + DisplaySourceName + " columns because they already contain [" +
                                        sameColumn.FieldName + "<" + sameColumn.OleAttr + ">] field", EntryType.Warning);
                else
                    result.Add(column);
            }

            return result;
        }

        protected override IEnumerable<SourceProviderContact> LoadContacts()
        {
            SourceProviderColumnCollection columns = Columns;
            var contacts = new List<SourceProviderContact>();
            foreach (DataRow row in Table.Rows)
            {
                var properties = new SourceProviderPropertyCollection();
                foreach (DataColumn dataColumn in Table.Columns)
                {
                    string name = dataColumn.ColumnName;
                    // The name is lowercased here because GetSourceColumnByName compares it with
                    // lowercased FieldName and OleAttr values.
                    SourceProviderColumn column = GetSourceColumnByName(name.ToLower());
                    // DBNull becomes null, so the properties never carry DBNull.
                    object value = row[dataColumn] is DBNull ? null : row[dataColumn];
                    // The property ID is the dictionary field name when a column matches, and
                    // otherwise the raw result name. The value passes through
                    // TranslateProperyValue, which by default returns it unchanged.
                    properties.Add(new SourceProviderProperty(column != null ? column.FieldName : name, TranslateProperyValue(name, value)));
                }

                contacts.Add(new SourceProviderContact(properties));
            }

            return contacts;
        }

        /// <summary>
        /// Expects an already lowercased name. Null FieldName and OleAttr values are skipped
        /// instead of being lowercased.
        /// </summary>
        protected virtual SourceProviderColumn GetSourceColumnByName(string lowerName)
        {
            return Columns.FirstOrDefault(item => (item.FieldName != null && item.FieldName.ToLower() == lowerName) ||
                                                  (item.OleAttr != null && item.OleAttr.ToLower() == lowerName));
        }

        protected virtual object TranslateProperyValue(string propName, object value)
        {
            return value;
        }

        protected override int GetContactsCount()
        {
            // Counts the rows without building any contacts, although it still runs the query on
            // first use.
            return Table.Rows.Count;
        }

        internal override SourceProviderContact GetContactByUID(string uniqueID, IDictionary<string, string> restrictions = null)
        {
            // An empty uniqueID skips the id test, and null restrictions skip the restriction
            // test. For example, an empty id with restrictions {city: Berlin} returns the first
            // contact whose city property reads "Berlin", or null if none does.
            return Contacts.FirstOrDefault(contact => (string.IsNullOrEmpty(uniqueID) || HasValue(contact, "uniqueID", uniqueID)) &&
                                                      (restrictions == null || restrictions.All(item => HasValue(contact, item.Key, item.Value))));
        }

        private static bool HasValue(SourceProviderContact contact, string fieldName, string value)
        {
            // Field names are compared ignoring case, but values are compared as strings, ordinal
            // and case-sensitive. Convert.ToString turns a null value into an empty string, so it
            // matches "".
            return contact.Properties.Any(property => string.Equals(property.ID, fieldName, StringComparison.OrdinalIgnoreCase) &&
                                                      Convert.ToString(property.Value) == value);
        }
    }
}
