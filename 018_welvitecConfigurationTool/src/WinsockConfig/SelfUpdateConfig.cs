using System;
using System.ComponentModel;

namespace welvitec.ConfigurationTool.WinsockConfig
{
    /// <summary>
    /// Represents EcoSelfUpdateService.config of WELVITEC4 Synchronizer provider
    /// </summary>
    internal class SelfUpdateConfig : XmlConfigBase
    {
        #region Constructor

        /// <summary>
        /// Creates new SelfUpdateConfig class to work with EcoSelfUpdateService.config of WELVITEC4 Synchronizer provider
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
        /// <param name="selfUpdateServicexPath">XPath string pointing at SelfUpdate Service endpoint</param>
        public SelfUpdateConfig(string configFileName, string selfUpdateServicexPath, ECOPlatformConfig ecoConfig = null)
            : base(configFileName)
        {
            // The file has already been loaded by the base constructor when this check runs.
            if (selfUpdateServicexPath == null)
                throw new ArgumentNullException("selfUpdateServicexPath");

            _selfUpdateService = new XmlUriConfigValue(FindNode(selfUpdateServicexPath, AddressAttributeName));

            _ecoConfig = ecoConfig;
            // Without an installed platform service, UseLocal is null and no local values are ever
            // applied.
            if (_ecoConfig != null && _ecoConfig.Avaliable)
            {
                _ecoConfig.PropertyChanged += ecoConfig_PropertyChanged;
                UseLocal = CheckIfLocal(_ecoConfig);
            }
            else
                UseLocal = null;
            // Recorded after the initial UseLocal assignment, so Reset returns to the mode of the last load or save.
            _initialUseLocal = UseLocal;
        }

        #endregion

        #region Public properties

        public string ECOServiceHost
        {
            get { return _selfUpdateService.Host; }
            set
            {
                _selfUpdateService.Host = value;
                RaisePropertyChanged("ECOServiceHost");
            }
        }

        public int SelfUpdateServicePort
        {
            get { return _selfUpdateService.Port; }
            set { _selfUpdateService.Port = value; RaisePropertyChanged("SelfUpdateServicePort"); }
        }

        /// <summary>
        /// True applies the local host and the platform's self-update port. False or null restores
        /// the loaded endpoint.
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
                        SelfUpdateServicePort = _ecoConfig.SelfUpdateServicePort;
                    }
                    else
                        ResetAll();
                }
                RaisePropertyChanged("UseLocal");
            }
        }

        #endregion

        #region Protected/Private members

        private XmlUriConfigValue _selfUpdateService;
        private ECOPlatformConfig _ecoConfig;
        private bool? _useLocal;
        private bool? _initialUseLocal;

        /// <summary>
        /// Local requires a local host name or IP, compared case-insensitively, and the same
        /// self-update port as the platform.
        /// </summary>
        private bool CheckIfLocal(ECOPlatformConfig config)
        {
            bool value =
                (LocalHostValue.Equals(ECOServiceHost, StringComparison.InvariantCultureIgnoreCase) ||
                 LocalIPAddressValue.Equals(ECOServiceHost, StringComparison.InvariantCultureIgnoreCase)) &&                       
                SelfUpdateServicePort == config.SelfUpdateServicePort;
            return value;
        }

        private void ResetAll()
        {
            _selfUpdateService.Reset();
            RaisePropertyChanged("ECOServiceHost");
            RaisePropertyChanged("SelfUpdateServicePort");
        }

        #endregion

        #region ConfigBase overrides

        public override void Reset()
        {
            // Restores the loaded endpoint first. Reapplying the initial mode may then overwrite
            // it with current platform values.
            ResetAll();
            UseLocal = _initialUseLocal;
        }

        public override void Save()
        {
            // ECOPlatform service updates this config file only when user changes settings inside application
            // so we can reset initial values to avoid unnecessary file system io
            _selfUpdateService = new XmlUriConfigValue(_selfUpdateService);
            // The endpoint is rebuilt from its node first, so the values being saved become the
            // Reset baseline.
            _initialUseLocal = UseLocal;
            base.Save();
        }

        #endregion

        #region Event handlers

        private void ecoConfig_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the self-update port is mirrored, and only while local mode is on.
            if (UseLocal.HasValue && UseLocal.Value)
            {
                switch (e.PropertyName)
                {
                    case "SelfUpdateServicePort":
                        SelfUpdateServicePort = _ecoConfig.SelfUpdateServicePort;
                        break;
                    default:
                        break;
                }
            }
        }

        #endregion
    }
}
