namespace welvitec.ECOPlatform.Core.Communication.Contracts.Common
{
    /// <summary>
    /// The keys of tConfigs; the value is tConfigs.id.
    /// </summary>
    public enum ConfigKeyType
    {
        DatabaseVersion = 1
    }
}
