using System.ComponentModel;

namespace welvitec.ConfigurationTool.WinsockConfig
{
    /// <summary>
    /// One editable settings source. Edits stay in memory until Save; Reset returns to the values
    /// last loaded or saved.
    /// </summary>
    internal abstract class ConfigBase : INotifyPropertyChanged
    {
        #region Public members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// True when the source behind this object is present and can be saved.
        /// </summary>
        public abstract bool Avaliable { get; }

        public abstract void Reset();

        public abstract void Save();

        #endregion

        #region Protected methods

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
