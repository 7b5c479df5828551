/*
 * Splits the text into unfolded lines, then decodes each PHOTO line whose parameters declare
 * base64, keeping the result as raw bytes in Photos. Decoding to an image waits until
 * vCardPhoto.GetBitmap. Base64 that fails to decode drops only that photo, so Photos can be
 * shorter than the number of PHOTO lines.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace welvitec.Core.vCards
{
    /// <summary>
    /// Reads the embedded photos of a vCard (2.1 or 3.0); all other properties are ignored.
    /// </summary>
    public class vCard
    {
        private readonly List<vCardPhoto> _photos = new List<vCardPhoto>();

        public vCard(TextReader reader)
        {
            List<string> lines = Unfold(reader);
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i];
                int colon = line.IndexOf(':');
                if (colon < 0)
                    continue;
                // Only the text before the first colon is split, so a colon inside the value never
                // reaches the parameters. Element 0 is the property name.
                string[] nameAndParams = line.Substring(0, colon).Split(';');
                if (!nameAndParams[0].Trim().Equals("PHOTO", StringComparison.OrdinalIgnoreCase) || !IsBase64(nameAndParams))
                    continue;

                StringBuilder data = new StringBuilder(line.Substring(colon + 1));
                // In vCard 2.1 the base64 value may go on, unindented, until a blank line.
                while (i + 1 < lines.Count && lines[i + 1].Length > 0 && lines[i + 1].IndexOf(':') < 0)
                    data.Append(lines[++i]);
                try
                {
                    // A FormatException from bad base64 drops only this photo, and the lines
                    // already gathered into it are not revisited.
                    _photos.Add(new vCardPhoto(Convert.FromBase64String(RemoveWhiteSpace(data.ToString()))));
                }
                catch (FormatException)
                {
                }
            }
        }

        public List<vCardPhoto> Photos
        {
            get { return _photos; }
        }

        /// <summary>
        /// Each parameter is trimmed and upper-cased before comparing. VALUE=URI returns false at
        /// once, wherever it stands. For example, PHOTO;ENCODING=b;TYPE=JPEG gives true, and
        /// PHOTO;ENCODING=b;VALUE=uri gives false.
        /// </summary>
        private static bool IsBase64(string[] nameAndParams)
        {
            bool base64 = false;
            for (int i = 1; i < nameAndParams.Length; i++)
            {
                string parameter = nameAndParams[i].Trim().ToUpperInvariant();
                if (parameter == "VALUE=URI")
                    return false;
                if (parameter == "ENCODING=B" || parameter == "ENCODING=BASE64" || parameter == "BASE64")
                    base64 = true;
            }
            return base64;
        }

        private static List<string> Unfold(TextReader reader)
        {
            List<string> lines = new List<string>();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Example: 'PHOTO;ENCODING=b:AAA' followed by ' BBB' becomes
                // 'PHOTO;ENCODING=b:AAABBB'. Exactly one leading space or tab is removed, and an
                // indented first line is kept whole.
                if (lines.Count > 0 && line.Length > 0 && (line[0] == ' ' || line[0] == '\t'))
                    lines[lines.Count - 1] += line.Substring(1);
                else
                    lines.Add(line);
            }
            return lines;
        }

        /// <summary>
        /// Removes every whitespace character, not only spaces, so data joined from several lines
        /// decodes as one string.
        /// </summary>
        private static string RemoveWhiteSpace(string text)
        {
            StringBuilder result = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (!char.IsWhiteSpace(c))
                    result.Append(c);
            }
            return result.ToString();
        }
    }

    /// <summary>
    /// One embedded photo of a vCard.
    /// </summary>
    public class vCardPhoto
    {
        private readonly byte[] _data;

        public vCardPhoto(byte[] data)
        {
            _data = data;
        }

        /// <summary>
        /// Gets the photo as a bitmap that does not depend on an open stream, or null when the bytes are not an image.
        /// </summary>
        public Bitmap GetBitmap()
        {
            try
            {
                using (MemoryStream stream = new MemoryStream(_data))
                using (Image image = Image.FromStream(stream))
                {
                    // Image.FromStream needs its stream for as long as the image lives, so a copy
                    // is made before the using blocks dispose both. Each call returns a new
                    // Bitmap.
                    return new Bitmap(image);
                }
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
