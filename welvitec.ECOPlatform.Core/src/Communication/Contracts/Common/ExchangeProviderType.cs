namespace welvitec.ECOPlatform.Core.Communication.Contracts.Common
{
    /// <summary>
    /// The way Exchange is reached. The values are distinct: dictionaries are built with one key per value.
    /// </summary>
    public enum ExchangeProviderType
    {
        RDO = 1,
        FENRELIA2 = 2,
        EWS = 3,
        MAPI = 4,
        Mcr = 5
    }
}
