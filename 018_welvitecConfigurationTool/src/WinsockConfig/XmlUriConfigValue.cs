/*
 * Wraps one XPath node holding a URI, parsing it with UriBuilder and writing the whole rebuilt URI
 * back into the node whenever Host or Port actually changes. The host and port parsed at
 * construction become the initial values that Reset restores.
 */
using System;
using System.Linq;
using System.Xml.XPath;

namespace welvitec.ConfigurationTool.WinsockConfig
{
    internal class XmlUriConfigValue : UriConfigValue
    {
        #region Constructors

        public XmlUriConfigValue(XmlUriConfigValue source) : this(source._node) { }

        public XmlUriConfigValue(XPathNavigator node)
        {
            _node = node;
            if (_node != null)
            {
                string value = _node.Value;
                bool containsWildcard = value.Contains("*");
                _uriBuilder = new UriBuilder(value.Replace("*", "localhost"));
                if (containsWildcard)
                    _uriBuilder.Host = "*";
            }
            else
            {
                _uriBuilder = new UriBuilder("http://localhost:0");
            }
            InitialHost = _uriBuilder.Host;
            InitialPort = _uriBuilder.Port;
        }

        #endregion

        #region Public methods

        public override string Host
        {
            get { return _uriBuilder.Host; }
            set
            {
                if (value != null)
                {
                    // A host that differs only in case is not applied.
                    if (String.Compare(_uriBuilder.Host, value, StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        _uriBuilder.Host = value;
                        if (_node != null)
                        {
                            _node.SetValue(_uriBuilder.ToString());
                        }
                    }
                }
            }
        }

        public override int Port
        {
            get { return _uriBuilder.Port; }
            set
            {
                if (_uriBuilder.Port != value)
                {
                    _uriBuilder.Port = value;
                    if (_node != null)
                        _node.SetValue(_uriBuilder.ToString());
                }
            }
        }

        #endregion

        #region Protected/Private members

        private XPathNavigator _node;
        private UriBuilder _uriBuilder;

        #endregion
    }
}
