namespace welvitec.ECOPlatform.DataDictionary
{
    /// <summary>
    /// A locked collection that JsonToStorageConverter fills item by item through Add.
    /// </summary>
    public abstract class JsonDeserializableCollection<T> : DataDictionaryBaseLock
    {
        protected abstract void AddToCollection(T item);

        internal virtual void Add(T item)
        {
            AddToCollection(item);
        }
    }
}
