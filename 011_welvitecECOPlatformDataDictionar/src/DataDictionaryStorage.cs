/*
 * Provides the shared logic of a DataDictionary storage. Derived classes supply the
 * database-specific steps: initialization, transactions, column and field writes, and item
 * selection and persistence. This class builds on those steps to read and change storage items,
 * ACS and BES entries, and MCR contacts. A change that also lives in Exchange is made there first
 * through ExchangeSource, then mirrored into local storage inside a BeginTransaction and Commit or
 * Rollback bracket. Column metadata is loaded once from the database, cached, and filtered lazily
 * into per-provider-type, per-Exchange-provider and per-Exchange-source collections held in nested
 * lock-guarded dictionaries. Storage reads and MCR operations call CheckObjectState, so
 * InitStorage must have run first; the column lookups do not call it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using welvitec.Core;
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.ECOPlatform.DataDictionary.ContactSource;
using welvitec.ECOPlatform.DataDictionary.Database;
using welvitec.ECOPlatform.DataDictionary.Exchange;
using welvitec.ECOPlatform.DataDictionary.StorageData;
using welvitec.ECOPlatform.ExchangeProvider.Content;
using ExchangeContact = welvitec.ECOPlatform.DataDictionary.Exchange.ExchangeContact;
using ContentExchangeContact = welvitec.ECOPlatform.ExchangeProvider.Content.ExchangeContact;

namespace welvitec.ECOPlatform.DataDictionary
{
    /// <summary>
    /// Объект, реализующий базовый функционал для доступа к DataDictionary Storage БД
    /// </summary>
    internal abstract class DataDictionaryStorage : Disposable, IDataDictionaryStorage
    {
        #region Variables
        /// <summary>
        /// Синхронизация доступа к <see cref="_isInitializing"/>
        /// </summary>
        private readonly object _initializingLockObject = new object();
        /// <summary>
        /// Статус инициализации Storage'а
        /// </summary>
        private bool _isInitializing;

        /// <summary>
        /// Синхронизация доступа к <see cref="_isInitialized"/>
        /// </summary>
        private readonly object _initializedLockObject = new object();
        /// <summary>
        /// Статус инициализации Storage'а
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// Синхронизация доступа к <see cref="_allColumns"/>
        /// </summary>
        private readonly object _allColumnsLockObject = new object();
        /// <summary>
        /// Все колонки
        /// </summary>
        private SourceProviderColumnCollection _allColumns;

        /// <summary>
        /// Тип объекта содержащего колонки, доступные для конкретной группы контактов
        /// </summary>
        private sealed class ColumnsByTypeItem
        {
            /// <summary>
            /// Колонки, доступные для группы контактов
            /// </summary>
            private readonly SourceProviderColumnCollection _sourceColumns;
            /// <summary>
            /// Неявное преобразование из<see cref="SourceProviderColumnCollection"/>
            /// </summary>
            /// <param name="sourceColumns">Колонки, доступные для группы контактов</param>
            private ColumnsByTypeItem(SourceProviderColumnCollection sourceColumns)
            {
                // Only the implicit conversion below calls this constructor. The item then holds a
                // plain column collection, and its Exchange dictionary field stays null.
                _sourceColumns = sourceColumns;
            }
            /// <summary>
            /// Lets a SourceProviderColumnCollection be assigned straight into a
            /// ColumnsByTypeDictionary slot, as the ActiveDirectory and default branches of
            /// GetColumnsByType do.
            /// </summary>
            public static implicit operator ColumnsByTypeItem(SourceProviderColumnCollection sourceColumns)
            {
                return new ColumnsByTypeItem(sourceColumns);
            }
            /// <summary>
            /// Неявное преобразование из в <see cref="SourceProviderColumnCollection"/>
            /// </summary>
            public static implicit operator SourceProviderColumnCollection(ColumnsByTypeItem columnsByType)
            {
                // An item built from an Exchange dictionary has no plain collection, so converting
                // it this way throws instead of returning null. GetColumnsByType therefore has to
                // read each provider type back as the same kind it was stored as.
                if (!ReferenceEquals(columnsByType._sourceColumns, null))
                    return columnsByType._sourceColumns;

                throw new ArgumentNullException("SourceColumns");
            }

            /// <summary>
            /// Колонки для Exchange уровня
            /// </summary>
            private readonly ExchangeProviderColumnsByTypeDictionary _exchangeProviderColumnsByType;
            /// <summary>
            /// Неявное преобразование из<see cref="ExchangeProviderColumnsByTypeDictionary"/>
            /// </summary>
            private ColumnsByTypeItem(ExchangeProviderColumnsByTypeDictionary exchangeProviderColumnsByType)
            {
                // Mirror of the collection constructor: the item holds only the Exchange
                // dictionary, and its column collection field stays null.
                _exchangeProviderColumnsByType = exchangeProviderColumnsByType;
            }
            /// <summary>
            /// Used when GetColumnsByType stores a new ExchangeProviderColumnsByTypeDictionary in
            /// the Exchange provider slot.
            /// </summary>
            public static implicit operator ColumnsByTypeItem(ExchangeProviderColumnsByTypeDictionary exchangeProviderColumnsByType)
            {
                return new ColumnsByTypeItem(exchangeProviderColumnsByType);
            }
            /// <summary>
            /// Неявное преобразование из в <see cref="ExchangeProviderColumnsByTypeDictionary"/>
            /// </summary>
            public static implicit operator ExchangeProviderColumnsByTypeDictionary(ColumnsByTypeItem columnsByType)
            {
                // Throws for an item that was built from a plain collection, such as the one
                // stored for ActiveDirectory.
                if (!ReferenceEquals(columnsByType._exchangeProviderColumnsByType, null))
                    return columnsByType._exchangeProviderColumnsByType;

                throw new ArgumentNullException("ExchangeProviderColumnsByType");
            }
        }

        /// <summary>
        /// <see cref="ExchangeSourceType"/> -> Columns словарь
        /// </summary>
        private sealed class ExchangeSourceColumnsByTypeDictionary : DataDictionaryBaseDictionary<ExchangeSourceType, SourceProviderColumnCollection>
        {
            /// <summary>
            /// Колонки барового источника, на основе которго этот объект фильрует колонки для источника
            /// </summary>
            private readonly SourceProviderColumnCollection _baseSourceColumnCollection;

            /// <summary>
            /// Конструктор
            /// </summary>
            internal ExchangeSourceColumnsByTypeDictionary(SourceProviderColumnCollection baseSourceColumnCollection)
                : base((Enum.GetValues(typeof(ExchangeSourceType)) as ExchangeSourceType[]).ToDictionary(key => key, value => null as SourceProviderColumnCollection))
            {
                // The base dictionary is seeded with every ExchangeSourceType value mapped to
                // null, so the key set is fixed and each slot is filled on its first read in
                // GetValue. The collection passed here is the filter source and is disposed
                // together with this dictionary.
                _baseSourceColumnCollection = baseSourceColumnCollection;
            }

            /// <summary>
            /// Disposing this dictionary also disposes the base collection it filters, so
            /// constructing it hands that collection over to it.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                    _baseSourceColumnCollection.Dispose();

                base.Dispose(disposing);
            }

            /// <summary>
            /// Returns the columns for one ExchangeSourceType, building and caching them on first
            /// use. It uses a double-checked pattern: a cheap check under the upgradeable read
            /// lock, then a second check under the write lock, so concurrent first readers compute
            /// the filter only once.
            /// </summary>
            protected override SourceProviderColumnCollection GetValue(ExchangeSourceType key)
            {
                SourceProviderColumnCollection resultValue;

                Exception exception = null;

                // The upgradeable read lock lets many readers check the cache at once while still
                // letting this thread take the write lock below without releasing first.
                EnterUpgradeableReadLock();
                try
                {
                    resultValue = base.GetValue(key);
                    if (ReferenceEquals(resultValue, null))
                    {
                        Exception execWriteException = null;

                        EnterWriteLock();
                        try
                        {
                            // Re-read under the write lock, because another thread may have filled
                            // the slot between the first check and acquiring the lock.
                            resultValue = base.GetValue(key);
                            if (ReferenceEquals(resultValue, null))
                            {
                                // A column qualifies when every flag bit it carries is also set in
                                // the key. For example, a column with bits 0b011 passes key 0b111
                                // (0b011 & 0b111 = 0b011) but fails key 0b001 (result 0b001). A
                                // column whose ExchangeSourceType is zero passes every key.
                                // base.SetValue is called because this type's own SetValue
                                // override throws.
                                base.SetValue(key, _baseSourceColumnCollection.Where(item => (item.ExchangeSourceType & key) == item.ExchangeSourceType).ToColumnCollection());
                            }
                        }
                        catch (Exception ex)
                        {
                            // The exception is held so the write lock is released in finally
                            // before it is rethrown.
                            execWriteException = ex;
                        }
                        finally
                        {
                            ExitWriteLock();
                        }

                        if (!ReferenceEquals(execWriteException, null))
                            throw execWriteException;

                        // Read again after the write lock is released, so the caller gets the
                        // cached instance whichever thread created it.
                        resultValue = base.GetValue(key);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including one rethrown from the write section, is captured here
                    // and thrown only after the upgradeable read lock has been released in
                    // finally.
                    resultValue = null;
                    exception = ex;
                }
                finally
                {
                    ExitUpgradeableReadLock();
                }

                if (!ReferenceEquals(exception, null))
                    throw exception;

                return resultValue;
            }

            protected override void SetValue(ExchangeSourceType key, SourceProviderColumnCollection value)
            {
                // Outside writes are refused so the cached filters cannot be replaced; only
                // GetValue fills slots, and it does so through base.SetValue.
                throw new Exception(GetType().FullName + " is read-only and can't be changed");
            }
        }

        /// <summary>
        /// <see cref="ExchangeProviderType"/> -> Columns словарь
        /// </summary>
        private sealed class ExchangeProviderColumnsByTypeDictionary : DataDictionaryBaseDictionary<ExchangeProviderType, ExchangeSourceColumnsByTypeDictionary>
        {
            /// <summary>
            /// Колонки барового источника, на основе которго этот объект фильрует колонки для провайдера
            /// </summary>
            private readonly SourceProviderColumnCollection _baseSourceColumnCollection;

            /// <summary>
            /// Конструктор
            /// </summary>
            internal ExchangeProviderColumnsByTypeDictionary(SourceProviderColumnCollection baseSourceColumnCollection)
                : base((Enum.GetValues(typeof(ExchangeProviderType)) as ExchangeProviderType[]).ToDictionary(key => key, value => null as ExchangeSourceColumnsByTypeDictionary))
            {
                // Seeds every ExchangeProviderType value with a null slot. On its first read, each
                // slot is filled with an ExchangeSourceColumnsByTypeDictionary built from a subset
                // of this collection.
                _baseSourceColumnCollection = baseSourceColumnCollection;
            }

            /// <summary>
            /// As with the source dictionary, the base collection passed in is disposed together
            /// with this dictionary.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                    _baseSourceColumnCollection.Dispose();

                base.Dispose(disposing);
            }

            /// <summary>
            /// Uses the same double-checked upgradeable-read and write pattern as the source
            /// dictionary, but each slot holds a second-level dictionary. A lookup by provider type
            /// and then by source type therefore filters the columns twice, and each step is
            /// cached.
            /// </summary>
            protected override ExchangeSourceColumnsByTypeDictionary GetValue(ExchangeProviderType key)
            {
                ExchangeSourceColumnsByTypeDictionary resultValue;

                Exception exception = null;

                EnterUpgradeableReadLock();
                try
                {
                    resultValue = base.GetValue(key);
                    if (ReferenceEquals(resultValue, null))
                    {
                        Exception execWriteException = null;

                        EnterWriteLock();
                        try
                        {
                            resultValue = base.GetValue(key);
                            if (ReferenceEquals(resultValue, null))
                            {
                                // The provider type decides which columns the second-level
                                // dictionary starts from; the ExchangeSourceType bit filter is
                                // applied to that subset later.
                                switch (key)
                                {
                                    case ExchangeProviderType.FENRELIA2:
                                    case ExchangeProviderType.RDO:
                                        {
                                            // FENRELIA2 and RDO share one filter: a
                                            // column qualifies if it has an ExchangeId, or if it
                                            // has both a property ID and a property GUID. A column
                                            // that has only one of the two is excluded.
                                            base.SetValue(key, new ExchangeSourceColumnsByTypeDictionary(_baseSourceColumnCollection.
                                                                                                            Where(item => item.ExchangeId.HasValue ||
                                                                                                                          (!string.IsNullOrEmpty(item.ExchangePropID) &&
                                                                                                                           !string.IsNullOrEmpty(item.ExchangePropGUID))).
                                                                                                            ToColumnCollection()));
                                        } break;
                                    // MAPI keeps only columns that have a MapiName, so a column
                                    // with an empty MapiName is dropped even if it has an
                                    // ExchangeId.
                                    case ExchangeProviderType.MAPI:
                                        {
                                            base.SetValue(key, new ExchangeSourceColumnsByTypeDictionary(_baseSourceColumnCollection.Where(item => !string.IsNullOrEmpty(item.MapiName)).ToColumnCollection()));
                                        } break;
                                    // An enum value without a case here makes the first lookup for
                                    // it throw. The exception leaves through both catch blocks and
                                    // is rethrown once both locks are released.
                                    default:
                                        throw new ArgumentException("[" + key.ToString() + "] is an unknown value", typeof(ExchangeProviderType).FullName);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            execWriteException = ex;
                        }
                        finally
                        {
                            ExitWriteLock();
                        }

                        // Thrown while still inside the upgradeable read section, so the outer
                        // catch captures it and rethrows only after that lock is released as well.
                        if (!ReferenceEquals(execWriteException, null))
                            throw execWriteException;

                        resultValue = base.GetValue(key);
                    }
                }
                catch (Exception ex)
                {
                    resultValue = null;
                    exception = ex;
                }
                finally
                {
                    ExitUpgradeableReadLock();
                }

                if (!ReferenceEquals(exception, null))
                    throw exception;

                return resultValue;
            }

            /// <summary>
            /// Refuses outside writes, like the source dictionary; only the lazy fill in GetValue
            /// stores values.
            /// </summary>
            protected override void SetValue(ExchangeProviderType key, ExchangeSourceColumnsByTypeDictionary value)
            {
                throw new Exception(GetType().FullName + " is read-only and can't be changed");
            }
        }

        /// <summary>
        /// <see cref="ContactSourceProviderType"/> -> Columns словарь
        /// </summary>
        private sealed class ColumnsByTypeDictionary : DataDictionaryBaseDictionary<ContactSourceProviderType, ColumnsByTypeItem>
        {
            /// <summary>
            /// Конструктор
            /// </summary>
            internal ColumnsByTypeDictionary()
                : base((Enum.GetValues(typeof(ContactSourceProviderType)) as ContactSourceProviderType[]).ToDictionary(key => key, value => null as ColumnsByTypeItem))
            {
            }
        }

        /// <summary>
        /// Все колонки по типу группы контактов
        /// </summary>
        private readonly ColumnsByTypeDictionary _columnsByType = new ColumnsByTypeDictionary();
        #endregion
        #region Methods
        /// <summary>
        /// Only derived storages can be created. The column cache and the per-type dictionary start
        /// empty and are filled on demand.
        /// </summary>
        protected DataDictionaryStorage()
        {
        }

        /// <summary>
        /// Disposes the cached all-columns collection and the per-type dictionary. The null check
        /// on _allColumns covers a storage whose columns were never loaded by GetAllColumns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!ReferenceEquals(_allColumns, null))
                    _allColumns.Dispose();

                if (!ReferenceEquals(_columnsByType, null))
                    _columnsByType.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Статус инициализации
        /// </summary>
        private bool IsInitializing
        {
            // Reads and writes go through the lock so that a thread calling CheckObjectState sees
            // the flag set by InitStorage.
            get { lock (_initializingLockObject) return _isInitializing; }
            set { lock (_initializingLockObject) _isInitializing = value; }
        }

        /// <summary>
        /// Проверить статус инициализации Storage'а
        /// </summary>
        public void InitStorage()
        {
            // A disposed storage cannot be initialized; this throws before any state is touched.
            RaiseObjectDisposedExceptionIfNecessary();

            // Double-checked: the unlocked test skips the lock once initialization is done, and
            // the test repeated inside the lock keeps two concurrent callers from both running
            // InitializeStorage.
            if (!_isInitialized)
            {
                lock (_initializedLockObject)
                {
                    if (!_isInitialized)
                    {
                        // While IsInitializing is true, CheckObjectState lets calls through. This
                        // allows InitializeStorage to use members such as GetStorageItems, which
                        // otherwise require finished initialization.
                        IsInitializing = true;
                        // If InitializeStorage throws, the exception propagates and _isInitialized
                        // stays false, so a later InitStorage call runs initialization again.
                        InitializeStorage();
                        IsInitializing = false;

                        // Set only after InitializeStorage returns, so a concurrent caller waiting
                        // on the lock re-checks the flag and skips the work.
                        _isInitialized = true;
                    }
                }
            }
        }

        /// <summary>
        /// Проверка состояния объекта
        /// </summary>
        protected void CheckObjectState()
        {
            // Passes without locking when initialization has finished or is in progress. Otherwise
            // the flag is re-read under the lock InitStorage holds, so a value set by an
            // InitStorage that has just finished is seen before this throws.
            if (!_isInitialized && !IsInitializing)
            {
                lock (_initializedLockObject)
                {
                    if (!_isInitialized)
                        throw new Exception("BinaryCache DataDictionary storage wasn't initialized");
                }
            }

            // The disposal check comes after the initialization check, so a storage that is both
            // uninitialized and disposed reports the initialization error.
            RaiseObjectDisposedExceptionIfNecessary();
        }
        /// <summary>
        /// Выполнить инициализацию Storage'а
        /// </summary>
        protected abstract void InitializeStorage();

        /// <summary>
        /// Открытие транзакции сохранения данных
        /// </summary>
        /// <param name="modifiedObject">Объект, который будет модифицирован в ходе транзакции</param>
        protected abstract void BeginTransaction(object modifiedObject);
        /// <summary>
        /// Подтверждение транзации
        /// </summary>
        protected abstract void Commit();
        /// <summary>
        /// Отмена транзакции
        /// </summary>
        protected abstract void Rollback();

        /// <summary>
        /// Вернуть колонку Storage'а
        /// </summary>
        /// <param name="storageItem">Элемент Storage'а, в котором необходимо получить или добавить колонку финка</param>
        /// <param name="columnIndex">Индекс колонки</param>
        /// <param name="columnName">Название колонки</param>
        /// <returns>Колонка Storage'а, найденная по индексу или только что добавленная</returns>
        protected abstract StorageColumn GetOrAddColumn(StorageItem storageItem, long columnIndex, string columnName);
        /// <summary>
        /// Обновить (или добавить) значение поля Storage'а
        /// </summary>
        /// <param name="storageContact">Контакт Storage'а, в котором необходимо обновить поле</param>
        /// <param name="storageColumn">Колонка Storage'а</param>
        /// <param name="fieldValue">Новое значение поля</param>
        /// <returns>Объект контакта Storage'а после обновления</returns>
        protected abstract StorageField AddOrUpdateField(StorageContact storageContact, StorageColumn storageColumn, string fieldValue);
        /// <summary>
        /// Удалить поле контакта Storage'а по индексу
        /// </summary>
        /// <param name="storageContact">Контакт Storage'а, в котором необходимо удалить поле</param>
        /// <param name="fieldIndex">Индекс удаляемого поля</param>
        /// <returns>Статус успешности операции</returns>
        protected abstract bool RemoveField(StorageContact storageContact, long fieldIndex);

        /// <summary>
        /// Обновить все элементы Storage'а с контроллем пердачи комплитейшена и прогресса (эти два параметра должны вызываться до перезагрузки Storage'а)
        /// </summary>
        /// <param name="groupItemsType">Одна или несколько групп элементов, которые необходимо получить в результате перезагрузки</param>
        /// <param name="onlyEmptyItems">Перезагружать пустые элементы</param>
        /// <param name="isIncremental">Перезагружать инкрементально</param>
        /// <param name="setCompletion">Действия по установке Completion процента для перезагрузки Контактов</param>
        /// <param name="reportProgress">Действия по установке текущего состояния для перезагрузки Контактов</param>
        public abstract void ReloadAllDataDictionaryItems(DataDictionaryItemType groupItemsType, bool onlyEmptyItems, bool isIncremental, Action<int> setCompletion, Action<string> reportProgress);
        /// <summary>
        /// Обновить все элементы Storage<see cref="ReloadAllDataDictionaryItems"/> только списки
        /// </summary>
        /// <param name="groupItemsType">Группа одного аналогичных элементов (тип)</param>
        public abstract void ReloadDataDictionaryItemsList(DataDictionaryItemType groupItemsType);
        /// <summary>
        /// Обновить элемент Storage'а (как только список, так и все его контакты) с контроллем пердачи комплитейшена и прогресса (эти два параметра должны вызываться до перезагрузки Storage'а)
        /// </summary>
        /// <param name="itemType">Тип (одного) элемента, который необходимо получить в результате перезагрузки</param>
        /// <param name="itemName">Название элемента</param>
        /// <param name="isIncremental">Перезагружать инкрементально</param>
        /// <param name="setCompletion">Действия по установке Completion процента для перезагрузки Контактов</param>
        /// <param name="reportProgress">Действия по установке текущего состояния для перезагрузки Контактов</param>
        public abstract void ReloadDataDictionaryItem(DataDictionaryItemType itemType, string itemName, bool isIncremental, Action<int> setCompletion, Action<string> reportProgress);
        /// <summary>
        /// Вернуть массив записей (или одну запись) DataDictionary Storage
        /// </summary>
        /// <param name="itemsType">Тип одного или нескольких элементов, которые необходимо получить</param>
        /// <param name="itemName">Название элемента</param>
        /// <param name="withoutContacts">Не возвращать контакты</param>
        /// <returns>Массив записей Storage</returns>
        protected abstract IEnumerable<StorageItem> SelectStorageItems(DataDictionaryItemType itemsType, string itemName, bool withoutContacts);
        /// <summary>
        /// Удалить запись из Storage'а
        /// </summary>
        /// <param name="storageItem">Запись Storage'а</param>
        /// <returns>Статус успешности операции</returns>
        protected abstract bool DeleteStorageItem(StorageItem storageItem);
        /// <summary>
        /// Обновить или добавить запись в Storage
        /// </summary>
        /// <param name="contractItem">Запись DataDictionary, которую необходимо добавить или обновить</param>
        /// <returns>Добавленный или обновлённый <see cref="StorageItem"/> объект</returns>
        protected abstract StorageItem InsertOrReplaceStorageItem(DataDictionaryItem contractItem);
        /// <summary>
        /// Добавить или обновить контакт, вернувшийся от одиночного ACS провайдера в Storage
        /// </summary>
        /// <param name="itemType">Тип элемента (для которого получены контакты)</param>
        /// <param name="itemName">Имя элемента (для которого получены контакты)</param>
        /// <param name="contact">Контакт, возвращённый от ACS провайдера</param>
        protected abstract void AddOrReplaceSourceContact(DataDictionaryItemType itemType, string itemName, StorageSourceContact contact);
        /// <summary>
        /// Удалить контакт (если он есть) Storage'е
        /// </summary>
        /// <param name="itemType">Тип элемента, в котором найден расхождение</param>
        /// <param name="itemName">Имя элемента, в котором найдено расхождение</param>
        /// <param name="contact">Контакт, вернувшийся от Storage провайдера, который надо удалить</param>
        protected abstract void DeleteSourceContact(DataDictionaryItemType itemType, string itemName, StorageSourceContact contact);
        /// <summary>
        /// Вернуть запись Storage по заданным критериям выборки
        /// </summary>
        /// <param name="itemType">Тип элемента, который необходимо получить</param>
        /// <param name="itemName">Название элемента</param>
        /// <param name="withoutContacts">Не возвращать контакты</param>
        /// <returns>Запись Storage</returns>
        public StorageItem GetStorageItem(DataDictionaryItemType itemType, string itemName, bool withoutContacts = false)
        {
            // An empty name is rejected here, unlike GetStorageItems, where null is the default
            // name; a single item must be named.
            if (string.IsNullOrEmpty(itemName))
                throw new ArgumentNullException("ItemName");

            // Returns the first selected item, or null when none matches. If the derived
            // SelectStorageItems returns several items for one name, only the first is used.
            return GetStorageItems(itemType, itemName, withoutContacts).FirstOrDefault();
        }
        /// <summary>
        /// Вернуть массив записей Storage по заданным критериям выборки
        /// </summary>
        /// <param name="itemsType">Тип элемента, который необходимо получить</param>
        /// <param name="itemName">Название элемента</param>
        /// <param name="withoutContacts">Не возвращать контакты</param>
        /// <returns>Массив записей Storage</returns>
        public IEnumerable<StorageItem> GetStorageItems(DataDictionaryItemType itemsType, string itemName = null, bool withoutContacts = false)
        {
            // Every read of storage items passes through here, so each method built on
            // GetStorageItems needs a finished InitStorage and an undisposed object.
            CheckObjectState();
            return SelectStorageItems(itemsType, itemName, withoutContacts);
        }
        /// <summary>
        /// Вернуть массив записей группы контрактов
        /// </summary>
        /// <typeparam name="T"><see cref="MergedContacts"/>, <see cref="AlternateContactSource"/>, <see cref="BlackberryServerConnector"/> или <see cref="ReferenceXmlFile"/></typeparam>
        /// <param name="withoutContacts">Не возвращать контакты</param>
        /// <returns>Массив записей группы запрошенных контрактов</returns>
        public T[] GetContractGroup<T>(bool withoutContacts = false)
            where T : class
        {
            // Each contract type maps to one item type: MergedContacts to Mrg,
            // AlternateContactSource to AllACS, BlackberryServerConnector to AllBES and
            // ReferenceXmlFile to Xml. Every selected item is cast to IContractConverter, so an
            // item that does not implement it makes the cast throw InvalidCastException.
            Type contractType = typeof(T);

            if (contractType == typeof(MergedContacts))
                return GetStorageItems(DataDictionaryItemType.Mrg, withoutContacts: withoutContacts).Select(item => ((IContractConverter)item).ToContract<T>()).ToArray();
            else if (contractType == typeof(AlternateContactSource))
                return GetStorageItems(DataDictionaryItemType.AllACS, withoutContacts: withoutContacts).Select(item => ((IContractConverter)item).ToContract<T>()).ToArray();
            else if (contractType == typeof(BlackberryServerConnector))
                return GetStorageItems(DataDictionaryItemType.AllBES, withoutContacts: withoutContacts).Select(item => ((IContractConverter)item).ToContract<T>()).ToArray();
            else if (contractType == typeof(ReferenceXmlFile))
                return (GetStorageItems(DataDictionaryItemType.Xml, withoutContacts: withoutContacts).Select(item => ((IContractConverter)item).ToContract<T>()).ToArray());
            else
                throw new ArgumentException("[" + contractType.FullName + "] is an unknown Type", "T");
        }
        /// <summary>
        /// Удалить элемент DataDictionary Storage'а
        /// </summary>
        /// <param name="itemType">Тип элемента, который необходимо получить</param>
        /// <param name="itemName">Название элемента</param>
        /// <returns>Статус успешности операции</returns>
        public bool RemoveDataDictionaryItem(DataDictionaryItemType itemType, string itemName)
        {
            // Only ACS and BES items may be removed. The bitwise AND with the combined flags is
            // zero for any item type that carries neither flag group.
            if ((itemType & (DataDictionaryItemType.AllACS | DataDictionaryItemType.AllBES)) <= 0)
                throw new Exception("ACS or BES can be removed only, ItemType=" + itemType.ToString());

            // GetStorageItem throws for an empty itemName and requires finished initialization.
            var storageItem = GetStorageItem(itemType, itemName);
            if (ReferenceEquals(storageItem, null))
                throw new Exception("Storage item was not found by [" + itemType.ToString() + "] type and [" + itemName + "] name");

            // When the type carries both ACS and BES bits, the ACS branch wins. The Exchange entry
            // is removed before the local record, so if removal from Exchange throws, the storage
            // item is left in place.
            if ((itemType & (DataDictionaryItemType.AllACS)) > 0)
                RemoveACS(storageItem);
            else if ((itemType & (DataDictionaryItemType.AllBES)) > 0)
                RemoveBES(storageItem);

            // Returns false only when the derived DeleteStorageItem reports failure. That case is
            // traced, and by then the Exchange entry has already been removed.
            if (!DeleteStorageItem(storageItem))
                Tracer.TraceMessage(storageItem.ToString() + " Storage Item was not deleted from Storage", EntryType.Failure);
            else
                return true;

            return false;
        }
        /// <summary>
        /// Удаление ACS MailEntry
        /// </summary>
        /// <param name="storageItem">Storage ACS для удаления</param>
        private void RemoveACS(StorageItem storageItem)
        {
            try
            {
                // Throws if the stored object is not an ACS storage item, even though the type
                // flags selected the ACS branch.
                var acsItem = storageItem as StorageAlternateContactSource;
                if (ReferenceEquals(acsItem, null))
                    throw new Exception("Can't convert [" + storageItem.ToString() + "] Storage Item to Storage ACS");

                // Without a source entry ID there is nothing to address in the public store.
                if (string.IsNullOrEmpty(acsItem.SourceMailEntryID))
                    throw new ArgumentNullException("SourceMailEntryID", "Cannot remove ACS");

                // The master contact repository and the Active Directory source are protected by
                // name. These checks throw inside the try block, so callers see them wrapped as
                // "Can't remove ACS from Exchange".
                if (acsItem.Name == DataDictionaryContainer.eData.MasterContactRepositoryMailSubject)
                    throw new Exception("[" + DataDictionaryContainer.eData.MasterContactRepositoryMailSubject + "] ACS cannot be removed");
                if (acsItem.Name == DataDictionaryContainer.eData.ActiveDirectorySourceName)
                    throw new Exception("[" + DataDictionaryContainer.eData.ActiveDirectorySourceName + "] ACS cannot be removed");

                Tracer.TraceMessage("Removing ACS was started for EntryID: " + acsItem.SourceMailEntryID);

                // A fresh ExchangeSource on the public store is opened for this one call and
                // disposed at the end of the using statement.
                using (var exchangeSource = new ExchangeSource(storeType: ExchangeStoreType.PublicStore))
                    exchangeSource.RemoveACS(acsItem.SourceMailEntryID, storageItem.Name);

                Tracer.TraceMessage("Removing ACS finished successfully for EntryID: " + acsItem.SourceMailEntryID);
            }
            catch (ThreadAbortException)
            {
                // Thread aborts are rethrown unchanged so they are not wrapped by the generic
                // handler below.
                throw;
            }
            catch (Exception ex)
            {
                // All other failures, including the validation errors above, are wrapped with the
                // original kept as the inner exception.
                throw new Exception("Can't remove ACS from Exchange", ex);
            }
        }
        /// <summary>
        /// Удаление BES MailEntry
        /// </summary>
        /// <param name="storageItem">Storage BES для удаления</param>
        private void RemoveBES(StorageItem storageItem)
        {
            try
            {
                // Follows the same steps as RemoveACS, but BES items have no name-protected
                // entries, and RemoveBES receives only the entry ID.
                var besItem = storageItem as StorageBlackberryServerConnector;
                if (ReferenceEquals(besItem, null))
                    throw new Exception("Can't convert [" + storageItem.ToString() + "] Storage Item to Storage BES");

                if (string.IsNullOrEmpty(besItem.SourceMailEntryID))
                    throw new ArgumentNullException("SourceMailEntryID", "Cannot remove BES");

                Tracer.TraceMessage("Removing BES was started for EntryID: " + besItem.SourceMailEntryID);

                using (var exchangeSource = new ExchangeSource(storeType: ExchangeStoreType.PublicStore))
                    exchangeSource.RemoveBES(besItem.SourceMailEntryID);

                Tracer.TraceMessage("Removing BES finished successfully for EntryID: " + besItem.SourceMailEntryID);
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new Exception("Can't remove BES from Exchange", ex);
            }
        }
        /// <summary>
        /// Обновить или добавить запись в DataDictionary Storage
        /// </summary>
        /// <param name="contractItem">Запись DataDictionary, которую необходимо обновить или добавить</param>
        /// <param name="isNeedRemerging">Статус необходимости перемержа</param>
        /// <returns>Storage item (нужно только для интернал функционала)</returns>
        public StorageItem AddOrUpdateDataDictionaryItem(DataDictionaryItem contractItem, out bool isNeedRemerging)
        {
            // Unlike the storage reads, this method does not call CheckObjectState. Its first
            // storage access is InsertOrReplaceStorageItem at the end.
            if (ReferenceEquals(contractItem, null))
                throw new ArgumentNullException("Item");

            // Only ACS and BES items are written to Exchange and then stored; other item types are
            // rejected before any Exchange call.
            if ((contractItem.Type & (DataDictionaryItemType.AllACS | DataDictionaryItemType.AllBES)) <= 0)
                throw new Exception("ACS or BES can be added or updated only, ItemType=" + contractItem.Type.ToString());

            // The SourceItem view is needed to write SourceMailEntryID back below; a contract of
            // any other class throws here.
            var sourceContractItem = contractItem as SourceItem;
            if (ReferenceEquals(sourceContractItem, null))
                throw new Exception("Can't convert Storage Item to Storage Source Item");

            string itemMailEntryID;
            int trustRanking;
            if ((sourceContractItem.Type & (DataDictionaryItemType.AllACS)) > 0)
            {
                var acsItem = sourceContractItem as AlternateContactSource;
                if (ReferenceEquals(acsItem, null))
                    throw new Exception("Can't convert Storage Source Item to Alternate Contact Source");

                // AddOrUpdateACS adds or updates the public-store entry and reports the trust
                // ranking. The ranking is copied onto the contract so the stored item carries it.
                itemMailEntryID = AddOrUpdateACS(acsItem, out trustRanking, out isNeedRemerging);
                acsItem.TrustRanking = trustRanking;
            }
            else if ((sourceContractItem.Type & (DataDictionaryItemType.AllBES)) > 0)
            {
                var besItem = sourceContractItem as BlackberryServerConnector;
                if (ReferenceEquals(besItem, null))
                    throw new Exception("Can't convert Storage Source Item to Blackberry Server Connector");

                // BES entries have no trust ranking; only the entry ID and the re-merge flag come
                // back.
                itemMailEntryID = AddOrUpdateBES(besItem, out isNeedRemerging);
            }
            else
            {
                // Reached only when neither flag test matches. The empty ID then makes the check
                // below throw.
                itemMailEntryID = string.Empty;
                isNeedRemerging = false;
            }

            // If the Exchange step returned no entry ID, the method stops here before local
            // storage is touched.
            if (string.IsNullOrEmpty(itemMailEntryID))
                throw new ArgumentNullException("ItemMailEntryID");

            // The ID is set on the contract before InsertOrReplaceStorageItem, so a newly added
            // entry is stored together with its Exchange ID. A later call with this contract then
            // takes the update path in AddOrUpdateACS or AddOrUpdateBES.
            sourceContractItem.SourceMailEntryID = itemMailEntryID;
            var storageItem = InsertOrReplaceStorageItem(contractItem);
            // A null result from the derived insert is traced, not thrown. The caller receives
            // null even though the Exchange change has already been made.
            if (ReferenceEquals(storageItem, null))
                Tracer.TraceMessage("[" + contractItem.Name + "<" + contractItem.Type.ToString() + ">] Storage Item was not added or updated into Storage", EntryType.Failure);

            return storageItem;
        }
        /// <summary>
        /// Добавление или обновление ACS MailEntry
        /// </summary>
        /// <param name="acsItem">ACS для обновления</param>
        /// <param name="trustRanking">Trust ranking ACS MailEntry</param>
        /// <param name="isNeedRemerging">Статус необходимости перемержа</param>
        /// <returns>ACS MailEntryID</returns>
        private string AddOrUpdateACS(AlternateContactSource acsItem, out int trustRanking, out bool isNeedRemerging)
        {
            try
            {
                if (ReferenceEquals(acsItem, null))
                    throw new ArgumentNullException("acsItem");

                string itemMailEntryID;

                // An empty SourceMailEntryID selects adding a new ACS entry in Exchange; otherwise
                // the existing entry is updated in place.
                bool addingMode = string.IsNullOrEmpty(acsItem.SourceMailEntryID);
                if (addingMode)
                    Tracer.TraceMessage("Adding ACS was started for Name: " + acsItem.Name);
                else
                    Tracer.TraceMessage("Updating ACS was started for Name: " + acsItem.Name);

                if (addingMode)
                {
                    // The reserved names are checked only when adding, so existing reserved
                    // sources can still be updated.
                    if (acsItem.Name == DataDictionaryContainer.eData.MasterContactRepositoryMailSubject)
                        throw new Exception("[" + DataDictionaryContainer.eData.MasterContactRepositoryMailSubject + "] ACS cannot be added");
                    if (acsItem.Name == DataDictionaryContainer.eData.ActiveDirectorySourceName)
                        throw new Exception("[" + DataDictionaryContainer.eData.ActiveDirectorySourceName + "] ACS cannot be added");
                }

                using (var exchangeSource = new ExchangeSource(storeType: ExchangeStoreType.PublicStore))
                {
                    if (addingMode)
                    {
                        // A newly added source always requires re-merging; for an update, the flag
                        // comes from UpdateACS.
                        itemMailEntryID = exchangeSource.AddACS(acsItem, out trustRanking);
                        isNeedRemerging = true;
                    }
                    else
                    {
                        isNeedRemerging = exchangeSource.UpdateACS(acsItem, out trustRanking);
                        // An update does not change the entry ID, so the contract's own ID is
                        // returned.
                        itemMailEntryID = acsItem.SourceMailEntryID;
                    }
                }

                if (addingMode)
                    Tracer.TraceMessage("Adding ACS was finished successfully for Name: " + acsItem.Name);
                else
                    Tracer.TraceMessage("Updating ACS was finished successfully for Name: " + acsItem.Name);

                return itemMailEntryID;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Validation and Exchange failures are rethrown wrapped, with the original as the
                // inner exception; thread aborts pass through unchanged above.
                throw new Exception("Can't add or update ACS into Exchange", ex);
            }
        }
        /// <summary>
        /// Добавление или обновление BES MailEntry
        /// </summary>
        /// <param name="besItem">BES для обновления</param>
        /// <param name="isNeedRemerging">Статус необходимости перемержа</param>
        /// <returns>BES MailEntryID</returns>
        private string AddOrUpdateBES(BlackberryServerConnector besItem, out bool isNeedRemerging)
        {
            try
            {
                if (ReferenceEquals(besItem, null))
                    throw new ArgumentNullException("besItem");

                string itemMailEntryID;

                // As for ACS, an empty entry ID selects adding. BES has no reserved names to
                // refuse.
                bool addingMode = string.IsNullOrEmpty(besItem.SourceMailEntryID);
                if (addingMode)
                    Tracer.TraceMessage("Adding BES was started for Name: " + besItem.Name);
                else
                    Tracer.TraceMessage("Updating BES was started for Name: " + besItem.Name);

                using (var exchangeSource = new ExchangeSource(storeType: ExchangeStoreType.PublicStore))
                {
                    if (addingMode)
                    {
                        itemMailEntryID = exchangeSource.AddBES(besItem);
                        // A newly added BES always requires re-merging; on update, UpdateBES
                        // decides.
                        isNeedRemerging = true;
                    }
                    else
                    {
                        isNeedRemerging = exchangeSource.UpdateBES(besItem);
                        itemMailEntryID = besItem.SourceMailEntryID;
                    }
                }

                if (addingMode)
                    Tracer.TraceMessage("Adding BES was finished successfully for Name: " + besItem.Name);
                else
                    Tracer.TraceMessage("Updating BES was finished successfully for Name: " + besItem.Name);

                return itemMailEntryID;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new Exception("Can't add or update BES into Exchange", ex);
            }
        }
        /// <summary>
        /// Вернуть список всех доступных колонок
        /// </summary>
        /// <returns>Список всех доступных колонок</returns>
        public SourceProviderColumnCollection GetAllColumns()
        {
            // Double-checked lazy load: once the columns are loaded, the unlocked test returns the
            // cached collection, and the test under the lock keeps concurrent first callers from
            // querying the database twice.
            if (!ReferenceEquals(_allColumns, null))
                return _allColumns;

            lock (_allColumnsLockObject)
            {
                if (ReferenceEquals(_allColumns, null))
                {
                    // ToArray materializes the rows before the DataContext is disposed at the end
                    // of the using statement. The collection is then cached for the life of this
                    // storage and disposed with it.
                    using (var dataContext = new DataContext(DataDictionaryContainer.eData.DatabaseConnectionString))
                        _allColumns = dataContext.tOutlookFieldDDCs.ToArray().ToColumnCollection();
                }
            }

            return _allColumns;
        }
        /// <summary>
        /// Вернуть коллекцию колонок для заданного типа группы контактов и (только для Exchange уровня) конкретного Exchange уровня и домена
        /// </summary>
        /// <param name="sourceProviderType">Тип группы контактов</param>
        /// <param name="exchangeProviderType">Тип Exchange уровня (только mandatory для Exchange уровня)</param>
        /// <param name="exchangeSourceType">Тип источника Exchange (только mandatory для Exchange уровня)</param>
        /// <returns>Коллекция колонок</returns>
        private SourceProviderColumnCollection GetColumnsByType(ContactSourceProviderType sourceProviderType, ExchangeProviderType? exchangeProviderType, ExchangeSourceType? exchangeSourceType)
        {
            // The slot for each provider type is built once and reused. The switch after the lock
            // section picks the view of the stored item that matches the provider type.
            ColumnsByTypeItem columnsByTypeItem = null;

            // ExecUpgradeableRead and ExecWrite give the same double-checked pattern used inside
            // the nested dictionaries: the first read is shared, and the write section re-checks
            // the slot before filling it.
            _columnsByType.ExecUpgradeableRead(() =>
            {
                if (!ReferenceEquals(_columnsByType[sourceProviderType], null))
                    columnsByTypeItem = _columnsByType[sourceProviderType];
                else
                {
                    _columnsByType.ExecWrite(() =>
                    {
                        if (ReferenceEquals(_columnsByType[sourceProviderType], null))
                        {
                            switch (sourceProviderType)
                            {
                                case ContactSourceProviderType.Exchange:
                                    // The Exchange slot holds a two-level dictionary over all
                                    // columns, assigned through ColumnsByTypeItem's implicit
                                    // conversion. The per-provider and per-source filters run only
                                    // when first requested.
                                    _columnsByType[sourceProviderType] = new ExchangeProviderColumnsByTypeDictionary(GetAllColumns());
                                    break;
                                case ContactSourceProviderType.ActiveDirectory:
                                    // ActiveDirectory keeps only columns that have an
                                    // ActiveDirectoryAttr.
                                    _columnsByType[sourceProviderType] = GetAllColumns().Where(item => !string.IsNullOrEmpty(item.ActiveDirectoryAttr)).ToColumnCollection();
                                    break;
                                default:
                                    // Any other provider type gets the cached all-columns
                                    // collection returned by GetAllColumns, stored by reference,
                                    // so callers for those types share that instance.
                                    _columnsByType[sourceProviderType] = GetAllColumns();
                                    break;
                            }
                        }
                    });
                    // Read after the write section so that a slot filled by another thread is
                    // picked up.
                    columnsByTypeItem = _columnsByType[sourceProviderType];
                }
            });

            switch (sourceProviderType)
            {
                case ContactSourceProviderType.Exchange:
                    {
                        // Both Exchange arguments are mandatory. The public overload that takes
                        // only a provider type passes nulls, so calling it with Exchange throws
                        // here.
                        if (!exchangeProviderType.HasValue)
                            throw new ArgumentNullException("ExchangeProviderType");
                        if (!exchangeSourceType.HasValue)
                            throw new ArgumentNullException("ExchangeSourceType");

                        // Two lazy lookups follow. First the provider-type dictionary builds its
                        // subset, for example MAPI columns that have a MapiName. Then the
                        // source-type dictionary keeps those whose ExchangeSourceType bits all lie
                        // within the requested source type.
                        return ((ExchangeProviderColumnsByTypeDictionary)columnsByTypeItem)[exchangeProviderType.Value][exchangeSourceType.Value];
                    }
                default:
                    // For non-Exchange types, the implicit conversion returns the stored
                    // collection; it would throw if the slot held an Exchange dictionary.
                    return (SourceProviderColumnCollection)columnsByTypeItem;
            }
        }
        /// <summary>
        /// Вернуть коллекцию колонок для заданного типа группы контактов и (только для Exchange уровня) конкретного Exchange уровня и домена
        /// </summary>
        /// <param name="sourceProviderType">Тип группы контактов</param>
        /// <returns>Коллекция колонок</returns>
        public SourceProviderColumnCollection GetColumnsByType(ContactSourceProviderType sourceProviderType)
        {
            // Use this overload for non-Exchange provider types only; for Exchange it throws,
            // because no nested keys are supplied.
            return GetColumnsByType(sourceProviderType, null, null);
        }
        /// <summary>
        /// Вернуть коллекцию колонок для заданного типа группы контактов и (только для Exchange уровня) конкретного Exchange уровня и домена
        /// </summary>
        /// <param name="exchangeProviderType">Тип Exchange уровня</param>
        /// <param name="exchangeSourceType">Тип источника Exchange</param>
        /// <returns>Коллекция колонок</returns>
        public SourceProviderColumnCollection GetColumnsByType(ExchangeProviderType exchangeProviderType, ExchangeSourceType exchangeSourceType)
        {
            // Routes through the Exchange branch with both nested keys present.
            return GetColumnsByType(ContactSourceProviderType.Exchange, exchangeProviderType, exchangeSourceType);
        }
        /// <summary>
        /// Вернуть колонку по её имени
        /// </summary>
        /// <param name="fieldName">Field Name</param>
        /// <param name="isRequired">Статус обязательности результата</param>
        /// <returns>Колонка с заданным Field Name</returns>
        public SourceProviderColumn GetColumnByName(string fieldName, bool isRequired = true)
        {
            // A null or empty name is rejected before the column list is loaded.
            if (string.IsNullOrEmpty(fieldName))
                throw new ArgumentNullException("FieldName");

            var allColumns = GetAllColumns();
            // A linear scan with a case-insensitive comparison, so "Email1" and "email1" find the
            // same column; the first match wins.
            var resultColumn = allColumns.FirstOrDefault(item => string.Compare(item.FieldName, fieldName, true) == 0);
            // With isRequired set to false, a missing column yields null instead of an exception.
            // FromDataDictionaryFields and GetMcrContactFields use this to skip unknown names.
            if (ReferenceEquals(resultColumn, null) && isRequired)
                throw new Exception("Column not found by [" + fieldName + "] field name");

            return resultColumn;
        }
        /// <summary>
        /// Вернуть колонку по её идентификатору
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="isRequired">Статус обязательности результата</param>
        /// <returns>Колонка с заданным ID</returns>
        public SourceProviderColumn GetColumnByID(long id, bool isRequired = true)
        {
            // Zero is accepted; only negative IDs are rejected.
            if (id < 0)
                throw new ArgumentException("Column ID can't be less than zero", "ID");

            var allColumns = GetAllColumns();
            // Columns without an Id never match.
            var resultColumn = allColumns.FirstOrDefault(item => item.Id.HasValue && ((item.Id.Value == id)));
            if (ReferenceEquals(resultColumn, null) && isRequired)
                throw new Exception("Column not found by #" + id.ToString() + " ID");

            return resultColumn;
        }
        /// <summary>
        /// Вернуть массив всех StorageSourceContact'ов (для Source провайдеров) заданного Storage (или всех) 
        /// </summary>
        /// <param name="itemsType">Тип элемента, который необходимо получить</param>
        /// <param name="itemName">Название элемента</param>
        /// <returns>Массив StorageSourceContact'ов</returns>
        public StorageSourceContact[] GetStorageItemsSourceContacts(DataDictionaryItemType itemsType, string itemName = null)
        {
            // Flattens the source contacts of every matching item into one array; an empty
            // selection gives an empty array.
            var resultValue = new List<StorageSourceContact>();

            foreach (var storageItem in GetStorageItems(itemsType, itemName))
                resultValue.AddRange(storageItem.GetAllSourceContacts());

            return resultValue.ToArray();
        }
        /// <summary>
        /// Отсортировать контакты Storage'а
        /// </summary>
        /// <param name="itemsType">Тип элемента, который необходимо получить</param>
        /// <param name="itemName">Название элемента</param>
        public void SortContacts(DataDictionaryItemType itemsType, string itemName)
        {
            Tracer.TraceMessage("Started sorting for itemsType=" + itemsType.ToString() + " and itemName=[" + (itemName != null ? itemName : "<NULL>") + "]");
            // Each item is sorted in its own transaction, so a failure on one item rolls back only
            // that item and the loop continues with the next.
            var tragetStorageItems = GetStorageItems(itemsType, itemName);
            Tracer.TraceMessage("Found items: " + string.Join(", ", tragetStorageItems.Select(item => item.DisplayStorageName).ToArray()) + ".");

            foreach (var storageItem in tragetStorageItems)
            {
                var transactionFailed = false;
                try
                {
                    // If BeginTransaction itself throws, the catch still sets transactionFailed,
                    // and finally calls Rollback.
                    BeginTransaction(storageItem);
                    storageItem.SortContacts();
                }
                catch (Exception ex)
                {
                    // Errors are traced, not rethrown, so the caller cannot tell whether any item
                    // failed.
                    Tracer.TraceException(new Exception("Can't sort contacts of [" + storageItem.DisplayStorageName + "] DataDictionary Storage", ex));
                    transactionFailed = true;
                }
                finally
                {
                    if (!transactionFailed)
                        Commit();
                    else
                        Rollback();
                }
            }

            Tracer.TraceMessage("Finished sorting for itemsType=" + itemsType.ToString() + " and itemName=[" + (itemName != null ? itemName : "<NULL>") + "]");
        }

        #region UpdateMcrContact
        /// <summary>
        /// Обновленное поля контакта
        /// </summary>
        private sealed class UpdatedContactField
        {
            /// <summary>
            /// Конструктор
            /// </summary>
            internal UpdatedContactField(long? index, string name, string value)
            {
                // FromDataDictionaryFields fills Index from the column's Id and Name from its
                // FieldName. Index addresses removals and updates; Name is used when a new column
                // has to be added.
                Index = index;
                Name = name;
                Value = value;
            }

            /// <summary>
            /// Индекс поля для удаления или обновления
            /// </summary>
            internal long? Index { get; private set; }
            /// <summary>
            /// Название поля для создания и удаления по имени (Идентификатор колонки)
            /// </summary>
            internal string Name { get; private set; }
            /// <summary>
            /// Значение поля; NULL или пустое значение воспринимается как необходимость удаления поля
            /// </summary>
            internal string Value { get; private set; }
        }

        /// <summary>
        /// Перевести <see cref="ExchangeValue"/> коллекцию в коллекцию <see cref="UpdatedContactField"/>, при этом пропускать поля с неизвестными колонками
        /// </summary>
        /// <param name="dataDictionaryFields">Коллекция <see cref="ExchangeValue"/></param>
        /// <returns>Коллекция <see cref="UpdatedContactField"/></returns>
        private static List<UpdatedContactField> FromDataDictionaryFields(IDictionary<string, ExchangeValue> dataDictionaryFields)
        {
            // Unknown field names are traced and dropped rather than failing the whole update.
            var resultCollection = new List<UpdatedContactField>();

            foreach (var field in dataDictionaryFields)
            {
                // The lookup goes through DataDictionaryContainer.Instance rather than this
                // object, with isRequired set to false, so a missing column returns null.
                var column = DataDictionaryContainer.Instance.GetColumnByName(field.Key, false);
                if (ReferenceEquals(column, null))
                    Tracer.TraceMessage("[" + field.Key + "] column was not found and will be skipped", EntryType.Failure);
                else
                    resultCollection.Add(new UpdatedContactField(column.Id, column.FieldName, (string)field.Value));
            }

            return resultCollection;
        }

        /// <summary>
        /// Выполнить обновление или добавление MCR контакта
        /// </summary>
        /// <param name="keyColumnName">Column Name колонки для выбора контакта (например email1)</param>
        /// <param name="keyFieldValue">Field Value значения колонки для поиска контакта</param>
        /// <param name="fields">Список обновляемых полей</param>
        /// <param name="actionName">Действие</param>
        /// <param name="beforeUpdateProperties">Действия, запускаемые перед обновлением свойств</param>
        /// <param name="afterUpdateProperties">Действия, запускаемые после обновления свойств</param>
        /// <returns>Статус необходимости проверки существующего контакта на предмет перемержа</returns>
        private bool SetMcrContactData(string keyColumnName, string keyFieldValue, IDictionary<string, ExchangeValue> fields, string actionName, Action<ExchangeContact> beforeUpdateProperties = null, Action<ExchangeContact> afterUpdateProperties = null)
        {
            // Both key arguments must be non-empty before any Exchange call is made.
            if (string.IsNullOrEmpty(keyColumnName))
                throw new ArgumentNullException("KeyColumnName");

            if (string.IsNullOrEmpty(keyFieldValue))
                throw new ArgumentNullException("KeyFieldValue");

            CheckObjectState();
            Tracer.TraceMessage(actionName + " started, " + keyColumnName + "=" + keyFieldValue);
            // Unknown names are dropped here, so the Exchange update and the local mirror below
            // work on the same filtered field set.
            var updatedFields = FromDataDictionaryFields(fields);

            using (var exchangeSource = new ExchangeSource(DataDictionaryContainer.eData.DefaultExchangeUserName, DataDictionaryContainer.eData.DefaultExchangeServerName))
            {
                // The fields to load on the Exchange contact are the Exchange forms of the columns
                // being updated. GetColumnByName is called as required here and throws for a name
                // this storage does not know.
                var exchangeFieldList = updatedFields.Select(item => GetColumnByName(item.Name).ToExchangeField()).ToArray();

                // The contact is fetched by key column and value. A null result throws, so nothing
                // changes locally when Exchange has no such contact.
                using (var mcrContact = exchangeSource.GetMCRContact(keyColumnName, keyFieldValue, exchangeFieldList))
                {
                    if (ReferenceEquals(mcrContact, null))
                        throw new ArgumentNullException("mcrContact");

                    // The before-hook runs ahead of UpdateProperties. SetMcrContactPicture uses it
                    // to set the picture, which is then saved by the same SaveChanges call.
                    if (!ReferenceEquals(beforeUpdateProperties, null))
                        beforeUpdateProperties(mcrContact);

                    // Field names become dictionary keys. Two input keys that resolve to the same
                    // column, such as "Email1" and "email1", make ToDictionary throw
                    // ArgumentException before anything is saved.
                    mcrContact.UpdateProperties(updatedFields.ToDictionary(key => key.Name, value => value.Value));

                    if (!ReferenceEquals(afterUpdateProperties, null))
                        afterUpdateProperties(mcrContact);

                    // Changes reach Exchange only here; an exception before this line leaves the
                    // Exchange contact unsaved.
                    mcrContact.SaveChanges();
                }
            }

            // The local Mcr storage item is updated only after the Exchange save succeeds. Its
            // result, true when an email1, email2 or email3 field changed, becomes this method's
            // result.
            var needReMerge = UpdateStorageContact(DataDictionaryItemType.Mcr, DataDictionaryContainer.eData.MasterContactRepositoryMailSubject, keyColumnName, keyFieldValue, updatedFields);

            Tracer.TraceMessage(actionName + " completed, " + keyColumnName + "=" + keyFieldValue);

            return needReMerge;
        }

        /// <summary>
        /// Произвести перерасчёт порядка контактов (если необходимо)
        /// </summary>
        /// <param name="storageItem">Элемент Storage'а</param>
        /// <param name="addedColumns">Индексы новых добавленных полей</param>
        private void ResortDataDictionaryStorageContactsIfNeeded(StorageItem storageItem, IEnumerable<long> addedColumns)
        {
            // SortOrder is translated into indexes within this storage item's own columns.
            var orderByColumns = DataDictionaryContainer.eData.SortOrder.ToColumnIndexes(storageItem.Columns);

            // A resort is needed when there is no sort order, or when any added column index is
            // one of the sort columns. For example, sort columns [3, 7] with added [5, 7] join on
            // 7 and resort; added [5] gives an empty join and no resort.
            var resortRequired = ReferenceEquals(orderByColumns, null) || orderByColumns.Length <= 0 || orderByColumns.Join(addedColumns, orderItem => orderItem, columnItem => columnItem, (orderItem, columnItem) => orderItem).Count() > 0;

            if (!resortRequired)
            {
                Tracer.TraceMessage("Contacts resorting of [" + storageItem.DisplayStorageName + "] Storage isn't required");
                return;
            }

            Tracer.TraceMessage("Contacts of [" + storageItem.DisplayStorageName + "] Storage will be resorted");
            // Sorting runs inside the caller's open transaction, so it is committed or rolled back
            // together with the field changes.
            storageItem.SortContacts();
        }

        /// <summary>
        /// Запустить обновление контакта
        /// </summary>
        /// <param name="keyColumnName">Column Name колонки для выбора контакта (например email1)</param>
        /// <param name="keyFieldValue">Field Value значения колонки для поиска контакта</param>
        /// <param name="newFields">Список обновляемых полей</param>
        /// <returns>Статус необходимости проверки существующего контакта на предмет перемержа</returns>
        public bool UpdateMcrContact(string keyColumnName, string keyFieldValue, IDictionary<string, ExchangeValue> newFields)
        {
            // A plain update, with no before or after hooks.
            return SetMcrContactData(keyColumnName, keyFieldValue, newFields, "Updating MCR contact", null, null);
        }
        #endregion
        #region UpdateStorageContact
        /// <summary>
        /// Обновить Storage контакт
        /// </summary>
        /// <param name="storageType">Тип элемента Storage</param>
        /// <param name="storageName">Название элемента Storage</param>
        /// <param name="keyColumnName">Название колонки для поиска контакта</param>
        /// <param name="keyFieldValue">Значение поля колонки для поиска контакта</param>
        /// <param name="newFields">Обновляемые поля контакта</param>
        /// <returns>Статус необходимости проверки существующего контакта на предмет перемержа</returns>
        private bool UpdateStorageContact(DataDictionaryItemType storageType, string storageName, string keyColumnName, string keyFieldValue, IEnumerable<UpdatedContactField> newFields)
        {
            // Any type carrying a Mrg bit is rejected before the other arguments are checked.
            if ((storageType & DataDictionaryItemType.Mrg) > 0)
                throw new ArgumentException("Updating contacts of storages from Merged Contacts group is impossible", "StorageType");

            if (string.IsNullOrEmpty(storageName))
                throw new ArgumentNullException("StorageName");
            if (string.IsNullOrEmpty(keyColumnName))
                throw new ArgumentNullException("KeyColumnName");
            if (string.IsNullOrEmpty(keyFieldValue))
                throw new ArgumentNullException("KeyFieldValue");
            if (ReferenceEquals(newFields, null))
                throw new ArgumentNullException("NewFields");

            Tracer.TraceMessage("Updating '" + keyColumnName + "'=[" + keyFieldValue + "] contact of [" + storageName + "<" + storageType.ToString() + ">] storage");

            // A missing storage item is traced and reported as false (no re-merge) rather than
            // thrown.
            var storageItem = GetStorageItem(storageType, storageName);
            if (ReferenceEquals(storageItem, null))
            {
                Tracer.TraceMessage("[" + storageName + "<" + storageType.ToString() + ">] Storage Item was not found", EntryType.Failure);
                return false;
            }

            // The columns collection stays under its upgradeable read lock for the whole update,
            // so the key column lookup and any columns added by GetOrAddColumn happen within one
            // lock section.
            return storageItem.Columns.ExecUpgradeableRead(() =>
            {
                var keyColumn = storageItem.Columns[keyColumnName];
                if (ReferenceEquals(keyColumn, null))
                {
                    Tracer.TraceMessage("[" + keyColumnName + "] column of [" + storageItem.DisplayStorageName + "] Storage Item was not found", EntryType.Failure);
                    return false;
                }
                // An update may not touch the key column. Each field's Index is compared with the
                // key column's Index, and any match aborts the whole update with false.
                if (newFields.Count(item => (!ReferenceEquals(item, null)) && (item.Index.HasValue) && (item.Index.Value == keyColumn.Index)) > 0)
                {
                    Tracer.TraceMessage("Updated fields can't contain key field", EntryType.Failure);
                    return false;
                }

                // When the lookup returns null, the count written into this box tells the traces
                // below whether no contact or several contacts matched.
                var matchedContactsCount = new NullableClass<int>(0);
                var contact = storageItem.GetSingleSourceContact(keyColumn.Name, keyFieldValue, matchedContactsCount);

                if (ReferenceEquals(contact, null))
                {
                    if (matchedContactsCount.Value < 1)
                        Tracer.TraceMessage("None contacts found by [" + keyFieldValue + "] value of [" + keyColumnName + "] column", EntryType.Failure);
                    else
                        Tracer.TraceMessage(matchedContactsCount.Value.ToString() + " contacts found by [" + keyFieldValue + "] value of [" + keyColumnName + "] column", EntryType.Failure);

                    return false;
                }

                // The contact's fields stay under their upgradeable read lock while the
                // transaction changes them.
                var resultValue = contact.Fields.ExecUpgradeableRead(() =>
                {
                    bool transactionFailed = false;
                    bool needReMerge = false;
                    try
                    {
                        // One transaction covers all field changes and any resort.
                        BeginTransaction(storageItem);

                        var addedColumns = new List<long>();

                        foreach (var newField in newFields)
                        {
                            // Null entries are traced and skipped.
                            if (ReferenceEquals(newField, null))
                            {
                                Tracer.TraceMessage("New field collection contains NULL item", EntryType.Failure);
                                continue;
                            }

                            try
                            {
                                var execNeedReMerge = false;

                                // An empty value means removal, which needs the column index; a
                                // field that has only a name cannot be removed.
                                if (string.IsNullOrEmpty(newField.Value))
                                {
                                    if (!newField.Index.HasValue)
                                        Tracer.TraceMessage("Can't remove field from contact fields collection because column index wasn't specified", EntryType.Failure);
                                    else if (RemoveField(contact, newField.Index.Value))
                                        execNeedReMerge = true;
                                }
                                else
                                {
                                    // For a non-empty value, a known index updates that column,
                                    // and a name without an index creates a new custom column at
                                    // NextCustomColumnIndex. A field with neither is traced and
                                    // skipped by the continue below.
                                    long? columnIndex = null;

                                    if (newField.Index.HasValue)
                                        columnIndex = newField.Index;
                                    else if (string.IsNullOrEmpty(newField.Name))
                                        Tracer.TraceMessage("Can't add new column because column name wasn't specified", EntryType.Failure);
                                    else
                                        columnIndex = storageItem.Columns.NextCustomColumnIndex;

                                    if (!columnIndex.HasValue)
                                        continue;

                                    // GetOrAddColumn supplies the column at this index, adding it
                                    // under the given name if needed. The index is recorded so the
                                    // resort check can see whether a sort column changed.
                                    AddOrUpdateField(contact, GetOrAddColumn(storageItem, columnIndex.Value, newField.Name), newField.Value);
                                    addedColumns.Add(columnIndex.Value);
                                    execNeedReMerge = true;
                                }
                                // Only successful changes to email1, email2 or email3 request a
                                // re-merge; a change to lastName or any other field leaves the
                                // result unchanged.
                                if (execNeedReMerge)
                                    if (newField.Name == "email1" || newField.Name == "email2" || newField.Name == "email3")
                                        needReMerge = true;
                            }
                            catch (ThreadAbortException)
                            {
                                throw;
                            }
                            catch (Exception ex)
                            {
                                // A failing field is traced and skipped. It does not fail the
                                // transaction, so the other fields are still committed.
                                Tracer.TraceException(new Exception("Can't update contact field to #" + newField.Index.ToString() + "=[" + (!string.IsNullOrEmpty(newField.Value) ? newField.Value : string.Empty) + "] new field", ex));
                            }
                        }

                        // Runs once after all fields, using the indexes of every field that was
                        // added or updated.
                        ResortDataDictionaryStorageContactsIfNeeded(storageItem, addedColumns);
                    }
                    catch (ThreadAbortException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Errors outside the per-field handler, such as from BeginTransaction or
                        // the resort, cause a rollback. They are traced, not rethrown, and the
                        // method returns the re-merge flag gathered before the error.
                        Tracer.TraceException(ex);
                        transactionFailed = true;
                    }
                    finally
                    {
                        if (!transactionFailed)
                            Commit();
                        else
                            Rollback();
                    }

                    return needReMerge;
                });

                // The contact is written back with AddOrReplaceSourceContact after the transaction
                // has been committed or rolled back, outside the fields lock.
                AddOrReplaceSourceContact(storageItem.Type, storageItem.Name, contact);

                return resultValue;
            });
        }
        #endregion
        #region AddStorageContact
        /// <summary>
        /// Запустить добавления MCR контакта
        /// </summary>
        /// <param name="newFields">Список добавляемых полей</param>
        /// <param name="mergedContact">Добавленный или обновленный контакт после мержа</param>
        /// <returns>Статус необходимости проверки существующего контакта на предмет перемержа</returns>
        public bool AddMcrContact(IDictionary<string, ExchangeValue> newFields, StorageMergedContact mergedContact = null)
        {
            // A null field dictionary is rejected here; an empty one passes and fails at the
            // email1 check below.
            if (ReferenceEquals(newFields, null))
                throw new ArgumentNullException("NewFields");

            CheckObjectState();
            Tracer.TraceMessage("Adding MCR contact started, fields: " + string.Join(", ", newFields.Select(item => item.Key + "=[" + (string)item.Value + "]").ToArray()));
            // Unknown names are dropped before the Exchange contact is built.
            var updatedFields = FromDataDictionaryFields(newFields);

            var contact = new ContentExchangeContact();
            var exchangeFieldValues = new List<ExchangeFieldValue>();
            foreach (var updatedField in updatedFields)
            {
                // email1, firstName and lastName map to typed properties of the new Exchange
                // contact. Every other field goes into AdditionalFields through its column's
                // Exchange field value, and GetColumnByName throws for a name this storage lacks.
                switch (updatedField.Name)
                {
                    case "email1":
                        contact.Email1Address = updatedField.Value;
                        break;
                    case "firstName":
                        contact.FirstName = updatedField.Value;
                        break;
                    case "lastName":
                        contact.LastName = updatedField.Value;
                        break;
                    default:
                        exchangeFieldValues.Add(GetColumnByName(updatedField.Name).ToExchangeFieldValue(updatedField.Value));
                        break;
                }
            }

            // email1 is mandatory; without it no Exchange call is made.
            if (string.IsNullOrEmpty(contact.Email1Address))
                throw new Exception("Can't create MCR contact without [email1] property");

            contact.AdditionalFields = exchangeFieldValues.ToArray();

            string contactUniqueID;
            // The contact is created in Exchange first; the unique ID returned links the local
            // copy to it.
            using (var exchangeSource = new ExchangeSource(DataDictionaryContainer.eData.DefaultExchangeUserName, DataDictionaryContainer.eData.DefaultExchangeServerName))
                contactUniqueID = exchangeSource.AddMCRContact(contact);

            // The uniqueID field is appended with the uniqueID column's Id as its index, so the
            // local copy carries the Exchange identifier. GetColumnByName throws if no uniqueID
            // column exists.
            updatedFields.Add(new UpdatedContactField(GetColumnByName("uniqueID").Id, "uniqueID", contactUniqueID));

            // The local copy goes into the master contact repository item, and the contact
            // returned is not used. An error here surfaces as an exception after the Exchange
            // contact has already been created.
            AddStorageContact(DataDictionaryItemType.Mcr, DataDictionaryContainer.eData.MasterContactRepositoryMailSubject, updatedFields);
            // The method returns false after a successful add; failures surface as exceptions.
            var resultValue = false;

            Tracer.TraceMessage("Adding MCR contact completed, uniqueID=" + contactUniqueID);

            return resultValue;
        }
        /// <summary>
        /// Добавить Storage контакт
        /// </summary>
        /// <param name="storageType">Тип элемента Storage</param>
        /// <param name="storageName">Название элемента Storage</param>
        /// <param name="newFields">Обновляемые поля контакта</param>
        private StorageSourceContact AddStorageContact(DataDictionaryItemType storageType, string storageName, IEnumerable<UpdatedContactField> newFields)
        {
            // Only items with an ACS flag accept new contacts. GetActualContact also reaches this
            // method, so it throws there for other source types.
            if ((storageType & DataDictionaryItemType.AllACS) <= 0)
                throw new ArgumentException("Adding contacts possible to ACS items only", "StorageType");

            if (string.IsNullOrEmpty(storageName))
                throw new ArgumentNullException("StorageName");
            if (ReferenceEquals(newFields, null))
                throw new ArgumentNullException("NewFields");

            Tracer.TraceMessage("Adding Storage Contact started, fields: " + string.Join(", ", newFields.Select(item => item.Name + "=[" + item.Value + "]").ToArray()));
            // The cast keeps only StorageAlternateContactSource items. A missing item, or one of
            // another class, is traced and null is returned.
            var targetStorageItem = GetStorageItem(storageType, storageName) as StorageAlternateContactSource;
            if (ReferenceEquals(targetStorageItem, null))
            {
                Tracer.TraceMessage("[" + storageName + "<" + storageType.ToString() + ">] Storage Item was not found", EntryType.Failure);
                return null;
            }

            // As in UpdateStorageContact, the column lock is held across the whole add, so new
            // custom columns are allocated within one lock section.
            return targetStorageItem.Columns.ExecUpgradeableRead(() =>
            {
                // The contact starts with an empty field collection and receives its fields one by
                // one through AddOrUpdateField.
                var resultValue = new StorageSourceContact(new StorageFieldCollection());

                Exception ex = null;
                try
                {
                    BeginTransaction(targetStorageItem);

                    var addedColumns = new List<long>();

                    foreach (var newField in newFields)
                    {
                        if (ReferenceEquals(newField, null))
                        {
                            Tracer.TraceMessage("New field collection contains NULL item", EntryType.Failure);
                            continue;
                        }

                        // Empty values cannot be added, because in UpdatedContactField an empty
                        // value means removal; they are traced and skipped.
                        if (string.IsNullOrEmpty(newField.Value))
                        {
                            Tracer.TraceMessage("Can't add field with empty value of [" + newField.Name + "] column", EntryType.Failure);
                            continue;
                        }

                        try
                        {
                            long? columnIndex = null;

                            // Index selection matches UpdateStorageContact: use the given index,
                            // otherwise a new custom column for a named field, otherwise skip.
                            if (newField.Index.HasValue)
                                columnIndex = newField.Index;
                            else if (string.IsNullOrEmpty(newField.Name))
                                Tracer.TraceMessage("Can't add new column because column name wasn't specified", EntryType.Failure);
                            else
                                columnIndex = targetStorageItem.Columns.NextCustomColumnIndex;

                            if (!columnIndex.HasValue)
                                continue;

                            AddOrUpdateField(resultValue, GetOrAddColumn(targetStorageItem, columnIndex.Value, newField.Name), newField.Value);
                            addedColumns.Add(columnIndex.Value);
                        }
                        catch (ThreadAbortException)
                        {
                            throw;
                        }
                        catch (Exception ex2)
                        {
                            // A failing field is traced, and the contact is added without it.
                            Tracer.TraceException(new Exception("Can't add #" + newField.Index.ToString() + "=[" + (!string.IsNullOrEmpty(newField.Value) ? newField.Value : string.Empty) + "] field to contact", ex2));
                        }
                    }

                    // The assembled contact is stored before the resort check, so any resort
                    // includes it.
                    AddOrReplaceSourceContact(targetStorageItem.Type, targetStorageItem.Name, resultValue);

                    ResortDataDictionaryStorageContactsIfNeeded(targetStorageItem, addedColumns);
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex2)
                {
                    Tracer.TraceException(ex2);
                    // Failures outside the per-field handler cause a rollback and are then
                    // rethrown wrapped, whereas UpdateStorageContact only traces them.
                    ex = ex2;
                }
                finally
                {
                    if (ReferenceEquals(ex, null))
                        Commit();
                    else
                        Rollback();
                }

                // Thrown after finally has called Rollback, wrapping the original error.
                if (!ReferenceEquals(ex, null))
                    throw new Exception("Error occured during adding Storage Contact", ex);

                return resultValue;
            });
        }
        #endregion
        #region RemoveMcrContact
        /// <summary>
        /// Запустить удаление MCR контакта
        /// </summary>
        /// <param name="keyColumnName">Column Name колонки для выбора контакта (например email1)</param>
        /// <param name="keyFieldValue">Field Value значения колонки для поиска контакта</param>
        /// <returns>Статус необходимости проверки существующего контакта на предмет перемержа</returns>
        public bool RemoveMcrContact(string keyColumnName, string keyFieldValue)
        {
            // Both key arguments must be non-empty before Exchange is contacted.
            if (string.IsNullOrEmpty(keyColumnName))
                throw new ArgumentNullException("KeyColumnName");

            if (string.IsNullOrEmpty(keyFieldValue))
                throw new ArgumentNullException("KeyFieldValue");

            CheckObjectState();
            Tracer.TraceMessage("Removing MCR contact started, '" + keyColumnName + "'=[" + keyFieldValue + "]");

            // The contact is removed from Exchange first; if that throws, the local copy stays.
            using (var exchangeSource = new ExchangeSource(DataDictionaryContainer.eData.DefaultExchangeUserName, DataDictionaryContainer.eData.DefaultExchangeServerName))
                exchangeSource.RemoveMCRContact(keyColumnName, keyFieldValue);

            // The result comes from the local removal: true once exactly one contact matched,
            // false when the item, the key column or a single matching contact was not found.
            bool resultValue = RemoveStorageContact(DataDictionaryItemType.Mcr, DataDictionaryContainer.eData.MasterContactRepositoryMailSubject, keyColumnName, keyFieldValue);

            Tracer.TraceMessage("Removing MCR contact completed, '" + keyColumnName + "'=[" + keyFieldValue + "]");

            return resultValue;
        }
        /// <summary>
        /// Удалить Storage контакт
        /// </summary>
        /// <param name="storageType">Тип элемента Storage</param>
        /// <param name="storageName">Название элемента Storage</param>
        /// <param name="keyColumnName">Название колонки для поиска контакта</param>
        /// <param name="keyFieldValue">Значение поля колонки для поиска контакта</param>
        /// <returns>Статус необходимости проверки существующего контакта на предмет перемержа</returns>
        private bool RemoveStorageContact(DataDictionaryItemType storageType, string storageName, string keyColumnName, string keyFieldValue)
        {
            // Only items with an ACS flag allow contact removal.
            if ((storageType & DataDictionaryItemType.AllACS) <= 0)
                throw new ArgumentException("Removing contacts is possible from ACSs only", "StorageType");

            if (string.IsNullOrEmpty(storageName))
                throw new ArgumentNullException("StorageName");
            if (string.IsNullOrEmpty(keyColumnName))
                throw new ArgumentNullException("KeyColumnName");
            if (string.IsNullOrEmpty(keyFieldValue))
                throw new ArgumentNullException("KeyFieldValue");

            Tracer.TraceMessage("Removing '" + keyColumnName + "'=[" + keyFieldValue + "] contact of [" + storageName + "<" + storageType.ToString() + ">] storage");

            // The item must be a StorageSourceItem; anything else counts as not found.
            var targetStorageItem = GetStorageItem(storageType, storageName) as StorageSourceItem;
            if (ReferenceEquals(targetStorageItem, null))
            {
                Tracer.TraceMessage("[" + storageName + "<" + storageType.ToString() + ">] Storage Source Item was not found", EntryType.Failure);
                return false;
            }

            return targetStorageItem.Columns.ExecUpgradeableRead(() =>
            {
                var keyColumn = targetStorageItem.Columns[keyColumnName];
                if (ReferenceEquals(keyColumn, null))
                {
                    Tracer.TraceMessage("[" + keyColumnName + "] column of [" + targetStorageItem.DisplayStorageName + "] Storage Item was not found", EntryType.Failure);
                    return false;
                }

                var matchedContactsCount = new NullableClass<int>(0);
                // Null means that no contact or several contacts matched; the count tells the two
                // apart for the trace.
                var contact = targetStorageItem.GetSingleSourceContact(keyColumn.Name, keyFieldValue, matchedContactsCount);

                if (ReferenceEquals(contact, null))
                {
                    if (matchedContactsCount.Value < 1)
                        Tracer.TraceMessage("None contacts found by [" + keyFieldValue + "] value of [" + keyColumnName + "] column", EntryType.Failure);
                    else
                        Tracer.TraceMessage(matchedContactsCount.Value.ToString() + " contacts found by [" + keyFieldValue + "] value of [" + keyColumnName + "] column", EntryType.Failure);

                    return false;
                }

                bool transactionFailed = false;
                try
                {
                    BeginTransaction(targetStorageItem);

                    // The contact is deleted by item type and name rather than through the item
                    // object.
                    DeleteSourceContact(targetStorageItem.Type, targetStorageItem.Name, contact);
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // A failed delete is traced and rolled back, and the result below is still
                    // true in that case.
                    Tracer.TraceException(ex);
                    transactionFailed = true;
                }
                finally
                {
                    if (!transactionFailed)
                        Commit();
                    else
                        Rollback();
                }

                return true;
            });
        }
        #endregion
        #region GetMcrContactFields
        /// <summary>
        /// Вернуть список полей по заданному MCR контакту
        /// </summary>
        /// <param name="keyColumnName">Column Name колонки для выбора контакта (например email1)</param>
        /// <param name="keyFieldValue">Field Value значения колонки для поиска контакта</param>
        /// <param name="columnNames">Perечень запрашиваемых полей контакта</param>
        public Dictionary<string, ExchangeValue> GetMcrContactFields(string keyColumnName, string keyFieldValue, IEnumerable<string> columnNames)
        {
            if (string.IsNullOrEmpty(keyColumnName))
                throw new ArgumentNullException("KeyColumnName");
            if (string.IsNullOrEmpty(keyFieldValue))
                throw new ArgumentNullException("KeyFieldValue");

            CheckObjectState();

            Tracer.TraceMessage("Retrieving MCR contact started, " + keyColumnName + "=" + keyFieldValue);

            var exchangeFields = new List<ExchangeField>();
            // Requested names unknown to DataDictionaryContainer.Instance are traced and skipped,
            // so the result holds only known columns.
            foreach (var columnName in columnNames)
            {
                var requestedColumn = DataDictionaryContainer.Instance.GetColumnByName(columnName, false);
                if (ReferenceEquals(requestedColumn, null))
                    Tracer.TraceMessage("[" + columnName + "] column was not found and will be skipped for retrieving", EntryType.Failure);
                else
                    exchangeFields.Add(requestedColumn.ToExchangeField());
            }

            using (var exchangeSource = new ExchangeSource(DataDictionaryContainer.eData.DefaultExchangeUserName, DataDictionaryContainer.eData.DefaultExchangeServerName))
            {
                // The same field list is used both to load the contact and to read its properties.
                using (var mcrContact = exchangeSource.GetMCRContact(keyColumnName, keyFieldValue, exchangeFields.ToArray()))
                {
                    var resultValue = mcrContact.GetProperties(exchangeFields);
                    Tracer.TraceMessage("Retrieving MCR contact completed, " + keyColumnName + "=" + keyFieldValue);
                    return resultValue;
                }
            }
        }
        #endregion
        #region GetMcrContactPicture
        /// <summary>
        /// Вернуть картинку для заданного MCR контакта
        /// </summary>
        /// <param name="keyColumnName">Column Name колонки для выбора контакта (например email1)</param>
        /// <param name="keyFieldValue">Field Value значения колонки для поиска контакта</param>
        /// <returns>Картинка контакта</returns>
        public byte[] GetMcrContactPicture(string keyColumnName, string keyFieldValue, int pictureSize)
        {
            if (string.IsNullOrEmpty(keyColumnName))
                throw new ArgumentNullException("KeyColumnName");
            if (string.IsNullOrEmpty(keyFieldValue))
                throw new ArgumentNullException("KeyFieldValue");

            CheckObjectState();

            using (var exchangeSource = new ExchangeSource(DataDictionaryContainer.eData.DefaultExchangeUserName, DataDictionaryContainer.eData.DefaultExchangeServerName))
            {
                // Only the picture columns are loaded; pictureSize is passed to GetPicture
                // unchanged.
                using (var mcrContact = exchangeSource.GetMCRContact(keyColumnName, keyFieldValue, ExchangeContact.ColumnsPicture))
                {
                    return mcrContact.GetPicture(pictureSize);
                }
            }
        }
        #endregion
        #region SetMcrContactPicture
        /// <summary>
        /// Установить картинку для заданного MCR контакта
        /// </summary>
        /// <param name="keyColumnName">Column Name колонки для выбора контакта (например email1)</param>
        /// <param name="keyFieldValue">Field Value значения колонки для поиска контакта</param>
        /// <param name="picture">Новая картинка контакта</param>
        /// <returns>Статус необходимости проверки существующего контакта на предмет перемержа</returns>
        public bool SetMcrContactPicture(string keyColumnName, string keyFieldValue, ContactPicture picture)
        {
            // Reuses the MCR update path: the picture is set in the before-hook, and the
            // hasPicture field gets the text of a bool, "True" for a non-null picture and "False"
            // for null. Both values are non-empty, so hasPicture is always written, never removed,
            // in Exchange and in the local copy.
            return SetMcrContactData(keyColumnName, keyFieldValue, new Dictionary<string, ExchangeValue> { { "hasPicture", (ExchangeValue)(picture != null).ToString() } }, "Updating MCR contact", mcrContact => mcrContact.SetPicture(picture), null);
        }
        #endregion
        #region Service
        /// <summary>
        /// Вернуть контакт удовлетворяющий заданному фильтру (ActualContact)
        /// </summary>
        /// <param name="sourceType">Тип источника контакта</param>
        /// <param name="sourceName">Имя источника контакта</param>
        /// <param name="uniqueID">Уникальный ID контакта</param>
        /// <param name="specificColumns">Специфичный набор колонок, в которых необходимо выбрать значения контакта</param>
        /// <param name="restrictions">Колонки для выборки значений и ограничивактели имени колонки, по которой производить выборку, с именем колонки, по которой фильтровать контакты</param>
        /// <returns>Закешированный контакт, удовлетворяющий заданному фильтру</returns>
        public StorageSourceContact GetActualContact(DataDictionaryItemType sourceType, string sourceName, string uniqueID, string[] specificColumns = null, IDictionary<string, string> restrictions = null)
        {
            // A source name is required to find the storage item.
            if (string.IsNullOrEmpty(sourceName))
                throw new ArgumentNullException("sourceName");

            // A contact is found by uniqueID or by restrictions, so at least one must be given; an
            // empty uniqueID with a non-null restrictions dictionary is accepted.
            if (string.IsNullOrEmpty(uniqueID) && ReferenceEquals(restrictions, null))
                throw new ArgumentNullException("uniqueID", "uniqueID or restrictions should be specified");

            StorageSourceContact resultValue = null;

            // Items that are not StorageSourceItem count as not found and give a null result.
            var storageItem = GetStorageItem(sourceType, sourceName) as StorageSourceItem;
            if (ReferenceEquals(storageItem, null))
            {
                Tracer.TraceMessage(string.Format("Storage Source item not found by [{0}] type and [{1}] name", sourceType.ToString(), sourceName), EntryType.Failure);
                return resultValue;
            }

            // A contact source provider is built from the storage item, limited to specificColumns
            // when given, and queried directly rather than through the stored contacts.
            var resultSource = storageItem.ToContactSourceProvider(specificColumns: specificColumns);
            var resultContact = resultSource.GetContactByUID(uniqueID, restrictions);
            Tracer.TraceMessage("Contact direct access: ({0}{1}), got {2}", uniqueID, restrictions, resultContact);

            if (!ReferenceEquals(resultContact, null))
            {
                // The provider's contact is converted into storage form by matching the provider's
                // columns to the item's columns.
                resultValue = resultContact.ToStorageSourceContact(storageItem.Columns, resultSource.Columns);

                // The fetched contact is then added to the storage item as a new contact, each
                // field carrying its index and the item's column name at that index.
                // AddStorageContact throws for a sourceType without an ACS flag.
                AddStorageContact(sourceType, sourceName, resultValue.Fields.Select(f => new UpdatedContactField(f.Index, storageItem.Columns[f.Index].Name, f.Value)).ToList());
            }

            return resultValue;
        }
        /// <summary>
        /// Вернуть все контакты для заданного типа и имени источника
        /// </summary>
        /// <param name="sourceType">Тип источника контакта</param>
        /// <param name="sourceName">Имя источника контакта</param>
        /// <param name="specificColumns">Специфичный набор колонок, в которых необходимо выбрать значения контакта</param>
        /// <returns>Закешированные контакты, удовлетворяющие заданному фильтру</returns>
        public StorageSourceContact[] GetActualContacts(DataDictionaryItemType sourceType, string sourceName, string[] specificColumns = null)
        {
            // A source name is required to find the storage item.
            if (string.IsNullOrEmpty(sourceName))
                throw new ArgumentNullException("SourceName");

            var resultValue = new List<StorageSourceContact>();

            // A missing item gives an empty array, not null.
            var storageItem = GetStorageItem(sourceType, sourceName) as StorageSourceItem;
            if (ReferenceEquals(storageItem, null))
            {
                Tracer.TraceMessage("Storage Source item not found by [" + sourceType.ToString() + "] type and [" + sourceName + "] name", EntryType.Failure);
                return resultValue.ToArray();
            }

            var resultSource = storageItem.ToContactSourceProvider(specificColumns: specificColumns);
            // All contacts come from the provider and are converted with the same column matching
            // as GetActualContact; nothing is written back here.
            resultValue.AddRange(resultSource.Contacts.ToStorageSourceContacts(storageItem.Columns, resultSource.Columns));

            return resultValue.ToArray();
        }
        /// <summary>
        /// Вернуть количество всех контактов заданного типа и имени источника
        /// </summary>
        /// <param name="sourceType">Тип источника контакта</param>
        /// <param name="sourceName">Имя источника контакта</param>
        /// <returns>Количество найденных контактов</returns>
        public int GetActualContactsCount(DataDictionaryItemType sourceType, string sourceName)
        {
            if (string.IsNullOrEmpty(sourceName))
                throw new ArgumentNullException("SourceName");

            var storageItem = GetStorageItem(sourceType, sourceName) as StorageSourceItem;
            if (ReferenceEquals(storageItem, null))
            {
                Tracer.TraceMessage("Storage Source item not found by [" + sourceType.ToString() + "] type and [" + sourceName + "] name", EntryType.Failure);
                // -1 marks a missing item so it can be told apart from an item with zero contacts.
                return -1;
            }

            // The count comes from the provider, not from the stored contacts.
            var resultSource = storageItem.ToContactSourceProvider();
            return resultSource.ContactsCount;
        }
        /// <summary>
        /// Вернуть объединения контактов
        /// </summary>
        /// <param name="withoutContacts">Не запрашивать контакты</param>
        /// <returns>Объединения контактов или пустой объект</returns>
        public StorageMergedContacts GetMergedContactsItem(bool withoutContacts = false)
        {
            // The merged contacts item is looked up by its configured name; GetStorageItem throws
            // if that name is empty.
            var item = GetStorageItem(DataDictionaryItemType.Mrg, DataDictionaryContainer.eData.MergedContactsDataDictionaryName, withoutContacts) as StorageMergedContacts;

            // When no item exists, a new empty one is returned, so callers never receive null; the
            // empty item is not stored.
            if (ReferenceEquals(item, null))
                return new StorageMergedContacts(new StorageColumnCollection(), new StorageMergedContactCollection());
            else
                return item;
        }
        /// <summary>
        /// Вернуть колонки объедененных контактов
        /// </summary>
        /// <returns>Колонки объедененных контактов</returns>
        public StorageColumnCollection GetMergedContactsColumns()
        {
            // Loads the merged contacts item with its contacts, even though only the columns are
            // returned.
            return GetMergedContactsItem(false).Columns;
        }
        /// <summary>
        /// Вернуть объедененные контакты
        /// </summary>
        /// <returns>Объедененные контакты</returns>
        public StorageMergedContactCollection GetMergedContactsContacts()
        {
            // Returns the contacts of a freshly selected item, or an empty collection when no
            // merged contacts item exists.
            return GetMergedContactsItem(false).Contacts;
        }
        #endregion
        #endregion
    }
}
