namespace welvitec.ECOPlatform.DataDictionary.Database
{
    using System;
    using System.Data.EntityClient;
    using System.Data.Objects;
    using System.Data.Objects.DataClasses;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;

    /// <summary>
    /// There are no comments for DataModel.DataContext in the schema.
    /// </summary>
    [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2101: MethodMustNotUseTooManyParameters",
        Justification = "May be some long names")]
    public class DataContext : ObjectContext
    {
        #region Constructors

        /// <summary>
        /// Initializes a new DataContext object using the connection string found in the 'DataContext' section of the application configuration file.
        /// </summary>
        public DataContext() :
            base("name=DataContext", "DataContext")
        {
            // Every constructor turns on lazy loading, so related entities load on first access. A
            // new constructor needs the same line.
            ContextOptions.LazyLoadingEnabled = true;
        }
        
        /// <summary>
        /// Initialize a new DataContext object.
        /// </summary>
        public DataContext(string connectionString)
            : base(connectionString, "DataContext")
        {
            // "DataContext" is the default container name. Entity set names such as
            // "tOutlookFieldDDCs" are resolved against it.
            ContextOptions.LazyLoadingEnabled = true;
        }
        
        /// <summary>
        /// Initialize a new DataContext object.
        /// </summary>
        public DataContext(EntityConnection connection)
            : base(connection, "DataContext")
        {
            // Same lazy-loading setting as the other constructors, on a connection supplied by the
            // caller.
            ContextOptions.LazyLoadingEnabled = true;
        }

        #endregion

        #region ObjectSet Properties

        /// <summary>
        /// There are no comments for tOutlookFieldDDCs in the schema.
        /// </summary>
        public ObjectSet<tOutlookFieldDDC> tOutlookFieldDDCs
        {
            get
            {
                // Created on first access and reused for the life of the context. The name must
                // match the entity set in the model.
                if ((_tOutlookFieldDDCs == null))
                {
                    _tOutlookFieldDDCs = base.CreateObjectSet<tOutlookFieldDDC>("tOutlookFieldDDCs");
                }
                return _tOutlookFieldDDCs;
            }
        }
        private ObjectSet<tOutlookFieldDDC> _tOutlookFieldDDCs;

        #endregion

        #region AddTo Methods
    
        /// <summary>
        /// Deprecated Method for adding a new object to the tOutlookFieldDDCs EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddTotOutlookFieldDDCs(tOutlookFieldDDC tOutlookFieldDDC)
        {
            // Adds the entity to the context as Added, and SaveChanges inserts it. This does the
            // same as calling AddObject on the ObjectSet.
            base.AddObject("tOutlookFieldDDCs", tOutlookFieldDDC);
        }

        #endregion

    }

    /// <summary>
    /// There are no comments for DataModel.tOutlookFieldDDC in the schema.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="DataModel", Name="tOutlookFieldDDC")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class tOutlookFieldDDC : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new tOutlookFieldDDC object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="fieldName">Initial value of the FieldName property.</param>
        /// <param name="exchangeType">Initial value of the ExchangeType property.</param>
        /// <param name="exchangeValueType">Initial value of the ExchangeValueType property.</param>
        public static tOutlookFieldDDC CreatetOutlookFieldDDC(long id, global::System.String fieldName, int exchangeType, int exchangeValueType)
        {
            // Sets only the non-nullable properties. ExchangeId, ExchangePropID, ExchangePropGUID,
            // ActiveDirectoryAttr, OleAttr and MapiName stay null.
            tOutlookFieldDDC tOutlookFieldDDC = new tOutlookFieldDDC();
            tOutlookFieldDDC.id = id;
            tOutlookFieldDDC.FieldName = fieldName;
            tOutlookFieldDDC.ExchangeType = exchangeType;
            tOutlookFieldDDC.ExchangeValueType = exchangeValueType;
            return tOutlookFieldDDC;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// There are no comments for id in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public long id
        {
            get
            {
                return _id;
            }
            set
            {
                // Only the key setter skips unchanged values. Entity Framework rejects changing
                // the key of a tracked entity, so assigning the same id must not report a change.
                if (_id != value)
                {
                    this.ReportPropertyChanging("id");
                    _id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("id");
                }
            }
        }
        private long _id;
    
        /// <summary>
        /// There are no comments for FieldName in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string FieldName
        {
            get
            {
                return _FieldName;
            }
            set
            {
                // The Changing event must come before the assignment and the Changed event after
                // it, because change tracking captures the original value in between.
                this.ReportPropertyChanging("FieldName");
                // Passing false marks the value as non-nullable, so a null FieldName throws
                // ConstraintException. This matches IsNullable=false on the column.
                _FieldName = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("FieldName");
            }
        }
        private string _FieldName;
    
        /// <summary>
        /// There are no comments for ExchangeType in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int ExchangeType
        {
            get
            {
                return _ExchangeType;
            }
            set
            {
                this.ReportPropertyChanging("ExchangeType");
                _ExchangeType = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ExchangeType");
            }
        }
        private int _ExchangeType;
    
        /// <summary>
        /// There are no comments for ExchangeId in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<long> ExchangeId
        {
            get
            {
                return _ExchangeId;
            }
            set
            {
                this.ReportPropertyChanging("ExchangeId");
                // A null value is stored as a database NULL.
                _ExchangeId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ExchangeId");
            }
        }
        private Nullable<long> _ExchangeId;
    
        /// <summary>
        /// There are no comments for ExchangePropID in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string ExchangePropID
        {
            get
            {
                return _ExchangePropID;
            }
            set
            {
                this.ReportPropertyChanging("ExchangePropID");
                // Passing true allows null for this nullable column. The same rule applies to the
                // other optional string properties.
                _ExchangePropID = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("ExchangePropID");
            }
        }
        private string _ExchangePropID;
    
        /// <summary>
        /// There are no comments for ExchangePropGUID in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string ExchangePropGUID
        {
            get
            {
                return _ExchangePropGUID;
            }
            set
            {
                this.ReportPropertyChanging("ExchangePropGUID");
                _ExchangePropGUID = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("ExchangePropGUID");
            }
        }
        private string _ExchangePropGUID;
    
        /// <summary>
        /// There are no comments for ExchangeValueType in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int ExchangeValueType
        {
            get
            {
                return _ExchangeValueType;
            }
            set
            {
                this.ReportPropertyChanging("ExchangeValueType");
                _ExchangeValueType = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ExchangeValueType");
            }
        }
        private int _ExchangeValueType;
    
        /// <summary>
        /// There are no comments for ActiveDirectoryAttr in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string ActiveDirectoryAttr
        {
            get
            {
                return _ActiveDirectoryAttr;
            }
            set
            {
                this.ReportPropertyChanging("ActiveDirectoryAttr");
                _ActiveDirectoryAttr = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("ActiveDirectoryAttr");
            }
        }
        private string _ActiveDirectoryAttr;
    
        /// <summary>
        /// There are no comments for OleAttr in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string OleAttr
        {
            get
            {
                return _OleAttr;
            }
            set
            {
                this.ReportPropertyChanging("OleAttr");
                _OleAttr = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("OleAttr");
            }
        }
        private string _OleAttr;
    
        /// <summary>
        /// There are no comments for MapiName in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string MapiName
        {
            get
            {
                return _MapiName;
            }
            set
            {
                this.ReportPropertyChanging("MapiName");
                _MapiName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("MapiName");
            }
        }
        private string _MapiName;

        #endregion

    }
}
