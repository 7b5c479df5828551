/*
 * Binds eight URI settings in an XML config file to properties that share one host and keep
 * separate ports: one listener value attribute and seven service endpoint addresses. With an
 * available ECOPlatformConfig it can switch into a local mode, in which the host becomes
 * LocalHostValue and every port is copied from that object and kept in step through its
 * PropertyChanged event. Leaving local mode restores the values loaded from the file. Each
 * XmlUriConfigValue writes edits straight into its XML node, and Save makes the current values the
 * new baseline for Reset before the base class saves.
 */
using System;
using System.Xml.XPath;
using System.ComponentModel;

namespace welvitec.ConfigurationTool.WinsockConfig
{
    /// <summary>
    /// Represents EcoWebAdmin.config of WELVITEC4 Synchronizer provider
    /// </summary>
    internal class WebAdminConfig : XmlConfigBase
    {
        #region Constructor

        /// <summary>
        /// Creates new WebAdminConfig class to work with EcoWebAdmin.config of WELVITEC4 Synchronizer provider
        /// </summary>
        /// <exception cref="System.IO.FileNotFoundException">
        /// Thrown when file specified by filename does not exist
        /// </exception>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when file specified by filename parameter is null
        /// </exception>
        /// <exception cref="ItaxMonitorConfigurationException">
        /// Thrown when specified xpath string does not exist
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// Thrown when xpath points to multiple values
        /// </exception>
        /// <exception cref="System.Xml.XPath.XPathException">
        /// Thrown when xpath string has invalid syntax
        /// </exception>
        /// <param name="configFileName">Full path to config file</param>
        /// <param name="httpListenerXPath">XPath string pointing at HttpListener endpoint</param>
        /// <param name="globalConfigServiceXPath">XPath string pointing at GlobalConfigService endpoint</param>
        /// <param name="selfUpdateServiceXPath">XPath string pointing at SelfUpdateService endpoint</param>
        /// <param name="dataDictionaryServiceXPath">XPath string pointing at DataDictionaryService endpoint</param>
        /// <param name="salesForceServiceXPath">XPath string pointing at SalesForceService endpoint</param>
        /// <param name="portalServiceXPath">XPath string pointing at PortalService endpoint</param>        
        /// <param name="unifiedContactManagerServiceXPath">XPath string pointing at Unified Contact Manager Service endpoint</param>
        /// <param name="mobileDeviceManagerServiceXPath">XPath string pointing at Mobile Device Manager Service endpoint</param>
        public WebAdminConfig(string configFileName, string httpListenerXPath, string globalConfigServiceXPath,
            string selfUpdateServiceXPath, string dataDictionaryServiceXPath, string salesForceServiceXPath, 
            string portalServiceXPath, string unifiedContactManagerServiceXPath, string mobileDeviceManagerServiceXPath, ECOPlatformConfig ecoConfig = null)
            : base(configFileName)
        {
            // All eight XPath arguments are checked before any node lookup, so a null one fails
            // without touching the document.
            if (httpListenerXPath == null)
                throw new ArgumentNullException("httpListenerXPath");
            if (globalConfigServiceXPath == null)
                throw new ArgumentNullException("globalConfigServiceXPath");
            if (selfUpdateServiceXPath == null)
                throw new ArgumentNullException("selfUpdateServiceXPath");
            if (dataDictionaryServiceXPath == null)
                throw new ArgumentNullException("dataDictionaryServiceXPath");
            if (salesForceServiceXPath == null)
                throw new ArgumentNullException("salesForceServiceXPath");
            if (portalServiceXPath == null)
                throw new ArgumentNullException("portalServiceXPath");
            if (unifiedContactManagerServiceXPath == null)
                throw new ArgumentNullException("unifiedContactManagerServiceXPath");
            if (mobileDeviceManagerServiceXPath == null)
                throw new ArgumentNullException("mobileDeviceManagerServiceXPath");

            // The listener URI comes from the value attribute of its node and every service
            // endpoint from the address attribute. The lookups and URI parsing run here, so errors
            // from FindNode or from parsing an address surface from the constructor.
            _httpListener = new XmlUriConfigValue(FindNode(httpListenerXPath, ValueAttributeName));
            _globalConfigService = new XmlUriConfigValue(FindNode(globalConfigServiceXPath, AddressAttributeName));
            _selfUpdateService = new XmlUriConfigValue(FindNode(selfUpdateServiceXPath, AddressAttributeName));
            _dataDictionaryService = new XmlUriConfigValue(FindNode(dataDictionaryServiceXPath, AddressAttributeName));
            _salesForceService = new XmlUriConfigValue(FindNode(salesForceServiceXPath, AddressAttributeName));
            _portalService = new XmlUriConfigValue(FindNode(portalServiceXPath, AddressAttributeName));
            _unifiedContactManagerService = new XmlUriConfigValue(FindNode(unifiedContactManagerServiceXPath, AddressAttributeName));
            _mobileDeviceManagerService = new XmlUriConfigValue(FindNode(mobileDeviceManagerServiceXPath, AddressAttributeName));

            // The reference is kept even when the ECOPlatformConfig is not available, but the
            // event is subscribed only when it is. In that case UseLocal starts as null, and
            // because _ecoConfig is non-null its setter still runs ResetAll.
            _ecoConfig = ecoConfig;
            if (_ecoConfig != null && _ecoConfig.Avaliable)
            {
                _ecoConfig.PropertyChanged += ecoConfig_PropertyChanged;
                // When CheckIfLocal is true, the setter copies the local host and ports in, which
                // changes a node only where the file used LocalIPAddressValue instead of
                // LocalHostValue. When it is false, ResetAll restores the values just loaded, so
                // the file content stays as read.
                UseLocal = CheckIfLocal(_ecoConfig);
            }
            else
                UseLocal = null;
            // Captured after UseLocal is applied, so Reset returns to the mode of the last load or save.
            _initialUseLocal = UseLocal;
        }

        #endregion

        #region Public WebAdminConfig properties

        /// <summary>
        /// The getter reads only the listener's host, so other endpoints with a different host in
        /// the file are not reflected here. The setter writes the same host into all eight URIs,
        /// each of which ignores null and updates its node only when the host differs ignoring
        /// case.
        /// </summary>
        public string ECOServiceHost
        {
            get { return _httpListener.Host; }
            set
            {
                _httpListener.Host = value;
                _globalConfigService.Host = value;
                _selfUpdateService.Host = value;
                _dataDictionaryService.Host = value;
                _salesForceService.Host = value;
                _portalService.Host = value;
                _unifiedContactManagerService.Host = value;
                _mobileDeviceManagerService.Host = value;
                RaisePropertyChanged("ECOServiceHost");
            }
        }

        /// <summary>
        /// Each port setter changes only its own URI, and the XML node is rewritten only when the
        /// port actually differs.
        /// </summary>
        public int HttpListenerPort
        {
            get { return _httpListener.Port; }
            set { _httpListener.Port = value; RaisePropertyChanged("HttpListenerPort"); }
        }

        public int GlobalConfigServicePort
        {
            get { return _globalConfigService.Port; }
            set { _globalConfigService.Port = value; RaisePropertyChanged("GlobalConfigServicePort"); }
        }

        public int SelfUpdateServicePort
        {
            get { return _selfUpdateService.Port; }
            set { _selfUpdateService.Port = value; RaisePropertyChanged("SelfUpdateServicePort"); }
        }

        public int DataDictionaryServicePort
        {
            get { return _dataDictionaryService.Port; }
            set { _dataDictionaryService.Port = value; RaisePropertyChanged("DataDictionaryServicePort"); }
        }

        public int SalesForceServicePort
        {
            get { return _salesForceService.Port; }
            set { _salesForceService.Port = value; RaisePropertyChanged("SalesForceServicePort"); }
        }

        public int PortalServicePort
        {
            get { return _portalService.Port; }
            set { _portalService.Port = value; RaisePropertyChanged("PortalServicePort"); }
        }

        public int UnifiedContactManagerServicePort
        {
            get { return _unifiedContactManagerService.Port; }
            set { _unifiedContactManagerService.Port = value; RaisePropertyChanged("UnifiedContactManagerServicePort"); }
        }

        public int MobileDeviceManagerServicePort
        {
            get { return _mobileDeviceManagerService.Port; }
            set { _mobileDeviceManagerService.Port = value; RaisePropertyChanged("MobileDeviceManagerServicePort"); }
        }

        /// <summary>
        /// True means local mode. False means the file's own values. Null means the
        /// ECOPlatformConfig was missing or unavailable at load. True with _ecoConfig set forces
        /// LocalHostValue and copies all eight ports from it; false or null runs ResetAll, dropping
        /// manual edits made since the last load or Save. With _ecoConfig null, only the event is
        /// raised.
        /// </summary>
        public bool? UseLocal
        {
            get
            {
                return _useLocal;
            }
            set
            {
                // The field is stored before the host and port setters run, so anything reading
                // UseLocal during their change events already sees the new mode.
                _useLocal = value;
                if (_ecoConfig != null)
                {
                    if (_useLocal.HasValue && _useLocal.Value)
                    {
                        ECOServiceHost = LocalHostValue;
                        HttpListenerPort = _ecoConfig.HttpListenerPort;
                        GlobalConfigServicePort = _ecoConfig.GlobalConfigServicePort;
                        SelfUpdateServicePort = _ecoConfig.SelfUpdateServicePort;
                        DataDictionaryServicePort = _ecoConfig.DataDictionaryServicePort;
                        SalesForceServicePort = _ecoConfig.SalesForceServicePort;
                        PortalServicePort = _ecoConfig.PortalServicePort;
                        UnifiedContactManagerServicePort = _ecoConfig.UnifiedContactManagerServicePort;
                        MobileDeviceManagerServicePort = _ecoConfig.MobileDeviceManagerServicePort;
                    }
                    else
                        ResetAll();
                }
                RaisePropertyChanged("UseLocal");
            }
        }

        #endregion

        #region Protected/Private members

        private XmlUriConfigValue _httpListener;
        private XmlUriConfigValue _globalConfigService;
        private XmlUriConfigValue _selfUpdateService;
        private XmlUriConfigValue _dataDictionaryService;
        private XmlUriConfigValue _salesForceService;
        private XmlUriConfigValue _portalService;
        private XmlUriConfigValue _unifiedContactManagerService;
        private XmlUriConfigValue _mobileDeviceManagerService;
        private ECOPlatformConfig _ecoConfig;
        private bool? _initialUseLocal;
        private bool? _useLocal = null;

        /// <summary>
        /// True only if the host equals LocalHostValue or LocalIPAddressValue, ignoring case, and
        /// all eight ports equal the ECOPlatformConfig ones. For example, a file where every port
        /// matches but the data dictionary port differs by one yields false, so the config opens in
        /// non-local mode.
        /// </summary>
        private bool CheckIfLocal(ECOPlatformConfig config)
        {
            bool value =
                (LocalHostValue.Equals(ECOServiceHost, StringComparison.InvariantCultureIgnoreCase) ||
                 LocalIPAddressValue.Equals(ECOServiceHost, StringComparison.InvariantCultureIgnoreCase)) &&
                (HttpListenerPort == config.HttpListenerPort &&
                 GlobalConfigServicePort == config.GlobalConfigServicePort &&
                 SelfUpdateServicePort == config.SelfUpdateServicePort &&
                 DataDictionaryServicePort == config.DataDictionaryServicePort &&
                 SalesForceServicePort == config.SalesForceServicePort &&
                 PortalServicePort == config.PortalServicePort &&
                 UnifiedContactManagerServicePort == config.UnifiedContactManagerServicePort &&
                 MobileDeviceManagerServicePort == config.MobileDeviceManagerServicePort);
            return value;
        }

        /// <summary>
        /// Returns every URI to its InitialHost and InitialPort, which come from the file at
        /// construction or from the state at the last Save, then notifies for the host and all
        /// eight ports. UseLocal itself is left untouched.
        /// </summary>
        private void ResetAll()
        {
            _httpListener.Reset();
            _globalConfigService.Reset();
            _selfUpdateService.Reset();
            _dataDictionaryService.Reset();
            _salesForceService.Reset();
            _portalService.Reset();
            _unifiedContactManagerService.Reset();
            _mobileDeviceManagerService.Reset();
            RaisePropertyChanged("ECOServiceHost");
            RaisePropertyChanged("HttpListenerPort");
            RaisePropertyChanged("GlobalConfigServicePort");
            RaisePropertyChanged("SelfUpdateServicePort");
            RaisePropertyChanged("DataDictionaryServicePort");
            RaisePropertyChanged("SalesForceServicePort");
            RaisePropertyChanged("PortalServicePort");
            RaisePropertyChanged("UnifiedContactManagerServicePort");
            RaisePropertyChanged("MobileDeviceManagerServicePort");
        }

        #endregion

        #region ConfigBase overrides

        /// <summary>
        /// ResetAll runs first so the baseline values are back before UseLocal is re-applied. If
        /// the baseline mode was local, the ports are then copied again from the
        /// ECOPlatformConfig's current values, not those it had at load time.
        /// </summary>
        public override void Reset()
        {
            ResetAll();
            UseLocal = _initialUseLocal;
        }

        /// <summary>
        /// A copy built from the same node re-parses the node's current text, which the setters
        /// already updated, so its InitialHost and InitialPort become the values being saved and
        /// later Reset calls return to them. The UseLocal baseline moves the same way before the
        /// base class saves.
        /// </summary>
        public override void Save()
        {
            // ECOPlatform service updates this config file only when user changes settings inside application
            // so we can reset initial values to avoid unnecessary file system io
            _httpListener = new XmlUriConfigValue(_httpListener);
            _globalConfigService = new XmlUriConfigValue(_globalConfigService);
            _selfUpdateService = new XmlUriConfigValue(_selfUpdateService);
            _dataDictionaryService = new XmlUriConfigValue(_dataDictionaryService);
            _salesForceService = new XmlUriConfigValue(_salesForceService);
            _portalService = new XmlUriConfigValue(_portalService);
            _unifiedContactManagerService = new XmlUriConfigValue(_unifiedContactManagerService);
            _mobileDeviceManagerService = new XmlUriConfigValue(_mobileDeviceManagerService);
            _initialUseLocal = UseLocal;
            base.Save();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Acts only in local mode, mirroring a single port from the ECOPlatformConfig when that
        /// port's change event arrives. Other property names fall through to default and are
        /// ignored. In non-local mode, edits on the ECOPlatformConfig leave this file alone.
        /// </summary>
        private void ecoConfig_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (UseLocal.HasValue && UseLocal.Value)
            {
                switch (e.PropertyName)
                {
                    case "HttpListenerPort":
                        HttpListenerPort = _ecoConfig.HttpListenerPort;
                        break;
                    case "GlobalConfigServicePort":
                        GlobalConfigServicePort = _ecoConfig.GlobalConfigServicePort;
                        break;
                    case "SelfUpdateServicePort":
                        SelfUpdateServicePort = _ecoConfig.SelfUpdateServicePort;
                        break;
                    case "DataDictionaryServicePort":
                        DataDictionaryServicePort = _ecoConfig.DataDictionaryServicePort;
                        break;
                    case "SalesForceServicePort":
                        SalesForceServicePort = _ecoConfig.SalesForceServicePort;
                        break;
                    case "PortalServicePort":
                        PortalServicePort = _ecoConfig.PortalServicePort;
                        break;
                    case "UnifiedContactManagerServicePort":
                        UnifiedContactManagerServicePort = _ecoConfig.UnifiedContactManagerServicePort;
                        break;
                    case "MobileDeviceManagerServicePort":
                        MobileDeviceManagerServicePort = _ecoConfig.MobileDeviceManagerServicePort;
                        break;
                    default:
                        break;
                }
            }
        }

        #endregion
    }
}
