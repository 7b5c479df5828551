using Redemption;

namespace welvitec.Core.Redemption
{
    /// <summary>
    /// Content Redemption Restriction compares message property with the argument expression (lpProp) and returns TRUE if the message contains a matching property.
    /// </summary>
    public class RedemptionRestrictionContent : RedemptionRestriction<IRestrictionContent>, IRedemptionRestrictionContent
    {
        /// <summary>
        /// Appends Redemption Content Restriction to Collection Redemption Restriction
        /// </summary>
        /// <param name="restrictionCollection">Collection Redemption Restriction</param>
        internal RedemptionRestrictionContent(_IRestrictionCollection restrictionCollection)
        {
            // The restriction is created inside the collection that is passed in, which holds it
            // as one of its children.
            InitRestrictionAdd(restrictionCollection, RestrictionKind.RES_CONTENT);
        }

        #region Properties

        /// <summary>
        /// Fuzzy level of Content Redemption Restriction
        /// </summary>
        public ContentFuzzyLevel FuzzyLevel
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                // Controls how strictly the content restriction matches the given value.
                return _rdoObject.ulFuzzyLevel;
            }
            set
            {
                RaiseObjectDisposedExceptionIfNecessary();
                _rdoObject.ulFuzzyLevel = value;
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
                // The tag names the property that is compared with Prop.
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
                // The value is sent to the RDO object without checks; it should suit PropTag.
                return _rdoObject.lpProp;
            }
            set
            {
                RaiseObjectDisposedExceptionIfNecessary();
                _rdoObject.lpProp = value;
            }
        }
        #endregion
    }
}
