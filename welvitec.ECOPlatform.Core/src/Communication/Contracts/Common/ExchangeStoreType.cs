namespace welvitec.ECOPlatform.Core.Communication.Contracts.Common
{
    /// <summary>
    /// The Exchange store a folder lies in.
    /// </summary>
    public enum ExchangeStoreType
    {
        /// <summary>The user's mailbox.</summary>
        MailboxStore = 1,
        /// <summary>The public folders.</summary>
        PublicStore = 2,
        /// <summary>Both stores, the mailbox first.</summary>
        Auto = 3
    }
}
