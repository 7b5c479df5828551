namespace welvitec.ECOPlatform.Core.Communication.Contracts.Common
{
    /// <summary>
    /// How an Exchange folder is shown to a user.
    /// </summary>
    public static class ExchangeFolderDataContract
    {
        private const string DefaultIconName = "folder_icon.png";

        /// <summary>
        /// The icon key of a folder: by its default item type (Appointment, Contact, Task, Journal,
        /// Note), and for mail and post folders by the name of the special folder; any other folder
        /// gets folder_icon.png.
        /// </summary>
        public static string GetIconName(string folderName, string defaultItemTypeName)
        {
            switch (defaultItemTypeName)
            {
                case "Appointment": return "folder_calendar_icon.png";
                case "Contact": return "folder_contact_icon16b.png";
                case "Task": return "folder_tasks_icon.png";
                case "Journal": return "folder_journal_icon.png";
                case "Note": return "folder_notes_icon.png";
            }

            switch (folderName)
            {
                case "Inbox": return "folder_inbox_icon.png";
                case "Outbox": return "folder_outbox_icon.png";
                case "Sent Items": return "folder_sent_icon.png";
                case "Deleted Items": return "folder_recycle_icon.png";
                case "Junk E-mail": return "folder_junk_icon.png";
                case "RSS Feeds": return "folder_rss_icon.png";
                case "Conflicts": return "folder_conflicts_icon.png";
                case "Sync Issues":
                case "Local Failures":
                case "Server Failures": return "folder_failures_icon.png";
                default: return DefaultIconName;
            }
        }
    }
}
