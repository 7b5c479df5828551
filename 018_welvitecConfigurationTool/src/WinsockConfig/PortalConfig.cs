using System;
using System.Xml.XPath;
using System.ComponentModel;

namespace welvitec.ConfigurationTool.WinsockConfig
{
    /// <summary>
    /// Represents EcoService.config of WELVITEC4 Synchronizer provider
    /// </summary>
    internal class PortalConfig : XmlConfigBase
    {
        #region Constructor

        /// <summary>
        /// Creates new PortalConfig class to work with EcoService.config of WELVITEC4 Synchronizer provider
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
        /// <param name="httpListenerXPath">XPath string pointing at ECOSevice host name and port</param>
        /// <param name="portalServicexPath">XPath string pointing at PortalService endpoint</param>
        /// <param name="ecoConfig">ECOPlatformConfig object reference</param>
        public PortalConfig(string configFileName, string httpListenerXPath, string portalServicexPath, ECOPlatformConfig ecoConfig)
            : base(configFileName)
        {
            // The base constructor has already loaded the file, so these checks run only after the
            // file is opened.
            if (httpListenerXPath == null)
                throw new ArgumentNullException("httpListenerXPath");
            if (portalServicexPath == null)
                throw new ArgumentNullException("portalServicexPath");

            // The listener URI is held in a value attribute, while the service endpoint is held in
            // an address attribute.
            _httpListener = new XmlUriConfigValue(FindNode(httpListenerXPath, ValueAttributeName));
            _portalService = new XmlUriConfigValue(FindNode(portalServicexPath, AddressAttributeName));

            _ecoConfig = ecoConfig;
            // Local mode is tracked only against an installed platform service. Otherwise UseLocal
            // stays null and no values are pushed.
            if (_ecoConfig != null && _ecoConfig.Avaliable)
            {
                _ecoConfig.PropertyChanged += ecoConfig_PropertyChanged;
                // When the file already points at this machine with matching ports, setting true
                // rewrites equal values. The value holders skip unchanged values, so nothing is
                // modified.
                UseLocal = CheckIfLocal(_ecoConfig);
            }
            else
                UseLocal = null;
            // Captured after UseLocal is set, so Reset restores the mode of the last load or save.
            _initialUseLocal = UseLocal;
        }

        #endregion

        #region Public PortalConfig properties

        /// <summary>
        /// Setting the host moves both endpoints together. Reading it reports only the listener's
        /// host.
        /// </summary>
        public string ECOServiceHost
        {
            get { return _httpListener.Host; }
            set
            {
                _httpListener.Host = value;
                _portalService.Host = value;
                RaisePropertyChanged("ECOServiceHost");
            }
        }

        public int HttpListenerPort
        {
            get { return _httpListener.Port; }
            set { _httpListener.Port = value; RaisePropertyChanged("HttpListenerPort"); }
        }

        public int PortalServicePort
        {
            get { return _portalService.Port; }
            set { _portalService.Port = value; RaisePropertyChanged("PortalServicePort"); }
        }

        /// <summary>
        /// True copies the local host and the platform's ports into this file. False or null
        /// restores the loaded host and ports. Without a platform config, only the flag changes.
        /// </summary>
        public bool? UseLocal
        {
            get
            {
                return _useLocal;
            }
            set
            {
                _useLocal = value;
                if (_ecoConfig != null)
                {
                    if (_useLocal.HasValue && _useLocal.Value)
                    {
                        ECOServiceHost = LocalHostValue;
                        HttpListenerPort = _ecoConfig.HttpListenerPort;
                        PortalServicePort = _ecoConfig.PortalServicePort;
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
        private XmlUriConfigValue _portalService;
        private ECOPlatformConfig _ecoConfig;
        private bool? _useLocal;
        private bool? _initialUseLocal;

        /// <summary>
        /// Local means the host is the local name or local IP, compared case-insensitively, and
        /// both ports equal the platform's. A matching host with a different port counts as not
        /// local.
        /// </summary>
        private bool CheckIfLocal(ECOPlatformConfig config)
        {
            bool value =
                (LocalHostValue.Equals(ECOServiceHost, StringComparison.InvariantCultureIgnoreCase) ||
                 LocalIPAddressValue.Equals(ECOServiceHost, StringComparison.InvariantCultureIgnoreCase)) &&
                HttpListenerPort == config.HttpListenerPort &&
                PortalServicePort == config.PortalServicePort;
            return value;
        }

        private void ResetAll()
        {
            _httpListener.Reset();
            _portalService.Reset();
            RaisePropertyChanged("ECOServiceHost");
            RaisePropertyChanged("HttpListenerPort");
            RaisePropertyChanged("PortalServicePort");
        }

        #endregion

        #region ConfigBase overrides

        /// <summary>
        /// ResetAll comes first, so a true initial mode then reapplies the platform's current ports
        /// on top of the loaded ones.
        /// </summary>
        public override void Reset()
        {
            ResetAll();
            UseLocal = _initialUseLocal;
        }

        public override void Save()
        {
            // ECOPlatform service updates this config file only when user changes settings inside application
            // so we can reset initial values to avoid unnecessary file system io
            _httpListener = new XmlUriConfigValue(_httpListener);
            // Rebuilding from the same XML nodes makes the current values the new Reset baseline
            // before the file is written.
            _portalService = new XmlUriConfigValue(_portalService);
            _initialUseLocal = UseLocal;
            base.Save();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Keeps ports in step with the platform only while local mode is on. Other property names
        /// are ignored.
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
                    case "PortalServicePort":
                        PortalServicePort = _ecoConfig.PortalServicePort;
                        break;
                    default:
                        break;
                }
            }
        }

        #endregion
    }
}
