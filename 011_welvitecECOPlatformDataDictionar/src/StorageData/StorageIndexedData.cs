using System;
using Newtonsoft.Json;
using welvitec.Core;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
    /// <summary>
    /// A JSON-serializeable Indexed Data
    /// </summary>
    public abstract class  StorageIndexedData : Disposable, ICloneable
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageIndexedData"/> class
        /// </summary>
        /// <param name="index">An <see cref="Int64"/> index</param>
        /// <param name="data">A <see cref="String"/> data</param>
        internal StorageIndexedData(Int64 index, String data) : base()
        {
            // Data is not serialized here; each subclass decides how its payload is written to
            // JSON.
            this.Index = index;
            this.Data = data;
        }

        #endregion Constructors
        #region Properties
        
        /// <summary>
        /// The index of this data item
        /// </summary>
        [JsonProperty]
        public Int64 Index { get; private set; }

        /// <summary>
        /// Gets the data of this item
        /// </summary>
        [JsonIgnore]
        protected String Data { get; set; }

        #endregion Properties
        #region Public methods

        /// <summary>
        /// A human-readable description of this indexed data
        /// </summary>
        /// <returns>The index in brackets followed by the data</returns>
        public override String ToString() 
        { 
            // Example: index 5 with data "abc" gives "[5] = abc".
            return ("[" + Index.ToString() + "] = " + Data); 
        }

        #endregion Public methods
        #region ICloneable implementation

        /// <summary>
        /// Creates a new object that is a copy of the current instance
        /// </summary>
        /// <returns>A clone of the current instance</returns>
        object ICloneable.Clone()
        {
            // Subclasses supply the copy, which keeps the concrete type.
            return CloneInstance();
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance
        /// </summary>
        /// <returns>A clone of the current instance</returns>
        protected abstract StorageIndexedData CloneInstance();

        #endregion ICloneable implementation
    }
}
