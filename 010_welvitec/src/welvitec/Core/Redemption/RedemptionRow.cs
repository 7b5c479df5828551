/*
 * A plain object-to-object dictionary with no members of its own.
 */
using System.Collections.Generic;

namespace welvitec.Core.Redemption
{
    public class RedemptionRow : Dictionary<object, object>
    {
    }
}
