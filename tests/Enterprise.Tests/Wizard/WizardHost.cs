using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Enterprise.Tests.Exchange;

namespace Enterprise.Tests.Wizard
{
    /// <summary>
    /// The wizard's process as far as it has one: an application domain whose config file is the
    /// wizard's shipped App.config (Mono reads a process's config file once), with the AD stand-in at
    /// WELVITEC_LDAP_SERVER, two trusted domains, the data folders and the trace in a temp
    /// directory, and a copy of tests/data/exchange as the Exchange stand-in's store.
    /// </summary>
    public sealed class WizardHost : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "wizard-" + Guid.NewGuid().ToString("N"));

        public WizardHost()
        {
            Directory.CreateDirectory(_root);
            string config = Path.Combine(_root, "wizard.config");
            XDocument doc = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "welvitec.PublicFolderMigrationWizard.exe.config"));
            XElement appSettings = doc.Root.Element("appSettings");
            Set(appSettings, "ActiveDirectory.Server", Environment.GetEnvironmentVariable("WELVITEC_LDAP_SERVER"));
            Set(appSettings, "TrustedDomains", "example.test; other.test,");
            foreach (string folder in new[] { "DataPath", "DataDictionaryPath", "IAReferencePath", "PicturesPath" })
                Set(appSettings, folder, Path.Combine(_root, folder));
            doc.Descendants("listeners").Elements("add").Single().SetAttributeValue("initializeData", Path.Combine(_root, "wizard.log"));
            doc.Save(config);

            Domain = AppDomain.CreateDomain("Wizard", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            Domain.DoCallBack(OpenStore);
        }

        public AppDomain Domain { get; private set; }

        /// <summary>
        /// Runs a test in the wizard's domain; a failure comes back as its text, since xunit's
        /// assertion exceptions can't cross domains.
        /// </summary>
        public void Run(CrossAppDomainDelegate test)
        {
            Domain.DoCallBack(new Guarded { Test = test }.Run);
        }

        [Serializable]
        private sealed class Guarded
        {
            public CrossAppDomainDelegate Test;

            public void Run()
            {
                try
                {
                    Test();
                }
                catch (Exception e)
                {
                    throw new Exception(e.ToString());
                }
            }
        }

        private static void Set(XElement appSettings, string key, string value)
        {
            XElement add = appSettings.Elements("add").SingleOrDefault(a => (string)a.Attribute("key") == key);
            if (add == null)
                appSettings.Add(add = new XElement("add", new XAttribute("key", key)));
            add.SetAttributeValue("value", value ?? "");
        }

        private static void OpenStore()
        {
            AppDomain.CurrentDomain.SetData("store", new ExchangeStore());
        }

        private static void CloseStore()
        {
            ((ExchangeStore)AppDomain.CurrentDomain.GetData("store")).Dispose();
        }

        public void Dispose()
        {
            Domain.DoCallBack(CloseStore);
            // The domain stays loaded: Mono's WinForms in it set the process's X error handler, and
            // an X error after an unload would call into the unloaded domain.
            Directory.Delete(_root, true);
        }
    }
}
