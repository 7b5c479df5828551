/*
 * Maps an SQL Server database to LINQ to SQL. SqlDataContext exposes one Table<T> per entity type,
 * and CaseMember, CaseType, SyncAnchor and CommittedChange are change-tracked entity classes whose
 * attributes give the table names, column types and keys. Each property setter raises
 * PropertyChanging before and PropertyChanged after a value actually changes, which is how the
 * context learns which rows to update on SubmitChanges. Each foreign-key pair (a scalar id plus an
 * EntityRef) is kept consistent: the reference setter copies the parent's key and updates the
 * parent's collection, and the id setter refuses changes once the reference is set. Each entity
 * sets up its EntityRef or EntitySet fields in Initialize, both on construction and before
 * data-contract deserialization.
 */
#pragma warning disable 1591

namespace welvitec.Upsync
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	/// <summary>
	/// The Name gives the database name this mapping reports; each table name comes from its
	/// entity's own Table attribute.
	/// </summary>
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="Upsync")]
	public class SqlDataContext : System.Data.Linq.DataContext
	{
		
		/// <summary>
		/// Built once and shared by every instance made through the first three constructors, so
		/// attribute metadata for the entity types is read once per process rather than once per
		/// context. The last two constructors use the mapping source the caller passes instead.
		/// </summary>
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
		/// <summary>
		/// Uses a fixed connection string with Windows integrated security and pooling turned off,
		/// so physical connections are not reused between contexts. Use the string or IDbConnection
		/// overloads to connect anywhere else.
		/// </summary>
		public SqlDataContext() : 
				base("Data Source=tcp:sqlhost.example;Initial Catalog=Upsync;Integrated Security=True;Pooling=False", mappingSource)
		{
		}
		
		public SqlDataContext(string connection) : 
				base(connection, mappingSource)
		{
		}
		
		public SqlDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
		}
		
		public SqlDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		public SqlDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		/// <summary>
		/// Each table property calls GetTable on every access. Queries over the table only run when
		/// enumerated, and inserts or deletes on it wait until SubmitChanges.
		/// </summary>
		public System.Data.Linq.Table<CaseMember> CaseMembers
		{
			get
			{
				return this.GetTable<CaseMember>();
			}
		}
		
		public System.Data.Linq.Table<CaseType> CaseTypes
		{
			get
			{
				return this.GetTable<CaseType>();
			}
		}
		
		public System.Data.Linq.Table<SyncAnchor> SyncAnchors
		{
			get
			{
				return this.GetTable<SyncAnchor>();
			}
		}
		
		public System.Data.Linq.Table<CommittedChange> CommittedChanges
		{
			get
			{
				return this.GetTable<CommittedChange>();
			}
		}
		
		public System.Data.Linq.Table<Case> Cases
		{
			get
			{
				return this.GetTable<Case>();
			}
		}
		
		public System.Data.Linq.Table<User> Users
		{
			get
			{
				return this.GetTable<User>();
			}
		}
		
		public System.Data.Linq.Table<ExchangeContact> ExchangeContacts
		{
			get
			{
				return this.GetTable<ExchangeContact>();
			}
		}
		
		public System.Data.Linq.Table<MappedField> MappedFields
		{
			get
			{
				return this.GetTable<MappedField>();
			}
		}
		
		public System.Data.Linq.Table<Configuration> Configurations
		{
			get
			{
				return this.GetTable<Configuration>();
			}
		}
		
		public System.Data.Linq.Table<Alert> Alerts
		{
			get
			{
				return this.GetTable<Alert>();
			}
		}
		
		public System.Data.Linq.Table<UpsertError> UpsertErrors
		{
			get
			{
				return this.GetTable<UpsertError>();
			}
		}
	}

	/// <summary>
	/// Link row between a case and an exchange contact. Its primary key is the pair (CaseId,
	/// ChangeId), and each half is also a foreign key: CaseId to Case.CaseId and ChangeId to
	/// ExchangeContact.ChangeId.
	/// </summary>
	[global::System.Runtime.Serialization.DataContractAttribute()]
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.CaseMembers")]
	public class CaseMember : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared instance with an empty property name, passed for every PropertyChanging
		/// notification. The changing event only signals that something on this object is about to
		/// change, so no per-property args are allocated.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _CaseId;
		
		private int _ChangeId;
		
		private EntityRef<Case> _Case;
		
		private EntityRef<ExchangeContact> _ExchangeContact;

		public CaseMember()
		{
            Initialize();
		}

		[global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CaseId", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int CaseId
		{
			get
			{
				return this._CaseId;
			}
			// Once the Case reference has been loaded or assigned, the id can only change through
			// the Case property. Setting it directly throws
			// ForeignKeyReferenceAlreadyHasValueException, so the id and the referenced object
			// cannot disagree.
			set
			{
				// Assigning the current value returns without raising events, so the row is not
				// marked as modified.
				if ((this._CaseId != value))
				{
					if ((this._Case.HasLoadedOrAssignedValue))
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					// Changing is raised before the field is written so listeners see the object
					// while it still holds its old value.
					this.SendPropertyChanging();
					this._CaseId = value;
					this.SendPropertyChanged("CaseId");
				}
			}
		}
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ChangeId", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int ChangeId
		{
			get
			{
				return this._ChangeId;
			}
			set
			{
				// Same rule as CaseId, guarded by the ExchangeContact reference instead.
				if ((this._ChangeId != value))
				{
					if ((this._ExchangeContact.HasLoadedOrAssignedValue))
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ChangeId = value;
					this.SendPropertyChanged("ChangeId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Case_CaseMember", Storage="_Case", ThisKey="CaseId", OtherKey="CaseId", IsForeignKey=true)]
		public Case Case
		{
			get
			{
				return this._Case.Entity;
			}
			set
			{
				Case previousValue = this._Case.Entity;
				// The setter also runs when the reference has never been loaded or assigned, so
				// assigning null to an untouched reference still marks it as assigned.
				if (((previousValue != value) 
							|| (this._Case.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before the Remove call. If removal from the old
						// parent's collection assigns this property back to null, the setter then
						// sees no change and does not recurse.
						this._Case.Entity = null;
						previousValue.CaseMembers.Remove(this);
					}
					this._Case.Entity = value;
					if ((value != null))
					{
						// Here this property already points at the new parent before the Add call,
						// so an assignment back from the collection is likewise a no-op. The key
						// is then copied directly, bypassing the CaseId setter's guard. For
						// example, assigning a Case whose CaseId is 7 sets _CaseId to 7.
						value.CaseMembers.Add(this);
						this._CaseId = value.CaseId;
					}
					else
					{
						// With no parent the key falls back to 0, and the row would be saved with
						// that value.
						this._CaseId = default(int);
					}
					this.SendPropertyChanged("Case");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ExchangeContact_CaseMember", Storage="_ExchangeContact", ThisKey="ChangeId", OtherKey="ChangeId", IsForeignKey=true)]
		public ExchangeContact ExchangeContact
		{
			get
			{
				return this._ExchangeContact.Entity;
			}
			// Same pattern as Case. ChangeId is copied from the contact, and the old and new
			// contacts' CaseMembers collections are updated.
			set
			{
				ExchangeContact previousValue = this._ExchangeContact.Entity;
				if (((previousValue != value) 
							|| (this._ExchangeContact.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._ExchangeContact.Entity = null;
						previousValue.CaseMembers.Remove(this);
					}
					this._ExchangeContact.Entity = value;
					if ((value != null))
					{
						value.CaseMembers.Add(this);
						this._ChangeId = value.ChangeId;
					}
					else
					{
						this._ChangeId = default(int);
					}
					this.SendPropertyChanged("ExchangeContact");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Called by setters before a change; it does nothing when no one has subscribed.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Unlike Changing, each call allocates new args carrying the property's name.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

        /// <summary>
        /// Resets both references to the unloaded state. It is called from the constructor and from
        /// OnDeserializing, because data-contract deserialization does not run constructors.
        /// </summary>
        private void Initialize()
        {
            this._Case = default(EntityRef<Case>);
            this._ExchangeContact = default(EntityRef<ExchangeContact>);
        }

        /// <summary>
        /// Runs before the serializer fills any data members.
        /// </summary>
        [global::System.Runtime.Serialization.OnDeserializingAttribute]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        public void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
        {
            Initialize();
        }
	}
	
	/// <summary>
	/// Lookup of case kinds. Each row has a database-generated id and a required description of up
	/// to 50 characters, and lists, through Cases, the Case rows whose CaseTypeId matches.
	/// </summary>
	[global::System.Runtime.Serialization.DataContractAttribute()]
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.CaseTypes")]
	public class CaseType : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _CaseTypeId;
		
		private string _Description;
		
		private EntitySet<Case> _Cases;

		public CaseType()
		{
            Initialize();
		}

		/// <summary>
		/// Identity column: the database assigns the value on insert, and AutoSync.OnInsert copies
		/// it back into this property after SubmitChanges. A new CaseType reads 0 until then.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CaseTypeId", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
		public int CaseTypeId
		{
			get
			{
				return this._CaseTypeId;
			}
			set
			{
				if ((this._CaseTypeId != value))
				{
					this.SendPropertyChanging();
					this._CaseTypeId = value;
					this.SendPropertyChanged("CaseTypeId");
				}
			}
		}
		
		/// <summary>
		/// Declared NOT NULL with CanBeNull=false, so a null description cannot be submitted.
		/// </summary>
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string Description
		{
			get
			{
				return this._Description;
			}
			set
			{
				if ((this._Description != value))
				{
					this.SendPropertyChanging();
					this._Description = value;
					this.SendPropertyChanged("Description");
				}
			}
		}
		
		/// <summary>
		/// EmitDefaultValue=false together with the getter's null return means an unloaded set is
		/// left out of the serialized output entirely.
		/// </summary>
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=3, EmitDefaultValue=false)]
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="CaseType_Case", Storage="_Cases", ThisKey="CaseTypeId", OtherKey="CaseTypeId")]
		public EntitySet<Case> Cases
		{
			get
			{
				// During serialization an unloaded set is reported as null, so the serializer does
				// not force a deferred load of every case of this type. A loaded or assigned set
				// is written normally.
				if (serializing && !this._Cases.HasLoadedOrAssignedValues)
				{
					return null;
				}
				return this._Cases;
			}
			set
			{
				// Replaces the set's contents instead of swapping the EntitySet instance, so the
				// attach and detach callbacks registered in Initialize stay in place.
				this._Cases.Assign(value);
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

        /// <summary>
        /// EntitySet callback for a Case added to Cases. It marks this type as changing, then
        /// points the case's CaseType back here so both sides of the association name each other.
        /// </summary>
        private void attach_Cases(Case entity)
        {
            this.SendPropertyChanging();
            entity.CaseType = this;
        }

        /// <summary>
        /// Callback for a Case removed from Cases; it clears that case's CaseType reference.
        /// </summary>
        private void detach_Cases(Case entity)
        {
            this.SendPropertyChanging();
            entity.CaseType = null;
        }
        /// <summary>
        /// EntitySet is a class, so without this call _Cases would be null after deserialization,
        /// and both the Cases getter and setter would throw.
        /// </summary>
        private void Initialize()
        {
            this._Cases = new EntitySet<Case>(new Action<Case>(this.attach_Cases), new Action<Case>(this.detach_Cases));
        }

        /// <summary>
        /// True only between OnSerializing and OnSerialized; it is read by the Cases getter.
        /// </summary>
        private bool serializing;

        [global::System.Runtime.Serialization.OnDeserializingAttribute]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        public void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
        {
            Initialize();
        }

        [global::System.Runtime.Serialization.OnSerializingAttribute]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        public void OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            // Set before any member is written, so the Cases getter knows a serializer is calling
            // it.
            this.serializing = true;
        }

        [global::System.Runtime.Serialization.OnSerializedAttribute]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        public void OnSerialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Cleared afterwards so normal reads of Cases return the set again, even when
            // unloaded.
            serializing = false;
        }
	}
	
	/// <summary>
	/// Stores sync state as text, one row per folder and user. The primary key is (FolderId,
	/// UserId), and UserId is also a foreign key to User.UserId.
	/// </summary>
	[global::System.Runtime.Serialization.DataContractAttribute()]
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.SyncAnchors")]
	public class SyncAnchor : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _FolderId;
		
		private int _UserId;
		
		private string _SyncData;
		
		private EntityRef<User> _User;

		public SyncAnchor()
		{
            Initialize();
		}

		/// <summary>
		/// Part of the key: a non-null string of at most 50 characters.
		/// </summary>
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FolderId", DbType="VarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string FolderId
		{
			get
			{
				return this._FolderId;
			}
			set
			{
				if ((this._FolderId != value))
				{
					this.SendPropertyChanging();
					this._FolderId = value;
					this.SendPropertyChanged("FolderId");
				}
			}
		}
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserId", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int UserId
		{
			get
			{
				return this._UserId;
			}
			// Once the User reference has been loaded or assigned, UserId can only change through
			// the User property; setting it directly throws.
			set
			{
				if ((this._UserId != value))
				{
					if ((this._User.HasLoadedOrAssignedValue))
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._UserId = value;
					this.SendPropertyChanged("UserId");
				}
			}
		}
		
		/// <summary>
		/// Nullable VarChar(MAX) and not part of the key, so a row can exist with no sync data yet.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SyncData", DbType="VarChar(MAX)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
		public string SyncData
		{
			get
			{
				return this._SyncData;
			}
			set
			{
				if ((this._SyncData != value))
				{
					this.SendPropertyChanging();
					this._SyncData = value;
					this.SendPropertyChanged("SyncData");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="User_SyncAnchor", Storage="_User", ThisKey="UserId", OtherKey="UserId", IsForeignKey=true)]
		public User User
		{
			get
			{
				return this._User.Entity;
			}
			set
			{
				User previousValue = this._User.Entity;
				// Same pattern as CaseMember.Case: the old and new users' SyncAnchors collections
				// are updated, and UserId is copied from the new user, or reset to 0 when it is
				// null.
				if (((previousValue != value) 
							|| (this._User.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._User.Entity = null;
						previousValue.SyncAnchors.Remove(this);
					}
					this._User.Entity = value;
					if ((value != null))
					{
						value.SyncAnchors.Add(this);
						this._UserId = value.UserId;
					}
					else
					{
						this._UserId = default(int);
					}
					this.SendPropertyChanged("User");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

        /// <summary>
        /// Resets the reference to unloaded; it runs on construction and before deserialization.
        /// </summary>
        private void Initialize()
        {
            this._User = default(EntityRef<User>);
        }

        [global::System.Runtime.Serialization.OnDeserializingAttribute]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        public void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
        {
            Initialize();
        }
	}
	
	/// <summary>
	/// Records one committed value change. Each row holds a target id, source and target column
	/// names, the value before and after, and a commit time, and is tied to an exchange contact
	/// through ChangeId.
	/// </summary>
	[global::System.Runtime.Serialization.DataContractAttribute()]
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.CommittedChanges")]
	public class CommittedChange : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _CommittedId;
		
		/// <summary>
		/// Unlike in CaseMember, ChangeId is not part of the key here, so many committed rows can
		/// share one contact.
		/// </summary>
		private int _ChangeId;
		
		private string _TargetId;
		
		private string _SourceColumnName;
		
		private string _TargetColumnName;
		
		private string _OriginalValue;
		
		private string _NewValue;
		
		/// <summary>
		/// Defaults to DateTime.MinValue, which lies below the 1753 lower bound of SQL Server's
		/// datetime type, so CommitDate must be set before the row is inserted.
		/// </summary>
		private System.DateTime _CommitDate;
		
		private EntityRef<ExchangeContact> _ExchangeContact;

		public CommittedChange()
		{
            Initialize();
		}

		/// <summary>
		/// Identity key assigned by the database on insert and copied back after SubmitChanges; new
		/// objects read 0 until then.
		/// </summary>
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CommittedId", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int CommittedId
		{
			get
			{
				return this._CommittedId;
			}
			set
			{
				if ((this._CommittedId != value))
				{
					this.SendPropertyChanging();
					this._CommittedId = value;
					this.SendPropertyChanged("CommittedId");
				}
			}
		}
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ChangeId", DbType="Int NOT NULL")]
		public int ChangeId
		{
			get
			{
				return this._ChangeId;
			}
			set
			{
				// Once the ExchangeContact reference has been loaded or assigned, ChangeId can
				// only change through that property; setting it directly throws.
				if ((this._ChangeId != value))
				{
					if ((this._ExchangeContact.HasLoadedOrAssignedValue))
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ChangeId = value;
					this.SendPropertyChanged("ChangeId");
				}
			}
		}
		
		/// <summary>
		/// A non-null string of at most 200 characters; not a foreign key in this mapping.
		/// </summary>
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TargetId", DbType="VarChar(200) NOT NULL", CanBeNull=false)]
		public string TargetId
		{
			get
			{
				return this._TargetId;
			}
			set
			{
				if ((this._TargetId != value))
				{
					this.SendPropertyChanging();
					this._TargetId = value;
					this.SendPropertyChanged("TargetId");
				}
			}
		}
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=4)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SourceColumnName", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
		public string SourceColumnName
		{
			get
			{
				return this._SourceColumnName;
			}
			set
			{
				if ((this._SourceColumnName != value))
				{
					this.SendPropertyChanging();
					this._SourceColumnName = value;
					this.SendPropertyChanged("SourceColumnName");
				}
			}
		}
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=5)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TargetColumnName", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
		public string TargetColumnName
		{
			get
			{
				return this._TargetColumnName;
			}
			set
			{
				if ((this._TargetColumnName != value))
				{
					this.SendPropertyChanging();
					this._TargetColumnName = value;
					this.SendPropertyChanged("TargetColumnName");
				}
			}
		}
		
		/// <summary>
		/// OriginalValue and NewValue are nullable NVarChar(MAX), so each holds Unicode text of any
		/// length, or null.
		/// </summary>
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=6)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OriginalValue", DbType="NVarChar(MAX)")]
		public string OriginalValue
		{
			get
			{
				return this._OriginalValue;
			}
			set
			{
				if ((this._OriginalValue != value))
				{
					this.SendPropertyChanging();
					this._OriginalValue = value;
					this.SendPropertyChanged("OriginalValue");
				}
			}
		}
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=7)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NewValue", DbType="NVarChar(MAX)")]
		public string NewValue
		{
			get
			{
				return this._NewValue;
			}
			set
			{
				if ((this._NewValue != value))
				{
					this.SendPropertyChanging();
					this._NewValue = value;
					this.SendPropertyChanged("NewValue");
				}
			}
		}
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=8)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CommitDate", DbType="DateTime NOT NULL")]
		public System.DateTime CommitDate
		{
			get
			{
				return this._CommitDate;
			}
			set
			{
				if ((this._CommitDate != value))
				{
					this.SendPropertyChanging();
					this._CommitDate = value;
					this.SendPropertyChanged("CommitDate");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ExchangeContact_CommittedChange", Storage="_ExchangeContact", ThisKey="ChangeId", OtherKey="ChangeId", IsForeignKey=true)]
		public ExchangeContact ExchangeContact
		{
			get
			{
				return this._ExchangeContact.Entity;
			}
			set
			{
				ExchangeContact previousValue = this._ExchangeContact.Entity;
				// Same pattern as CaseMember.ExchangeContact, but it updates the contacts'
				// CommittedChanges collections. Assigning a contact whose ChangeId is 12 sets
				// _ChangeId to 12.
				if (((previousValue != value) 
							|| (this._ExchangeContact.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._ExchangeContact.Entity = null;
						previousValue.CommittedChanges.Remove(this);
					}
					this._ExchangeContact.Entity = value;
					if ((value != null))
					{
						value.CommittedChanges.Add(this);
						this._ChangeId = value.ChangeId;
					}
					else
					{
						this._ChangeId = default(int);
					}
					this.SendPropertyChanged("ExchangeContact");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

        /// <summary>
        /// Resets the reference to unloaded; it runs on construction and before deserialization.
        /// </summary>
        private void Initialize()
        {
            this._ExchangeContact = default(EntityRef<ExchangeContact>);
        }
        /// <summary>
        /// Data-contract deserialization skips the constructor, so Initialize is called here
        /// instead.
        /// </summary>
        [global::System.Runtime.Serialization.OnDeserializingAttribute]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        public void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
        {
            Initialize();
        }
	}
}
#pragma warning restore 1591
