using System;
using System.Collections.Generic;
using System.Linq;
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;
using welvitec.ECOPlatform.Core.ActiveDirectory;
using welvitec.ECOPlatform.ExchangeProvider.Content;

namespace welvitec.PublicFolderMigrationWizard
{
    /// <summary>
    /// Runs the migration of one Exchange contact folder into the external database: reads the
    /// folder's contacts, the address book and the legacy DN map from Active Directory, then hands
    /// them to SqlServerLogic.Migrate.
    /// </summary>
    public class MigrationController
    {
        private readonly ExchangeLogic _exchange;
        private readonly ExchangeFolder _folder;
        private readonly string _server;
        private readonly string _db;
        private readonly string[] _trustedDomains;

        public MigrationController(ExchangeLogic exchange, ExchangeFolder folder, string server, string db, string[] trustedDomains)
        {
            _exchange = exchange;
            _folder = folder;
            _server = server;
            _db = db;
            _trustedDomains = trustedDomains;
        }

        /// <summary>
        /// A failure before Migrate is reported through Result, as Migrate reports its own, and
        /// nothing is written.
        /// </summary>
        public MigrationResult StartMigration()
        {
            ExchangeContactItem[] contacts;
            var adList = new List<string>();
            var dnMap = new Dictionary<string, string>();
            try
            {
                contacts = _exchange.GetFolderContacts(_folder.EntryID, _folder.StoreType);

                if (_trustedDomains != null && _trustedDomains.Length > 0)
                {
                    adList.AddRange(new ActiveDirectoryFetcher(ObjectClass.User, _trustedDomains, false)
                        .FetchItems(new[] { "mail" }, null)
                        .Select(item => item["mail"] as string)
                        .Where(mail => !string.IsNullOrEmpty(mail)));

                    // An Email1 without '@' is an X.500 legacyExchangeDN.
                    List<string> legacyDNs = contacts.Select(c => c.Email1)
                        .Where(email => !string.IsNullOrEmpty(email) && !email.Contains('@'))
                        .Distinct().ToList();
                    foreach (var pair in new ActiveDirectoryEmailResolver(_trustedDomains).GetInternalEmailslegacyExchangeDN(legacyDNs))
                        dnMap[pair.Key] = pair.Value;
                }
            }
            catch (Exception ex)
            {
                return new MigrationResult { Result = ex.ToFullString() };
            }

            Tracer.TraceMessage("Folder contacts = " + contacts.Length + ", address book e-mails = " + adList.Count + ", resolved legacy DNs = " + dnMap.Count, EntryType.Information);
            return SqlServerLogic.Migrate(_server, _db, _folder, contacts, adList, _exchange.Columns, dnMap);
        }
    }
}
