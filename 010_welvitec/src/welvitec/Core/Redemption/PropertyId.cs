namespace welvitec.Core.Redemption
{
    /// <summary>
    /// Property tags read through the property indexer, which takes an int.
    /// </summary>
    public static class PropertyId
    {
        public const int PR_ENTRYID = 0x0FFF0102;
    }
}
