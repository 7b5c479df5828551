using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using welvitec.ECOPlatform.DataDictionary.StorageData;

namespace welvitec.ECOPlatform.DataDictionary.ContactSource
{
    /// <summary>
    /// A contact as a source gives it, before it is mapped onto the columns of a storage item.
    /// </summary>
    public class SourceProviderContact
    {
        public SourceProviderContact(IEnumerable<SourceProviderProperty> properties)
        {
            Properties = new List<SourceProviderProperty>(properties);
        }

        public IReadOnlyList<SourceProviderProperty> Properties { get; private set; }

        /// <summary>
        /// First name, last name and e-mail, or else the first value there is; for logs.
        /// </summary>
        public string DisplayName
        {
            get
            {
                string[] names = new[] { "firstName", "lastName", "email1" }
                    .Select(name => Properties.FirstOrDefault(property => string.Equals(property.ID, name, StringComparison.OrdinalIgnoreCase)))
                    .Where(property => property != null && !string.IsNullOrEmpty(Convert.ToString(property.Value)))
                    .Select(property => Convert.ToString(property.Value)).ToArray();
                if (names.Length > 0)
                    return string.Join(" ", names);
                return Properties.Select(property => Convert.ToString(property.Value)).FirstOrDefault(value => !string.IsNullOrEmpty(value)) ?? string.Empty;
            }
        }

        /// <summary>
        /// The value of the BlackBerry service name field (eData.BlackberryContactServiceNameField).
        /// </summary>
        public string BlackberryServiceName
        {
            get
            {
                SourceProviderProperty property = Properties.FirstOrDefault(item => string.Equals(item.ID,
                    DataDictionaryContainer.eData.BlackberryContactServiceNameField, StringComparison.OrdinalIgnoreCase));
                return property == null ? null : Convert.ToString(property.Value);
            }
        }

        /// <summary>
        /// Maps each value onto the storage column of its dictionary column: by MAPI tag, else by
        /// field name, Exchange property id or OLE attribute. Empty values, unknown columns and a
        /// second value for one column are left out.
        /// </summary>
        public StorageSourceContact ToStorageSourceContact(StorageColumnCollection storageColumns, SourceProviderColumnCollection providerColumns)
        {
            var fields = new Dictionary<long, StorageField>();
            foreach (SourceProviderProperty property in Properties)
            {
                SourceProviderColumn column = FindColumn(property, providerColumns);
                if (column == null)
                    continue;
                StorageColumn storageColumn = storageColumns[column.FieldName];
                string value = ToText(property.Value);
                if (storageColumn == null || string.IsNullOrEmpty(value) || fields.ContainsKey(storageColumn.Index))
                    continue;
                fields.Add(storageColumn.Index, new StorageField(storageColumn.Index, value));
            }

            return new StorageSourceContact(new StorageFieldCollection(fields.Values));
        }

        private static SourceProviderColumn FindColumn(SourceProviderProperty property, SourceProviderColumnCollection columns)
        {
            if (property.TagNum.HasValue)
            {
                SourceProviderColumn tagged = columns.FirstOrDefault(column => column.ExchangeId == property.TagNum.Value);
                if (tagged != null)
                    return tagged;
            }

            return columns.FirstOrDefault(column => IsNamed(column.FieldName, property.ID))
                   ?? columns.FirstOrDefault(column => IsNamed(column.ExchangePropID, property.ID))
                   ?? columns.FirstOrDefault(column => IsNamed(column.OleAttr, property.ID));
        }

        private static bool IsNamed(string name, string id)
        {
            return !string.IsNullOrEmpty(name) && string.Equals(name, id, StringComparison.OrdinalIgnoreCase);
        }

        private static string ToText(object value)
        {
            if (value == null)
                return null;
            if (value is Array && !(value is string))
                return string.Join(Environment.NewLine, ((IEnumerable)value).Cast<object>());
            return value.ToString();
        }
    }
}
