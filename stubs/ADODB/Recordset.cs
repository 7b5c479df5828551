// Replacement of ADO (see README, "Replacements and stand-ins"): a recordset opened from an
// ADO persisted XML file (Provider=MSPersist) or from a CSV file through a Jet text connection,
// and the adapter that copies it into a DataSet.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace ADODB
{
    /// <summary>
    /// Only adOpenStatic is defined in this stub, while ADO also defines adOpenUnspecified,
    /// adOpenForwardOnly, adOpenKeyset and adOpenDynamic.
    /// </summary>
    public enum CursorTypeEnum
    {
        adOpenStatic = 3,
    }

    /// <summary>
    /// Only adLockReadOnly is defined in this stub, while ADO also defines adLockPessimistic,
    /// adLockOptimistic and adLockBatchOptimistic.
    /// </summary>
    public enum LockTypeEnum
    {
        adLockReadOnly = 1,
    }

    public class Recordset
    {
        private const string SchemaNs = "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882";
        private const string DataTypeNs = "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882";
        private const string RowsetNs = "urn:schemas-microsoft-com:rowset";
        private const string RowNs = "#RowsetSchema";

        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>
        {
            { "int", typeof(int) }, { "i1", typeof(sbyte) }, { "i2", typeof(short) }, { "i4", typeof(int) },
            { "i8", typeof(long) }, { "ui1", typeof(byte) }, { "ui2", typeof(ushort) }, { "ui4", typeof(uint) },
            { "ui8", typeof(ulong) }, { "boolean", typeof(bool) }, { "r4", typeof(float) }, { "r8", typeof(double) },
            { "float", typeof(double) }, { "number", typeof(decimal) }, { "dateTime", typeof(DateTime) },
        };

        /// <summary>The rows read by the last Open; null once the adapter has closed the recordset.</summary>
        internal DataTable Table;

        /// <summary>Reads the persisted XML file named by Source; opening again replaces the rows.</summary>
        public void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options)
        {
            // CursorType, LockType and Options are ignored in this stub, unlike ADO, which applies
            // them to the opened recordset.
            string connection = Convert.ToString(ActiveConnection, CultureInfo.InvariantCulture);
            if (connection.IndexOf("MSPersist", StringComparison.OrdinalIgnoreCase) < 0)
            {
                Table = OpenText(Convert.ToString(Source, CultureInfo.InvariantCulture), connection);
                return;
            }

            XmlDocument doc = new XmlDocument();
            doc.Load(Convert.ToString(Source, CultureInfo.InvariantCulture));
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("s", SchemaNs);
            ns.AddNamespace("rs", RowsetNs);
            ns.AddNamespace("z", RowNs);

            DataTable table = new DataTable();
            SortedList<int, KeyValuePair<string, DataColumn>> columns = new SortedList<int, KeyValuePair<string, DataColumn>>();
            foreach (XmlElement attribute in doc.SelectNodes("//s:ElementType[@name='row']/s:AttributeType", ns))
            {
                string name = attribute.GetAttribute("name");
                string caption = attribute.HasAttribute("name", RowsetNs) ? attribute.GetAttribute("name", RowsetNs) : name;
                XmlElement datatype = attribute.SelectSingleNode("s:datatype", ns) as XmlElement;
                string type = datatype != null ? datatype.GetAttribute("type", DataTypeNs) : attribute.GetAttribute("type", DataTypeNs);
                Type columnType;
                if (!Types.TryGetValue(type, out columnType))
                    columnType = typeof(string);
                int number = int.Parse(attribute.GetAttribute("number", RowsetNs), CultureInfo.InvariantCulture);
                columns.Add(number, new KeyValuePair<string, DataColumn>(name, new DataColumn(caption, columnType)));
            }
            foreach (KeyValuePair<string, DataColumn> column in columns.Values)
                table.Columns.Add(column.Value);

            foreach (XmlElement row in doc.SelectNodes("//rs:data/z:row", ns))
            {
                DataRow dataRow = table.NewRow();
                foreach (KeyValuePair<string, DataColumn> column in columns.Values)
                {
                    XmlAttribute value = row.GetAttributeNode(column.Key);
                    if (value != null)
                        dataRow[column.Value] = column.Value.DataType == typeof(string)
                            ? value.Value
                            : Convert.ChangeType(value.Value, column.Value.DataType, CultureInfo.InvariantCulture);
                }
                table.Rows.Add(dataRow);
            }
            Table = table;
        }

        /// <summary>
        /// A Jet text connection ("Data Source=folder; Extended Properties="text;HDR=YES;"") with
        /// "select * from [file]": the file read as CSV, the first line naming the columns, all
        /// columns strings, empty fields DBNull.
        /// </summary>
        private static DataTable OpenText(string sql, string connection)
        {
            Match folder = Regex.Match(connection, @"Data Source=([^;]*);", RegexOptions.IgnoreCase);
            Match file = Regex.Match(sql, @"^\s*select \* from \[((?:[^\]]|\]\])*)\]\s*$", RegexOptions.IgnoreCase);
            // Any provider other than MSPersist or a Jet text connection throws
            // NotSupportedException in this stub, while ADO opens through any installed OLE DB
            // provider.
            if (connection.IndexOf("text;", StringComparison.OrdinalIgnoreCase) < 0 || !folder.Success || !file.Success)
                throw new NotSupportedException("Only Provider=MSPersist and Jet text files are supported: " + connection);
            string text = File.ReadAllText(Path.Combine(folder.Groups[1].Value.Trim(), file.Groups[1].Value.Replace("]]", "]")));

            List<List<string>> lines = new List<List<string>>();
            List<string> line = null;
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i <= text.Length; i++)
            {
                char c = i < text.Length ? text[i] : '\n';
                if (quoted && c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    field.Append(text[++i]);
                else if (c == '"')
                    quoted = !quoted;
                else if (quoted || (c != ',' && c != '\n' && c != '\r'))
                    field.Append(c);
                else if (c == '\r')
                    continue;
                else
                {
                    (line = line ?? new List<string>()).Add(field.ToString());
                    field.Clear();
                    if (c == '\n')
                    {
                        if (line.Count > 1 || line[0].Length > 0)
                            lines.Add(line);
                        line = null;
                    }
                }
            }

            DataTable table = new DataTable();
            if (lines.Count == 0)
                return table;
            // Every column is typed as string in this stub, unlike the Jet text driver, which
            // guesses each column's type from the data.
            foreach (string name in lines[0])
                table.Columns.Add(name, typeof(string));
            for (int i = 1; i < lines.Count; i++)
            {
                DataRow row = table.NewRow();
                for (int j = 0; j < table.Columns.Count && j < lines[i].Count; j++)
                    if (lines[i][j].Length > 0)
                        row[j] = lines[i][j];
                table.Rows.Add(row);
            }
            return table;
        }
    }

    /// <summary>Stands for OleDbDataAdapter's Fill overload that takes an ADO recordset.</summary>
    public class RecordsetAdapter
    {
        /// <summary>Adds (or appends to) table srcTable with the recordset's columns and rows, then closes the recordset.</summary>
        public int Fill(DataSet dataSet, object recordset, string srcTable)
        {
            Recordset source = (Recordset)recordset;
            if (source.Table == null)
                throw new InvalidOperationException("The recordset is closed.");
            DataTable target = dataSet.Tables[srcTable];
            if (target == null)
            {
                target = source.Table.Clone();
                target.TableName = srcTable;
                dataSet.Tables.Add(target);
            }
            target.Merge(source.Table, false, MissingSchemaAction.Add);
            int count = source.Table.Rows.Count;
            source.Table = null;
            return count;
        }
    }
}
