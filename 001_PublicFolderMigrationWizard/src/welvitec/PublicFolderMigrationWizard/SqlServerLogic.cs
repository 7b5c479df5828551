/*
 * Builds SQL Server connection strings from the wizard's choices, lists servers and databases,
 * creates a database and its schema, and migrates an Exchange public folder's contacts into the
 * external users database. The static Authentication fragment is shared state:
 * SetAuthenticationString or ConstructConnectionString has to run first, because GetDbList,
 * CreateDatabase, CreateTables, Migrate and CheckingVersionConfigValue append it to their
 * connection strings. Direct connection strings come from the "ExternalSSUDatabaseDirect" app
 * setting, and the metadata string wraps that in "ExternalSSUDatabaseMetadata". Migrate records
 * the folder as a group, adds or reuses contacts by email, copies mapped properties, turns
 * categories into groups and gathers counts and lists in a MigrationResult.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Linq;
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;
using welvitec.ECOPlatform.Core.Communication.Contracts;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.DataDictionary;
using welvitec.ECOPlatform.ExchangeProvider.Content;
using welvitec.ECOPlatform.Service.Core;
#endregion

namespace welvitec.PublicFolderMigrationWizard
{
	public sealed class SqlServerLogic
	{
		/// <summary>
		/// Credential fragment appended to connection strings. While it is still empty, those
		/// strings carry no authentication keys.
		/// </summary>
		private static string Authentication = "";

		public static void SetAuthenticationString(bool isWindowsAuth, string login = "", string password = "")
		{
			// Both branches pad the fragment with a leading space and a trailing semicolon, so it
			// can be appended after other keys. For example, login "sa" and password "p" give "
			// User ID=sa;Password=p; ".
			if (isWindowsAuth)
				Authentication = " Integrated Security=True; ";
			else
			{
				// The builder quotes values that contain characters such as ';' or '=', so odd
				// passwords cannot split the string into extra keys.
				var builder = new SqlConnectionStringBuilder();
				builder.UserID = login ?? string.Empty;
				builder.Password = password ?? string.Empty;
				Authentication = " " + builder.ConnectionString + "; ";
			}
		}

		/// <summary>
		/// constructs connection string for Direct connection type
		/// </summary>
		/// <param name="server"></param>
		/// <param name="db"></param>
		/// <param name="isWindowsAuth"></param>
		/// <param name="login"></param>
		/// <param name="password"></param>
		/// <returns></returns>        
		public static string ConstructConnectionString(string server, string db, bool isWindowsAuth, bool isTcp, string tcpPort, string login, string password)
		{
			// Side effect: the static Authentication is replaced here, and every later method in
			// this class reuses it.
			SetAuthenticationString(isWindowsAuth, login, password);
			return GetDirectConnectionString(server, db, Authentication, isTcp, tcpPort);
		}

		private static string GetDirectConnectionString(string server, string db, string authentication, bool isTcp, string tcpPort)
		{
			// With TCP selected, server "HOST\SQL" and port "1433" become "tcp:HOST\SQL,1433". An
			// empty or null port leaves "tcp:HOST\SQL".
			if (isTcp)
			{
				server = "tcp:" + server;
				if (!string.IsNullOrEmpty(tcpPort))
					server = server + "," + tcpPort;
			}

			// The setting's placeholders are {0} server, {1} database and {2} authentication. If
			// the key is missing, string.Format receives null and throws ArgumentNullException.
			return string.Format(ConfigurationManager.AppSettings["ExternalSSUDatabaseDirect"], server, db, authentication);
		}

		/// <summary>
		/// Gets list of avaibale sql servers
		/// </summary>
		/// <returns></returns>
		public static List<string> GetServersList()
		{
			List<string> serversList = new List<string>();

			// Each row describes one SQL Server instance found by network enumeration.
			DataTable serverTable = SqlDataSourceEnumerator.Instance.GetDataSources();

			foreach (DataRow row in serverTable.Rows)
			{
				// An empty InstanceName marks a default instance, so only the server name is
				// added; otherwise "SERVER\INSTANCE" is built.
				if (! string.IsNullOrEmpty(row["InstanceName"].ToString()))
					serversList.Add(row["ServerName"].ToString() + "\\" + row["InstanceName"].ToString());
				else
					serversList.Add(row["ServerName"].ToString());
			}

			return serversList;
		}

		/// <summary>
		/// Gets list of available dbs on server
		/// </summary>
		/// <param name="connString">short version for connection string which looks like: 
		/// "Server=SERVER\\INSTANCE; Initial Catalog=SSUInternal; Persist Security Info=True; "  
		/// method adds there login and password then. Does not operate with Authentication string here!</param>
		/// <returns></returns>
		public static List<string> GetDbList(string connString)
		{
			List<string> dbList = new List<string>();

			// Authentication is concatenated directly, so connString must end with a key separator
			// for the two parts to stay distinct.
			using (SqlConnection connection = new SqlConnection(connString + Authentication))
			{
				connection.Open();
				// The schema table stays in memory, so the connection can be closed before its
				// rows are read.
				DataTable dtb = connection.GetSchema("Databases");
				connection.Close();


				foreach (DataRow row in dtb.Rows)
					dbList.Add(row["database_name"].ToString());
			}

			return dbList;
		}

		/// <summary>
		/// Creates database with name dbName
		/// </summary>
		/// <param name="selectedServer">sql server to create database on</param>
		/// <param name="dbName"></param>
		public static void CreateDatabase(string selectedServer, string dbName, bool isTcp, string tcpPort)
		{
			// Same TCP prefix and port rule as GetDirectConnectionString.
			if (isTcp)
			{
				selectedServer = "tcp:" + selectedServer;
				if (!string.IsNullOrEmpty(tcpPort))
					selectedServer = selectedServer + "," + tcpPort;
			}

			// No Initial Catalog is given, so the command runs in the login's default database.
			string connectionString = "Data Source=" + selectedServer + "; " + Authentication;

			// The name is bracket-quoted with ']' doubled, so "a]b" becomes "[a]]b]". A null name
			// becomes an empty one.
			string commandText = "CREATE DATABASE [" + (dbName ?? string.Empty).Replace("]", "]]") + "]";
			using (SqlConnection myConn = new SqlConnection(connectionString))
			{
				SqlCommand myCommand = new SqlCommand(commandText, myConn);
				myConn.Open();
				myCommand.ExecuteNonQuery();
				myConn.Close();
			}
		}

		/// <summary>
		/// Creates necessary tables based on migration provider objects in specified database
		/// </summary>
		/// <param name="server"></param>
		/// <param name="db"></param>
		public static void CreateTables(string server, string db, bool isNewDb, bool isTcp, string tcpPort)
		{
			// Creates or upgrades the schema through the metadata connection. isNewDb is passed
			// through to DatabaseManagerExternal unchanged.
			string connectionString = GetDirectConnectionString(server, db, Authentication, isTcp, tcpPort);

			var metadataConnectionString = string.Format(ConfigurationManager.AppSettings["ExternalSSUDatabaseMetadata"], connectionString);
			DatabaseManagerExternal.UpdateDatabaseToActualVersion(connectionString, metadataConnectionString, isNewDb);

		}

		/// <summary>
		/// migrates contacts from folder to specified database
		/// </summary>
		/// <param name="server">sql server where db resides</param>
		/// <param name="db">database name</param>
		/// <param name="folder">folder from which migration is performed</param>
        /// <param name="folderContacts">contacts from which migration is performed</param>
        /// <param name="adContactsEmail1s">AD contact list</param>
        /// <param name="welvitecFields">list of fields in destination database</param>
        /// <param name="legasyExchangeDNs"></param>
		/// <returns></returns>
		public static MigrationResult Migrate(
            string       server, 
            string       db, 
            ExchangeFolder folder,
            ExchangeContactItem[] folderContacts,
            List<string> adContactsEmail1s,
            welvitec.ECOPlatform.DataDictionary.ContactSource.SourceProviderColumnCollection welvitecFields,
            Dictionary<string, string> legasyExchangeDNs)
		{
			var migrationResult = new MigrationResult();

			// The server is used exactly as given, without the tcp: prefix and port that
			// GetDirectConnectionString adds.
			string connectionString = string.Format(ConfigurationManager.AppSettings["ExternalSSUDatabaseDirect"],server, db, Authentication);

			var metadataConnectionString = string.Format(ConfigurationManager.AppSettings["ExternalSSUDatabaseMetadata"], connectionString);

			// Every legacy DN mapping is listed as "   [key] = [value]" before any database work,
			// so the list is filled even when the folder turns out to be migrated already.
			migrationResult.CorrectDNEmails.AddRange(legasyExchangeDNs.Select(w => "   [" + w.Key + "] = [" + w.Value + "]"));

			// Only the masked form reaches the trace.
			Tracer.TraceMessage("Using the following connection string to db: " + HidePassword(connectionString), EntryType.Information);

			try
			{
                using (var dbContext = new ExternalUsersDataContext(metadataConnectionString))
                {
                    // A folder is recognised by its EntryID. If a group with that EntryID exists,
                    // nothing is written and only the message is returned.
                    if (
                        dbContext.tGroups.FirstOrDefault(
                            tGroup => tGroup.entryId == folder.EntryID) !=
                        null)
                    {
                        migrationResult.Result = "You have already migrated this public folder to database. ";
                        return migrationResult;
                    }

                    // The folder group is saved at once so that newFolder.id is available for the
                    // membership rows created below.
                    tGroup newFolder = new tGroup();
                    newFolder.entryId = folder.EntryID;
                    newFolder.name = folder.Name;
                    newFolder.originalPath = folder.GetFolderPath();
                    newFolder.owner = folder.GetOwner();

                    dbContext.AddTotGroups(newFolder);
                    dbContext.SaveChanges();

                    Tracer.TraceMessage("Folder contacts (count) = " + folderContacts.Length, EntryType.Information);
                    foreach (ExchangeContactItem folderContact in folderContacts)
                    {
                        tContact dbContact = null;

                        if (!string.IsNullOrEmpty(folderContact.Email1))
                        {
                            // Matching ignores case on both sides, and the first stored contact
                            // with that email is reused.
                            tContact existedContact = dbContext.tContacts.FirstOrDefault(c => c.email1.ToLower() == folderContact.Email1.ToLower());

                            if (existedContact == null)
                            {
                                // New contact: it is saved immediately because its id is needed
                                // for the relation and field-value rows.
                                dbContact = CreateUser(folderContact.Email1, legasyExchangeDNs, adContactsEmail1s,
                                    ref migrationResult);

                                dbContext.AddTotContacts(dbContact);
                                dbContext.SaveChanges();

                                tContactsInGroup relation = new tContactsInGroup();
                                relation.contactId = dbContact.id;
                                relation.groupId = newFolder.id;

                                dbContext.AddTotContactsInGroups(relation);

                                migrationResult.AddedCount++;

                                foreach (ExchangeContactItem.Property property in folderContact.Properties)
                                {
                                    // Properties with tag -1, a null value or an empty string are
                                    // skipped.
                                    if (property.Tag != -1 && property.Value != null && property.Value.ToString() != string.Empty)
                                    {
                                        // A property is kept only if some destination field's
                                        // ExchangeId equals its tag. Unmatched properties are
                                        // dropped.
                                        var field = welvitecFields.FirstOrDefault(f => f.ExchangeId.HasValue && (int)f.ExchangeId.Value == property.Tag);

                                        if (field != null)
                                        {
                                            tFieldValue tempValue = new tFieldValue();
                                            tempValue.contactId = dbContact.id;
                                            // A field without an Id is stored with field id -1.
                                            tempValue.welvitecFieldId = field.Id.HasValue ? Convert.ToInt32(field.Id.Value) : -1;
                                            tempValue.value = property.Value.ToString();
                                            tempValue.isPrivate = false;

                                            dbContext.AddTotFieldValues(tempValue);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Existing contact: only the membership in this folder's group is
                                // added. Its properties are not copied, and the email is reported.
                                migrationResult.ContactWithExistingEmails.Add(folderContact.Email1);
                                dbContact = existedContact;

                                tContactsInGroup relation = new tContactsInGroup();
                                relation.contactId = dbContact.id;
                                relation.groupId = newFolder.id;

                                dbContext.AddTotContactsInGroups(relation);
                            }
                        }
                        else
                        {
                            // A contact without Email1 is never matched against stored contacts,
                            // so each one creates a new row.
                            dbContact = CreateUser(folderContact.Email1, legasyExchangeDNs, adContactsEmail1s,
                                ref migrationResult);

                            dbContext.AddTotContacts(dbContact);
                            dbContext.SaveChanges();

                            tContactsInGroup relation = new tContactsInGroup();
                            relation.contactId = dbContact.id;
                            relation.groupId = newFolder.id;

                            dbContext.AddTotContactsInGroups(relation);

                            migrationResult.AddedCount++;

                            foreach (ExchangeContactItem.Property property in folderContact.Properties)
                            {
                                if (property.Tag != -1 && property.Value != null && property.Value.ToString() != string.Empty)
                                {
                                    var field = welvitecFields.FirstOrDefault(f => f.ExchangeId.HasValue && (int)f.ExchangeId.Value == property.Tag);

                                    if (field != null)
                                    {
                                        tFieldValue tempValue = new tFieldValue();
                                        tempValue.contactId = dbContact.id;
                                        tempValue.welvitecFieldId = field.Id.HasValue ? Convert.ToInt32(field.Id.Value) : -1;
                                        tempValue.value = property.Value.ToString();
                                        tempValue.isPrivate = false;

                                        dbContext.AddTotFieldValues(tempValue);
                                    }
                                }
                            }
                        }

                        //SAVING CONTACT
                        dbContext.SaveChanges();

                        //processing keywords              
                        if (folderContact.Category != null)
                            foreach (string keyword in folderContact.Category)
                            {
                                // Each category becomes a group with entryId "{Category}", looked
                                // up by name. It is created once and then reused across contacts
                                // and folders.
                                tGroup keywordGroup = dbContext.tGroups.FirstOrDefault(record => record.entryId == "{Category}" && record.name == keyword);
                                if (keywordGroup == null)
                                {
                                    keywordGroup = new tGroup();
                                    keywordGroup.entryId = "{Category}";
                                    keywordGroup.name = keyword;
                                    keywordGroup.originalPath = "Category\\" + keyword;
                                    keywordGroup.owner = "Category";
                                    dbContext.AddTotGroups(keywordGroup);
                                    dbContext.SaveChanges();

                                    Tracer.TraceMessage(keyword + " group was added from Categories", EntryType.Information);
                                }

                                // The membership is checked first so a contact is not joined twice
                                // to the same category group, for example when an existing contact
                                // already belongs to it.
                                tContactsInGroup keywordMembership = dbContext.tContactsInGroups.FirstOrDefault(record => record.contactId == dbContact.id && record.groupId == keywordGroup.id);
                                if (keywordMembership == null)
                                {
                                    keywordMembership = new tContactsInGroup();
                                    keywordMembership.contactId = dbContact.id;
                                    keywordMembership.groupId = keywordGroup.id;
                                    dbContext.AddTotContactsInGroups(keywordMembership);
                                }
                                // Saving after each keyword makes the new membership visible to
                                // the lookup for the next keyword, which matters when a category
                                // name repeats.
                                dbContext.SaveChanges();
                            }
                    }
                }

                // After the context is closed, a non-empty Email1 without '@' is treated as a
                // legacy DN.
                var invalidContacts = folderContacts.Where(w => !string.IsNullOrEmpty(w.Email1) && !w.Email1.Contains('@')).ToArray();

                int counter = 0;

                foreach (ExchangeContactItem item in invalidContacts)
                {
                    var correctDN = legasyExchangeDNs.FirstOrDefault(w => w.Key.Equals(item.Email1));

                    // A DN with no mapping entry gives a default pair whose Key is null, and that
                    // email is listed in NotAddedUsers.
                    if (string.IsNullOrEmpty(correctDN.Key))
                    {
                        counter++;
                        migrationResult.NotAddedUsers.Add(item.Email1);
                    }
                }
			}
			catch (Exception ex)
			{
				// Any exception ends the migration, and its full text becomes Result. Rows
				// committed by earlier SaveChanges calls stay in the database.
				migrationResult.Result = ex.ToFullString();
			}

			return migrationResult;
		}

		/// <summary>
		/// The password value is replaced with "*****". A string the builder cannot parse yields an
		/// empty string instead of the raw text.
		/// </summary>
		private static string HidePassword(string connectionString)
		{
			try
			{
				var builder = new SqlConnectionStringBuilder(connectionString);
				if (!string.IsNullOrEmpty(builder.Password))
					builder.Password = "*****";
				return builder.ConnectionString;
			}
			catch (ArgumentException)
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Builds an unsaved, disabled contact for one folder email and records problems with that
		/// email in mResult.
		/// </summary>
		private static tContact CreateUser(string folderContactEmail, Dictionary<string, string> legasyExchangeDNs, List<string> adContactsEmail1s, ref MigrationResult mResult)
		{
			tContact tempContact = new tContact();
			tempContact.lastRequestDate = null;
			tempContact.lastUpdateDate = null;
			tempContact.isEnabled = false;
			// The ssuid is "external" followed by the 32 hex digits of a new GUID with its dashes
			// removed.
			tempContact.ssuid = "external" + Guid.NewGuid().ToString().Replace("-", "");

			// DN lookup is an exact, case-sensitive key match. When nothing matches, the default
			// pair has a null Key.
			KeyValuePair<string, string> correctedEmail = legasyExchangeDNs.Where(w => w.Key.Equals(folderContactEmail)).FirstOrDefault();

			string email1 = folderContactEmail;

			if (!string.IsNullOrEmpty(correctedEmail.Key))
				email1 = correctedEmail.Value;

			// An address containing '@' is validated and stored even if invalid, but then also
			// listed in IncorrectEmails. Anything else, including an empty email or an unmapped
			// DN, counts toward EmptyEmailsCount.
			if (!string.IsNullOrEmpty(email1) && email1.Contains('@'))
			{
				if (!EmailUtils.IsValidEmail(email1))
					mResult.IncorrectEmails.Add(email1);
			}
			else
			{
				if (email1 == null) email1 = string.Empty;

				mResult.EmptyEmailsCount++;
			}

			tempContact.email1 = email1;
			tempContact.requestNow = false;

			UserProfileType initialType = UserProfileType.New;

			// The address book is searched with the original folder email, not the corrected one,
			// ignoring case.
			var itemIndAdressBook = adContactsEmail1s.Where(w => w.Equals(folderContactEmail, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();

			// The type becomes Company only when the email is neither in the address book nor in
			// the DN mapping; otherwise it stays New.
			if (string.IsNullOrEmpty(itemIndAdressBook) && string.IsNullOrEmpty(correctedEmail.Key))
				initialType = UserProfileType.Company;

			tempContact.UserProfileDisplay = (int)initialType;

			return tempContact;
		}

		/// <summary>
		/// Checks the database version through the same direct and metadata connection pair that
		/// CreateTables uses.
		/// </summary>
		internal static bool CheckingVersionConfigValue(string server, string db, bool isTcp, string tcpPort)
		{
			string connectionString = GetDirectConnectionString(server, db, Authentication, isTcp, tcpPort);

			var metadataConnectionString = string.Format(ConfigurationManager.AppSettings["ExternalSSUDatabaseMetadata"], connectionString);

			return DatabaseManagerExternal.CheckingVersion(connectionString, metadataConnectionString);
			
		}
	}
}
