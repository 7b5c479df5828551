/*
 * A string collection that can be built by Json.NET and copied. Clone makes a new collection from
 * the current items, and the ICloneable form returns that same copy typed as object.
 */
namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public sealed class StorageStringCollection: DataDictionaryBaseCollection<string>, ICloneable
	{
		#region Constructors
		[JsonConstructor]
		internal StorageStringCollection()
			: base() { }

		internal StorageStringCollection(IEnumerable<string> collection)
			: base(collection) { }
		#endregion

		#region ICloneable Members
		object ICloneable.Clone()
		{
			return Clone();
		}
		#endregion

		#region Public Members
		public StorageStringCollection Clone()
		{
			return new StorageStringCollection(this);
		}
		#endregion
	}
}
