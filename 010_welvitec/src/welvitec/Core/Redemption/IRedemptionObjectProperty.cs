using Redemption;

namespace welvitec.Core.Redemption
{
    // http://www.contextmagic.com/redemption-sdk/reference/RDOStore/default.htm

    public interface IRedemptionObjectProperty<out T> : IRedemptionObject<T>, IRedemptionObjectCustomDispose
        where T : _MAPIProp
    {
        // should exist in most (perhaps all) RDO Redemption Objects
        RedemptionProperty Property { get; }

        /// <summary>
        /// When true, property writes are saved without calling Save; when false, changes are lost
        /// unless Save runs.
        /// </summary>
        bool AutoSaveProperties { get; set; }
        /// <summary>
        /// Returns the property tag to use with the property parameter; resolve it once and reuse
        /// it in restrictions or columns.
        /// </summary>
        int GetIDsFromNames(RedemptionPropertyParameter propertyParameter);

        /// <summary>
        /// http://www.contextmagic.com/redemption-sdk/reference/RDOMail/RDOMail.m.html#RDOMail.Save
        /// 
        /// Saves changes to Redemption mail object to Outlook.
        /// </summary>
        void Save();
    }
}
