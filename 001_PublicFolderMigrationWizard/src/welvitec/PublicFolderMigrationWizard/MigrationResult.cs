using System.Collections.Generic;

namespace welvitec.PublicFolderMigrationWizard
{
    /// <summary>
    /// Outcome of one folder migration: a null or empty Result means success, else it holds the
    /// failure text; the lists and counts make the summary shown on Step 5.
    /// </summary>
    public class MigrationResult
    {
        public MigrationResult()
        {
            CorrectDNEmails = new List<string>();
            ContactWithExistingEmails = new List<string>();
            IncorrectEmails = new List<string>();
            NotAddedUsers = new List<string>();
        }

        public string Result { get; set; }

        /// <summary>"   [legacy DN] = [address]" for each legacy DN resolved through Active Directory.</summary>
        public List<string> CorrectDNEmails { get; private set; }

        /// <summary>Addresses of contacts that were in the database already and only joined the folder's group.</summary>
        public List<string> ContactWithExistingEmails { get; private set; }

        /// <summary>Addresses with '@' that are not valid e-mail addresses; the contacts were added.</summary>
        public List<string> IncorrectEmails { get; private set; }

        /// <summary>Legacy DNs that Active Directory did not resolve; the contacts were added with them.</summary>
        public List<string> NotAddedUsers { get; private set; }

        public int AddedCount { get; set; }

        public int EmptyEmailsCount { get; set; }
    }
}
