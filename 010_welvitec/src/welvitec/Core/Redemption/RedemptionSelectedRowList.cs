/*
 * Wraps a dynamically typed SQL result cursor and exposes it as an enumerable of rows. Enumeration
 * does not copy rows. Each step moves the shared cursor, and Current returns the list itself, so
 * callers read the row under the cursor through GetFieldValueOrDefault. MoveFirst, MoveNext, BOF,
 * EOF and the field reads all forward to the one cursor object stored at construction.
 */
using System;
using System.Collections;
using welvitec.Core;
using welvitec.Core.Diagnostics;

namespace welvitec.Core.Redemption
{
    
    public class RedemptionSelectedRowList : Disposable, IRedemptionSelectedRowList
    {
        private dynamic _sqlResult;
        private bool _isCustomDispose;
        
        internal RedemptionSelectedRowList(dynamic sqlResult)
        {
            InitRowList(sqlResult);
        }
        
        public bool IsCustomDispose
        {
            get
            {
                return _isCustomDispose;
            }
            set
            {
                _isCustomDispose = value;
            }
        }
        
        public void DisposeContent(bool disposing)
        {
        }
        
        /// <summary>
        /// Every enumerator returned here moves the same cursor, so two enumerations running at
        /// once move each other's position. Throws if the list is already disposed.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            RaiseObjectDisposedExceptionIfNecessary();
            return new RedemptionSelectedRowEnumerator(this);
        }
        
        public void MoveFirst()
        {
            _sqlResult.MoveFirst();
        }
        
        public void MoveNext()
        {
            _sqlResult.MoveNext();
        }
        
        public bool BOF
        {
            get
            {
                return _sqlResult.BOF;
            }
        }
        
        public bool EOF
        {
            get
            {
                return _sqlResult.EOF;
            }
        }
        
        /// <summary>
        /// Any failure while reading the field, such as an unknown field name, is traced as an
        /// error and yields defaultValue instead of propagating.
        /// </summary>
        public object GetFieldValueOrDefault(dynamic fieldName, object defaultValue)
        {
            object tmpValue = defaultValue;
            
            try
            {
                tmpValue = _sqlResult.Fields(fieldName).Value;
            }
            catch (Exception ex)
            {
                Tracer.TraceException(new Exception("Failed to fetch " + fieldName.ToString() + " field", ex), EntryType.Error);
                tmpValue = defaultValue;
            }
            
            return tmpValue;
        }
        
        private void InitRowList(dynamic sqlResult)
        {
            RaiseObjectDisposedExceptionIfNecessary();
            _sqlResult = sqlResult;
        }
        
        private sealed class RedemptionSelectedRowEnumerator : IEnumerator
        {
            private RedemptionSelectedRowList _selectedRowList;
            private bool _isGetFirstRow = true;
            
            internal RedemptionSelectedRowEnumerator(RedemptionSelectedRowList selectedRowList)
            {
                _selectedRowList = selectedRowList;
                this.Reset();
            }
            
            public object Current
            {
                get
                {
                    return _selectedRowList;
                }
            }
            
            /// <summary>
            /// The first call rewinds with MoveFirst unless BOF and EOF are both true, which marks
            /// an empty result. Later calls advance unless already at EOF. For a two-row result the
            /// calls return true, true, then false, and stay false after that.
            /// </summary>
            public bool MoveNext()
            {
                if (_isGetFirstRow)
                {
                    _isGetFirstRow = false;
                    if ((_selectedRowList.BOF == true) && (_selectedRowList.EOF == true))
                    {
                        // empty
                    }
                    else
                    {
                        _selectedRowList.MoveFirst();
                    }
                }
                else
                {
                    if (_selectedRowList.EOF == true)
                    {
                        // don't move
                    }
                    else
                    {
                        _selectedRowList.MoveNext();
                    }
                }
                
                return !_selectedRowList.EOF;
            }
            
            /// <summary>
            /// Only rearms the first-row flag; the cursor itself is rewound by MoveFirst on the
            /// next MoveNext.
            /// </summary>
            public void Reset()
            {
                _isGetFirstRow = true;
            }
        }
    }
}
