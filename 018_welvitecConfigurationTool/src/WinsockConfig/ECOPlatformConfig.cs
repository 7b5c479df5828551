/*
 * Exposes the port and host settings of a platform configuration file as bindable properties. The
 * constructor finds one XML node per service through an XPath expression. Eight nodes go into
 * XmlUriConfigValue holders, and one goes into the nested FENRELIAService, which packs a host and
 * four ports into a single colon-separated string. Each public setter forwards to its holder and
 * then raises a change notification. Reset rolls every holder back and notifies for all thirteen
 * properties, and Save rebuilds every holder from the current one before the base class persists
 * the file.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;

namespace welvitec.ConfigurationTool.WinsockConfig
{
	#region ECOPlatformConfig

	internal class ECOPlatformConfig : XmlConfigBase
	{
		#region Private members

		/// <summary>
		/// Each holder wraps the node found for it in the constructor; the port properties below
		/// read and write its Port.
		/// </summary>
		private XmlUriConfigValue	_httpListener;
		private XmlUriConfigValue	_globalConfigService;
		private XmlUriConfigValue	_selfUpdateService;
		private XmlUriConfigValue	_dataDictionaryService;
		private XmlUriConfigValue	_salesForceService;
		private XmlUriConfigValue	_portalService;
        private XmlUriConfigValue   _unifiedContactManagerService;
        private XmlUriConfigValue   _mobileDeviceManagerService;
		private FENRELIAService			_fenreliaService;

		#endregion

		#region Construction

		/// <summary>
		/// The base constructor runs first with the file name, and then all nine XPath arguments
		/// are checked before any node is looked up, so a null one throws ArgumentNullException
		/// before any holder exists.
		/// </summary>
		public ECOPlatformConfig(	string configFileName,
									string httpListenerXPath,
									string globalConfigServiceXPath,
									string selfUpdateServiceXPath,
									string dataDictionaryServiceXPath,
									string salesForceServiceXPath,
									string portalServiceXPath,
									string unifiedContactManagerServiceXPath,
                                    string mobileDeviceManagerServiceXPath,
									string exchangeDataLayerXPath) : base(configFileName)
		{
			if (httpListenerXPath == null)
			{
				throw new ArgumentNullException("httpListenerXPath");
			}

			if (globalConfigServiceXPath == null)
			{
				throw new ArgumentNullException("globalConfigServiceXPath");
			}

			if (selfUpdateServiceXPath == null)
			{
				throw new ArgumentNullException("selfUpdateServiceXPath");
			}

			if (dataDictionaryServiceXPath == null)
			{
				throw new ArgumentNullException("dataDictionaryServiceXPath");
			}

			if (salesForceServiceXPath == null)
			{
				throw new ArgumentNullException("salesForceServiceXPath");
			}

			if (portalServiceXPath == null)
			{
				throw new ArgumentNullException("portalServiceXPath");
			}

            if (unifiedContactManagerServiceXPath == null)
            {
                throw new ArgumentNullException("unifiedContactManagerServiceXPath");
            }

            if (mobileDeviceManagerServiceXPath == null)
            {
                throw new ArgumentNullException("mobileDeviceManagerServiceXPath");
            }

			if (exchangeDataLayerXPath == null)
			{
				throw new ArgumentNullException("exchangeDataLayerXPath");
			}

			// The listener and the FENRELIA entry are read through ValueAttributeName, while the
			// seven service endpoints use AddressAttributeName; using the other constant would
			// bind a property to a different part of the XML.
			_httpListener				= new XmlUriConfigValue(FindNode(httpListenerXPath, ValueAttributeName));
			_globalConfigService		= new XmlUriConfigValue(FindNode(globalConfigServiceXPath, AddressAttributeName));
			_selfUpdateService			= new XmlUriConfigValue(FindNode(selfUpdateServiceXPath, AddressAttributeName));
			_dataDictionaryService		= new XmlUriConfigValue(FindNode(dataDictionaryServiceXPath, AddressAttributeName));
			_salesForceService			= new XmlUriConfigValue(FindNode(salesForceServiceXPath, AddressAttributeName));
			_portalService				= new XmlUriConfigValue(FindNode(portalServiceXPath, AddressAttributeName));
            _unifiedContactManagerService         = new XmlUriConfigValue(FindNode(unifiedContactManagerServiceXPath, AddressAttributeName));
			_mobileDeviceManagerService = new XmlUriConfigValue(FindNode(mobileDeviceManagerServiceXPath, AddressAttributeName));
			// If FindNode yields null here, FENRELIAService falls back to host "localhost" with
			// zero ports and keeps later edits only in memory.
			_fenreliaService					= new FENRELIAService(FindNode(exchangeDataLayerXPath, ValueAttributeName));
		}

		#endregion

		#region Public configuration

		public int HttpListenerPort
		{
			get { return _httpListener.Port; }
			// The holder is updated before the notification, so a listener that reads the property
			// while handling it sees the new port.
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

		public string FENRELIAServiceHost
		{
			get { return _fenreliaService.Host; }
			set { _fenreliaService.Host = value; RaisePropertyChanged("FENRELIAServiceHost"); }
		}

		public int FENRELIAServicePort1
		{
			get { return _fenreliaService.Port1; }
			set { _fenreliaService.Port1 = value; RaisePropertyChanged("FENRELIAServicePort1"); }
		}

		public int FENRELIAServicePort2
		{
			get { return _fenreliaService.Port2; }
			set { _fenreliaService.Port2 = value; RaisePropertyChanged("FENRELIAServicePort2"); }
		}

		public int FENRELIAServicePort3
		{
			get { return _fenreliaService.Port3; }
			set { _fenreliaService.Port3 = value; RaisePropertyChanged("FENRELIAServicePort3"); }
		}

		public int FENRELIAServiceBinPort
		{
			get { return _fenreliaService.BinPort; }
			set { _fenreliaService.BinPort = value; RaisePropertyChanged("FENRELIAServiceBinPort"); }
		}

		/// <summary>
		/// Builds the array from a fresh list on each read, so callers get a new array every time.
		/// </summary>
		public int[]PortToValidate
		{
			get
			{
				List<int> ports = new List<int>();

				return ports.ToArray();
			}
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Every holder is reset before any notification is raised, so a handler that reads another
		/// property already sees restored values. The names must match the property names exactly,
		/// or bound views will not refresh.
		/// </summary>
		public override void Reset()
		{
			_httpListener.Reset();
			_globalConfigService.Reset();
			_selfUpdateService.Reset();
			_dataDictionaryService.Reset();
			_salesForceService.Reset();
			_portalService.Reset();
            _unifiedContactManagerService.Reset();
            _mobileDeviceManagerService.Reset();
			_fenreliaService.Reset();

			RaisePropertyChanged("HttpListenerPort");
			RaisePropertyChanged("GlobalConfigServicePort");
			RaisePropertyChanged("SelfUpdateServicePort");
			RaisePropertyChanged("DataDictionaryServicePort");
			RaisePropertyChanged("SalesForceServicePort");
			RaisePropertyChanged("PortalServicePort");
            RaisePropertyChanged("UnifiedContactManagerServicePort");
            RaisePropertyChanged("MobileDeviceManagerServicePort");
			RaisePropertyChanged("FENRELIAServiceHost");
			RaisePropertyChanged("FENRELIAServicePort1");
			RaisePropertyChanged("FENRELIAServicePort2");
			RaisePropertyChanged("FENRELIAServicePort3");
			RaisePropertyChanged("FENRELIAServiceBinPort");
		}

		/// <summary>
		/// Each holder is replaced by one built from itself before base.Save runs. For
		/// FENRELIAService, the copy parses the node text again, which the setters keep current, so
		/// its new ResetableConfigValue instances are created from the values being saved.
		/// </summary>
		public override void Save()
		{
			_httpListener					= new XmlUriConfigValue(_httpListener);
			_globalConfigService			= new XmlUriConfigValue(_globalConfigService);
			_selfUpdateService				= new XmlUriConfigValue(_selfUpdateService);
			_dataDictionaryService			= new XmlUriConfigValue(_dataDictionaryService);
			_salesForceService				= new XmlUriConfigValue(_salesForceService);
			_portalService					= new XmlUriConfigValue(_portalService);
            _unifiedContactManagerService   = new XmlUriConfigValue(_unifiedContactManagerService);
			_mobileDeviceManagerService		= new XmlUriConfigValue(_mobileDeviceManagerService);
			_fenreliaService						= new FENRELIAService(_fenreliaService);
			
			base.Save();
		}
		#endregion

		#region FENRELIAService

		/// <summary>
		/// Holds one XML node whose text lists a host and four ports separated by colons. The text
		/// is parsed into ResetableConfigValue fields on construction and rewritten in full
		/// whenever any of them changes.
		/// </summary>
		private class FENRELIAService
		{
			#region Private members

			/// <summary>
			/// May be null, in which case every setter and Reset only change the in-memory values.
			/// </summary>
			private XPathNavigator				_node;

			private ResetableConfigValue<string>	_host;
			private ResetableConfigValue<int>		_port1;
			private ResetableConfigValue<int>		_port2;
			private ResetableConfigValue<int>		_port3;
			private ResetableConfigValue<int>		_binPort;

			#endregion

			#region Construction

			/// <summary>
			/// The copy shares the node but not the values, which are parsed again from the node's
			/// current text.
			/// </summary>
			public FENRELIAService(FENRELIAService service) : this(service._node)
			{
			}

			public FENRELIAService(XPathNavigator node)
			{
				_node = node;

				// With a node, all starting values come from its text; without one, fixed defaults
				// are used.
				if (_node != null)
				{
					DeserializeValue(_node.Value);
				}
				else
				{
					_host		= new ResetableConfigValue<string>("localhost");
					_port1		= new ResetableConfigValue<int>(0);
					_port2		= new ResetableConfigValue<int>(0);
					_port3		= new ResetableConfigValue<int>(0);
					_binPort	= new ResetableConfigValue<int>(0);
				}
			}
			#endregion

			#region Public Properties

			public string Host
			{ 
				get { return _host.Value;}
				set
				{
					// Null is ignored and the comparison ignores case, so changing "Localhost" to
					// "localhost" neither updates the value nor rewrites the node.
					if (value != null && String.Compare(_host.Value, value, StringComparison.InvariantCultureIgnoreCase) != 0)
					{
						_host.Value = value;

						if (_node != null)
						{
							// The whole string is serialized again, not only the host part, so the
							// node text keeps all five fields in order.
							_node.SetValue(SerializeValue());
						}
					}
				}
			}

			public int Port1
			{ 
				get { return _port1.Value;}
				set
				{
					// An unchanged port skips the node write entirely; the same check guards
					// Port2, Port3 and BinPort.
					if (_port1.Value != value)
					{
						_port1.Value = value;

						if (_node != null)
						{
							_node.SetValue(SerializeValue());
						}
					}
				}
			}
	
			public int Port2
			{
				get { return _port2.Value; }
				set
				{
					if (_port2.Value != value)
					{
						_port2.Value = value;

						if (_node != null)
						{
							_node.SetValue(SerializeValue());
						}
					}
				}
			}

			public int Port3
			{
				get { return _port3.Value; }
				set
				{
					if (_port3.Value != value)
					{
						_port3.Value = value;

						if (_node != null)
						{
							_node.SetValue(SerializeValue());
						}
					}
				}
			}

			public int BinPort
			{
				get { return _binPort.Value; }
				set
				{
					if (_binPort.Value != value)
					{
						_binPort.Value = value;

						if (_node != null)
						{
							_node.SetValue(SerializeValue());
						}
					}
				}
			}

			#endregion

			#region Public functions

			/// <summary>
			/// All five values are reset before the single node write, so the XML ends up matching
			/// the restored values.
			/// </summary>
			public void Reset()
			{
				_host.Reset();
				_port1.Reset();
				_port2.Reset();
				_port3.Reset();
				_binPort.Reset();

				if (_node != null)
				{
					_node.SetValue(SerializeValue());
				}
			}

			#endregion

			#region Private functions

			private void DeserializeValue(string value)
			{
				// Fields are positional. For "srv:8080:8081:8082:9000", parts[0] becomes the host
				// and parts[1] to parts[4] become Port1, Port2, Port3 and BinPort. A port part
				// that is not a number makes Convert.ToInt32 throw FormatException.
				string[] parts = value.Split(':');

				if (parts.Length > 0)
				{
					_host = new ResetableConfigValue<string>(parts[0]);
				}

				if (parts.Length > 1)
				{
					_port1 = new ResetableConfigValue<int>(Convert.ToInt32(parts[1]));
				}
				

				if (parts.Length > 2)
				{
					_port2 = new ResetableConfigValue<int>(Convert.ToInt32(parts[2]));
				}
				
				if (parts.Length > 3)
				{
					_port3 = new ResetableConfigValue<int>(Convert.ToInt32(parts[3]));
				}

				if (parts.Length > 4)
				{
					_binPort = new ResetableConfigValue<int>(Convert.ToInt32(parts[4]));
				}
			}

			private string SerializeValue()
			{
				// String.Join formats each int with ToString. For example, host "srv" with ports
				// 8080, 8081, 8082 and 9000 gives "srv:8080:8081:8082:9000", the same layout
				// DeserializeValue splits.
				return String.Join(":", _host.Value, _port1.Value, _port2.Value, _port3.Value, _binPort.Value);
			}
			#endregion
		}
		#endregion
	}

	#endregion
}
