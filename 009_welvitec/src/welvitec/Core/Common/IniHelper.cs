/*
 * Reads and writes a Windows INI file whose path is given to the constructor. Single values are
 * read, written and deleted through the kernel32 profile functions. Listing a whole section
 * instead reads the file line by line with a StreamReader.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace welvitec.Core.Common
{
    /// <summary>
    /// Handles interaction with windows ini file.
    /// </summary>
    public class IniHelper
    {
        #region Private fields

        private string _iniPath;

        #endregion

        #region DllImport methods

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section,
            string key, string val, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section,
            string key, string def, StringBuilder retVal, int size, string filePath);

        #endregion

        #region Constructor

        public IniHelper(string iniPath)
        {
            _iniPath = iniPath;
        }

        #endregion

        #region Public methods

        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, _iniPath);
        }

        /// <summary>
        /// Because the Win32 default passed in is "", a key that exists with an empty value is
        /// treated the same as a missing one, and Default is returned for both.
        /// </summary>
        public string IniReadValue(string Section, string Key, string Default)
        {
            StringBuilder temp = new StringBuilder(1024);
            // The buffer holds 1024 characters including the terminator, so a longer value comes
            // back cut to 1023 characters. The return count is ignored.
            GetPrivateProfileString(Section, Key, "", temp, 1024, _iniPath);
            
            if (temp.Length <= 0)
            {
                return Default;
            }

            return temp.ToString();
        }

        /// <summary>
        /// Returns all key-value pairs in given section.
        /// </summary>
        /// <param name="section">Name of the section.</param>
        /// <returns>List of KeyValuePairs found inside section.</returns>
        public List<KeyValuePair<string, string>> IniReadAllValuesInSection(string section)
        {
            List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();

            // A missing file throws FileNotFoundException here. This differs from IniReadValue,
            // which falls back to its default.
            using (TextReader reader = new StreamReader(_iniPath))
            {
                string text = reader.ReadLine();
                bool insideSection = false;
                while (text != null)
                {
                    // Only truly empty lines are skipped. A line of spaces reaches the split, has
                    // no '=', and throws.
                    if (text != string.Empty)
                    {
                        if (insideSection)
                        {
                            // Any line containing both brackets ends the section, including a pair
                            // such as "k=[x]". Only the first matching section is collected.
                            if (text.Contains("[") && text.Contains("]"))
                            {
                                break;
                            }

                            // Comment lines are skipped; a value may itself contain '=', so only the
                            // first '=' separates key and value.
                            if (text.TrimStart().StartsWith(";"))
                            {
                                text = reader.ReadLine();
                                continue;
                            }

                            var split = text.Split(new[] { '=' }, 2);
                            if (split.Length == 2)
                            {
                                // Key and value are not trimmed, so "a = b" yields key "a " and
                                // value " b".
                                values.Add(new KeyValuePair<string, string>(split[0], split[1]));
                            }
                            else
                            {
                                throw new InvalidDataException("ini file has wrong format");
                            }
                        }

                        // The header test runs after the pair handling. On the header line itself,
                        // insideSection is still false, so the header is not parsed as a pair. The
                        // match is trimmed and case-insensitive, so "[Main]" matches section
                        // "main". If no header matches, the list is empty.
                        if (text.Trim().ToUpper() == "[" + section.ToUpper() + "]")
                        {
                            insideSection = true;
                        }
                    }

                    text = reader.ReadLine();
                }
            }

            return values;
        }

        /// <summary>
        /// Deletes passed key in given section. If key not exist nothing heappens.
        /// </summary>
        /// <param name="section">Name of the section.</param>
        /// <param name="key">Name of the key.</param>
        public void IniDeleteKeyInSection(string section, string key)
        {
            // Passing null as the value makes WritePrivateProfileString remove the key.
            WritePrivateProfileString(section, key, null, _iniPath);
        }

        #endregion
    }
}
