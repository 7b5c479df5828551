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
	using System.Diagnostics.CodeAnalysis;
	using System.Data.SqlClient;
	using System.Xml.Schema;
	using System.Runtime.Serialization;
	using System.ServiceModel;


	[global::System.Runtime.Serialization.DataContractAttribute()]
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Cases")]
	public partial class Case : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One instance is shared by every PropertyChanging raise on every Case. Its empty property
		/// name tells listeners that the entity as a whole is about to change, not one named
		/// property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// Database identity key. AutoSync.OnInsert copies the generated value back after insert,
		/// so a new Case reads 0 until it is inserted.
		/// </summary>
		private int _CaseId;
		
		/// <summary>
		/// Foreign key value. The CaseType setter also writes this field directly, bypassing the
		/// CaseTypeId setter and its guard.
		/// </summary>
		private int _CaseTypeId;
		
		private bool _Resolved;
		
		private System.Nullable<System.DateTime> _ResolvedDate;
		
		private string _ResolvedBy;
		
		private string _CaseComments;
		
		/// <summary>
		/// Created in Initialize with attach and detach callbacks, so every member added or removed
		/// gets its Case back reference set or cleared.
		/// </summary>
		private EntitySet<CaseMember> _CaseMembers;
		
		/// <summary>
		/// The default EntityRef reports no loaded or assigned value. The CaseTypeId setter and the
		/// CaseType setter both test that state.
		/// </summary>
		private EntityRef<CaseType> _CaseType;

		/// <summary>
		/// True only between OnSerializing and OnSerialized for this instance. Only the CaseMembers
		/// getter reads it.
		/// </summary>
		private bool serializing;

    #region Extensibility Method Definitions
    /// <summary>
    /// Calls to any hook that no other part of the class implements are removed by the language, so
    /// these cost nothing unless implemented.
    /// </summary>
    partial void OnCreated();
    partial void OnCaseIdChanging(int value);
    partial void OnCaseIdChanged();
    partial void OnCaseTypeIdChanging(int value);
    partial void OnCaseTypeIdChanged();
    partial void OnResolvedChanging(bool value);
    partial void OnResolvedChanged();
    partial void OnResolvedDateChanging(System.Nullable<System.DateTime> value);
    partial void OnResolvedDateChanged();
    partial void OnResolvedByChanging(string value);
    partial void OnResolvedByChanged();
    partial void OnCaseCommentsChanging(string value);
    partial void OnCaseCommentsChanged();
    partial void OnCaseTypeChanging(CaseType value);
    partial void OnCaseTypeChanged();
    #endregion

		/// <summary>
		/// Both construction and deserialization go through Initialize, so the collection and
		/// reference are set up the same way in either case.
		/// </summary>
		public Case()
		{
			this.Initialize();
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CaseId", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
		public int CaseId
		{
			get
			{
				return this._CaseId;
			}
			set
			{
				// Equal values return early, so re-assigning the current id raises no events and
				// does not mark the entity as changed.
				if ((this._CaseId != value))
				{
					this.OnCaseIdChanging(value);
					// PropertyChanging must fire before the field is written, because the LINQ to
					// SQL change tracker uses it to take the original values.
					this.SendPropertyChanging();
					this._CaseId = value;
					this.SendPropertyChanged("CaseId");
					this.OnCaseIdChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CaseTypeId", DbType="Int NOT NULL")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
		public int CaseTypeId
		{
			get
			{
				return this._CaseTypeId;
			}
			set
			{
				// Writing the same id is a no-op even when the reference is loaded, because the
				// guard below is only reached for a different value.
				if ((this._CaseTypeId != value))
				{
					// Once CaseType has been loaded or assigned, changing the raw key throws, so
					// the key and the reference cannot disagree. For example, after reading
					// CaseType, setting CaseTypeId to 5 throws; setting CaseType to a type whose
					// CaseTypeId is 5 instead sets the key to 5.
					if (this._CaseType.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnCaseTypeIdChanging(value);
					this.SendPropertyChanging();
					this._CaseTypeId = value;
					this.SendPropertyChanged("CaseTypeId");
					this.OnCaseTypeIdChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Resolved", DbType="Bit NOT NULL")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
		public bool Resolved
		{
			get
			{
				return this._Resolved;
			}
			set
			{
				if ((this._Resolved != value))
				{
					this.OnResolvedChanging(value);
					this.SendPropertyChanging();
					this._Resolved = value;
					this.SendPropertyChanged("Resolved");
					this.OnResolvedChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ResolvedDate", DbType="DateTime")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=4)]
		public System.Nullable<System.DateTime> ResolvedDate
		{
			get
			{
				return this._ResolvedDate;
			}
			set
			{
				// Nullable comparison treats null and a date as unequal and two nulls as equal.
				// Clearing a date raises events; clearing an already empty one does not.
				if ((this._ResolvedDate != value))
				{
					this.OnResolvedDateChanging(value);
					this.SendPropertyChanging();
					this._ResolvedDate = value;
					this.SendPropertyChanged("ResolvedDate");
					this.OnResolvedDateChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ResolvedBy", DbType="NVarChar(50)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=5)]
		public string ResolvedBy
		{
			get
			{
				return this._ResolvedBy;
			}
			set
			{
				// String != compares text, so assigning an equal string held in a different
				// instance raises no events.
				if ((this._ResolvedBy != value))
				{
					this.OnResolvedByChanging(value);
					this.SendPropertyChanging();
					this._ResolvedBy = value;
					this.SendPropertyChanged("ResolvedBy");
					this.OnResolvedByChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CaseComments", DbType="VarChar(MAX)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=6)]
		public string CaseComments
		{
			get
			{
				return this._CaseComments;
			}
			set
			{
				// The column is VarChar(MAX) while ResolvedBy is NVarChar(50); the setter checks
				// neither length nor characters.
				if ((this._CaseComments != value))
				{
					this.OnCaseCommentsChanging(value);
					this.SendPropertyChanging();
					this._CaseComments = value;
					this.SendPropertyChanged("CaseComments");
					this.OnCaseCommentsChanged();
				}
			}
		}
		
		/// <summary>
		/// Rows join on CaseId. The member is serialized seventh and omitted when null, because
		/// EmitDefaultValue is false.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Case_CaseMember", Storage="_CaseMembers", ThisKey="CaseId", OtherKey="CaseId")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=7, EmitDefaultValue=false)]
		public EntitySet<CaseMember> CaseMembers
		{
			get
			{
				// While serializing, a collection that was never loaded or assigned returns null.
				// It is then left out of the output rather than being loaded from the database. At
				// all other times the live set is returned.
				if (serializing && !this._CaseMembers.HasLoadedOrAssignedValues)
				{
					return null;
				}
				return this._CaseMembers;
			}
			set
			{
				// Assign replaces the set's contents with the given items. The attach and detach
				// callbacks then update each affected member's Case.
				this._CaseMembers.Assign(value);
			}
		}
		
		/// <summary>
		/// Not a DataMember, so the related CaseType never serializes; only CaseTypeId crosses the
		/// wire.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="CaseType_Case", Storage="_CaseType", ThisKey="CaseTypeId", OtherKey="CaseTypeId", IsForeignKey=true)]
		public CaseType CaseType
		{
			get
			{
				return this._CaseType.Entity;
			}
			set
			{
				CaseType previousValue = this._CaseType.Entity;
				// The second test lets the first assignment through even when the value matches
				// the current (default null) entity. This records the reference as assigned.
				if (((previousValue != value) 
							|| (this._CaseType.HasLoadedOrAssignedValue == false)))
				{
					this.OnCaseTypeChanging(value);
					this.SendPropertyChanging();
					// The case is removed from the old type's Cases collection before the new type
					// is set, so it is never listed under two types.
					if ((previousValue != null))
					{
						this._CaseType.Entity = null;
						previousValue.Cases.Remove(this);
					}
					this._CaseType.Entity = value;
					if ((value != null))
					{
						value.Cases.Add(this);
						// The key is copied from the new type, so CaseTypeId always matches the
						// assigned CaseType.
						this._CaseTypeId = value.CaseTypeId;
					}
					else
					{
						// Assigning null resets the key to 0 rather than leaving the old type's id
						// behind.
						this._CaseTypeId = default(int);
					}
					this.SendPropertyChanged("CaseType");
					this.OnCaseTypeChanged();
				}
			}
		}
		
		/// <summary>
		/// The data contract serializer does not run constructors, so this callback rebuilds the
		/// EntitySet and EntityRef before any members are read in.
		/// </summary>
		[global::System.Runtime.Serialization.OnDeserializing()]
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		public void OnDeserializing(StreamingContext context)
		{
			this.Initialize();
		}
		
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		[global::System.Runtime.Serialization.OnSerializing()]
		public void OnSerializing(StreamingContext context)
		{
			// Set before any member is read, so the CaseMembers getter can skip an unloaded set.
			serializing = true;
		}
		
		[global::System.Runtime.Serialization.OnSerialized()]
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		public void OnSerialized(StreamingContext context)
		{
			// Cleared afterwards, so normal access returns the live, lazily loading set again.
			serializing = false;
		}

	    public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// The handler is invoked only when it has subscribers, and it always receives the shared
		/// empty-name args.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Unlike the changing event, a new args object carrying the specific property name is
		/// built on each call.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// EntitySet callback for an added member. It raises this Case's changing event, then
		/// points the member's Case at this Case.
		/// </summary>
		private void attach_CaseMembers(CaseMember entity)
		{
			this.SendPropertyChanging();
			entity.Case = this;
		}
		
		/// <summary>
		/// EntitySet callback for a removed member. It clears the member's Case after raising this
		/// Case's changing event.
		/// </summary>
		private void detach_CaseMembers(CaseMember entity)
		{
			this.SendPropertyChanging();
			entity.Case = null;
		}
		
		/// <summary>
		/// OnCreated runs last, so any implementation of it sees the collection and reference
		/// already initialized.
		/// </summary>
		private void Initialize()
		{
			this._CaseMembers = new EntitySet<CaseMember>(new Action<CaseMember>(this.attach_CaseMembers), new Action<CaseMember>(this.detach_CaseMembers));
			this._CaseType = default(EntityRef<CaseType>);
			OnCreated();
		}
	}

	[global::System.Runtime.Serialization.DataContractAttribute()]
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Users")]
	public partial class User : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// The same shared empty-name changing args as in Case, here for User.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// Identity key generated on insert and copied back; it is 0 on a new User.
		/// </summary>
		private int _UserId;
		
		/// <summary>
		/// The column is NOT NULL with CanBeNull=false and a limit of 75 characters. The setter
		/// accepts null and longer strings without any check.
		/// </summary>
		private string _MailboxId;
		
		private string _TargetUserId;
		
		private string _DisplayName;
		
		private string _DN;
		
		private string _sAMAccountName;
		
		private bool _SyncFromEX;
		
		private bool _SyncToTarget;
		
		private bool _CanOverwriteTargetData;
		
		private bool _ReloadContactsEX;
		
		private System.Nullable<System.DateTime> _LastSyncEX;
		
		private string _LastSyncErrorEX;
		
		/// <summary>
		/// Rows join on UserId. Both sets are created in Initialize with callbacks that maintain
		/// each child's User.
		/// </summary>
		private EntitySet<SyncAnchor> _SyncAnchors;
		
		private EntitySet<ExchangeContact> _ExchangeContacts;

		/// <summary>
		/// True only while this User is being serialized. Both collection getters read it.
		/// </summary>
		private bool serializing;

    #region Extensibility Method Definitions
    /// <summary>
    /// Hooks without an implementation elsewhere in the class compile to nothing.
    /// </summary>
    partial void OnCreated();
    partial void OnUserIdChanging(int value);
    partial void OnUserIdChanged();
    partial void OnMailboxIdChanging(string value);
    partial void OnMailboxIdChanged();
    partial void OnTargetUserIdChanging(string value);
    partial void OnTargetUserIdChanged();
    partial void OnDisplayNameChanging(string value);
    partial void OnDisplayNameChanged();
    partial void OnDNChanging(string value);
    partial void OnDNChanged();
    partial void OnsAMAccountNameChanging(string value);
    partial void OnsAMAccountNameChanged();
    partial void OnSyncFromEXChanging(bool value);
    partial void OnSyncFromEXChanged();
    partial void OnSyncToTargetChanging(bool value);
    partial void OnSyncToTargetChanged();
    partial void OnCanOverwriteTargetDataChanging(bool value);
    partial void OnCanOverwriteTargetDataChanged();
    partial void OnReloadContactsEXChanging(bool value);
    partial void OnReloadContactsEXChanged();
    partial void OnLastSyncEXChanging(System.Nullable<System.DateTime> value);
    partial void OnLastSyncEXChanged();
    partial void OnLastSyncErrorEXChanging(string value);
    partial void OnLastSyncErrorEXChanged();
    #endregion

		/// <summary>
		/// Initialize is shared with OnDeserializing, so both paths create the two child sets.
		/// </summary>
		public User()
		{
			this.Initialize();
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserId", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
		public int UserId
		{
			get
			{
				return this._UserId;
			}
			set
			{
				// An unchanged value returns early, raising no events and leaving the entity
				// unmarked.
				if ((this._UserId != value))
				{
					this.OnUserIdChanging(value);
					// The changing event precedes the write so the change tracker can keep the
					// original value.
					this.SendPropertyChanging();
					this._UserId = value;
					this.SendPropertyChanged("UserId");
					this.OnUserIdChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MailboxId", DbType="VarChar(75) NOT NULL", CanBeNull=false)]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
		public string MailboxId
		{
			get
			{
				return this._MailboxId;
			}
			set
			{
				if ((this._MailboxId != value))
				{
					this.OnMailboxIdChanging(value);
					this.SendPropertyChanging();
					this._MailboxId = value;
					this.SendPropertyChanged("MailboxId");
					this.OnMailboxIdChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TargetUserId", DbType="VarChar(150)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
		public string TargetUserId
		{
			get
			{
				return this._TargetUserId;
			}
			set
			{
				if ((this._TargetUserId != value))
				{
					this.OnTargetUserIdChanging(value);
					this.SendPropertyChanging();
					this._TargetUserId = value;
					this.SendPropertyChanged("TargetUserId");
					this.OnTargetUserIdChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DisplayName", DbType="NVarChar(150)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=4)]
		public string DisplayName
		{
			get
			{
				return this._DisplayName;
			}
			set
			{
				if ((this._DisplayName != value))
				{
					this.OnDisplayNameChanging(value);
					this.SendPropertyChanging();
					this._DisplayName = value;
					this.SendPropertyChanged("DisplayName");
					this.OnDisplayNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DN", DbType="VarChar(400)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=5)]
		public string DN
		{
			get
			{
				return this._DN;
			}
			set
			{
				if ((this._DN != value))
				{
					this.OnDNChanging(value);
					this.SendPropertyChanging();
					this._DN = value;
					this.SendPropertyChanged("DN");
					this.OnDNChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_sAMAccountName", DbType="VarChar(50)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=6)]
		public string sAMAccountName
		{
			get
			{
				return this._sAMAccountName;
			}
			set
			{
				if ((this._sAMAccountName != value))
				{
					this.OnsAMAccountNameChanging(value);
					this.SendPropertyChanging();
					this._sAMAccountName = value;
					this.SendPropertyChanged("sAMAccountName");
					this.OnsAMAccountNameChanged();
				}
			}
		}
		
		/// <summary>
		/// These four Bit NOT NULL flags default to false on a new User until they are set.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SyncFromEX", DbType="Bit NOT NULL")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=7)]
		public bool SyncFromEX
		{
			get
			{
				return this._SyncFromEX;
			}
			set
			{
				if ((this._SyncFromEX != value))
				{
					this.OnSyncFromEXChanging(value);
					this.SendPropertyChanging();
					this._SyncFromEX = value;
					this.SendPropertyChanged("SyncFromEX");
					this.OnSyncFromEXChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SyncToTarget", DbType="Bit NOT NULL")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=8)]
		public bool SyncToTarget
		{
			get
			{
				return this._SyncToTarget;
			}
			set
			{
				if ((this._SyncToTarget != value))
				{
					this.OnSyncToTargetChanging(value);
					this.SendPropertyChanging();
					this._SyncToTarget = value;
					this.SendPropertyChanged("SyncToTarget");
					this.OnSyncToTargetChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CanOverwriteTargetData", DbType="Bit NOT NULL")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=9)]
		public bool CanOverwriteTargetData
		{
			get
			{
				return this._CanOverwriteTargetData;
			}
			set
			{
				if ((this._CanOverwriteTargetData != value))
				{
					this.OnCanOverwriteTargetDataChanging(value);
					this.SendPropertyChanging();
					this._CanOverwriteTargetData = value;
					this.SendPropertyChanged("CanOverwriteTargetData");
					this.OnCanOverwriteTargetDataChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ReloadContactsEX", DbType="Bit NOT NULL")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=10)]
		public bool ReloadContactsEX
		{
			get
			{
				return this._ReloadContactsEX;
			}
			set
			{
				if ((this._ReloadContactsEX != value))
				{
					this.OnReloadContactsEXChanging(value);
					this.SendPropertyChanging();
					this._ReloadContactsEX = value;
					this.SendPropertyChanged("ReloadContactsEX");
					this.OnReloadContactsEXChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastSyncEX", DbType="DateTime")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=11)]
		public System.Nullable<System.DateTime> LastSyncEX
		{
			get
			{
				return this._LastSyncEX;
			}
			set
			{
				// Nullable comparison: setting null over a date raises events, while null over
				// null does not.
				if ((this._LastSyncEX != value))
				{
					this.OnLastSyncEXChanging(value);
					this.SendPropertyChanging();
					this._LastSyncEX = value;
					this.SendPropertyChanged("LastSyncEX");
					this.OnLastSyncEXChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastSyncErrorEX", DbType="VarChar(300)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=12)]
		public string LastSyncErrorEX
		{
			get
			{
				return this._LastSyncErrorEX;
			}
			set
			{
				if ((this._LastSyncErrorEX != value))
				{
					this.OnLastSyncErrorEXChanging(value);
					this.SendPropertyChanging();
					this._LastSyncErrorEX = value;
					this.SendPropertyChanged("LastSyncErrorEX");
					this.OnLastSyncErrorEXChanged();
				}
			}
		}
		
		/// <summary>
		/// The member is serialized thirteenth and omitted when null because EmitDefaultValue is
		/// false.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="User_SyncAnchor", Storage="_SyncAnchors", ThisKey="UserId", OtherKey="UserId")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=13, EmitDefaultValue=false)]
		public EntitySet<SyncAnchor> SyncAnchors
		{
			get
			{
				// During serialization an unloaded set yields null, so it is omitted instead of
				// being fetched.
				if (serializing && !this._SyncAnchors.HasLoadedOrAssignedValues)
				{
					return null;
				}
				return this._SyncAnchors;
			}
			set
			{
				// Replaces the set's contents; the callbacks set or clear User on each added or
				// removed anchor.
				this._SyncAnchors.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="User_ExchangeContact", Storage="_ExchangeContacts", ThisKey="UserId", OtherKey="UserId")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=14, EmitDefaultValue=false)]
		public EntitySet<ExchangeContact> ExchangeContacts
		{
			get
			{
				// Same rule as SyncAnchors: an unloaded contacts set is left out while
				// serializing.
				if (serializing && !this._ExchangeContacts.HasLoadedOrAssignedValues)
				{
					return null;
				}
				return this._ExchangeContacts;
			}
			set
			{
				this._ExchangeContacts.Assign(value);
			}
		}
		
		/// <summary>
		/// The serializer skips constructors, so Initialize recreates both EntitySets before
		/// members arrive.
		/// </summary>
		[global::System.Runtime.Serialization.OnDeserializing()]
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		public void OnDeserializing(StreamingContext context)
		{
			this.Initialize();
		}
		
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		[global::System.Runtime.Serialization.OnSerializing()]
		public void OnSerializing(StreamingContext context)
		{
			// Must be set before members are read; OnSerialized clears it afterwards.
			serializing = true;
		}
		
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		[global::System.Runtime.Serialization.OnSerialized()]
		public void OnSerialized(StreamingContext context)
		{
			serializing = false;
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
		/// Runs when an anchor joins the set: it raises this User's changing event, then sets the
		/// anchor's User back reference.
		/// </summary>
		private void attach_SyncAnchors(SyncAnchor entity)
		{
			this.SendPropertyChanging();
			entity.User = this;
		}
		
		/// <summary>
		/// Runs when an anchor leaves the set and clears its User.
		/// </summary>
		private void detach_SyncAnchors(SyncAnchor entity)
		{
			this.SendPropertyChanging();
			entity.User = null;
		}
		
		/// <summary>
		/// Runs when a contact is added, pointing its User at this User.
		/// </summary>
		private void attach_ExchangeContacts(ExchangeContact entity)
		{
			this.SendPropertyChanging();
			entity.User = this;
		}
		
		/// <summary>
		/// Runs when a contact is removed and clears its User.
		/// </summary>
		private void detach_ExchangeContacts(ExchangeContact entity)
		{
			this.SendPropertyChanging();
			entity.User = null;
		}
		
		/// <summary>
		/// User has no parent reference, so only the two child sets are built here before OnCreated
		/// runs.
		/// </summary>
		private void Initialize()
		{
			this._SyncAnchors = new EntitySet<SyncAnchor>(new Action<SyncAnchor>(this.attach_SyncAnchors), new Action<SyncAnchor>(this.detach_SyncAnchors));
			this._ExchangeContacts = new EntitySet<ExchangeContact>(new Action<ExchangeContact>(this.attach_ExchangeContacts), new Action<ExchangeContact>(this.detach_ExchangeContacts));
			OnCreated();
		}
	}
}
#pragma warning restore 1591
