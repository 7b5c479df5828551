using System;
using System.Collections.Generic;

namespace welvitec.ECOPlatform.DataDictionary.ContactSource
{
    /// <summary>
    /// Implemented by sources that can return only the changes since a moment in time, rather than
    /// reloading everything.
    /// </summary>
    internal interface IIncrementallyUpdatable
    {
        /// <summary>
        /// Загрузить актуальные на указанный момент контакты
        /// </summary>
        IEnumerable <ChangedSourceContact> LoadContacts(DateTime dateTimeUtc);
    }
}
