using System;

namespace welvitec.ECOPlatform.DataDictionary.ContactSource
{
    /// <summary>
    /// An alternate contact source read through OLE DB (SQL Server, Access, Excel, text files).
    /// </summary>
    public class AlternateOleSourceProvider : OleSourceProvider
    {
        public AlternateOleSourceProvider(string sourceName, Action<int> setCompletion, int minCompletion, int maxCompletion,
                                          string[] specificColumns, string connectionString, string query)
            : base(sourceName, ContactSourceProviderType.AlternateContactSourceOLE, setCompletion, minCompletion, maxCompletion,
                   specificColumns, connectionString, query)
        {
        }
    }
}
