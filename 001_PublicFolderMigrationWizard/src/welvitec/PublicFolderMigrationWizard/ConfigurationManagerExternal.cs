/*
 * Reads one configuration value from the tConfigs table over a direct SQL Server connection. It
 * returns null when the table does not exist, when no row matches the key, or when the stored
 * value is null or empty.
 */
using System.Data;
using System.Data.SqlClient;
using welvitec.Core.Diagnostics;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.DataDictionary;
using System.Collections.Generic;
using System;
using welvitec.ECOPlatform.DataDictionary.ContactSource;
using System.Linq;
using welvitec.ECOPlatform.Service.Core;

namespace welvitec.PublicFolderMigrationWizard
{
    public static class ConfigurationManagerExternal
    {
        public static tConfig GetByKey(string directConnectionString, ConfigKeyType key)
        {
            tConfig configItem = null;

            using (SqlConnection conn = new SqlConnection(directConnectionString))
            {
                conn.Open();

                var cmd = conn.CreateCommand();
                // Base tables are listed first so that a database without tConfigs, such as one
                // where the version-1 step has not run, yields null instead of a failing query.
                cmd.CommandText = "select table_name as Name from INFORMATION_SCHEMA.Tables where TABLE_TYPE = 'BASE TABLE'";
                var tbl = new DataTable("Tables");
                tbl.Load(cmd.ExecuteReader());
                var tables = new List<string>();
                foreach (DataRow row in tbl.Rows)
                {
                    tables.Add(row["Name"].ToString());
                }

                if (tables.Contains("tConfigs"))
                {
                    // The key is cast to int, so the row id is the enum member's numeric value.
                    string sql = "SELECT [value] from tConfigs WHERE [id] = " + ((int)key).ToString();
                    var command = new SqlCommand(sql, conn);
                    var result = command.ExecuteReader();
                    string value = String.Empty;
                    // With id as the primary key at most one row is expected; if several were
                    // read, the last one would win.
                    while (result.Read())
                    {
                        // The "as String" cast turns DBNull or a non-string column into null,
                        // which the check below treats the same as an empty value.
                        value = result[0] as String;
                    }
                    result.Close();
                    if (!String.IsNullOrEmpty(value))
                    {
                        configItem = new tConfig()
                        {
                            id = (int)key,
                            value=value
                        };

                    }
                }
                conn.Close();
            }
            return configItem;
        }
    }
}
