/*
 * Wraps a message's attachments as a disposable, enumerable list with indexed access, adding from
 * a file path, removal by index and a MAPI table.
 */
using System;
using System.Collections;
using Redemption;
namespace welvitec.Core.Redemption {
    public interface IRedemptionAttachmentList : IRedemptionObject<IRDOAttachments>, IRedemptionObjectCustomDispose, IDisposable, IEnumerable
    {
        int CountSafe { get; }
        IRedemptionAttachment this[long index] { get; }
        IRedemptionAttachment Add(string filePath, string attachmentName);
        IRedemptionMapiTable MapiTable { get; }
        int Count { get; }
        void Remove(int index);
    }
}
