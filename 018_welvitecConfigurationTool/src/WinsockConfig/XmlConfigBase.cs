using System;
using System.Xml;
using System.Xml.XPath;

namespace welvitec.ConfigurationTool.WinsockConfig
{
    /// <summary>
    /// One XML config file, loaded at once into memory. Values are edited through navigators on
    /// its attributes, and Save writes the whole document back to the same file.
    /// </summary>
    internal abstract class XmlConfigBase : ConfigBase
    {
        #region Constants

        /// <summary>Attribute of &lt;add key=... value=.../&gt;.</summary>
        protected const string ValueAttributeName = "value";
        /// <summary>Attribute of &lt;endpoint address=.../&gt;.</summary>
        protected const string AddressAttributeName = "address";
        protected const string LocalHostValue = "localhost";
        protected const string LocalIPAddressValue = "127.0.0.1";

        #endregion

        #region Constructor

        /// <summary>
        /// A missing file throws FileNotFoundException from the load itself.
        /// </summary>
        protected XmlConfigBase(string configFileName)
        {
            if (configFileName == null)
                throw new ArgumentNullException("configFileName");

            _configFileName = configFileName;
            // An XmlDocument, because its navigators can be written to. Whitespace is kept so
            // that Save does not reformat the file.
            _document = new XmlDocument();
            _document.PreserveWhitespace = true;
            _document.Load(configFileName);
        }

        #endregion

        #region ConfigBase overrides

        /// <summary>
        /// A constructed object has its file loaded.
        /// </summary>
        public override bool Avaliable
        {
            get { return true; }
        }

        public override void Save()
        {
            _document.Save(_configFileName);
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Returns a navigator on the attribute of the one element the XPath selects, or null when
        /// no element matches or the element lacks the attribute. More than one match throws
        /// InvalidOperationException.
        /// </summary>
        protected XPathNavigator FindNode(string xpath, string attributeName)
        {
            XPathNodeIterator nodes = _document.CreateNavigator().Select(xpath);
            if (nodes.Count > 1)
                throw new InvalidOperationException(String.Format("XPath '{0}' selects more than one node", xpath));
            if (!nodes.MoveNext())
                return null;

            XPathNavigator node = nodes.Current.Clone();
            return node.MoveToAttribute(attributeName, String.Empty) ? node : null;
        }

        #endregion

        #region Private members

        private readonly string _configFileName;
        private readonly XmlDocument _document;

        #endregion
    }
}
