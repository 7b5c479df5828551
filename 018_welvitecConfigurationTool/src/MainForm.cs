using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using welvitec.ConfigurationTool.WinsockConfig;

namespace welvitec.ConfigurationTool
{
    /// <summary>
    /// One tab per config object, then Save, Reset and Cancel. Edits stay in the objects until
    /// Save; Cancel and closing the window write nothing.
    /// </summary>
    internal class MainForm : Form
    {
        #region Private members

        private static readonly string[] ServiceNames = { "GlobalConfigService", "SelfUpdateService",
            "DataDictionaryService", "SalesForceService", "PortalService", "UnifiedContactManagerService",
            "MobileDeviceManagerService" };

        private static readonly string[] PlatformPorts = { "HttpListenerPort", "GlobalConfigServicePort",
            "SelfUpdateServicePort", "DataDictionaryServicePort", "SalesForceServicePort", "PortalServicePort",
            "UnifiedContactManagerServicePort", "MobileDeviceManagerServicePort" };

        private const int RowHeight = 26;

        private readonly TabControl _tabs = new TabControl();
        /// <summary>Page name and object of every page whose object was created, in page order.</summary>
        private readonly List<KeyValuePair<string, ConfigBase>> _configs = new List<KeyValuePair<string, ConfigBase>>();
        /// <summary>Set while a control is refreshed from its object, so it does not write back.</summary>
        private bool _refreshing;

        #endregion

        #region Construction

        public MainForm() : this(ConfigurationManager.AppSettings)
        {
        }

        /// <summary>
        /// Builds each config object from the settings in its own try, so a missing file or a bad
        /// setting disables only that page and shows why.
        /// </summary>
        internal MainForm(NameValueCollection settings)
        {
            ECOPlatformConfig eco = null;
            WebAdminConfig webAdmin = null;
            PortalConfig portal = null;
            SelfUpdateConfig selfUpdate = null;
            ExchangeDataLayerConfig exchangeDataLayer = null;

            Exception ecoError = Create(() => eco = new ECOPlatformConfig(FileSetting(settings, "ECOPlatform"),
                settings["ECOPlatform.HttpListenerXPath"],
                settings["ECOPlatform.GlobalConfigServiceXPath"], settings["ECOPlatform.SelfUpdateServiceXPath"],
                settings["ECOPlatform.DataDictionaryServiceXPath"], settings["ECOPlatform.SalesForceServiceXPath"],
                settings["ECOPlatform.PortalServiceXPath"], settings["ECOPlatform.UnifiedContactManagerServiceXPath"],
                settings["ECOPlatform.MobileDeviceManagerServiceXPath"], settings["ECOPlatform.ExchangeDataLayerXPath"]));
            Exception webAdminError = Create(() => webAdmin = new WebAdminConfig(FileSetting(settings, "WebAdmin"),
                settings["WebAdmin.HttpListenerXPath"],
                settings["WebAdmin.GlobalConfigServiceXPath"], settings["WebAdmin.SelfUpdateServiceXPath"],
                settings["WebAdmin.DataDictionaryServiceXPath"], settings["WebAdmin.SalesForceServiceXPath"],
                settings["WebAdmin.PortalServiceXPath"], settings["WebAdmin.UnifiedContactManagerServiceXPath"],
                settings["WebAdmin.MobileDeviceManagerServiceXPath"], eco));
            Exception portalError = Create(() => portal = new PortalConfig(FileSetting(settings, "Portal"),
                settings["Portal.HttpListenerXPath"], settings["Portal.PortalServiceXPath"], eco));
            Exception selfUpdateError = Create(() => selfUpdate = new SelfUpdateConfig(FileSetting(settings, "SelfUpdate"),
                settings["SelfUpdate.SelfUpdateServiceXPath"], eco));
            Exception exchangeDataLayerError = Create(() => exchangeDataLayer = new ExchangeDataLayerConfig(
                settings["ExchangeDataLayer.ServiceName"], settings["ExchangeDataLayer.KeyPath"],
                settings["ExchangeDataLayer.BinPortValueName"], settings["ExchangeDataLayer.Port1ValueName"],
                settings["ExchangeDataLayer.Port2ValueName"], settings["ExchangeDataLayer.Port3ValueName"],
                settings["ExchangeDataLayer.ProfileValueName"], settings["ExchangeDataLayer.AliasValueName"],
                settings["ExchangeDataLayer.ServerValueName"], settings["ExchangeDataLayer.CASValueName"]));

            Text = "welvitec Configuration Tool";
            ClientSize = new Size(480, 500);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            _tabs.SetBounds(8, 8, 464, 446);
            Controls.Add(_tabs);

            TabPage page = AddPage("ECOPlatform", "ECO Platform", eco, ecoError, PlatformPorts);
            if (eco != null)
            {
                GroupBox group = new GroupBox();
                group.Text = "Exchange Data Layer";
                group.SetBounds(4, 8 + PlatformPorts.Length * RowHeight, 440, 24 + 5 * RowHeight);
                page.Controls.Add(group);
                AddRows(group, "ECOPlatform", eco, 20, "FENRELIAServiceHost", "FENRELIAServicePort1",
                    "FENRELIAServicePort2", "FENRELIAServicePort3", "FENRELIAServiceBinPort");
            }

            page = AddPage("ExchangeDataLayer", "Exchange Data Layer", exchangeDataLayer, exchangeDataLayerError,
                "BinPort", "Port1", "Port2", "Port3", "Profile", "Alias", "Server", "CAS");
            if (exchangeDataLayer != null && !exchangeDataLayer.Avaliable)
                DisablePage(page, "ExchangeDataLayer",
                    String.Format("Service '{0}' is not installed", settings["ExchangeDataLayer.ServiceName"]));

            List<string> webAdminProperties = new List<string> { "UseLocal", "ECOServiceHost" };
            webAdminProperties.AddRange(PlatformPorts);
            AddPage("WebAdmin", "Web Admin", webAdmin, webAdminError, webAdminProperties.ToArray());
            AddPage("Portal", "Portal", portal, portalError,
                "UseLocal", "ECOServiceHost", "HttpListenerPort", "PortalServicePort");
            AddPage("SelfUpdate", "Self Update", selfUpdate, selfUpdateError,
                "UseLocal", "ECOServiceHost", "SelfUpdateServicePort");

            Button btnSave = AddButton("btnSave", "Save", 232);
            btnSave.Click += btnSave_Click;
            Button btnReset = AddButton("btnReset", "Reset", 312);
            btnReset.Click += btnReset_Click;
            Button btnCancel = AddButton("btnCancel", "Cancel", 392);
            btnCancel.Click += delegate { Close(); };
            CancelButton = btnCancel;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Commits a pending edit, then saves each object. One object's error does not stop the
        /// others, since they use separate files and one registry key.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            ValidateChildren();
            foreach (KeyValuePair<string, ConfigBase> config in _configs)
            {
                try
                {
                    config.Value.Save();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, config.Key + ": " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// ECOPlatform comes first, so client pages in local mode take its restored ports.
        /// </summary>
        private void btnReset_Click(object sender, EventArgs e)
        {
            foreach (KeyValuePair<string, ConfigBase> config in _configs)
                config.Value.Reset();
        }

        /// <summary>
        /// Copies a changed property into its control. Reset, Save, UseLocal and the platform's
        /// port changes set values behind the controls.
        /// </summary>
        private void config_PropertyChanged(string pageName, ConfigBase config, string propertyName)
        {
            Control[] found = _tabs.Controls.Find(pageName + "_" + propertyName, true);
            if (found.Length == 0)
                return;

            object value = config.GetType().GetProperty(propertyName).GetValue(config, null);
            _refreshing = true;
            try
            {
                if (found[0] is NumericUpDown)
                    ((NumericUpDown)found[0]).Value = (int)value;
                else if (found[0] is CheckBox)
                {
                    bool? useLocal = (bool?)value;
                    CheckBox box = (CheckBox)found[0];
                    box.CheckState = !useLocal.HasValue ? CheckState.Indeterminate
                        : useLocal.Value ? CheckState.Checked : CheckState.Unchecked;
                    box.Enabled = useLocal.HasValue;
                    // Disabled rather than read-only: a read-only NumericUpDown still steps.
                    foreach (Control control in box.Parent.Controls)
                        if (control is NumericUpDown || control is TextBox)
                            control.Enabled = useLocal != true;
                }
                else
                    found[0].Text = (string)value ?? "";
            }
            finally
            {
                _refreshing = false;
            }
        }

        #endregion

        #region Private methods

        private static Exception Create(Action create)
        {
            try
            {
                create();
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        /// <summary>
        /// The page's ConfigFile setting; a relative name is taken from the program folder.
        /// </summary>
        private static string FileSetting(NameValueCollection settings, string pageName)
        {
            string fileName = settings[pageName + ".ConfigFile"];
            return fileName == null ? null : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
        }

        /// <summary>
        /// Adds the page named "&lt;pageName&gt;Page" with a row per property. Without an object the
        /// page is disabled and shows the error.
        /// </summary>
        private TabPage AddPage(string pageName, string title, ConfigBase config, Exception error, params string[] properties)
        {
            TabPage page = new TabPage(title);
            page.Name = pageName + "Page";
            _tabs.TabPages.Add(page);
            if (config == null)
            {
                DisablePage(page, pageName, error.Message);
                return page;
            }

            _configs.Add(new KeyValuePair<string, ConfigBase>(pageName, config));
            config.PropertyChanged += (sender, e) => config_PropertyChanged(pageName, config, e.PropertyName);
            AddRows(page, pageName, config, 8, properties);
            return page;
        }

        private static void DisablePage(TabPage page, string pageName, string message)
        {
            Label label = new Label();
            label.Name = pageName + "_Error";
            label.Text = message;
            label.ForeColor = Color.DarkRed;
            label.SetBounds(8, 360, 440, 48);
            page.Controls.Add(label);
            page.Enabled = false;
        }

        /// <summary>
        /// A label and an editor named "&lt;pageName&gt;_&lt;property&gt;" per property: a check box
        /// for bool?, a port box for int, a text box for string.
        /// </summary>
        private void AddRows(Control parent, string pageName, ConfigBase config, int top, params string[] properties)
        {
            foreach (string property in properties)
            {
                Type type = config.GetType().GetProperty(property).PropertyType;
                Control editor;
                if (type == typeof(bool?))
                {
                    CheckBox box = new CheckBox();
                    box.Text = "Use local";
                    box.CheckedChanged += delegate { if (!_refreshing) SetProperty(config, property, box.Checked); };
                    editor = box;
                }
                else if (type == typeof(int))
                {
                    // -1..65535 is what UriBuilder.Port accepts; -1 means no port in the URI.
                    NumericUpDown port = new NumericUpDown();
                    port.Minimum = -1;
                    port.Maximum = 65535;
                    port.ValueChanged += delegate { if (!_refreshing) SetProperty(config, property, (int)port.Value); };
                    editor = port;
                }
                else
                {
                    // Set when the box is left and only on a change, so an absent value that is
                    // left alone stays null and is not written.
                    TextBox text = new TextBox();
                    text.Validated += delegate
                    {
                        object value = config.GetType().GetProperty(property).GetValue(config, null);
                        if (text.Text != ((string)value ?? ""))
                            SetProperty(config, property, text.Text);
                    };
                    editor = text;
                }
                editor.Name = pageName + "_" + property;
                editor.SetBounds(230, top, 200, 22);
                Label label = new Label();
                label.Text = property;
                label.SetBounds(8, top + 3, 220, 20);
                parent.Controls.Add(label);
                parent.Controls.Add(editor);
                top += RowHeight;
            }
            // After all rows, so that UseLocal can disable the host and port boxes.
            foreach (string property in properties)
                config_PropertyChanged(pageName, config, property);
        }

        private static void SetProperty(ConfigBase config, string property, object value)
        {
            config.GetType().GetProperty(property).SetValue(config, value, null);
        }

        private Button AddButton(string name, string text, int left)
        {
            Button button = new Button();
            button.Name = name;
            button.Text = text;
            button.SetBounds(left, 464, 75, 26);
            Controls.Add(button);
            return button;
        }

        #endregion
    }
}
