using Redemption;
using System;

namespace welvitec.Core.Redemption
{
    // http://www.contextmagic.com/redemption-sdk/reference/RDOMail/default.htm

    public interface IRedemptionMessage<out T> : IRedemptionObjectProperty<T>
        where T : IRDOMail
    {
        /// <summary>
        /// Returns the subject without throwing where Subject could, for logging or display.
        /// </summary>
        string SubjectSafe { get; }
        IRedemptionAttachmentList AttachmentList { get; }
        IRedemptionRecipientList RecipientList { get; }

        #region IRDOMail

        /// <summary>
        /// Setting the subject or a body changes only the in-memory item until Save or Send is
        /// called.
        /// </summary>
        string Subject { get; set; }
        string EntryID { get; }
        string LongTermEntryID { get; }
        DateTime ReceivedTime { get; }

        /// <summary>
        /// Set BodyFormat before writing the body that matches it, otherwise Outlook may render a
        /// different one of the three.
        /// </summary>
        OlBodyFormat BodyFormat { get; set; }
        string Body { get; set; }
        string HTMLBody { get; set; }
        string RTFBody { get; set; }
        
        /// <summary>
        /// Once Submitted is true the item belongs to the spooler; editing it afterwards is not
        /// expected to take effect.
        /// </summary>
        bool Submitted { get; }

        /// <summary>
        /// Saves changes to Redemption mail object to Outlook.
        /// 
        /// Calls IRedemptionObjectProperty.Save()
        /// </summary>
        void Send();

        /// <summary>
        /// this item will be deleted immediately if the item is stored in the Deleted Items folder. Otherwise, it will be moved to the Deleted Items folder.
        /// </summary>
        void Delete();

        #endregion
    }
}
