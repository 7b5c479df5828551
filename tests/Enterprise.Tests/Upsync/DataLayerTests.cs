/*
 * Checks that the data context's LINQ to SQL mapping agrees with the SQL script. Script parses
 * each CREATE TABLE block into column types, primary key columns and foreign keys. Canonical
 * reduces both a script column's text and each mapped DbType to one comparable form. The test then
 * compares these entity by entity and finally compares the number of tables with the number of
 * entities.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using welvitec.Upsync;
using Xunit;

namespace Enterprise.Tests.Upsync
{
    /// <summary>
    /// The LINQ to SQL mapping of the Upsync data layer (002) against the DDL script that ships with
    /// it; the mapping loads without a server.
    /// </summary>
    public class DataLayerTests
    {
        /// <summary>"type [identity] null|not null", in lower case, from a DbType or a DDL column.</summary>
        private static string Canonical(string type)
        {
            // Only the first word is kept, plus two flags. For example, "Int NOT NULL IDENTITY"
            // becomes "int identity not null". A type that does not say "not null" becomes "null",
            // so an unstated nullability counts as nullable.
            string t = type.ToLowerInvariant();
            return t.Split(' ')[0] + (t.Contains("identity") ? " identity" : "") + (t.Contains("not null") ? " not null" : " null");
        }

        /// <summary>
        /// One parsed table: column name to canonical type, primary key column names, and foreign
        /// keys written as "Column-&gt;dbo.Table".
        /// </summary>
        private class ScriptTable
        {
            public Dictionary<string, string> Columns = new Dictionary<string, string>();
            public List<string> Key = new List<string>();
            public List<string> ForeignKeys = new List<string>();
        }

        private static Dictionary<string, ScriptTable> Script()
        {
            string path = null;
            // Walks up from the test's base directory, trying each ancestor's
            // 002_welvitec/sql/Upsync.sql, and stops at the first one that exists.
            for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); path == null || !File.Exists(path); dir = dir.Parent)
                path = Path.Combine(dir.FullName, "002_welvitec", "sql", "Upsync.sql");
            Dictionary<string, ScriptTable> tables = new Dictionary<string, ScriptTable>();
            // Singleline lets the lazy body span lines, and it ends at the first line that starts
            // with ");". Tables are keyed as "dbo.Name" so they match MetaTable.TableName.
            foreach (Match create in Regex.Matches(File.ReadAllText(path), @"CREATE TABLE \[dbo\]\.\[(\w+)\] \((.*?)\n\);", RegexOptions.Singleline))
            {
                ScriptTable table = tables["dbo." + create.Groups[1].Value] = new ScriptTable();
                // Trims each body line, drops its trailing comma and skips blank lines.
                foreach (string line in create.Groups[2].Value.Split('\n').Select(l => l.Trim().TrimEnd(',')).Where(l => l.Length > 0))
                {
                    Match column = Regex.Match(line, @"^\[(\w+)\] (.+)$");
                    Match key = Regex.Match(line, @"PRIMARY KEY CLUSTERED \((.+)\)$");
                    Match fk = Regex.Match(line, @"FOREIGN KEY \(\[(\w+)\]\) REFERENCES \[dbo\]\.\[(\w+)\]");
                    // A line is tried as a column first, so only lines that do not start with
                    // "[Name] " count as constraints.
                    if (column.Success)
                        table.Columns.Add(column.Groups[1].Value, Canonical(column.Groups[2].Value));
                    else if (key.Success)
                        table.Key.AddRange(Regex.Matches(key.Groups[1].Value, @"\w+").Cast<Match>().Select(m => m.Value));
                    else if (fk.Success)
                        table.ForeignKeys.Add(fk.Groups[1].Value + "->dbo." + fk.Groups[2].Value);
                }
            }
            return tables;
        }

        [Fact]
        public void MappingOfTheElevenEntitiesMatchesTheDdlScript()
        {
            // Nothing is queried; only the mapping is read, so the unreachable server is never
            // contacted.
            SqlDataContext db = new SqlDataContext("Data Source=127.0.0.1,14339;Initial Catalog=Upsync;User ID=upsync;Password=upsync;Connect Timeout=1");
            // The entities are the type arguments of every Table<T> property on the context.
            Type[] entities = typeof(SqlDataContext).GetProperties()
                .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(Table<>))
                .Select(p => p.PropertyType.GetGenericArguments()[0]).ToArray();
            Assert.Equal(11, entities.Length);
            Dictionary<string, ScriptTable> script = Script();

            foreach (Type entity in entities)
            {
                MetaTable mapped = db.Mapping.GetTable(entity);
                Assert.True(script.ContainsKey(mapped.TableName), mapped.TableName + " is not in the script");
                ScriptTable table = script[mapped.TableName];
                // Persistent members that are not associations are the mapped columns.
                IEnumerable<MetaDataMember> columns = mapped.RowType.DataMembers.Where(m => m.IsPersistent && !m.IsAssociation);
                // Both sides are sorted by column name, so the order of columns in the script or
                // the class does not matter.
                Assert.Equal(table.Columns.OrderBy(c => c.Key), columns.ToDictionary(m => m.MappedName, m => Canonical(m.DbType)).OrderBy(c => c.Key));
                Assert.Equal(table.Key.OrderBy(c => c), columns.Where(m => m.IsPrimaryKey).Select(m => m.MappedName).OrderBy(c => c));
                // Single() requires every foreign-key association to have exactly one key column,
                // and throws otherwise.
                Assert.Equal(table.ForeignKeys.OrderBy(k => k), mapped.RowType.Associations.Where(a => a.IsForeignKey)
                    .Select(a => a.ThisKey.Single().MappedName + "->" + a.OtherType.Table.TableName).OrderBy(k => k));
            }
            // Each entity's table was found in the script, so equal counts also mean the script
            // has no table without an entity.
            Assert.Equal(script.Count, entities.Length);
        }
    }
}
