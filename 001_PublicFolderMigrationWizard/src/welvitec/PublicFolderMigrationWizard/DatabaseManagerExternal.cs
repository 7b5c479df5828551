/*
 * Upgrades the external SQL Server database one numbered step at a time.
 * UpdateDatabaseToActualVersion clears the cached version, and InitDatabaseVersion reads it from
 * tConfigs through ConfigurationManagerExternal. Each UpdateTo_N step runs only while the version
 * is below N and returns N, which raises the cached value. Step 1 creates the tables and seeds the
 * version row, step 2 backs up and adds the vContacts view, and step 3 backs up and adds a column.
 * CheckingVersion does its own read of the stored version and only reports a mismatch to the user;
 * it does not touch the cached field.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using welvitec.Core.Diagnostics;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.DataDictionary;
using welvitec.ECOPlatform.DataDictionary.ContactSource;
using System.Linq;
using welvitec.ECOPlatform.Service.Core;
using System.Text.RegularExpressions;
using Configuration_=welvitec.ECOPlatform.Service.Core.Configuration_;

namespace welvitec.PublicFolderMigrationWizard
{
    /// <summary>
    /// Brings the external database schema up to Configuration_.ExternalSSUDatabaseActualVersion by
    /// applying numbered steps in order. The version is read once per call of
    /// UpdateDatabaseToActualVersion.
    /// </summary>
    public static class DatabaseManagerExternal
    {
        /// <summary>
        /// -1 means not yet read. UpdateDatabaseToActualVersion resets it, so each call reads the
        /// version of the database it is given.
        /// </summary>
        private static int _databaseVersion = -1;
        
        /// <summary>
        /// Version of Database. It can be only greater then current.
        /// </summary>
        private static int DatabaseVersion 
        {
            get
            {
                return _databaseVersion;
            }
            set
            {
                // A lower or equal value is dropped without error: with the field at 2, assigning
                // 1 keeps 2. For this reason the reset to -1 and the first read write the field
                // directly instead of going through this setter.
                if (_databaseVersion < value)
                {
                    _databaseVersion = value;
                }
            }
        }

        /// <summary>
        /// Masks the password so a connection string can be written to the trace. When there is no
        /// password, the string is returned as the builder rebuilds it. When the builder cannot
        /// parse the string, an empty string is returned, so none of its text is logged.
        /// </summary>
        private static string HidePassword(string connectionString)
        {
            try
            {
                var builder = new SqlConnectionStringBuilder(connectionString);
                if (!String.IsNullOrEmpty(builder.Password))
                {
                    builder.Password = "*****";
                }
                return builder.ConnectionString;
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// For a new database the read is skipped and the version stays -1, so every step runs. For
        /// an existing database, GetByKey returns null when tConfigs or its version row is missing,
        /// and the version then also stays -1. A stored value that is not an integer makes
        /// Int32.Parse throw, and that error is rewrapped with the required version in the message.
        /// </summary>
        private static int InitDatabaseVersion(string directConnectionString,bool isNewDatabase)
        {
            // The version is read once per update; the steps then raise it.
            if (_databaseVersion == -1)
            {
                try
                {
                    // Both trace lines pass the connection string through HidePassword before
                    // logging it.
                    Tracer.TraceMessage("Retrieving of database version for connectionString [ " + HidePassword(directConnectionString) + " ] was started", EntryType.Information);
                    if (!isNewDatabase)
                    {
                        var sslDbVersion = ConfigurationManagerExternal.GetByKey(directConnectionString,ConfigKeyType.DatabaseVersion);
                        if (sslDbVersion != null)
                        {
                            // The field is written directly rather than through the setter, so the
                            // stored number is taken as it is, even one below -1.
                            _databaseVersion = Int32.Parse(sslDbVersion.value);
                        }
                    }
                    Tracer.TraceMessage("Database version is [" + _databaseVersion + "] for connectionString [ " + HidePassword(directConnectionString) + " ]", EntryType.Information);
                }
                catch (Exception ex)
                {
                    throw new Exception("Can't determine database version ([" + Configuration_.ExternalSSUDatabaseActualVersion + "] is required version)", ex);
                }
            }
            return _databaseVersion;
        }

        public static void UpdateDatabaseToActualVersion(string directConnectionString, string connectionString,bool isNewDatabase=false)
        {
            // Without this reset, InitDatabaseVersion would skip its read and reuse the version
            // cached by an earlier call, possibly for a different database.
            _databaseVersion = -1;
            InitDatabaseVersion(directConnectionString, isNewDatabase);

            if (DatabaseVersion != Configuration_.ExternalSSUDatabaseActualVersion)
            {
                Tracer.TraceMessage("Required database version is [" + Configuration_.ExternalSSUDatabaseActualVersion + "]", EntryType.Information);

                // A database newer than the version this program requires is refused before any
                // step changes it.
                if (DatabaseVersion > Configuration_.ExternalSSUDatabaseActualVersion)
                {
                    throw new Exception("[" + DatabaseVersion + "] database version is more than [" + Configuration_.ExternalSSUDatabaseActualVersion + "] required version");
                }
                // These are separate ifs, not else-ifs, so the steps chain. A database at version
                // 1 runs step 2 and then step 3, and one at -1 or 0 runs all three in order. A
                // failing step throws, so the steps after it do not run.
                if (DatabaseVersion < 1)
                {
                    DatabaseVersion = UpdateTo_1(directConnectionString);
                }
                if (DatabaseVersion < 2)
                {
                    DatabaseVersion = UpdateTo_2(directConnectionString);
                }
                if (DatabaseVersion < 3)
                {
                    DatabaseVersion = UpdateTo_3(directConnectionString);
                }
            }
        }

        /// <summary>
        /// Sends one batch that creates the five tables and inserts the version row between BEGIN
        /// and COMMIT TRANSACTION, then returns 1. Unlike steps 2 and 3, no backup is taken, since
        /// this step builds the schema from scratch.
        /// </summary>
        private static int UpdateTo_1(string directConnectionString)
        {
            int version = 1;
            try
            {
                Tracer.TraceMessage("Updating database to version [" + version + "] was started", EntryType.Information);
                using (SqlConnection conn = new SqlConnection(directConnectionString))
                {
                    var sql = new System.Text.StringBuilder();
                    sql.AppendLine("BEGIN TRANSACTION;");

                    //tGroups
                    var strTableGroups = "CREATE TABLE tGroups(id INT IDENTITY CONSTRAINT pkGroupId PRIMARY KEY" +
                        ", entryId NVARCHAR(100) NOT NULL" +
                        ", name NVARCHAR(50) NOT NULL" +
                        ", originalPath NVARCHAR(255) NOT NULL" +
                        ", owner NVARCHAR(100) NOT NULL" +
                        "); ";
                    sql.AppendLine(strTableGroups);

                    //tContacts
                    var strTableContacts = "CREATE TABLE tContacts(id INT IDENTITY CONSTRAINT pkContactId PRIMARY KEY" +
                        ", ssuid NVARCHAR(50) NOT NULL" +
                        ", lastRequestDate DATETIME" +
                        ", lastUpdateDate DATETIME" +
                        ", isEnabled BIT NOT NULL" +
                         ", email1 NVARCHAR(100) NOT NULL" +
                        ", requestNow BIT NOT NULL);";
                    sql.AppendLine(strTableContacts);

                    //tContactsInGroups
                    var strTableContactsInGroups = "CREATE TABLE tContactsInGroups(id INT IDENTITY CONSTRAINT pkContactInGroupId PRIMARY KEY" +
                        ", groupId INT FOREIGN KEY REFERENCES tGroups(id)" +
                        ", contactId INT FOREIGN KEY REFERENCES tContacts(id));";
                    // This statement must come after tGroups and tContacts, because its foreign
                    // keys reference both and those tables have to exist when it runs.
                    sql.AppendLine(strTableContactsInGroups);

                    //tFieldValues
                    var strTableFieldValues = "CREATE TABLE tFieldValues(id INT IDENTITY CONSTRAINT pkFieldValueId PRIMARY KEY" +
                        ", contactId INT FOREIGN KEY REFERENCES tContacts(id)" +
                        ", welvitecFieldId INT NOT NULL" +
                        ", value NVARCHAR(MAX)" +
                        ", isPrivate BIT NOT NULL)";
                    // tFieldValues stores one row per contact field, keyed by a numeric field id.
                    // The vContacts view of step 2 turns these rows back into columns.
                    sql.AppendLine(strTableFieldValues);

                    //tConfigs
                    var strTableConfigs = "CREATE TABLE tConfigs (id INT CONSTRAINT pkConfigId PRIMARY KEY" +
                        ", value NVARCHAR(50) NOT NULL)";
                    // tConfigs ids are not identity values but ConfigKeyType numbers supplied by
                    // the caller. Each value is text of at most 50 characters.
                    sql.AppendLine(strTableConfigs);

                    // Seeds the row that GetByKey reads and that later steps update. The version
                    // is stored as text, e.g. '1' for this step.
                    var strVersion = "INSERT INTO tConfigs (id, value) VALUES (" + (int)ConfigKeyType.DatabaseVersion + ", '" + version + "')";
                    sql.AppendLine(strVersion);
                    
                    sql.AppendLine("COMMIT TRANSACTION;");

                    conn.Open();
                    // The whole script runs as one command. If any statement fails,
                    // ExecuteNonQuery throws and the error is rewrapped below.
                    SqlCommand command = new SqlCommand(sql.ToString(), conn);
                    command.ExecuteNonQuery();
                    conn.Close();
                }
                Tracer.TraceMessage("Database was updated to version " + version, EntryType.Information);
            }
            catch (Exception ex)
            {
                throw new Exception("Can't update database to version " + version, ex);
            }
            return version;
        }

        /// <summary>
        /// Takes a backup first, then creates vContacts and sets the stored version to 2 in one
        /// SqlTransaction, so both changes commit or roll back together. Returns 2.
        /// </summary>
        private static int UpdateTo_2(string directConnectionString)
        {
            int version = 2;
            try
            {
                BackupDatabase(directConnectionString);
                Tracer.TraceMessage("Updating database to version [" + version + "] was started", EntryType.Information);
                using (SqlConnection conn = new SqlConnection(directConnectionString))
                {
                    var sql = new System.Text.StringBuilder();

                    // CREATE VIEW has to be the only statement in its batch. That is why the
                    // version update runs below as a second command on the same transaction
                    // instead of being appended to this script.
                    sql.AppendLine("CREATE VIEW vContacts AS");
                    sql.AppendLine("SELECT ");
                    sql.AppendLine("(SELECT Email1 FROM tContacts AS tc WHERE tc.id = tfv.contactId) AS Email,");
                    sql.AppendLine("(SELECT ssuid FROM tContacts AS tc WHERE tc.id = tfv.contactId) AS UniqueId,");
                    // These numbers are field ids in tFieldValues.welvitecFieldId. The view gives
                    // one row per contact that has at least one field value.
                    sql.AppendLine("(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 38) AND (contactId = tfv.contactId)) AS LastName,");
                    sql.AppendLine("(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 37) AND (contactId = tfv.contactId)) AS FirstName,");
                    sql.AppendLine("(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 78) AND (contactId = tfv.contactId)) AS DisplayName,");
                    sql.AppendLine("(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 1) AND (contactId = tfv.contactId)) AS BusinessPhone,");
                    sql.AppendLine("(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 3) AND (contactId = tfv.contactId)) AS MobilePhone,");
                    sql.AppendLine("(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 4) AND (contactId = tfv.contactId)) AS OtherPhone,");
                    sql.AppendLine("(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 5) AND (contactId = tfv.contactId)) AS Pager, ");
                    sql.AppendLine("(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 7) AND (contactId = tfv.contactId)) AS HomePhone,");
                    sql.AppendLine("(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 41) AND (contactId = tfv.contactId)) AS JobTitle,");
                    sql.AppendLine("(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 32) AND (contactId = tfv.contactId)) AS Company,");
                    sql.AppendLine("(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 47) AND (contactId = tfv.contactId)) AS UserField1,");
                    sql.AppendLine("(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 81) AND (contactId = tfv.contactId)) AS LastModified");
                    sql.AppendLine("FROM tFieldValues AS tfv");
                    sql.AppendLine("INNER JOIN tContacts ON tfv.contactId = tContacts.Id");
                    // Each scalar subquery must find at most one row per contact and field id,
                    // because SQL Server rejects a scalar subquery that returns several rows when
                    // the view is queried.
                    sql.AppendLine("GROUP BY tfv.contactId;");
                    conn.Open();

                    SqlCommand command = new SqlCommand(sql.ToString(), conn);

                    // SqlClient requires a command on a connection with a pending local
                    // transaction to be bound to that transaction, so it is attached before the
                    // first execute.
                    SqlTransaction tran = conn.BeginTransaction("createViewTransaction");
                    command.Transaction = tran;
                    try
                    {
                        command.ExecuteNonQuery();

                        // This reuses the same command object and transaction, so the view and the
                        // version change become visible only together at Commit.
                        command.CommandText = "UPDATE tConfigs SET VALUE = " + version.ToString() + " WHERE id = " + (int)ConfigKeyType.DatabaseVersion;
                        command.ExecuteNonQuery();
                        tran.Commit();
                    }
                    catch (Exception ex)
                    {
                        // The rollback undoes the view as well, because it was created inside this
                        // transaction, and leaves the stored version at 1.
                        tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
                Tracer.TraceMessage("Database was updated to version " + version, EntryType.Information);
            }
            catch (Exception ex)
            {
                throw new Exception("Can't update database to version " + version, ex);
            }
            return version;
        }

        /// <summary>
        /// Takes a backup, then adds a nullable UserProfileDisplay int column to tContacts and sets
        /// the stored version to 3 in one BEGIN/COMMIT batch. Returns 3.
        /// </summary>
        private static int UpdateTo_3(string directConnectionString)
        {
            int version = 3;
            try
            {
                BackupDatabase(directConnectionString);
                Tracer.TraceMessage("Updating database to version [" + version + "] was started", EntryType.Information);
                using (SqlConnection conn = new SqlConnection(directConnectionString))
                {
                    var sql = new System.Text.StringBuilder();
                    sql.AppendLine("BEGIN TRANSACTION;");
                    //tContacts
                    sql.AppendLine("ALTER TABLE tContacts");
                    sql.AppendLine("ADD [UserProfileDisplay] int null;");

                    var strVersion = "UPDATE tConfigs SET VALUE = " + version.ToString() + " WHERE id = " + (int)ConfigKeyType.DatabaseVersion;
                    sql.AppendLine(strVersion);
                    sql.AppendLine("COMMIT TRANSACTION;");

                    conn.Open();
                    SqlCommand command = new SqlCommand(sql.ToString(), conn);
                    command.ExecuteNonQuery();
                    conn.Close();
                }
                Tracer.TraceMessage("Database was updated to version " + version, EntryType.Information);
            }
            catch (Exception ex)
            {
                throw new Exception("Can't update database to version " + version, ex);
            }
            return version;
        }

        /// <summary>
        /// Replaces each character that is not a word character with an underscore so the name can
        /// be used as a file name, e.g. "My-DB 2" becomes "My_DB_2". Any exception yields an empty
        /// string.
        /// </summary>
        private static string CorrectingDatabaseNameForSaveToFile(string databaseName)
        {
            try
            {
                return Regex.Replace(databaseName, @"[^\w]", "_");
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Finds the database name by splitting the connection string on ';' and taking the first
        /// part that starts with "initial catalog", ignoring case. A string that names the database
        /// another way, such as "Database=", skips the backup with no error and still traces
        /// completion. Any failure is rewrapped, which also aborts the calling step.
        /// </summary>
        private static void BackupDatabase(string directConnectionString)
        {
            try
            {
                Tracer.TraceMessage("Database Backup Starting", EntryType.Information);
                using (SqlConnection conn = new SqlConnection(directConnectionString))
                {
                    var connectionParameters = directConnectionString.Split(new char[] { ';' });
                    var initialCatalog =
                        connectionParameters
                            .Where(w => w.StartsWith("initial catalog",
                                StringComparison.InvariantCultureIgnoreCase))
                            .FirstOrDefault();


                    if (!String.IsNullOrEmpty(initialCatalog))
                    {
                        // Only the text between the first and second '=' is used, e.g. "Initial
                        // Catalog=a=b" gives "a".
                        var initialCatalogData = initialCatalog.Split(new char[] { '=' });
                        conn.Open();
                        string databaseName = CorrectingDatabaseNameForSaveToFile(initialCatalogData[1]);
                        // The raw name goes into the bracketed identifier with each ']' doubled,
                        // e.g. a]b becomes [a]]b]. The sanitized name forms the file name, which
                        // starts with a single backslash and is resolved by the SQL Server service
                        // on its own machine.
                        string sql = "BACKUP DATABASE [" +
                            initialCatalogData[1].Replace("]", "]]") +
                            "] TO DISK = '\\" + databaseName + ".bak'";
                        SqlCommand command = new SqlCommand(sql, conn);
                        command.ExecuteNonQuery();
                        conn.Close();
                    }

                }
                Tracer.TraceMessage("Database Backup completed", EntryType.Information);

            }
            catch (Exception ex)
            {
                throw new Exception("Can't backup database reason : ", ex);
            }
        }

        
        /// <summary>
        /// Returns true and shows a message box when the stored version differs from the required
        /// one, including when it is higher. When tConfigs or its version row is missing it returns
        /// false with no message, even though UpdateDatabaseToActualVersion would then run every
        /// step. A non-integer stored value makes Int32.Parse throw out of this method.
        /// </summary>
        internal static bool CheckingVersion(string directConnectionString, string connectionString)
        {
            bool ifNeedUpdate = false;
            var sslDbVersion = ConfigurationManagerExternal.GetByKey(directConnectionString,ConfigKeyType.DatabaseVersion);
            if (sslDbVersion != null)
            {
                int currentVersion = Int32.Parse(sslDbVersion.value);
                if (Configuration_.ExternalSSUDatabaseActualVersion != currentVersion)
                {
                    System.Windows.Forms.MessageBox.Show("Database version = " + currentVersion + " , actual database version = " + Configuration_.ExternalSSUDatabaseActualVersion + "." + Environment.NewLine + "Database need update to actual version.", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    ifNeedUpdate = true;
                }
            }
            return ifNeedUpdate;
        }
    }
}
