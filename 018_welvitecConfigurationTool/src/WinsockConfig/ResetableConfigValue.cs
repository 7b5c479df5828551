namespace welvitec.ConfigurationTool.WinsockConfig
{
    /// <summary>
    /// A value with the baseline it was created with. It raises no events; its owner does.
    /// </summary>
    internal class ResetableConfigValue<T>
    {
        #region Constructor

        public ResetableConfigValue(T initial)
        {
            _initial = initial;
            Value = initial;
        }

        #endregion

        #region Public members

        public T Value { get; set; }

        public void Reset()
        {
            Value = _initial;
        }

        #endregion

        #region Private members

        private readonly T _initial;

        #endregion
    }
}
