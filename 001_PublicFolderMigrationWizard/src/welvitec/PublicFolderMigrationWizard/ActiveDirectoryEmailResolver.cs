using System;
using System.Collections.Generic;
using System.Linq;
using welvitec.ECOPlatform.Core.ActiveDirectory;

namespace welvitec.PublicFolderMigrationWizard
{
    /// <summary>
    /// Resolves legacyExchangeDN (X.500) addresses to the mail of the user that has them, in the
    /// given Active Directory domains.
    /// </summary>
    public class ActiveDirectoryEmailResolver : IActiveDirectoryEmailResolver
    {
        private readonly string[] _domains;

        public ActiveDirectoryEmailResolver(string[] domains)
        {
            _domains = domains;
        }

        /// <summary>
        /// One search for all users. A DN maps to the mail of the user whose legacyExchangeDN equals
        /// it, ignoring case; it is keyed as passed. DNs without such a user, or whose user has no
        /// mail, are left out. An empty list searches nothing.
        /// </summary>
        public IDictionary<string, string> GetInternalEmailslegacyExchangeDN(List<string> odns)
        {
            var emails = new Dictionary<string, string>();
            if (odns == null || odns.Count == 0)
                return emails;

            ActiveDirectoryItem[] users = new ActiveDirectoryFetcher(ObjectClass.User, _domains, false)
                .FetchItems(new[] { "legacyExchangeDN", "mail" }, null).ToArray();
            foreach (string odn in odns.Distinct())
            {
                ActiveDirectoryItem user = users.FirstOrDefault(u => string.Equals(u["legacyExchangeDN"] as string, odn, StringComparison.OrdinalIgnoreCase));
                string mail = user == null ? null : user["mail"] as string;
                if (!string.IsNullOrEmpty(mail))
                    emails[odn] = mail;
            }
            return emails;
        }
    }
}
