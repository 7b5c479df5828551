using System.Xml.XPath;

namespace welvitec.ConfigurationTool.WinsockConfig
{
    /// <summary>
    /// A host and port pair with remembered starting values. Subclasses decide where edits are
    /// stored.
    /// </summary>
    internal abstract class UriConfigValue
    {
        #region Public methods
        public abstract string Host { get; set; }

        public abstract int Port { get; set; }

        /// <summary>
        /// Returns host part of the uri value stored on class creation
        /// </summary>
        public string InitialHost
        {
            get { return _initialHost; }
            protected set { _initialHost = value; }
        }

        /// <summary>
        /// Returns port part of the uri value stored on class creation
        /// </summary>
        public int InitialPort
        {
            get { return _initialPort; }
            protected set { _initialPort = value; }
        }

        /// <summary>
        /// Resets values to one stored on class creation
        /// </summary>
        public void Reset()
        {
            // Goes through the abstract setters, so a subclass that persists on set also writes
            // the restored values back.
            Host = _initialHost;
            Port = _initialPort;
        }

        #endregion

        #region Protected/Private members

        private string _initialHost;
        private int _initialPort;

        #endregion
    }
}
