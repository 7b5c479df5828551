/*
 * Wraps an RDO address entry in a disposable object and adds its SMTP address as a read-only
 * string.
 */
using System;
using Redemption;
namespace welvitec.Core.Redemption {
    public interface IRedemptionAddressEntry : IRedemptionObjectProperty<IRDOAddressEntry>, IRedemptionObject<IRDOAddressEntry>, IRedemptionObjectCustomDispose, IDisposable
    {
        string SMTPAddress { get; }
    }
}
