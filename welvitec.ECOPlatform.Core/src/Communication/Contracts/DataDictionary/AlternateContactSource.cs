/*
 * Holds one alternate contact source as data. The `SourceItem` base takes the type, name, columns,
 * mail entry id and update state. This class adds the source's settings, such as trust ranking,
 * server, connection string and query, along with the source's contacts. The constructor stores
 * each argument in the property of the same name without checking it, and keeps the caller's
 * contacts array itself rather than a copy.
 */
using System;

namespace welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary
{
    /// <summary>An alternate contact source (ACS) and its contacts.</summary>
    public class AlternateContactSource : SourceItem
    {
        /// <summary>
        /// Arguments must come in exactly this order; many adjacent ones are strings, so two
        /// swapped arguments still compile.
        /// </summary>
        public AlternateContactSource(DataDictionaryItemType type, string name, DataDictionaryColumn[] columns, string sourceMailEntryID,
                                      bool lastUpdateSuccessful, DateTime lastFetchDate, DateTime lastUpdateDate, int trustRanking,
                                      string folderEntryID, bool inactive, string description, string exchangeServer, string smtp,
                                      string path, string adminsEmail, string admins, string connectionString, string query,
                                      SourceContact[] contacts)
            : base(type, name, columns, sourceMailEntryID, lastUpdateSuccessful, lastFetchDate, lastUpdateDate)
        {
            TrustRanking = trustRanking;
            FolderEntryID = folderEntryID;
            Inactive = inactive;
            Description = description;
            ExchangeServer = exchangeServer;
            SMTP = smtp;
            Path = path;
            AdminsEmail = adminsEmail;
            Admins = admins;
            ConnectionString = connectionString;
            Query = query;
            Contacts = contacts;
        }

        public int TrustRanking { get; set; }
        public string FolderEntryID { get; set; }
        public bool Inactive { get; set; }
        public string Description { get; set; }
        public string ExchangeServer { get; set; }
        public string SMTP { get; set; }
        public string Path { get; set; }
        public string AdminsEmail { get; set; }
        public string Admins { get; set; }
        public string ConnectionString { get; set; }
        public string Query { get; set; }
        public SourceContact[] Contacts { get; set; }
    }
}
