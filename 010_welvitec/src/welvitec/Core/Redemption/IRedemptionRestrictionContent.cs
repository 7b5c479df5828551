/*
 * Wraps a content restriction, pairing a property tag and the value to search for with a fuzzy
 * level that sets the match mode.
 */
using Redemption;

namespace welvitec.Core.Redemption
{
    // http://www.contextmagic.com/redemption-sdk/reference/RestrictionContent/default.htm

    public interface IRedemptionRestrictionContent : IRedemptionRestriction<IRestrictionContent>
    {
        ContentFuzzyLevel FuzzyLevel { get; set; }

        int PropTag { get; set; }

        object Prop { get; set; }
    }
}
