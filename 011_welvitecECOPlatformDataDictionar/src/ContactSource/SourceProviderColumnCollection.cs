using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using welvitec.ECOPlatform.DataDictionary.StorageData;
using welvitec.ECOPlatform.ExchangeProvider.Content;

namespace welvitec.ECOPlatform.DataDictionary.ContactSource
{
    /// <summary>
    /// A read-only list of dictionary columns. The storage shares its cached instance with the
    /// providers, so Dispose leaves it usable.
    /// </summary>
    public sealed class SourceProviderColumnCollection : IReadOnlyList<SourceProviderColumn>, IDisposable
    {
        private readonly List<SourceProviderColumn> _columns;

        public SourceProviderColumnCollection(IEnumerable<SourceProviderColumn> columns)
        {
            _columns = new List<SourceProviderColumn>(columns);
        }

        public int Count
        {
            get { return _columns.Count; }
        }

        public SourceProviderColumn this[int index]
        {
            get { return _columns[index]; }
        }

        public ExchangeField[] ToExchangeFieldArray()
        {
            return _columns.Select(column => column.ToExchangeField()).ToArray();
        }

        /// <summary>
        /// One storage column per field name: its dictionary id as the index, or, for a column
        /// without an id, the next index from FirstCustomStorageColumnIndex on.
        /// </summary>
        public StorageColumnCollection ToStorageColumns()
        {
            long customIndex = DataDictionaryContainer.eData.FirstCustomStorageColumnIndex;
            var storageColumns = new List<StorageColumn>();
            foreach (SourceProviderColumn column in _columns)
            {
                if (storageColumns.Any(item => item.Name == column.FieldName))
                    continue;
                storageColumns.Add(new StorageColumn(column.Id ?? customIndex++, column.FieldName));
            }

            return new StorageColumnCollection(storageColumns);
        }

        public IEnumerator<SourceProviderColumn> GetEnumerator()
        {
            return _columns.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
        }
    }
}
