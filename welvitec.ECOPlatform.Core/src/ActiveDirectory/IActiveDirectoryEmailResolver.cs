using System.Collections.Generic;

namespace welvitec.ECOPlatform.Core.ActiveDirectory
{
    /// <summary>
    /// Resolves legacyExchangeDN (X.500) addresses to SMTP addresses. The host implements it.
    /// </summary>
    public interface IActiveDirectoryEmailResolver
    {
        /// <summary>Gives the SMTP address of each address it can resolve, keyed by that address.</summary>
        IDictionary<string, string> GetInternalEmailslegacyExchangeDN(List<string> odns);
    }
}
