/*
 * Exposes the rows of a Redemption MAPI table as a non-generic enumerable for use with foreach.
 * The list only stores a table and a filter, and each GetEnumerator call builds a new enumerator
 * over those same two objects. MoveNext asks the filter for the first match, then for each next
 * match. Current reads the row the table returns into a RedemptionRow keyed by column, with binary
 * values turned into hex strings.
 */
using System;
using System.Collections;
using Redemption;
using welvitec.Core;
using welvitec.Core.Common;

namespace welvitec.Core.Redemption
{
    public class RedemptionRowList : Disposable, IRedemptionRowList, IRedemptionObjectCustomDispose
    {
        #region Attribute

        private MAPITable _mapiTable;
        private ITableFilter _tableFilter;

        #endregion Attribute

        #region Construct

        internal RedemptionRowList(MAPITable mapiTable, ITableFilter tableFilter)
        {
            InitRowList(mapiTable, tableFilter);
        }

        #endregion Construct

        #region Properties

        private bool _isCustomDispose;
        public bool IsCustomDispose
        {
            get { return _isCustomDispose; }
            set { _isCustomDispose = value; }
        }

        #endregion Properties

        #region Methods

        public void DisposeContent(bool disposing) {}

        public IEnumerator GetEnumerator()
        {
            RaiseObjectDisposedExceptionIfNecessary();

            // Enumerators from one list get references to the same table and filter objects, not
            // copies of them.
            return new RedemptionRowEnumerator(_mapiTable, _tableFilter);
        }

        private void InitRowList(MAPITable mapiTable, ITableFilter tableFilter)
        {
            RaiseObjectDisposedExceptionIfNecessary();

            _mapiTable = mapiTable;
            _tableFilter = tableFilter;
        }

        #endregion Methods

        #region Internal Class

        private sealed class RedemptionRowEnumerator : IEnumerator
        {
            private MAPITable _mapiTable;
            private ITableFilter _tableFilter;
            /// <summary>
            /// Decides whether the next MoveNext calls FindFirst or FindNext; Reset sets it back so
            /// enumeration starts again from the first match.
            /// </summary>
            private bool _isGetFirstRow = true;

            internal RedemptionRowEnumerator(MAPITable mapiTable, ITableFilter tableFilter)
            {
                _mapiTable = mapiTable;
                _tableFilter = tableFilter;
                Reset();
            }

            public object Current
            {
                get {
                    // Get the current row's data
                    RedemptionRow rowData = new RedemptionRow();
                    // The row is rebuilt on every read of Current, with a fresh GetRow call each
                    // time rather than a cached value.
                    dynamic rowSet = _mapiTable.GetRow();

                    for (int index = 0; index < rowSet.Length; index++) {
                        dynamic data;
                        // A Columns entry that is not an int gives null here, so its value is
                        // added unchanged.
                        int? columnTag = _mapiTable.Columns[index] as int?;
                        // The low 16 bits of a MAPI property tag hold its type, so masking with
                        // 0xFFFF leaves only the type code to compare with PT_BINARY.
                        if (columnTag.HasValue && (columnTag.Value & 0xFFFF) == (int)RDOPropType.PT_BINARY)
                        {
                            data = Utils.ArrayToHexString(rowSet[index]);
                        }
                        else
                        {
                            data = rowSet[index];
                        }
                        rowData.Add(_mapiTable.Columns[index], data);
                    }
                    return rowData;
                }
            }

            public bool MoveNext()
            {
                if (_isGetFirstRow)
                {
                    _isGetFirstRow = false;
                    // A false result from FindFirst or FindNext ends the foreach, so a filter with
                    // no matching row yields an empty enumeration.
                    return _tableFilter.FindFirst(true);
                }
                return _tableFilter.FindNext(true);
            }

            public void Reset()
            {
                _isGetFirstRow = true;
            }
        }
        #endregion Internal Class
    }
}
