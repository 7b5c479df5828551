using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;

namespace welvitec.ECOPlatform.Core.ActiveDirectory
{
    /// <summary>
    /// A directory object found by a search, with the attributes that were asked for.
    /// </summary>
    public class ActiveDirectoryItem
    {
        private const string DistinguishedNameAttribute = "distinguishedName";
        private readonly Dictionary<string, object> _attributes = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ActiveDirectoryItem(SearchResult result)
        {
            foreach (string name in result.Properties.PropertyNames)
            {
                ResultPropertyValueCollection values = result.Properties[name];
                if (values == null || values.Count == 0)
                    continue;
                _attributes[name] = values.Count == 1 ? values[0] : values.Cast<object>().ToArray();
            }

            // The path is LDAP://server/DN; servers without a distinguishedName attribute give the DN only there.
            string path = result.Path ?? string.Empty;
            int slash = path.IndexOf('/', path.IndexOf("//", StringComparison.Ordinal) + 2);
            DistinguishedName = this[DistinguishedNameAttribute] as string ?? (slash < 0 ? path : path.Substring(slash + 1));
        }

        /// <summary>
        /// Null when the object has no such attribute, the value when it has one, an object[] when it has several.
        /// </summary>
        public object this[string attributeName]
        {
            get
            {
                object value;
                if (_attributes.TryGetValue(attributeName, out value))
                    return value;
                return string.Equals(attributeName, DistinguishedNameAttribute, StringComparison.OrdinalIgnoreCase) ? DistinguishedName : null;
            }
        }

        public string DistinguishedName { get; private set; }
    }
}
