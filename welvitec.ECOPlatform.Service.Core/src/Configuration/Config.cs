using System;
using System.Linq;

namespace welvitec.ECOPlatform.Service.Core.Configuration
{
    /// <summary>
    /// Settings shared by the whole host.
    /// </summary>
    public static class Config
    {
        public static class Global
        {
            /// <summary>
            /// appSettings TrustedDomains: the Active Directory domains, separated by ';' or ',';
            /// an empty array when absent.
            /// </summary>
            public static string[] TrustedDomains
            {
                get
                {
                    string value = System.Configuration.ConfigurationManager.AppSettings["TrustedDomains"] ?? string.Empty;
                    return value.Split(new[] { ';', ',' }).Select(domain => domain.Trim()).Where(domain => domain.Length > 0).ToArray();
                }
            }
        }
    }
}
