using System;
using System.Collections.Generic;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.ECOPlatform.DataDictionary.ContactSource;
using welvitec.ECOPlatform.DataDictionary.Database;
using welvitec.ECOPlatform.DataDictionary.Exchange;
using welvitec.ECOPlatform.DataDictionary.StorageData;
using Contract = welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;

namespace welvitec.ECOPlatform.DataDictionary
{
    /// <summary>
    /// Owns the storage of DataDictionary items, their columns, source contacts, the MCR and merged
    /// contacts. Call InitStorage before any other member, and Dispose releases the storage.
    /// </summary>
    public interface IDataDictionaryStorage : IDisposable
    {
        /// <summary>
        /// Инициализация хранилища. 
        /// Создание и необходимое заполнение системных таблиц
        /// </summary>
        void InitStorage();

        #region DataDictionary

        /// <summary>
        /// Reloads every item of the given type. onlyEmptyItems limits the reload to items with no
        /// contacts. setCompletion receives progress and reportProgress receives status text.
        /// </summary>
        void ReloadAllDataDictionaryItems(Contract.DataDictionaryItemType groupItemsType, Boolean onlyEmptyItems, Boolean isIncremental, Action<int> setCompletion = null, Action<string> reportProgress = null);
        /// <summary>
        /// Перечитать список элементов DataDictionary
        /// </summary>
        void ReloadDataDictionaryItemsList(Contract.DataDictionaryItemType groupItemsType);
        /// <summary>
        /// Перечитать DataDictionary-элемент
        /// </summary>
        void ReloadDataDictionaryItem(Contract.DataDictionaryItemType itemType, string itemName, bool isIncremental, Action<int> setCompletion, Action<string> reportProgress);
        /// <summary>
        /// Получить DataDictionary-элемент
        /// </summary>
        StorageItem GetStorageItem(Contract.DataDictionaryItemType itemType, string itemName, bool withoutContacts = false);
        /// <summary>
        /// Перечислить группу DataDictionary-элементов
        /// </summary>
        IEnumerable<StorageItem> GetStorageItems(Contract.DataDictionaryItemType itemsType, string itemName = null, bool withoutContacts = false);
        /// <summary>
        /// Returns the items as contract objects of type T; the class constraint lets a failed
        /// conversion yield null.
        /// </summary>
        T[] GetContractGroup<T>(bool withoutContacts = false) where T : class;
        /// <summary>
        /// Удалить DataDictionary-элемент
        /// </summary>
        Boolean RemoveDataDictionaryItem(Contract.DataDictionaryItemType itemType, string itemName);
        /// <summary>
        /// Создать/переписать DataDictionary-элемент
        /// </summary>
        StorageItem AddOrUpdateDataDictionaryItem(Contract.DataDictionaryItem contractItem, out Boolean isNeedRemerging);

        #endregion

        #region Columns

        /// <summary>
        /// Получить коллекцию всех столбцов источников контактов
        /// </summary>
        /// <returns>Коллекция всех столбцов источников контактов</returns>
        SourceProviderColumnCollection GetAllColumns();
        /// <summary>
        /// Получить коллекцию столбцов для источника контактов определенного типа
        /// </summary>
        /// <param name="sourceProviderType">Тип источика контактов</param>
        /// <returns>Коллекция столбцов для заданного типа источника контактов</returns>
        SourceProviderColumnCollection GetColumnsByType(ContactSourceProviderType sourceProviderType);
        /// <summary>
        /// Получить коллекцию столбцов для источника контактов определенного типа
        /// </summary>
        /// <param name="exchangeProviderType">Cеменатическое имя источника данных (Exchange)</param>
        /// <param name="exchangeSourceType">Источики данных, из которых возможна выгрузка контактов в MCR (?)</param>
        /// <returns>Коллекция столбцов для заданного типа источника данных (Exchange)</returns>
        SourceProviderColumnCollection GetColumnsByType(ExchangeProviderType exchangeProviderType, ExchangeSourceType exchangeSourceType);
        /// <summary>
        /// Получить столбец источника контактов по его имени
        /// </summary>
        /// <param name="fieldName">Имя столбца</param>
        /// <param name="isRequired">Генерировать ли исключение в случае отсутствия запрошенного столбца</param>
        /// <returns>Столбец источника контактов</returns>
        SourceProviderColumn GetColumnByName(String fieldName, Boolean isRequired = true);
        /// <summary>
        /// Получить столбец источника контактов по его идентификатору
        /// </summary>
        /// <param name="id">Идентификатор столбца</param>
        /// <param name="isRequired">Генерировать ли исключение в случае отсутствия запрошенного столбца</param>
        /// <returns>Столбец источника контактов</returns>
        SourceProviderColumn GetColumnByID(Int64 id, Boolean isRequired = true);

        #endregion

        #region Source contacts

        /// <summary>
        /// Получить определяемую коллекцию контактов DataDictionaryItem-элемента
        /// </summary>
        /// <param name="itemsType">Тип DataDictionaryItem-элемента</param>
        /// <param name="itemName">Имя DataDictionaryItem-элемента</param>
        /// <returns>Определяемая коллекция контактов DataDictionaryItem-элемента</returns>
        StorageSourceContact[] GetStorageItemsSourceContacts(Contract.DataDictionaryItemType itemsType, string itemName = null);
        /// <summary>
        /// Cортировать заданный DataDictionaryItem-элемент в соответствии с его 
        /// информацией о порядке сортировки SortOrderColumnIndexes, сохраняя в 
        /// хранилище данных
        /// </summary>
        /// <param name="itemsType">Тип DataDictionaryItem-элемента</param>
        /// <param name="itemName">Имя DataDictionaryItem-элемента</param>
        void SortContacts(Contract.DataDictionaryItemType itemsType, string itemName);

        #endregion

        #region Master Contact Repository City

        /// <summary>
        /// Обновить значения полей указанного контакта
        /// </summary>
        /// <param name="keyColumnName">Имя столбца ключа уникальности контакта</param>
        /// <param name="keyFieldValue">Значение ключа уникальности контакта</param>
        /// <param name="newFields">Новый уникальны ключ</param>
        /// <returns>Был ли найден и обновлен контакт</returns>
        Boolean UpdateMcrContact(String keyColumnName, String keyFieldValue, IDictionary<string, ExchangeValue> newFields);
        /// <summary>
        /// Adds a contact to the MCR; mergedContact is optional and links the new row to its merged
        /// record.
        /// </summary>
        Boolean AddMcrContact(IDictionary<string, ExchangeValue> newFields, StorageMergedContact mergedContact = null);
        /// <summary>
        /// Removes the MCR contact whose key column equals the given value; returns false when no
        /// contact matched.
        /// </summary>
        Boolean RemoveMcrContact(String keyColumnName, String keyFieldValue);
        /// <summary>
        /// Reads only the requested columns of a single MCR contact, which is found by the key
        /// column and value.
        /// </summary>
        Dictionary<string, ExchangeValue> GetMcrContactFields(String keyColumnName, String keyFieldValue, IEnumerable<string> columnNames);

        /// <summary>
        /// Получить изображение контакта из общего репозитория контактов MCR
        /// Делегирован в IDataDictionaryStorage для того чтобы иметь возможность
        /// переопределить его в клиенте - задает ли клиент изображение контакта
        /// с отдельным полем в столбце либо как вложение из Exchange - это актуально
        /// только для mail-чтения Exchange
        /// </summary>
        Byte[] GetMcrContactPicture(String keyColumnName, String keyFieldValue, Int32 pictureSize);
        /// <summary>
        /// Обновляет картинку, это возможно только для контактов MCR
        /// </summary>
        /// <param name="keyColumnName">Имя столбца ключа уникальности контакта</param>
        /// <param name="keyFieldValue">Значение ключа уникальности контакта</param>
        /// <param name="picture">Картинка</param>
        bool SetMcrContactPicture(String keyColumnName, String keyFieldValue, ContactPicture picture);
        #endregion

        #region Actual Contact

        /// <summary>
        /// Предоставляет ActualContact / Contact Passport (?)
        /// </summary>
        /// <param name="sourceType">Тип источника контактов (?)</param>
        /// <param name="sourceName">Имя источника контактов</param>
        /// <param name="uniqueID">Уникальная строка для поиска строки/контакта</param>
        /// <returns>Контакт</returns>
        StorageSourceContact GetActualContact(Contract.DataDictionaryItemType sourceType, String sourceName, String uniqueID, String[] specificColumns = null, IDictionary<String, String> restrictions = null);
        /// <summary>
        /// Предоставляет обобщенную коллекции контактов
        /// </summary>
        /// <param name="sourceType">Тип источника контактов (?)</param>
        /// <param name="sourceName">Имя источника контактов</param>
        /// <returns>Коллекция выбранных контактов</returns>
        StorageSourceContact[] GetActualContacts(Contract.DataDictionaryItemType sourceType, String sourceName, String[] specificColumns = null);
        /// <summary>
        /// Предоставляет количество контактов актуальных (?) контактов
        /// </summary>
        /// <param name="sourceType">Тип источника контактов (?)</param>
        /// <param name="sourceName">Имя источника контактов</param>
        Int32 GetActualContactsCount(Contract.DataDictionaryItemType sourceType, String sourceName);
        #endregion

        #region Merged Contact
        /// <summary>
        /// withoutContacts loads only the item description, so the cost of reading all merged
        /// contacts is avoided.
        /// </summary>
        StorageMergedContacts GetMergedContactsItem(bool withoutContacts = false);
        /// <summary>
        /// Column set of the merged contacts storage.
        /// </summary>
        StorageColumnCollection GetMergedContactsColumns();
        /// <summary>
        /// All merged contacts, with no filter applied.
        /// </summary>
        StorageMergedContactCollection GetMergedContactsContacts();
        #endregion
    }
}
