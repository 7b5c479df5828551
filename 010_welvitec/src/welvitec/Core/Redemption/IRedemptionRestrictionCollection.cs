using Redemption;

namespace welvitec.Core.Redemption
{
    // http://www.contextmagic.com/redemption-sdk/reference/RestrictionCollection/default.htm

    public interface IRedemptionRestrictionCollection<out T> : IRedemptionRestriction<T>
        where T : _IRestrictionCollection
    {
        // http://www.contextmagic.com/redemption-sdk/reference/RestrictionCollection/RestrictionCollection.m.html#RestrictionCollection.AddContent
        IRedemptionRestrictionContent AddContent();

        // http://www.contextmagic.com/redemption-sdk/reference/RestrictionCollection/RestrictionCollection.m.html#RestrictionCollection.AddProperty
        IRedemptionRestrictionProperty AddProperty();
    }
}
