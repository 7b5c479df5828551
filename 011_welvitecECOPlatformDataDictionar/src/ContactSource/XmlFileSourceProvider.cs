/*
 * Exposes one reference XML file as a contact source, reading it as a persisted ADO recordset.
 * Initialize loads the file once into a shared DataSet under a lock, and LoadColumns, LoadContacts
 * and GetContactsCount each call it first, then read the first table. Columns are matched against
 * the data dictionary's XML-file columns by field name or OLE attribute. A missing file surfaces
 * as FileNotFoundException, and other load failures are wrapped with the source's display name.
 */
namespace welvitec.ECOPlatform.DataDictionary.ContactSource
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading;
    using ADODB;
    using welvitec.Core.Diagnostics;
    using welvitec.Core.Redemption;
    using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
    using welvitec.ECOPlatform.DataDictionary.Database;

    [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2101: MethodMustNotUseTooManyParameters",
        Justification = "This is DataDictionary provider by only way to get it")]
    public sealed class XmlFileSourceProvider : ContactSourceProviderBase
    {
        /// <summary>
        /// Stays null until Initialize fills it successfully, and is reset to null after a failed
        /// load so the next call tries again.
        /// </summary>
        private DataSet _dataSet;
        private readonly ReferenceXmlFileType _xmlFileType;
        private readonly string _xmlFilePath;

        private readonly object _lockObject = new object();
        internal XmlFileSourceProvider(ReferenceXmlFileType xmlFileType, string[] specificColumns = null)
            : base(xmlFileType.ToString(), ContactSourceProviderType.XMLFile, null, 0, 100, specificColumns)
        {
            _xmlFileType = xmlFileType;
            // The path is fixed when the provider is built; changing the file type later has no
            // effect.
            _xmlFilePath = GetXmlFilePath(xmlFileType);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">disposing state</param>
        protected override void Dispose(bool disposing)
        {
            // Only a data set that was actually loaded is disposed.
            if (disposing && _dataSet != null)
            {
                _dataSet.Dispose();
            }

            base.Dispose(disposing);
        }

        protected override IEnumerable<SourceProviderColumn> LoadColumns()
        {
            try
            {
                Initialize();

                var resultList = new List<SourceProviderColumn>();

                // Only the first table of the loaded data set is used; the recordset fill names it
                // "Table".
                foreach (DataColumn dataColumn in _dataSet.Tables[0].Columns)
                {
                    // The file column is matched without regard to case, against either the
                    // dictionary field name or its OLE attribute. When nothing matches, a fallback
                    // column is built that uses the file's column name as its field name.
                    SourceProviderColumn sourceColumn =
                        DataDictionaryContainer.Instance.GetColumnsByType(ContactSourceProviderType.XMLFile).
                            FirstOrDefault(item => item.FieldName.ToLower() == dataColumn.ColumnName.ToLower() ||
                                                   item.OleAttr != null && item.OleAttr.ToLower() == dataColumn.ColumnName.ToLower()) ??
                           new SourceProviderColumn(null, dataColumn.ColumnName, ExchangeSourceType.AnyPublicFolder,
                                                    null, null, null, RDOPropType.PT_UNSPECIFIED, null, dataColumn.ColumnName,
                                                    null);

                    // This duplicate check is case-sensitive. If the file has "mail" and "MAIL"
                    // and both resolve to the same dictionary column, the second is traced as a
                    // warning and dropped. Two unmatched columns that differ only in case keep
                    // distinct field names, so both are kept.
                    var sameCol = resultList.FirstOrDefault(item => item.FieldName == sourceColumn.FieldName);
                    if (sameCol != null)
                    {
                        Tracer.TraceMessage(
                            "Can't add [" + dataColumn.ColumnName + "] field to " + DisplaySourceName + " columns because columns of the " +
                            "XML File ACS already contain [" + sameCol.FieldName + "<" + sameCol.OleAttr + ">] field",
                            EntryType.Warning);
                    }
                    else
                    {
                        resultList.Add(sourceColumn);
                    }
                }

                return resultList;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (System.IO.FileNotFoundException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new Exception("Can't retreive columns of " + DisplaySourceName, ex);
            }
        }

        protected override IEnumerable<SourceProviderContact> LoadContacts()
        {
            try
            {
                Initialize();

                var resultList = new List<SourceProviderContact>();

                for (int i = 0; i < _dataSet.Tables[0].Rows.Count; i++)
                {
                    var provProps = new SourceProviderPropertyCollection();

                    // Properties are keyed by the raw file column names, not by the mapped
                    // dictionary columns. Values are text, and a DBNull cell becomes an empty
                    // string.
                    foreach (DataColumn dataCol in _dataSet.Tables[0].Columns)
                        provProps.Add(new SourceProviderProperty(dataCol.ColumnName,
                                                                 _dataSet.Tables[0].Rows[i][dataCol].ToString()));

                    resultList.Add(new SourceProviderContact(provProps));
                }

                return resultList;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (System.IO.FileNotFoundException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new Exception("Can't retreive " + DisplaySourceName + " or its contacts", ex);
            }
        }

        protected override int GetContactsCount()
        {
            try
            {
                Initialize();
                // Reading the count loads the whole file if it is not loaded yet.
                return _dataSet.Tables[0].Rows.Count;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (System.IO.FileNotFoundException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new Exception("Can't retreive contacts count of " + DisplaySourceName, ex);
            }
        }

        internal override SourceProviderContact GetContactByUID(string uniqueID, IDictionary<string, string> restrictions = null)
        {
            // Returns null for every ID and restriction set.
            return null;
        }

        /// <summary>
        /// gets the xml file type
        /// </summary>
        public ReferenceXmlFileType XmlFileType
        {
            get { return _xmlFileType; }
        }

        public string XmlFilePath
        {
            get { return _xmlFilePath; }
        }

        private void Initialize()
        {
            // Checked once without the lock and again inside it, so concurrent first callers load
            // the file only once.
            if (_dataSet != null)
                return;

            lock (_lockObject)
            {
                if (_dataSet != null)
                    return;

                Exception exThr = null;
                OleDbDataAdapter dataAdap = null;
                Recordset adoRec = null;

                try
                {
                    // A missing file is reported before ADO is touched, and the exception carries
                    // just the file name.
                    if (!System.IO.File.Exists(XmlFilePath))
                    {
                        throw new System.IO.FileNotFoundException("File [" + XmlFilePath + "] not found",
                            System.IO.Path.GetFileName(XmlFilePath));
                    }

                    _dataSet = new DataSet("DataSet");
                    dataAdap = new OleDbDataAdapter();

                    adoRec = new Recordset();
                    // The MSPersist provider opens the file as a persisted recordset, with a
                    // static, read-only cursor.
                    adoRec.Open(XmlFilePath, "Provider=MSPersist;", CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockReadOnly, 0);

                    new RecordsetAdapter().Fill(_dataSet, adoRec, "Table");
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    exThr = ex;
                }
                finally
                {
                    if (dataAdap != null)
                        dataAdap.Dispose();

                    // On any failure the partly built data set is disposed and cleared. Only an
                    // exception of exactly type FileNotFoundException is rethrown as is;
                    // subclasses and all other errors are wrapped.
                    if (exThr != null)
                    {
                        if (_dataSet != null)
                        {
                            _dataSet.Dispose();
                            _dataSet = null;
                        }

                        if (exThr.GetType() == typeof(System.IO.FileNotFoundException))
                        {
                            throw exThr;
                        }

                        throw new Exception("Can't load data from " + DisplaySourceName, exThr);
                    }
                }
            }
        }

        /// <summary>Gets the xml file path.</summary>
        /// <param name="xmlFileType">Type of the XML file.</param>
        /// <returns></returns>
        private static string GetXmlFilePath(ReferenceXmlFileType xmlFileType)
        {
            // Builds the path from the reference folder plus the enum name and the configured
            // extension, so type X maps to "X" followed by that extension. eData must already be
            // initialized.
            return System.IO.Path.Combine(welvitec.Core.Common.Runtime.IAReferencePath,
                                          xmlFileType + DataDictionaryContainer.eData.ReferenceXmlFileExtension);
        }
    }
}
