namespace welvitec.Core.Redemption
{
    public partial class RedemptionPropertyValue
    {
        /// <summary>
        /// Reads the property through the object's default indexer on first use and keeps the value.
        /// </summary>
        private object GetValue()
        {
            if (!_propertyValueIsLoaded)
            {
                _propertyValue = _propertyObject[_propertyIDs];
                _propertyValueIsLoaded = true;
            }
            return _propertyValue;
        }

        /// <summary>
        /// Writes the property, keeps the value and, with auto-save, saves the object.
        /// </summary>
        private void SetValue(object value)
        {
            _propertyObject[_propertyIDs] = value;
            _propertyValue = value;
            _propertyValueIsLoaded = true;
            if (_autoSave)
                _propertyObject.Save();
        }
    }
}
