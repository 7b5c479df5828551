using System;
using System.Collections.Generic;
using welvitec.Core;

namespace welvitec.ECOPlatform.DataDictionary.ContactSource
{
    /// <summary>
    /// Push notification that delivers the whole contact set again, instead of only the changed
    /// contacts.
    /// </summary>
    internal interface INotifySourceTotallyChanged
    {
        void StartNotify();
        void StopNotify();
        /// <summary>
        /// Event is triggered when new contacts have been added or existing one 
        /// have been changed or purged
        /// </summary>
        event EventHandler<EventArgs<IEnumerable<SourceProviderContact>>> SourceContactsChanged;
    }
}
