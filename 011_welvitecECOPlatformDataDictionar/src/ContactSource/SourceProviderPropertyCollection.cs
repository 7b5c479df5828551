using System.Collections.Generic;

namespace welvitec.ECOPlatform.DataDictionary.ContactSource
{
    /// <summary>
    /// The values of one contact as a source gives them.
    /// </summary>
    public class SourceProviderPropertyCollection : List<SourceProviderProperty>
    {
        public SourceProviderPropertyCollection()
        {
        }

        public SourceProviderPropertyCollection(IEnumerable<SourceProviderProperty> properties)
            : base(properties)
        {
        }
    }
}
