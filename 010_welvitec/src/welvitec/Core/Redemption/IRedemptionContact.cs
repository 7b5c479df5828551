/*
 * Wraps a contact item as a message with first and last name, first e-mail address, a picture that
 * can be added from a file or removed, and a vCard form.
 */
using System;
using Redemption;
namespace welvitec.Core.Redemption {
    public interface IRedemptionContact : IRedemptionMessage<IRDOContactItem>, IRedemptionObjectProperty<IRDOContactItem>, IRedemptionObject<IRDOContactItem>, IRedemptionObjectCustomDispose, IDisposable
    {
        IRedemptionMail AsVCard { get; }
        string FirstName { get; set; }
        string LastName { get; set; }
        string Email1Address { get; set; }
        bool HasPicture { get; }
        void AddPicture(string path);
        void RemovePicture();
    }
}
