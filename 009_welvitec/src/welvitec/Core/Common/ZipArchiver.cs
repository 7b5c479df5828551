/*
 * Opens the archive read-only and closes it before returning. Any non-null password, even an empty
 * one, is rejected before the file is opened.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace welvitec.Core.Common
{
    public static class ZipArchiver
    {
        /// <summary>
        /// Extracts the archive's single file into the folder, overwriting, and returns its full path.
        /// </summary>
        public static string UnZipOneFile(string zipPath, string destinationFolder, string password)
        {
            if (password != null)
                throw new NotSupportedException("Password-protected archives are not supported.");
            using (ZipArchive archive = ZipFile.OpenRead(zipPath))
            {
                // Folder entries have an empty Name and are skipped. Single throws when zero or
                // several files remain, and Name drops the entry's folder path.
                ZipArchiveEntry entry = archive.Entries.Single(e => !string.IsNullOrEmpty(e.Name));
                string path = Path.GetFullPath(Path.Combine(destinationFolder, entry.Name));
                entry.ExtractToFile(path, true);
                return path;
            }
        }
    }
}
