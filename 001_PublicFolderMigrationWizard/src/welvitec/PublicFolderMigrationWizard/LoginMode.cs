namespace welvitec.PublicFolderMigrationWizard
{
    /// <summary>
    /// How the Redemption provider logs on to Exchange on Step 3.
    /// </summary>
    public enum LoginMode
    {
        /// <summary>By mailbox alias and Exchange server name.</summary>
        AliasAndName,
        /// <summary>By an Outlook profile of this machine.</summary>
        Profile
    }
}
