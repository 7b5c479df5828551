namespace welvitec.ECOPlatform.Core.ActiveDirectory
{
    /// <summary>
    /// The kinds of directory objects a fetcher looks for.
    /// </summary>
    public enum ObjectClass
    {
        /// <summary>People: (&amp;(objectClass=user)(objectCategory=person)).</summary>
        User
    }
}
