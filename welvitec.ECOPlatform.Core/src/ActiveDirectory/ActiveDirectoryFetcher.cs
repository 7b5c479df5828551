using System;
using System.Collections.Generic;
using System.Configuration;
using System.DirectoryServices;
using System.Linq;

namespace welvitec.ECOPlatform.Core.ActiveDirectory
{
    /// <summary>
    /// Searches the given domains for objects of one class. The server is the domain itself, or the
    /// app setting ActiveDirectory.Server (host:port); ActiveDirectory.User and ActiveDirectory.Password,
    /// when set, bind with a simple bind, else the default credentials are used.
    /// </summary>
    public class ActiveDirectoryFetcher
    {
        private const int PageSize = 1000;
        private readonly ObjectClass _objectClass;
        private readonly string[] _domains;
        private readonly bool _recursive;

        public ActiveDirectoryFetcher(ObjectClass objectClass, string[] domains, bool recursive)
        {
            _objectClass = objectClass;
            _domains = domains ?? new string[0];
            _recursive = recursive;
        }

        /// <summary>False leaves out the objects marked isCriticalSystemObject.</summary>
        public bool IncludeSystemObjects { get; set; }

        /// <summary>An attr=value fragment that every object found must match as well.</summary>
        public string CustomFilter { get; set; }

        /// <summary>The given domains, without empty and repeated ones.</summary>
        public IEnumerable<string> Domains
        {
            get { return _domains.Where(domain => !string.IsNullOrEmpty(domain)).Distinct(StringComparer.OrdinalIgnoreCase).ToArray(); }
        }

        /// <summary>
        /// One paged subtree search per domain, loading only the named attributes. An empty
        /// organizationalUnit searches the whole domain, else that OU path below it.
        /// </summary>
        public IEnumerable<ActiveDirectoryItem> FetchItems(string[] attributeNames, string organizationalUnit)
        {
            var items = new List<ActiveDirectoryItem>();
            foreach (string domain in Domains)
            {
                using (DirectoryEntry root = CreateEntry(domain, organizationalUnit))
                using (var searcher = new DirectorySearcher(root, GetFilter(), attributeNames ?? new string[0], SearchScope.Subtree))
                {
                    searcher.PageSize = PageSize;
                    searcher.ReferralChasing = _recursive ? ReferralChasingOption.All : ReferralChasingOption.None;
                    using (SearchResultCollection results = searcher.FindAll())
                    {
                        foreach (SearchResult result in results)
                            items.Add(new ActiveDirectoryItem(result));
                    }
                }
            }

            return items;
        }

        private string GetFilter()
        {
            string filter = _objectClass == ObjectClass.User ? "(objectClass=user)(objectCategory=person)" : string.Empty;
            if (!IncludeSystemObjects)
                filter += "(!(isCriticalSystemObject=TRUE))";
            if (!string.IsNullOrEmpty(CustomFilter))
                filter += "(" + CustomFilter + ")";
            return "(&" + filter + ")";
        }

        private static DirectoryEntry CreateEntry(string domain, string organizationalUnit)
        {
            // a.b.c is the base DN DC=a,DC=b,DC=c; a domain that is a DN already is taken as it is.
            string baseDN = domain.Contains("=") ? domain : string.Join(",", domain.Split('.').Select(part => "DC=" + part));
            if (!string.IsNullOrEmpty(organizationalUnit))
                baseDN = organizationalUnit + "," + baseDN;

            string server = ConfigurationManager.AppSettings["ActiveDirectory.Server"];
            string path = "LDAP://" + (string.IsNullOrEmpty(server) ? domain : server) + "/" + baseDN;

            string user = ConfigurationManager.AppSettings["ActiveDirectory.User"];
            return string.IsNullOrEmpty(user)
                ? new DirectoryEntry(path)
                : new DirectoryEntry(path, user, ConfigurationManager.AppSettings["ActiveDirectory.Password"], AuthenticationTypes.None);
        }
    }
}
