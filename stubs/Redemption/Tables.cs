// Replacement of the Redemption COM library (see README, "Replacements and stand-ins"): tables,
// filters, restrictions and SQL over tables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ExchangeStandIn;

namespace Redemption
{
    /// <summary>
    /// A table over the rows of its Item (an RDOItems, RDOFolders or RDOAttachments), read when
    /// FindFirst or ExecSQL runs. The one Filter shares the table's cursor.
    /// </summary>
    public class MAPITable
    {
        private TableFilter _filter;
        internal List<MAPIPropObject> Rows = new List<MAPIPropObject>();
        internal int Cursor = -1;

        public object Item { get; set; }

        public object[] Columns { get; set; }

        public TableFilter Filter
        {
            get { return _filter ?? (_filter = new TableFilter(this)); }
        }

        internal List<MAPIPropObject> ReadRows()
        {
            IRowSource source = Item as IRowSource;
            return source == null ? new List<MAPIPropObject>() : source.Rows().ToList();
        }

        /// <summary>The current row's values in Columns order; binary values as object[] of bytes; null when there is no current row.</summary>
        public object GetRow()
        {
            if (Cursor < 0 || Cursor >= Rows.Count || Columns == null)
                return null;
            MAPIPropObject row = Rows[Cursor];
            return Columns.Select(column =>
            {
                object value = row[column];
                return value is byte[] ? ((byte[])value).Cast<object>().ToArray() : value;
            }).ToArray();
        }

        /// <summary>
        /// SELECT "tag", … FROM any [WHERE "tag"='value' AND|OR …]: tags are signed decimal, quotes
        /// optional, '' is a quote in a value; binary columns compare as hex, others as text.
        /// </summary>
        public object ExecSQL(string sql)
        {
            Match statement = Regex.Match(sql, @"^\s*SELECT\s+(?<columns>.+?)\s+FROM\s+\S+(\s+WHERE\s+(?<where>.+?))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!statement.Success)
                throw MapiErrors.InvalidArgument("[" + sql + "] is not a SELECT statement");
            string[] names = statement.Groups["columns"].Value.Split(',').Select(c => c.Trim().Trim('"')).ToArray();
            int[] tags = names.Select(n => int.Parse(n, CultureInfo.InvariantCulture)).ToArray();

            List<KeyValuePair<int, string>> conditions = new List<KeyValuePair<int, string>>();
            HashSet<string> operators = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match part in Regex.Matches(statement.Groups["where"].Value, @"""?(?<tag>-?\d+)""?\s*=\s*'(?<value>(?:[^']|'')*)'|\b(?<op>AND|OR)\b", RegexOptions.IgnoreCase))
            {
                if (part.Groups["op"].Success)
                    operators.Add(part.Groups["op"].Value);
                else
                    conditions.Add(new KeyValuePair<int, string>(int.Parse(part.Groups["tag"].Value, CultureInfo.InvariantCulture), part.Groups["value"].Value.Replace("''", "'")));
            }
            if (operators.Count > 1)
                throw MapiErrors.InvalidArgument("[" + sql + "] mixes AND and OR");
            bool any = operators.Contains("OR");

            List<object[]> result = new List<object[]>();
            foreach (MAPIPropObject row in ReadRows())
            {
                Func<KeyValuePair<int, string>, bool> test = c => Equal(row[c.Key], c.Value);
                if (conditions.Count == 0 || (any ? conditions.Any(test) : conditions.All(test)))
                    result.Add(tags.Select(t => Cell(row[t])).ToArray());
            }
            // Redemption's ExecSQL returns an ADO Recordset. This stub returns its own small
            // reader instead.
            return new ExecSQLResult(names, result);
        }

        private static bool Equal(object value, string text)
        {
            if (value is byte[])
                value = PropertyValues.ToHex((byte[])value);
            if (value is IEnumerable && !(value is string))
                return ((IEnumerable)value).Cast<object>().Any(v => Equal(v, text));
            return value != null && string.Equals(Convert.ToString(value, CultureInfo.InvariantCulture), text, StringComparison.OrdinalIgnoreCase);
        }

        private static object Cell(object value)
        {
            if (value == null)
                return DBNull.Value;
            if (value is byte[])
                return PropertyValues.ToHex((byte[])value);
            if (value is short)
                return (int)(short)value;
            return value;
        }
    }

    /// <summary>The rows ExecSQL selected, read with MoveFirst/MoveNext, BOF/EOF and Fields(name).Value.</summary>
    public class ExecSQLResult
    {
        private readonly string[] _names;
        private readonly List<object[]> _rows;
        private int _position;

        internal ExecSQLResult(string[] names, List<object[]> rows)
        {
            _names = names;
            _rows = rows;
        }

        public bool BOF
        {
            get { return _rows.Count == 0 || _position < 0; }
        }

        public bool EOF
        {
            get { return _position >= _rows.Count; }
        }

        public void MoveFirst()
        {
            _position = 0;
        }

        public void MoveNext()
        {
            _position++;
        }

        /// <summary>The current row's cell of a column, named as in the SELECT (with or without quotes).</summary>
        public ExecSQLField Fields(object Name)
        {
            int index = Array.IndexOf(_names, Convert.ToString(Name, CultureInfo.InvariantCulture).Trim('"'));
            if (index < 0 || EOF)
                throw MapiErrors.NotFound("Field [" + Name + "]");
            return new ExecSQLField(_rows[_position][index]);
        }
    }

    public class ExecSQLField
    {
        internal ExecSQLField(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    public class TableFilter : ITableFilter
    {
        private readonly MAPITable _table;
        private Restriction _restriction;

        internal TableFilter(MAPITable table)
        {
            _table = table;
        }

        public void Clear()
        {
            _restriction = null;
        }

        /// <summary>Replaces the filter's restriction with a new one of this kind.</summary>
        public _Restriction SetKind(RestrictionKind Kind)
        {
            return _restriction = Restriction.Create(Kind);
        }

        /// <summary>Reads the table's rows and moves to the first one that matches.</summary>
        public bool FindFirst(bool Forward = true)
        {
            _table.Rows = _table.ReadRows();
            _table.Cursor = Forward ? -1 : _table.Rows.Count;
            return FindNext(Forward);
        }

        public bool FindNext(bool Forward = true)
        {
            int step = Forward ? 1 : -1;
            for (int i = _table.Cursor + step; i >= 0 && i < _table.Rows.Count; i += step)
            {
                if (_restriction == null || _restriction.Matches(_table.Rows[i]))
                {
                    _table.Cursor = i;
                    return true;
                }
            }
            _table.Cursor = Forward ? _table.Rows.Count : -1;
            return false;
        }
    }

    public abstract class Restriction : _Restriction
    {
        internal abstract bool Matches(MAPIPropObject row);

        internal static Restriction Create(RestrictionKind kind)
        {
            switch (kind)
            {
                case RestrictionKind.RES_AND: return new RestrictionAnd();
                case RestrictionKind.RES_OR: return new RestrictionOr();
                case RestrictionKind.RES_CONTENT: return new RestrictionContent();
                case RestrictionKind.RES_PROPERTY: return new RestrictionProperty();
                // Redemption also defines other restriction kinds, such as RES_NOT and RES_EXIST.
                // This stub throws for every kind except these four.
                default: throw new NotSupportedException(kind + " restrictions are not part of the Redemption replacement");
            }
        }
    }

    public abstract class RestrictionCollection : Restriction
    {
        internal readonly List<Restriction> Children = new List<Restriction>();

        public _Restriction Add(RestrictionKind Kind)
        {
            Restriction child = Create(Kind);
            Children.Add(child);
            return child;
        }
    }

    public class RestrictionAnd : RestrictionCollection, IRestrictionAnd
    {
        internal override bool Matches(MAPIPropObject row)
        {
            return Children.All(c => c.Matches(row));
        }
    }

    public class RestrictionOr : RestrictionCollection, IRestrictionOr
    {
        internal override bool Matches(MAPIPropObject row)
        {
            return Children.Any(c => c.Matches(row));
        }
    }

    /// <summary>Text match: whole string, substring or prefix (low word of ulFuzzyLevel), FL_IGNORECASE ignores case.</summary>
    public class RestrictionContent : Restriction, IRestrictionContent
    {
        public ContentFuzzyLevel ulFuzzyLevel { get; set; }
        public int ulPropTag { get; set; }
        public object lpProp { get; set; }

        internal override bool Matches(MAPIPropObject row)
        {
            return PropertyValues.Contains(row[ulPropTag], lpProp, (int)ulFuzzyLevel);
        }
    }

    /// <summary>Compares the property with lpProp by relop (RELOP_LT … RELOP_NE); a missing property never matches.</summary>
    public class RestrictionProperty : Restriction, IRestrictionProperty
    {
        public PropsRelop relop { get; set; }
        public int ulPropTag { get; set; }
        public object lpProp { get; set; }

        internal override bool Matches(MAPIPropObject row)
        {
            object value = row[ulPropTag];
            IEnumerable values = value is IEnumerable && !(value is string) && !(value is byte[]) ? (IEnumerable)value : new[] { value };
            return values.Cast<object>().Any(v => Test(PropertyValues.Compare(v, lpProp)));
        }

        private bool Test(int? order)
        {
            if (order == null)
                return false;
            switch (relop)
            {
                case PropsRelop.RELOP_LT: return order < 0;
                case PropsRelop.RELOP_LE: return order <= 0;
                case PropsRelop.RELOP_GT: return order > 0;
                case PropsRelop.RELOP_GE: return order >= 0;
                case PropsRelop.RELOP_EQ: return order == 0;
                case PropsRelop.RELOP_NE: return order != 0;
                // Redemption's PropsRelop also has RELOP_RE for regular-expression matches, which
                // this stub rejects here.
                default: throw new NotSupportedException(relop + " is not part of the Redemption replacement");
            }
        }
    }
}
