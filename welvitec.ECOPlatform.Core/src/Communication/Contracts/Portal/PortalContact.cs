using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;

namespace welvitec.ECOPlatform.Core.Communication.Contracts.Portal
{
    /// <summary>A merged contact as the portal shows it: fields, unique id, manager and SSU id.</summary>
    public class PortalContact
    {
        public PortalContact(DataDictionaryField[] fields, string uid, string manager, string ssu)
        {
            Fields = fields;
            Uid = uid;
            Manager = manager;
            Ssu = ssu;
        }

        public DataDictionaryField[] Fields { get; set; }
        public string Uid { get; set; }
        public string Manager { get; set; }
        public string Ssu { get; set; }
    }
}
