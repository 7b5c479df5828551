/*
 * Adds MAPI property access and saving to a Redemption wrapper whose object is constrained to
 * _MAPIProp.
 */
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;

namespace welvitec.Core.Redemption
{
    public class RedemptionObjectProperty<T> : RedemptionObject<T>, IRedemptionObjectProperty<T>
        where T : global::Redemption._MAPIProp
    {
        private bool _autoSaveProperties = true;
        
        /// <summary>
        /// Each read builds a new RedemptionProperty with the current AutoSaveProperties value, so
        /// changing that flag affects only later reads.
        /// </summary>
        public RedemptionProperty Property
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                return new RedemptionProperty(_rdoObject, _autoSaveProperties);
            }
        }

        public bool AutoSaveProperties
        {
            get
            {
                return _autoSaveProperties;
            }
            set
            {
                _autoSaveProperties = value;
            }
        }

        /// <summary>
        /// Delegates the name lookup to the parameter object, handing it the wrapped COM object.
        /// </summary>
        public int GetIDsFromNames(RedemptionPropertyParameter propertyParameter)
        {
            RaiseObjectDisposedExceptionIfNecessary();
            return propertyParameter.GetIDsFromNames(_rdoObject);
        }

        public void Save()
        {
            _rdoObject.Save();
        }
    }
}
