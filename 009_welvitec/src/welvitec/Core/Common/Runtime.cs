/*
 * Each getter resolves its folder again on every read and stores nothing back into the fields.
 * Setting a property to null or empty therefore returns it to the appSettings value or the default
 * folder. The five properties share only the GetFolder helper and keep no other state.
 */
using System;
using System.Configuration;
using System.IO;

namespace welvitec.Core.Common
{
    /// <summary>
    /// The program's data folders. A folder that was never set takes the appSettings value of the
    /// same name, else a folder under the program's base directory. The getter creates the folder.
    /// </summary>
    public static class Runtime
    {
        private static string _dataPath;
        private static string _dataDictionaryPath;
        private static string _iaReferencePath;
        private static string _picturesPath;
        private static string _importPath;

        public static string DataPath
        {
            get { return GetFolder(_dataPath, "DataPath", "Data"); }
            set { _dataPath = value; }
        }

        public static string DataDictionaryPath
        {
            // The default sits under the base directory's Data folder, not under DataPath, so
            // setting DataPath elsewhere does not move this folder.
            get { return GetFolder(_dataDictionaryPath, "DataDictionaryPath", Path.Combine("Data", "DataDictionary")); }
            set { _dataDictionaryPath = value; }
        }

        public static string IAReferencePath
        {
            get { return GetFolder(_iaReferencePath, "IAReferencePath", "Reference"); }
            set { _iaReferencePath = value; }
        }

        public static string PicturesPath
        {
            get { return GetFolder(_picturesPath, "PicturesPath", "Pictures"); }
            set { _picturesPath = value; }
        }

        public static string ImportPath
        {
            get { return GetFolder(_importPath, "ImportPath", "Import"); }
            set { _importPath = value; }
        }

        private static string GetFolder(string value, string settingName, string defaultFolder)
        {
            if (string.IsNullOrEmpty(value))
                value = ConfigurationManager.AppSettings[settingName];
            if (string.IsNullOrEmpty(value))
                value = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, defaultFolder);
            // CreateDirectory also creates any missing parent folders. A relative setting is taken
            // against the process's current directory.
            if (!Directory.Exists(value))
                Directory.CreateDirectory(value);
            return value;
        }
    }
}
