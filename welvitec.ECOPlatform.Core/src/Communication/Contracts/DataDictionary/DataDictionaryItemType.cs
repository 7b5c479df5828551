using System;

namespace welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary
{
    /// <summary>
    /// Kinds of data dictionary items and the groups they form. The ten ACS leaves, the BES, merged
    /// and two reference XML bits are distinct; the other names are aliases of them or their groups.
    /// Stored as integers in the cache files.
    /// </summary>
    [Flags]
    public enum DataDictionaryItemType
    {
        Unknown = 0,

        BlackberryPin = 1,
        BlackberryEmail = 2,
        BlackberryCsv = 4,
        RimBlackBerryTxtFile = 8,
        RimBlackBerryCsvFile = 16,
        ActiveDirectory = 32,
        ActiveDirectoryGroup = 64,
        ActiveDirectoryContact = 128,
        ExchangeGAL = 256,
        ExchangePublicFolder = 512,

        SqlServer = BlackberryPin,
        Mcr = BlackberryEmail,
        MasterContactRepository = BlackberryEmail,
        Access = BlackberryCsv,
        Text = RimBlackBerryTxtFile,
        Excel = RimBlackBerryCsvFile,
        Sqlite = ActiveDirectoryGroup,
        SalesForce = ActiveDirectoryContact,
        Smtp = ExchangeGAL,
        Outlook = ExchangePublicFolder,
        ExchangeFolder = ExchangePublicFolder,

        AlternateContactSource = BlackberryPin | BlackberryEmail | BlackberryCsv | RimBlackBerryTxtFile | RimBlackBerryCsvFile |
                                 ActiveDirectory | ActiveDirectoryGroup | ActiveDirectoryContact | ExchangeGAL | ExchangePublicFolder,
        AllACS = AlternateContactSource,
        AlternatePublicContactSource = AlternateContactSource,
        AlternatePrivateContactSource = AlternateContactSource,
        OutlookExchangeConnector = AlternateContactSource,
        Containter = AlternateContactSource,

        BlackberryServerConnector = 1024,
        AllBES = BlackberryServerConnector,

        MergedContacts = 2048,
        Mrg = MergedContacts,
        storageMergedContacts = MergedContacts,

        ReferenceXMLEPS = 4096,
        XmlReferenceEPS = ReferenceXMLEPS,
        Xml = ReferenceXMLEPS,
        ReferenceXMLMCL = 8192,
        XmlReferenceMCL = ReferenceXMLMCL,
        storageReferenceXml = ReferenceXMLEPS | ReferenceXMLMCL,

        Any = 16383
    }
}
