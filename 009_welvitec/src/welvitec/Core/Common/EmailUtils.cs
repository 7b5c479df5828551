namespace welvitec.Core.Common
{
    public static class EmailUtils
    {
        /// <summary>
        /// True for one address local@domain: no whitespace, exactly one '@', a non-empty local
        /// part and a domain of at least two non-empty labels. X.500 legacy DNs are not valid.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            if (string.IsNullOrEmpty(email))
                return false;
            foreach (char c in email)
            {
                if (char.IsWhiteSpace(c))
                    return false;
            }
            string[] parts = email.Split('@');
            if (parts.Length != 2 || parts[0].Length == 0)
                return false;
            string[] labels = parts[1].Split('.');
            if (labels.Length < 2)
                return false;
            foreach (string label in labels)
            {
                if (label.Length == 0)
                    return false;
            }
            return true;
        }
    }
}
