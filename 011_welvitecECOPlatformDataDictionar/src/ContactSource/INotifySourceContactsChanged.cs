using System;
using System.Collections.Generic;
using welvitec.Core;

namespace welvitec.ECOPlatform.DataDictionary.ContactSource
{
    /// <summary>
    /// Push notification of individual contact changes; events are raised only between StartNotify
    /// and StopNotify.
    /// </summary>
    internal interface INotifySourceContactsChanged
    {
        void StartNotify();
        void StopNotify();
        /// <summary>
        /// Event is triggered when new contacts have been added or existing one 
        /// have been changed or purged
        /// </summary>
        event EventHandler<EventArgs<IEnumerable<ChangedSourceContact>>> SourceContactsChanged;
    }
}
