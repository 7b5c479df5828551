using System;
using System.Collections.Generic;

namespace welvitec.ECOPlatform.DataDictionary.ContactSource
{
    /// <summary>
    /// For sources that can only be reloaded in full; call IsUpdateNeeded first to avoid a needless
    /// full load.
    /// </summary>
    internal interface ITotallyUpdatable
    {
        /// <summary>
        /// Загрузить актуальные на указанный момент контакты
        /// </summary>
        IEnumerable<SourceProviderContact> LoadContacts();
        /// <summary>
        /// Проверяет, был ли источник контактов обновлен после заданного времени, 
        /// в случае если необходимо обновление, возвращает True
        /// </summary>
        Boolean IsUpdateNeeded(DateTime dateTimeUtc);
    }
}
