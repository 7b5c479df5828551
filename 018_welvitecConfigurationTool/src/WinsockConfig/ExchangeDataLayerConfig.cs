/*
 * Loads a fixed set of registry values into resettable wrappers and exposes them as properties
 * that raise change notifications: four int ports and four strings, all under one key path. Values
 * are read in the constructor and again after every Save, so the wrappers are always built from
 * the registry contents at the last read. Save writes only when the named Windows service is
 * found, which Avaliable checks once and then caches. Reset calls Reset on each wrapper and then
 * notifies for all eight properties.
 */
using System;
using System.ServiceProcess;

namespace welvitec.ConfigurationTool.WinsockConfig
{
    internal class ExchangeDataLayerConfig : RegistryConfigBase
    {
        #region Constructor

        /// <summary>
        /// Every argument must be non-null, else ArgumentNullException names the first null one in
        /// parameter order. All names are stored before ReadFromRegistry runs, because it reads
        /// through them. The registry is read whether or not the service exists.
        /// </summary>
        public ExchangeDataLayerConfig(string serviceName, string keyPath,
            string binPortValueName, string port1ValueName, string port2ValueName, string port3ValueName,
                string profileValueName, string aliasValueName, string serverValueName, string casValueName)
        {
            if (serviceName == null)
                throw new ArgumentNullException("serviceName");
            if (keyPath == null)
                throw new ArgumentNullException("keyPath");
            if (binPortValueName == null)
                throw new ArgumentNullException("binPortValueName");
            if (port1ValueName == null)
                throw new ArgumentNullException("port1ValueName");
            if (port2ValueName == null)
                throw new ArgumentNullException("port2ValueName");
            if (port3ValueName == null)
                throw new ArgumentNullException("port3ValueName");
            if (profileValueName == null)
                throw new ArgumentNullException("profileValueName");
            if (aliasValueName == null)
                throw new ArgumentNullException("aliasValueName");
            if (serverValueName == null)
                throw new ArgumentNullException("serverValueName");
            if (casValueName == null)
                throw new ArgumentNullException("casValueName");

            _serviceName = serviceName;
            _keyPath = keyPath;
            _binPortValueName = binPortValueName;
            _port1ValueName = port1ValueName;
            _port2ValueName = port2ValueName;
            _port3ValueName = port3ValueName;
            _profileValueName = profileValueName;
            _aliasValueName = aliasValueName;
            _serverValueName = serverValueName;
            _casValueName = casValueName;
            // A value name that is missing comes back as 0 for the ports and null for the strings,
            // through GetValue's default(T) fallback.
            ReadFromRegistry();
        }

        #endregion

        #region Public ExchDataLayer properties

        /// <summary>
        /// Setters only change the in-memory wrapper and raise the event; nothing reaches the
        /// registry until Save.
        /// </summary>
        public int BinPort
        {
            get { return _binPort.Value; }
            set { _binPort.Value = value; RaisePropertyChanged("BinPort"); }
        }

        public int Port1
        {
            get { return _port1.Value; }
            set { _port1.Value = value; RaisePropertyChanged("Port1"); }
        }

        public int Port2
        {
            get { return _port2.Value; }
            set { _port2.Value = value; RaisePropertyChanged("Port2"); }
        }

        public int Port3
        {
            get { return _port3.Value; }
            set { _port3.Value = value; RaisePropertyChanged("Port3"); }
        }

        public string Profile
        {
            get { return _profile.Value; }
            set { _profile.Value = value; RaisePropertyChanged("Profile"); }
        }

        public string Alias
        {
            get { return _alias.Value; }
            set { _alias.Value = value; RaisePropertyChanged("Alias"); }
        }

        public string Server
        {
            get { return _server.Value; }
            set { _server.Value = value; RaisePropertyChanged("Server"); }
        }

        public string CAS
        {
            get { return _cas.Value; }
            set { _cas.Value = value; RaisePropertyChanged("CAS"); }
        }

        #endregion

        #region Private members

        private string _serviceName;
        private ResetableConfigValue<int> _binPort;
        private ResetableConfigValue<int> _port1;
        private ResetableConfigValue<int> _port2;
        private ResetableConfigValue<int> _port3;
        private ResetableConfigValue<string> _profile;
        private ResetableConfigValue<string> _alias;
        private ResetableConfigValue<string> _server;
        private ResetableConfigValue<string> _cas;
        /// <summary>
        /// Cache for Avaliable: null until first checked, then fixed for the life of the instance,
        /// even if the service is later installed or removed.
        /// </summary>
        private bool? _avaliable = null;
        private string _keyPath;
        private string _binPortValueName;
        private string _port1ValueName;
        private string _port2ValueName;
        private string _port3ValueName;
        private string _profileValueName;
        private string _aliasValueName;
        private string _serverValueName;
        private string _casValueName;

        #endregion

        #region ConfigBase overrides

        public override bool Avaliable
        {
            get
            {
                if (!_avaliable.HasValue)
                {
                    // Reading ServiceName makes the controller look the service up, and it throws
                    // InvalidOperationException when no service with this name exists, which marks
                    // the config as unavailable.
                    ServiceController service = new ServiceController(_serviceName);
                    try
                    {
                        var dummy = service.ServiceName;
                        _avaliable = true;
                    }
                    catch (InvalidOperationException)
                    {
                        _avaliable = false;
                    }
                    catch (NotImplementedException)
                    {
                        // There is no service manager on Mono, so the service counts as present.
                        _avaliable = true;
                    }
                }
                return _avaliable.Value;
            }
        }

        /// <summary>
        /// The wrappers being reset were built by the last ReadFromRegistry, at construction or
        /// after a Save. Events are raised for all eight properties afterwards, whether or not any
        /// value changed.
        /// </summary>
        public override void Reset()
        {
            _binPort.Reset();
            _port1.Reset();
            _port2.Reset();
            _port3.Reset();
            _profile.Reset();
            _alias.Reset();
            _server.Reset();
            _cas.Reset();
            RaisePropertyChangedForAllProperties();
        }

        /// <summary>
        /// When the service is not found, the call does nothing, not even raise events. The four
        /// ports are always written as DWORD values, so a port that was missing and read as 0 is
        /// stored as 0.
        /// </summary>
        public override void Save()
        {
            if (Avaliable)
            {
                SetValue(_keyPath, _binPortValueName, BinPort);
                SetValue(_keyPath, _port1ValueName, Port1);
                SetValue(_keyPath, _port2ValueName, Port2);
                SetValue(_keyPath, _port3ValueName, Port3);

                // saving string values only if they are not null
                if (Profile != null)
                    SetValue(_keyPath, _profileValueName, Profile);
                if (Alias != null)
                    SetValue(_keyPath, _aliasValueName, Alias);
                if (Server != null)
                    SetValue(_keyPath, _serverValueName, Server);
                if (CAS != null)
                    SetValue(_keyPath, _casValueName, CAS);

                // refreshing stored values
                ReadFromRegistry();

                // raising property changed events
                RaisePropertyChangedForAllProperties();
            }
        }

        #endregion

        #region Private members

        /// <summary>
        /// Replaces all eight wrappers with new ones built from freshly read values, so after Save
        /// the saved registry contents are what the wrappers start from.
        /// </summary>
        private void ReadFromRegistry()
        {
            _binPort = new ResetableConfigValue<int>(GetValue<int>(_keyPath, _binPortValueName));
            _port1 = new ResetableConfigValue<int>(GetValue<int>(_keyPath, _port1ValueName));
            _port2 = new ResetableConfigValue<int>(GetValue<int>(_keyPath, _port2ValueName));
            _port3 = new ResetableConfigValue<int>(GetValue<int>(_keyPath, _port3ValueName));
            _profile = new ResetableConfigValue<string>(GetValue<string>(_keyPath, _profileValueName));
            _alias = new ResetableConfigValue<string>(GetValue<string>(_keyPath, _aliasValueName));
            _server = new ResetableConfigValue<string>(GetValue<string>(_keyPath, _serverValueName));
            _cas = new ResetableConfigValue<string>(GetValue<string>(_keyPath, _casValueName));
        }

        /// <summary>
        /// Raises one event per public property. A property added to the class must be added here
        /// too, or Reset and Save will not notify listeners about it.
        /// </summary>
        private void RaisePropertyChangedForAllProperties()
        {
            RaisePropertyChanged("BinPort");
            RaisePropertyChanged("Port1");
            RaisePropertyChanged("Port2");
            RaisePropertyChanged("Port3");
            RaisePropertyChanged("Profile");
            RaisePropertyChanged("Alias");
            RaisePropertyChanged("Server");
            RaisePropertyChanged("CAS");
        }

        #endregion
    }
}
