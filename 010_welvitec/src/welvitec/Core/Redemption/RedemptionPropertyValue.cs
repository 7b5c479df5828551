using Redemption;

namespace welvitec.Core.Redemption
{
    /// <summary>
    /// Represents property value of Redemption object
    /// </summary>
    public partial class RedemptionPropertyValue
    {
        /// <summary>
        /// The wrapped MAPI object is held but not owned; nothing in this class releases it.
        /// </summary>
        private readonly _MAPIProp _propertyObject;
        private readonly int _propertyIDs;
        private readonly bool _autoSave;
        private object _propertyValue;
        private bool _propertyValueIsLoaded;

        /// <summary>
        /// Instantiates Redemption property using _MAPIProp Redemption object and property ID
        /// </summary>
        /// <param name="propertyObject">_MAPIProp Redemption object that contains property</param>
        /// <param name="propertyParameter">Property name or ID</param>
        /// <param name="autoSave">True to store property changes to MAPI object, false to save only when Save method is called on _MAPIProp Redemption object</param>
        internal RedemptionPropertyValue(_MAPIProp propertyObject, RedemptionPropertyParameter propertyParameter, bool autoSave)
        {
            _propertyObject = propertyObject;
            // The name or ID is resolved against this object once, at construction, so later reads
            // and writes reuse the stored ID.
            _propertyIDs = propertyParameter.GetIDsFromNames(_propertyObject);
            _autoSave = autoSave;
        }

        /// <summary>
        /// Instantiates Redemption property using _MAPIProp Redemption object and property ID
        /// </summary>
        /// <param name="propertyObject">_MAPIProp Redemption object that contains property</param>
        /// <param name="propertyIDs">Property ID</param>
        /// <param name="autoSave">True to store property changes to MAPI object, false to save only when Save method is called on _MAPIProp Redemption object</param>
        internal RedemptionPropertyValue(_MAPIProp propertyObject, int propertyIDs, bool autoSave)
        {
            _propertyObject = propertyObject;
            // The ID is taken as given, with no lookup against the object.
            _propertyIDs = propertyIDs;
            _autoSave = autoSave;
        }

        /// <summary>
        /// Returns true if property value is null
        /// </summary>
        public bool IsNull
        {
            get
            {
                // This reads through GetValue, so checking IsNull loads the value just as reading
                // Value does.
                return GetValue() == null;
            }
        }

        /// <summary>
        /// Property value
        /// </summary>
        public dynamic Value
        {
            get
            {
                return GetValue();
            }
            set
            {
                SetValue(value);
            }
        }

        /// <summary>
        /// ID of property
        /// </summary>
        public int IDs
        {
            get
            {
                return _propertyIDs;
            }
        }
    }
}
