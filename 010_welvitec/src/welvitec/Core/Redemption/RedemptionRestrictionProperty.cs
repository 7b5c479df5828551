using Redemption;

namespace welvitec.Core.Redemption
{
    /// <summary>
    /// Property Redemption Restriction compares message property with the specified expression and returns TRUE if the message contains a matching property.
    /// </summary>
    public class RedemptionRestrictionProperty : RedemptionRestriction<IRestrictionProperty>, IRedemptionRestrictionProperty
    {
        /// <summary>
        /// Appends Redemption Property Restriction to Collection Redemption Restriction
        /// </summary>
        /// <param name="restrictionCollection">Collection Redemption Restriction</param>
        internal RedemptionRestrictionProperty(_IRestrictionCollection restrictionCollection)
        {
            // The restriction is created inside the collection that is passed in, which holds it
            // as one of its children.
            InitRestrictionAdd(restrictionCollection, RestrictionKind.RES_PROPERTY);
        }

        #region Properties

        /// <summary>
        /// Comparison Relational operator
        /// </summary>
        public PropsRelop Relop
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                // The operator compares the property named by PropTag with Prop.
                return _rdoObject.relop;
            }
            set
            {
                RaiseObjectDisposedExceptionIfNecessary();
                _rdoObject.relop = value;
            }
        }

        /// <summary>
        /// Property tag
        /// </summary>
        public int PropTag
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                // The tag names the property that the operator tests.
                return _rdoObject.ulPropTag;
            }
            set
            {
                RaiseObjectDisposedExceptionIfNecessary();
                _rdoObject.ulPropTag = value;
            }
        }

        /// <summary>
        /// Argument expression when property tag is MAPI_A_STRING or MAPI_A_WSTRING
        /// </summary>
        public object Prop
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                return _rdoObject.lpProp;
            }
            set
            {
                RaiseObjectDisposedExceptionIfNecessary();
                // The value is sent to the RDO object unchecked; its type should match PropTag.
                _rdoObject.lpProp = value;
            }
        }
        #endregion
    }
}
