/*
 * Adds a settable custom-dispose flag and a DisposeContent(bool) hook on top of IDisposable.
 */
using System;

namespace welvitec.Core.Redemption
{
    public interface IRedemptionObjectCustomDispose : IDisposable
    {
        bool IsCustomDispose { get; set; }
        void DisposeContent(bool disposing);
    }
}
