/*
 * Drives MainForm end to end. The constructor copies the sample *.config files into a fresh
 * temporary folder and seeds a uniquely named registry key from the shipped values.xml. It then
 * builds the settings from the tool's own App.config, pointing each page's ConfigFile and the
 * ExchangeDataLayer key path at those copies; Dispose deletes both. Each test opens the form with
 * those settings and works its controls by name through Find, SetPort, Type and Press, as a user
 * would. It then checks what Save, Reset or Cancel left behind, by XPath or raw text in the files
 * and by value in the registry key.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using welvitec.ConfigurationTool;
using welvitec.ConfigurationTool.WinsockConfig;
using Xunit;

namespace Enterprise.Tests.ConfigurationTool
{
    /// <summary>
    /// Drives MainForm over fresh copies of the shipped sample files, the shipped App.config
    /// settings and a registry key seeded from the shipped values.xml.
    /// </summary>
    [Collection("configuration tool")]
    public class ConfigurationToolTests : IDisposable
    {
        /// <summary>
        /// XPath of the HttpListener setting's value attribute; Read returns its text, or null if
        /// absent.
        /// </summary>
        private const string Listener = "/configuration/appSettings/add[@key='HttpListener']/@value";
        private const string DataLayer = "/configuration/appSettings/add[@key='ExchangeDataLayer']/@value";
        /// <summary>
        /// The samples folder sits beside the test assembly.
        /// </summary>
        private static readonly string Samples = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples");

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder and
        /// registry key.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "cfgtool-" + Guid.NewGuid().ToString("N"));
        private readonly string _key = "test" + Guid.NewGuid().ToString("N");
        private readonly string _keyPath;
        private readonly NameValueCollection _settings = new NameValueCollection();

        public ConfigurationToolTests()
        {
            Directory.CreateDirectory(_folder);
            // Only the *.config files are copied; the registry sample stays where it is and is
            // read from there.
            foreach (string file in Directory.GetFiles(Samples, "*.config"))
                File.Copy(file, Path.Combine(_folder, Path.GetFileName(file)));

            // Seeded through the registry API from the shipped values.xml, so that it does not matter
            // which registry folder Mono took on the first registry use of the process.
            XmlDocument seed = new XmlDocument();
            seed.Load(Path.Combine(Samples, "registry", "LocalMachine", "software", "welvitec", "exchangedatalayer", "values.xml"));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\welvitec\" + _key))
                foreach (XmlElement value in seed.SelectNodes("/values/value"))
                    key.SetValue(value.GetAttribute("name"), value.GetAttribute("type") == "int" ? (object)int.Parse(value.InnerText) : value.InnerText);
            // The full form with the hive name is what Registry.GetValue and the tool's KeyPath
            // setting take.
            _keyPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\welvitec\" + _key;

            XmlDocument appConfig = new XmlDocument();
            appConfig.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "welvitec.ConfigurationTool.exe.config"));
            foreach (XmlElement add in appConfig.SelectNodes("/configuration/appSettings/add"))
                _settings[add.GetAttribute("key")] = add.GetAttribute("value");
            foreach (string page in new[] { "ECOPlatform", "WebAdmin", "Portal", "SelfUpdate" })
                _settings[page + ".ConfigFile"] = Path.Combine(_folder, Path.GetFileName(_settings[page + ".ConfigFile"]));
            _settings["ExchangeDataLayer.KeyPath"] = _keyPath;
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
            // Passing false makes the call return quietly if the key is already gone.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\welvitec\" + _key, false);
        }

        #region Helpers

        private MainForm Open()
        {
            // Callers dispose the form with using, except J8, where btnCancel closes it.
            MainForm form = new MainForm(_settings);
            form.Show();
            return form;
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            // Single throws when the name matches no control or several, so a renamed control
            // fails the test at once.
            return (T)form.Controls.Find(name, true).Single();
        }

        private static void SetPort(Form form, string name, int port)
        {
            // A NumericUpDown throws ArgumentOutOfRangeException for a value outside its Minimum
            // and Maximum.
            Find<NumericUpDown>(form, name).Value = port;
        }

        /// <summary>Types into a text box on its page, then leaves it, as a user does.</summary>
        private static void Type(Form form, string name, string text)
        {
            TextBox box = Find<TextBox>(form, name);
            Control page = box;
            // Walks up the parents to the enclosing TabPage; a box on no tab page would reach null
            // and throw.
            while (!(page is TabPage))
                page = page.Parent;
            ((TabControl)page.Parent).SelectedTab = (TabPage)page;
            box.Text = text;
            // Raises the children's validation events, as leaving the box does, so the form takes
            // in the typed text.
            form.ValidateChildren();
        }

        private static void Press(Form form, string name)
        {
            Find<Button>(form, name).PerformClick();
        }

        private string PathOf(string name)
        {
            return Path.Combine(_folder, name);
        }

        private static string Read(string file, string xpath)
        {
            XmlDocument document = new XmlDocument();
            document.Load(file);
            XmlNode node = document.SelectSingleNode(xpath);
            // Null when nothing matches the path, which the missing-endpoint test relies on.
            return node == null ? null : node.Value;
        }

        private static string Endpoint(string name)
        {
            return "/configuration/system.serviceModel/client/endpoint[@name='" + name + "']/@address";
        }

        #endregion

        [Fact]
        public void J1_PlatformPortsAndDataLayerStringAreWrittenIntoTheFile()
        {
            // Raw text of the copy before saving, compared below character for character.
            string original = File.ReadAllText(PathOf("ECOPlatform.config"));
            using (MainForm form = Open())
            {
                SetPort(form, "ECOPlatform_HttpListenerPort", 8181);
                Type(form, "ECOPlatform_FENRELIAServiceHost", "edl2");
                SetPort(form, "ECOPlatform_FENRELIAServicePort1", 6001);
                Press(form, "btnSave");
            }

            // Only the two values change: the wildcard host, the path and the layout are kept.
            string expected = original.Replace("*:8080", "*:8181").Replace("localhost:5001", "edl2:6001");
            // TrimStart drops a leading U+FEFF, so a byte order mark in the saved text does not
            // fail the comparison.
            Assert.Equal(expected, File.ReadAllText(PathOf("ECOPlatform.config")).TrimStart('\uFEFF'));
            // Parses the saved file again through the same XPaths from the settings, to check that
            // the values read back as numbers and a host.
            ECOPlatformConfig reloaded = new ECOPlatformConfig(PathOf("ECOPlatform.config"),
                _settings["ECOPlatform.HttpListenerXPath"], _settings["ECOPlatform.GlobalConfigServiceXPath"],
                _settings["ECOPlatform.SelfUpdateServiceXPath"], _settings["ECOPlatform.DataDictionaryServiceXPath"],
                _settings["ECOPlatform.SalesForceServiceXPath"], _settings["ECOPlatform.PortalServiceXPath"],
                _settings["ECOPlatform.UnifiedContactManagerServiceXPath"],
                _settings["ECOPlatform.MobileDeviceManagerServiceXPath"], _settings["ECOPlatform.ExchangeDataLayerXPath"]);
            Assert.Equal(8181, reloaded.HttpListenerPort);
            Assert.Equal("edl2", reloaded.FENRELIAServiceHost);
            Assert.Equal(6001, reloaded.FENRELIAServicePort1);
            // The binary port was not edited and keeps its loaded 5000.
            Assert.Equal(5000, reloaded.FENRELIAServiceBinPort);
        }

        [Fact]
        public void J2_DataLayerRegistryValuesAreShownAndSavedWithoutWritingAnAbsentString()
        {
            using (MainForm form = Open())
            {
                // The four ports are shown as the DWords seeded from values.xml.
                Assert.Equal(new decimal[] { 5000, 5001, 5002, 5003 },
                    new[] { "BinPort", "Port1", "Port2", "Port3" }.Select(p => Find<NumericUpDown>(form, "ExchangeDataLayer_" + p).Value));
                Assert.Equal("exchange01", Find<TextBox>(form, "ExchangeDataLayer_Server").Text);
                // CAS is absent from the seed, so its box shows empty.
                Assert.Equal("", Find<TextBox>(form, "ExchangeDataLayer_CAS").Text);

                SetPort(form, "ExchangeDataLayer_Port1", 5011);
                Press(form, "btnSave");
            }

            // The edited port is saved as an int, kept as a DWord, not as a string.
            Assert.Equal(5011, Registry.GetValue(_keyPath, "Port1", null));
            Assert.Equal(RegistryValueKind.DWord, Registry.LocalMachine.OpenSubKey(@"SOFTWARE\welvitec\" + _key).GetValueKind("Port1"));
            Assert.Equal("EDL", Registry.GetValue(_keyPath, "Profile", null));
            Assert.Equal("edl", Registry.GetValue(_keyPath, "Alias", null));
            // An empty CAS box writes no CAS value at all.
            Assert.Null(Registry.GetValue(_keyPath, "CAS", null));
        }

        [Fact]
        public void J3_WebAdminUseLocalTakesLocalhostAndThePlatformPortsForAllEndpoints()
        {
            string[] services = { "GlobalConfigService", "SelfUpdateService", "DataDictionaryService", "SalesForceService",
                "PortalService", "UnifiedContactManagerService", "MobileDeviceManagerService" };
            using (MainForm form = Open())
            {
                CheckBox useLocal = Find<CheckBox>(form, "WebAdmin_UseLocal");
                // WebAdmin's saved endpoints differ from the platform's, so it opens as not local.
                Assert.Equal(CheckState.Unchecked, useLocal.CheckState);
                // Ticking fills the page from the platform: the host becomes localhost and the
                // port boxes are disabled.
                useLocal.Checked = true;
                Assert.Equal("localhost", Find<TextBox>(form, "WebAdmin_ECOServiceHost").Text);
                Assert.False(Find<NumericUpDown>(form, "WebAdmin_PortalServicePort").Enabled);
                // Unticking returns to the loaded values.
                useLocal.Checked = false;
                Assert.Equal("ecoserver", Find<TextBox>(form, "WebAdmin_ECOServiceHost").Text);
                Assert.Equal(9105, Find<NumericUpDown>(form, "WebAdmin_PortalServicePort").Value);
                useLocal.Checked = true;
                Press(form, "btnSave");
            }

            string file = PathOf("EcoWebAdmin.config");
            // In local mode the listener takes the platform's port 8080 instead of WebAdmin's own
            // 9080.
            Assert.Equal("http://localhost:8080/ECOPlatform/", Read(file, Listener));
            for (int i = 0; i < services.Length; i++)
                Assert.Equal(String.Format("net.tcp://localhost:{0}/{1}", 8101 + i, services[i]), Read(file, Endpoint(services[i])));
        }

        [Fact]
        public void J4_PortalLeavesLocalModeAndSavesItsOwnHostAndPort()
        {
            using (MainForm form = Open())
            {
                // Portal opens in local mode, which disables its host box.
                Assert.Equal(CheckState.Checked, Find<CheckBox>(form, "Portal_UseLocal").CheckState);
                Assert.False(Find<TextBox>(form, "Portal_ECOServiceHost").Enabled);

                Find<CheckBox>(form, "Portal_UseLocal").Checked = false;
                // Typed only after unticking, since the box is disabled while the page is local.
                Type(form, "Portal_ECOServiceHost", "portalhost");
                SetPort(form, "Portal_PortalServicePort", 9105);
                Press(form, "btnSave");
            }

            Assert.Equal("http://portalhost:8080/ECOPlatform/", Read(PathOf("EcoService.config"), Listener));
            Assert.Equal("net.tcp://portalhost:9105/PortalService", Read(PathOf("EcoService.config"), Endpoint("PortalService")));
        }

        [Fact]
        public void J5_SelfUpdateUseLocalSavesThePlatformEndpoint()
        {
            using (MainForm form = Open())
            {
                // Local mode gives SelfUpdate the platform's SelfUpdateService port, 8102, on
                // localhost.
                Find<CheckBox>(form, "SelfUpdate_UseLocal").Checked = true;
                Press(form, "btnSave");
            }

            Assert.Equal("net.tcp://localhost:8102/SelfUpdateService",
                Read(PathOf("EcoSelfUpdateService.config"), Endpoint("SelfUpdateService")));
        }

        [Fact]
        public void J6_ResetDiscardsEditsOnEveryPageAndSaveThenWritesTheLoadedValues()
        {
            string platform = File.ReadAllText(PathOf("ECOPlatform.config"));
            string webAdmin = File.ReadAllText(PathOf("EcoWebAdmin.config"));
            using (MainForm form = Open())
            {
                SetPort(form, "ECOPlatform_GlobalConfigServicePort", 7101);
                Type(form, "ECOPlatform_FENRELIAServiceHost", "other");
                SetPort(form, "ECOPlatform_FENRELIAServicePort2", 7002);
                Type(form, "WebAdmin_ECOServiceHost", "webhost");
                SetPort(form, "ExchangeDataLayer_Port1", 7001);

                // Reset discards the edits on every page, the registry values included, and
                // restores the loaded values.
                Press(form, "btnReset");
                Assert.Equal(8101, Find<NumericUpDown>(form, "ECOPlatform_GlobalConfigServicePort").Value);
                Assert.Equal("localhost", Find<TextBox>(form, "ECOPlatform_FENRELIAServiceHost").Text);
                Assert.Equal("ecoserver", Find<TextBox>(form, "WebAdmin_ECOServiceHost").Text);
                Assert.Equal(5001, Find<NumericUpDown>(form, "ExchangeDataLayer_Port1").Value);
                Press(form, "btnSave");
            }

            // Saving the reset values rewrites each file with its original text.
            Assert.Equal(platform, File.ReadAllText(PathOf("ECOPlatform.config")).TrimStart('\uFEFF'));
            Assert.Equal(webAdmin, File.ReadAllText(PathOf("EcoWebAdmin.config")).TrimStart('\uFEFF'));
            Assert.Equal(5001, Registry.GetValue(_keyPath, "Port1", null));
        }

        [Fact]
        public void J6_ResetAfterASaveKeepsTheSavedModeAndEndpoint()
        {
            using (MainForm form = Open())
            {
                Find<CheckBox>(form, "Portal_UseLocal").Checked = false;
                Type(form, "Portal_ECOServiceHost", "portal-r4");
                SetPort(form, "Portal_PortalServicePort", 9305);
                Press(form, "btnSave");

                // Reset after a Save restores what was saved, not what was first loaded.
                Press(form, "btnReset");
                Assert.Equal(CheckState.Unchecked, Find<CheckBox>(form, "Portal_UseLocal").CheckState);
                Assert.Equal("portal-r4", Find<TextBox>(form, "Portal_ECOServiceHost").Text);
                Press(form, "btnSave");
            }

            Assert.Equal("net.tcp://portal-r4:9305/PortalService", Read(PathOf("EcoService.config"), Endpoint("PortalService")));
        }

        [Fact]
        public void J7_ALocalClientPageFollowsAPlatformPortEdit()
        {
            using (MainForm form = Open())
            {
                SetPort(form, "ECOPlatform_HttpListenerPort", 8181);
                // Portal is local, so its listener port follows the platform edit at once, before
                // any save.
                Assert.Equal(8181, Find<NumericUpDown>(form, "Portal_HttpListenerPort").Value);
                // WebAdmin is not local, so it keeps its own port.
                Assert.Equal(9080, Find<NumericUpDown>(form, "WebAdmin_HttpListenerPort").Value);
                Press(form, "btnSave");
            }

            Assert.Equal("http://localhost:8181/ECOPlatform/", Read(PathOf("EcoService.config"), Listener));
            Assert.Equal("http://ecoserver:9080/ECOPlatform/", Read(PathOf("EcoWebAdmin.config"), Listener));
        }

        [Fact]
        public void J8_CancelWritesNothing()
        {
            string[] files = Directory.GetFiles(_folder);
            byte[][] before = files.Select(File.ReadAllBytes).ToArray();
            // No using here: btnCancel disposes the form, as checked below.
            MainForm form = Open();
            SetPort(form, "ECOPlatform_HttpListenerPort", 8181);
            SetPort(form, "ExchangeDataLayer_Port2", 7002);
            Type(form, "ExchangeDataLayer_CAS", "cas01");
            Find<CheckBox>(form, "WebAdmin_UseLocal").Checked = true;
            Find<CheckBox>(form, "Portal_UseLocal").Checked = false;
            Type(form, "SelfUpdate_ECOServiceHost", "suhost");

            Press(form, "btnCancel");

            Assert.True(form.IsDisposed);
            // Every file is compared byte for byte, so even a rewrite with the same values would
            // fail.
            Assert.Equal(before, files.Select(File.ReadAllBytes).ToArray());
            Assert.Equal(5002, Registry.GetValue(_keyPath, "Port2", null));
            Assert.Null(Registry.GetValue(_keyPath, "CAS", null));
        }

        [Fact]
        public void AMissingFileOrAnAmbiguousXPathDisablesOnlyThatPage()
        {
            // A file that does not exist, and an XPath union that matches several nodes.
            _settings["WebAdmin.ConfigFile"] = PathOf("missing.config");
            _settings["Portal.PortalServiceXPath"] = "//endpoint | //add";
            using (MainForm form = Open())
            {
                Assert.False(Find<TabPage>(form, "WebAdminPage").Enabled);
                Assert.Contains("missing.config", Find<Label>(form, "WebAdmin_Error").Text);
                Assert.False(Find<TabPage>(form, "PortalPage").Enabled);
                Assert.Contains("//endpoint | //add", Find<Label>(form, "Portal_Error").Text);
                // The other pages stay usable.
                Assert.True(Find<TabPage>(form, "SelfUpdatePage").Enabled);

                SetPort(form, "ECOPlatform_HttpListenerPort", 8181);
                Find<CheckBox>(form, "SelfUpdate_UseLocal").Checked = true;
                Press(form, "btnSave");
            }

            // Saving does not create the missing file.
            Assert.False(File.Exists(PathOf("missing.config")));
            // The platform page still saves, keeping its wildcard host.
            Assert.Equal("http://*:8181/ECOPlatform/", Read(PathOf("ECOPlatform.config"), Listener));
            Assert.Equal("net.tcp://localhost:8102/SelfUpdateService",
                Read(PathOf("EcoSelfUpdateService.config"), Endpoint("SelfUpdateService")));
        }

        [Fact]
        public void AMissingPlatformEndpointShowsPortZeroAndKeepsItsEditInMemory()
        {
            XmlDocument platform = new XmlDocument();
            platform.Load(PathOf("ECOPlatform.config"));
            XmlNode service = platform.SelectSingleNode("//service[@name='MobileDeviceManagerService']");
            // Removes the whole service element, so its endpoint address is absent from the
            // platform file.
            service.ParentNode.RemoveChild(service);
            platform.Save(PathOf("ECOPlatform.config"));

            using (MainForm form = Open())
            {
                NumericUpDown port = Find<NumericUpDown>(form, "ECOPlatform_MobileDeviceManagerServicePort");
                // An absent endpoint shows as port 0.
                Assert.Equal(0, port.Value);
                port.Value = 8207;
                // WebAdmin was not local at load, since its ports differ from the platform's.
                Find<CheckBox>(form, "WebAdmin_UseLocal").Checked = true;
                // WebAdmin takes the edited port from memory, not from the file.
                Assert.Equal(8207, Find<NumericUpDown>(form, "WebAdmin_MobileDeviceManagerServicePort").Value);
                Press(form, "btnSave");
            }

            // The platform file still has no endpoint for that service; the edit reached only
            // WebAdmin's file.
            Assert.Null(Read(PathOf("ECOPlatform.config"), "//service[@name='MobileDeviceManagerService']/endpoint/@address"));
            Assert.Equal("net.tcp://localhost:8207/MobileDeviceManagerService",
                Read(PathOf("EcoWebAdmin.config"), Endpoint("MobileDeviceManagerService")));
        }
    }
}
