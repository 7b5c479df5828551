// Stand-in for the agent's COM server iACW.FileTransfer (not available here): serves PDL XML
// documents and PNG icons from the folder named by the appSetting "iACWFolder":
// <iACWFolder>/pdl/<PIN>.xml and <iACWFolder>/icons/<ListName>_<IconType>.png.
// Status comes back in ErrorString: "OK", or a text that starts with "Error:".
namespace iACW
{
    using System.Configuration;
    using System.IO;

    public class FileTransfer
    {
        public object GetPDL(ref string PIN, ref string ErrorString)
        {
            ErrorString = "OK";
            if (PIN == "test")
                return "";
            string path = DataFile("pdl", PIN + ".xml", ref ErrorString);
            if (path != null && File.Exists(path))
                return File.ReadAllText(path);
            if (path != null)
                ErrorString = "Error: no PDL for PIN " + PIN;
            return "";
        }

        public object GetIcon(ref string ListName, ref string IconType, ref string ErrorString)
        {
            ErrorString = "OK";
            if (ListName == "test")
                return null;
            string path = DataFile("icons", ListName + "_" + IconType + ".png", ref ErrorString);
            if (path != null && File.Exists(path))
                return File.ReadAllBytes(path);
            if (path != null)
                ErrorString = "Error: no icon " + ListName + ":" + IconType;
            return null;
        }

        private static string DataFile(string folder, string name, ref string ErrorString)
        {
            string root = ConfigurationManager.AppSettings["iACWFolder"];
            if (string.IsNullOrEmpty(root)) {
                ErrorString = "Error: iACWFolder is not set";
                return null;
            }
            return Path.Combine(root, folder, name);
        }
    }
}
