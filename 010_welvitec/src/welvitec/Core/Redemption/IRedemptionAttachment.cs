/*
 * Wraps one attachment in a disposable object. It exposes names, flags and MIME data, gives the
 * content as an array or as text, and can save it to a file.
 */
using System;
using Redemption;
namespace welvitec.Core.Redemption {
    public interface IRedemptionAttachment : IRedemptionObjectProperty<IRDOAttachment>, IRedemptionObject<IRDOAttachment>, IRedemptionObjectCustomDispose, IDisposable
    {
        string DisplayNameSafe { get; }
        long NumberSafe { get; }
        string DisplayName { get; set; }
        bool Hidden { get; set; }
        string ContentID { get; set; }
        /// <summary>
        /// Flags is nullable, so a missing value is kept apart from zero.
        /// </summary>
        int? Flags { get; set; }
        string MimeTag { get; set; }
        rdoAttachmentType Type { get; }
        long Number { get; }
        string FileName { get; set; }
        object AsArray { get; set; }
        string AsText { get; set; }
        void SaveAsFile(string path);
    }
}
