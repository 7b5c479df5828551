using System;

namespace welvitec.ECOPlatform.DataDictionary
{
    /// <summary>
    /// Marks the elements that data dictionary collections hold and sort.
    /// </summary>
    public interface IDataDictionaryComparable<T> : IComparable, IComparable<T>
    {
    }
}
