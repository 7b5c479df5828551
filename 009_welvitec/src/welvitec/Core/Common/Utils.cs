using System;
using System.Text;

namespace welvitec.Core.Common
{
    /// <summary>
    /// Small helpers shared by the ECO platform libraries.
    /// </summary>
    public static class Utils
    {
        private const string InvalidFileNameChars = "\\/:*?\"<>|";

        /// <summary>
        /// Disposes the object when it is IDisposable, then sets the reference to null.
        /// </summary>
        public static void DisposeNull<T>(ref T obj) where T : class
        {
            IDisposable disposable = obj as IDisposable;
            if (disposable != null)
                disposable.Dispose();
            obj = null;
        }

        /// <summary>
        /// Gets a byte array as uppercase hex, two digits per byte; a string comes back unchanged.
        /// </summary>
        public static string ArrayToHexString(object value)
        {
            if (value == null)
                return null;
            string text = value as string;
            if (text != null)
                return text;
            byte[] bytes = (byte[])value;
            StringBuilder result = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
                result.Append(b.ToString("X2"));
            return result.ToString();
        }

        public static string GenerateSsuId()
        {
            return Guid.NewGuid().ToString("D");
        }

        /// <summary>
        /// Replaces each character that is not allowed in a file name on Windows, and each control
        /// character, with '_'.
        /// </summary>
        public static string NormalizeFileName(string name)
        {
            if (name == null)
                return "";
            StringBuilder result = new StringBuilder(name);
            for (int i = 0; i < result.Length; i++)
            {
                if (char.IsControl(result[i]) || InvalidFileNameChars.IndexOf(result[i]) >= 0)
                    result[i] = '_';
            }
            return result.ToString();
        }
    }
}
