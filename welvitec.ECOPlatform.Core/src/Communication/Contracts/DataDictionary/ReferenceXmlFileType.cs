namespace welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary
{
    /// <summary>
    /// The reference XML files; the name is the file name without extension.
    /// </summary>
    public enum ReferenceXmlFileType
    {
        EPS,
        MCLList,
        MCLSource
    }
}
