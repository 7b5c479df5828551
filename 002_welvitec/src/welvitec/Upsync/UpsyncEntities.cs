#pragma warning disable 1591

namespace welvitec.Upsync
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.ComponentModel;
	using System;

	/// <summary>
	/// One pair of an Exchange contact property and the Salesforce Contact field it is copied to.
	/// </summary>
	[global::System.Runtime.Serialization.DataContractAttribute()]
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.MappedFields")]
	public class MappedField : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared instance with an empty name serves every setter, so raising PropertyChanging
		/// allocates nothing; listeners cannot tell from it which property is changing.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// Backing field; through Storage, LINQ to SQL reads and writes it directly, bypassing the
		/// setter when it materializes rows.
		/// </summary>
		private int _MappedFieldId;
		
		private string _SourceFieldName;
		
		private string _TargetFieldName;
		
		private bool _EnabledForSync;
		
		/// <summary>
		/// IDENTITY key: IsDbGenerated leaves the value out of the INSERT, and AutoSync.OnInsert
		/// copies the generated number back into _MappedFieldId after SubmitChanges, so a new
		/// mapping reads 0 until then.
		/// </summary>
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MappedFieldId", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int MappedFieldId
		{
			get
			{
				return this._MappedFieldId;
			}
			set
			{
				// Equal values return early, so reassigning a field neither notifies nor makes the
				// entity look changed.
				if ((this._MappedFieldId != value))
				{
					// Raised before the assignment so a tracking DataContext can copy the original
					// values while they still hold the old data.
					this.SendPropertyChanging();
					this._MappedFieldId = value;
					this.SendPropertyChanged("MappedFieldId");
				}
			}
		}
		
		/// <summary>
		/// The name of an ExchangeContact property.
		/// </summary>
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SourceFieldName", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
		public string SourceFieldName
		{
			get
			{
				return this._SourceFieldName;
			}
			set
			{
				// String != compares by value, ordinal and case-sensitive, so going from "Email"
				// to "email" counts as a change.
				if ((this._SourceFieldName != value))
				{
					this.SendPropertyChanging();
					// Nothing here checks VarChar(50) or NOT NULL; those limits are left to the
					// database.
					this._SourceFieldName = value;
					this.SendPropertyChanged("SourceFieldName");
				}
			}
		}
		
		/// <summary>
		/// The name of a Salesforce Contact field.
		/// </summary>
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TargetFieldName", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
		public string TargetFieldName
		{
			get
			{
				return this._TargetFieldName;
			}
			set
			{
				if ((this._TargetFieldName != value))
				{
					this.SendPropertyChanging();
					this._TargetFieldName = value;
					this.SendPropertyChanged("TargetFieldName");
				}
			}
		}
		
		/// <summary>
		/// Bit NOT NULL maps to bool; a new MappedField is false, so it is stored disabled unless
		/// EnabledForSync is assigned.
		/// </summary>
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=4)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EnabledForSync", DbType="Bit NOT NULL")]
		public bool EnabledForSync
		{
			get
			{
				return this._EnabledForSync;
			}
			set
			{
				if ((this._EnabledForSync != value))
				{
					this.SendPropertyChanging();
					this._EnabledForSync = value;
					this.SendPropertyChanged("EnabledForSync");
				}
			}
		}
		
		/// <summary>
		/// A DataContext that tracks this entity subscribes here to learn of a change before it
		/// happens.
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Virtual so a derived class can observe or extend every change; the null check skips
		/// raising when nothing is subscribed.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// A fresh args object per call carries the property name, unlike the shared empty one used
		/// for PropertyChanging.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	/// <summary>
	/// The settings of the service: the MAPI logon (a profile, or a mailbox and server), the sync
	/// interval and worker count, and the Salesforce account. The table holds one row.
	/// </summary>
	[global::System.Runtime.Serialization.DataContractAttribute()]
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Configurations")]
	public class Configuration : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// Shared empty-name args, as in MappedField.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ConfigId;
		
		private string _ExMbx;
		
		private string _ExProfile;
		
		private string _ExServer;
		
		private int _MinimumScore;
		
		private string _SubfolderName;
		
		private int _SyncInterval;
		
		private int _MaxExThreads;
		
		private string _TargetLogon;
		
		private string _TargetPwd;
		
		private string _TargetToken;
		
		private bool _ExAlwaysWins;
		
		/// <summary>
		/// IDENTITY key, filled in after insert like MappedFieldId.
		/// </summary>
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ConfigId", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int ConfigId
		{
			get
			{
				return this._ConfigId;
			}
			set
			{
				if ((this._ConfigId != value))
				{
					this.SendPropertyChanging();
					this._ConfigId = value;
					this.SendPropertyChanged("ConfigId");
				}
			}
		}
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExMbx", DbType="VarChar(75)")]
		public string ExMbx
		{
			get
			{
				return this._ExMbx;
			}
			set
			{
				// Nullable like ExProfile and ExServer; these fields hold null until assigned.
				if ((this._ExMbx != value))
				{
					this.SendPropertyChanging();
					this._ExMbx = value;
					this.SendPropertyChanged("ExMbx");
				}
			}
		}
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExProfile", DbType="NVarChar(150)")]
		public string ExProfile
		{
			get
			{
				return this._ExProfile;
			}
			set
			{
				if ((this._ExProfile != value))
				{
					this.SendPropertyChanging();
					this._ExProfile = value;
					this.SendPropertyChanged("ExProfile");
				}
			}
		}
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=4)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExServer", DbType="VarChar(150)")]
		public string ExServer
		{
			get
			{
				return this._ExServer;
			}
			set
			{
				if ((this._ExServer != value))
				{
					this.SendPropertyChanging();
					this._ExServer = value;
					this.SendPropertyChanged("ExServer");
				}
			}
		}
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=5)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MinimumScore", DbType="Int NOT NULL")]
		public int MinimumScore
		{
			get
			{
				return this._MinimumScore;
			}
			set
			{
				// MinimumScore and the other Int NOT NULL columns start at 0 on a new object, and
				// 0 is stored unless a value is set.
				if ((this._MinimumScore != value))
				{
					this.SendPropertyChanging();
					this._MinimumScore = value;
					this.SendPropertyChanged("MinimumScore");
				}
			}
		}
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=6)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SubfolderName", DbType="NVarChar(150)")]
		public string SubfolderName
		{
			get
			{
				return this._SubfolderName;
			}
			set
			{
				if ((this._SubfolderName != value))
				{
					this.SendPropertyChanging();
					this._SubfolderName = value;
					this.SendPropertyChanged("SubfolderName");
				}
			}
		}
		
		/// <summary>
		/// Seconds between two sync passes.
		/// </summary>
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=7)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SyncInterval", DbType="Int NOT NULL")]
		public int SyncInterval
		{
			get
			{
				return this._SyncInterval;
			}
			set
			{
				// In seconds, so the value times 1000 gives milliseconds: 300 means 300000 ms,
				// five minutes; a new object starts at 0.
				if ((this._SyncInterval != value))
				{
					this.SendPropertyChanging();
					this._SyncInterval = value;
					this.SendPropertyChanged("SyncInterval");
				}
			}
		}
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=8)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MaxExThreads", DbType="Int NOT NULL")]
		public int MaxExThreads
		{
			get
			{
				return this._MaxExThreads;
			}
			set
			{
				if ((this._MaxExThreads != value))
				{
					this.SendPropertyChanging();
					this._MaxExThreads = value;
					this.SendPropertyChanged("MaxExThreads");
				}
			}
		}
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=9)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TargetLogon", DbType="NVarChar(150)")]
		public string TargetLogon
		{
			get
			{
				return this._TargetLogon;
			}
			set
			{
				if ((this._TargetLogon != value))
				{
					this.SendPropertyChanging();
					this._TargetLogon = value;
					this.SendPropertyChanged("TargetLogon");
				}
			}
		}
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=10)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TargetPwd", DbType="NVarChar(150)")]
		public string TargetPwd
		{
			get
			{
				return this._TargetPwd;
			}
			set
			{
				if ((this._TargetPwd != value))
				{
					this.SendPropertyChanging();
					this._TargetPwd = value;
					this.SendPropertyChanged("TargetPwd");
				}
			}
		}
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=11)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TargetToken", DbType="NVarChar(150)")]
		public string TargetToken
		{
			get
			{
				return this._TargetToken;
			}
			set
			{
				if ((this._TargetToken != value))
				{
					this.SendPropertyChanging();
					this._TargetToken = value;
					this.SendPropertyChanged("TargetToken");
				}
			}
		}
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=12)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExAlwaysWins", DbType="Bit NOT NULL")]
		public bool ExAlwaysWins
		{
			get
			{
				return this._ExAlwaysWins;
			}
			set
			{
				// Bit NOT NULL; false on a new object.
				if ((this._ExAlwaysWins != value))
				{
					this.SendPropertyChanging();
					this._ExAlwaysWins = value;
					this.SendPropertyChanged("ExAlwaysWins");
				}
			}
		}
		
		/// <summary>
		/// Same notification pair as in MappedField, raised by the two Send methods below.
		/// </summary>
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
	}
	
	/// <summary>
	/// A problem the service reports to its operators.
	/// </summary>
	[global::System.Runtime.Serialization.DataContractAttribute()]
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Alerts")]
	public class Alert : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// IDENTITY key, read back after insert.
		/// </summary>
		private int _AlertId;
		
		private string _Source;
		
		private string _Category;
		
		private string _Code;
		
		private string _Description;
		
		private System.DateTime _AlertDate;
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AlertId", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int AlertId
		{
			get
			{
				return this._AlertId;
			}
			set
			{
				if ((this._AlertId != value))
				{
					this.SendPropertyChanging();
					this._AlertId = value;
					this.SendPropertyChanged("AlertId");
				}
			}
		}
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Source", DbType="NVarChar(50)")]
		public string Source
		{
			get
			{
				return this._Source;
			}
			set
			{
				if ((this._Source != value))
				{
					this.SendPropertyChanging();
					this._Source = value;
					this.SendPropertyChanged("Source");
				}
			}
		}
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Category", DbType="NVarChar(50)")]
		public string Category
		{
			get
			{
				return this._Category;
			}
			set
			{
				if ((this._Category != value))
				{
					this.SendPropertyChanging();
					this._Category = value;
					this.SendPropertyChanged("Category");
				}
			}
		}
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=4)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Code", DbType="NVarChar(50)")]
		public string Code
		{
			get
			{
				return this._Code;
			}
			set
			{
				if ((this._Code != value))
				{
					this.SendPropertyChanging();
					this._Code = value;
					this.SendPropertyChanged("Code");
				}
			}
		}
		
		/// <summary>
		/// NVarChar(MAX) lets a text of any length be stored, unlike the 50-character Source,
		/// Category and Code.
		/// </summary>
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=5)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="NVarChar(MAX)")]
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
		/// Stored in UTC.
		/// </summary>
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=6)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AlertDate", DbType="DateTime NOT NULL")]
		public System.DateTime AlertDate
		{
			get
			{
				return this._AlertDate;
			}
			set
			{
				// DateTime NOT NULL: an Alert left at default(DateTime) holds a value earlier than
				// the SQL Server datetime type can store, so AlertDate must be set before
				// SubmitChanges.
				if ((this._AlertDate != value))
				{
					this.SendPropertyChanging();
					this._AlertDate = value;
					this.SendPropertyChanged("AlertDate");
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
	}
	
	/// <summary>
	/// One error that Salesforce returned for the upsert of a contact change.
	/// </summary>
	[global::System.Runtime.Serialization.DataContractAttribute()]
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.UpsertErrors")]
	public class UpsertError : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _UpsertErrorId;
		
		/// <summary>
		/// Foreign key to ExchangeContact.ChangeId; written both by the ChangeId setter and by the
		/// ExchangeContact setter.
		/// </summary>
		private int _ChangeId;
		
		private string _Message;
		
		private string _Code;
		
		private string _Fields;
		
		private System.DateTime _UpsertDate;
		
		/// <summary>
		/// Holds the related ExchangeContact, loaded on first access when the DataContext gave it a
		/// deferred source, or set through the ExchangeContact property.
		/// </summary>
		private EntityRef<ExchangeContact> _ExchangeContact;

		/// <summary>
		/// Initialize is the one place that resets the EntityRef, shared with OnDeserializing.
		/// </summary>
		public UpsertError()
		{
			Initialize();
		}
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UpsertErrorId", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int UpsertErrorId
		{
			get
			{
				return this._UpsertErrorId;
			}
			set
			{
				if ((this._UpsertErrorId != value))
				{
					this.SendPropertyChanging();
					this._UpsertErrorId = value;
					this.SendPropertyChanged("UpsertErrorId");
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
				if ((this._ChangeId != value))
				{
					// Once the reference is loaded or assigned, the key can no longer be set
					// directly; change the ExchangeContact property instead, which updates
					// _ChangeId itself. Before that, setting ChangeId ties the error to a contact
					// without loading it.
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
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Message", DbType="NVarChar(MAX)")]
		public string Message
		{
			get
			{
				return this._Message;
			}
			set
			{
				if ((this._Message != value))
				{
					this.SendPropertyChanging();
					this._Message = value;
					this.SendPropertyChanged("Message");
				}
			}
		}
		
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=4)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Code", DbType="VarChar(100)")]
		public string Code
		{
			get
			{
				return this._Code;
			}
			set
			{
				if ((this._Code != value))
				{
					this.SendPropertyChanging();
					this._Code = value;
					this.SendPropertyChanged("Code");
				}
			}
		}
		
		/// <summary>
		/// The field names the error names, joined with ";".
		/// </summary>
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=5)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Fields", DbType="NVarChar(MAX)")]
		public string Fields
		{
			get
			{
				return this._Fields;
			}
			set
			{
				if ((this._Fields != value))
				{
					this.SendPropertyChanging();
					this._Fields = value;
					this.SendPropertyChanged("Fields");
				}
			}
		}
		
		/// <summary>
		/// Stored in UTC.
		/// </summary>
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=6)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UpsertDate", DbType="DateTime NOT NULL")]
		public System.DateTime UpsertDate
		{
			get
			{
				return this._UpsertDate;
			}
			set
			{
				// Same rule as Alert.AlertDate: default(DateTime) cannot be stored in the datetime
				// column.
				if ((this._UpsertDate != value))
				{
					this.SendPropertyChanging();
					this._UpsertDate = value;
					this.SendPropertyChanged("UpsertDate");
				}
			}
		}
		
		/// <summary>
		/// Child side of ExchangeContact_UpsertError: this row's ChangeId matches
		/// ExchangeContact.ChangeId. The property is not a DataMember, so serialization carries the
		/// key but not the contact.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ExchangeContact_UpsertError", Storage="_ExchangeContact", ThisKey="ChangeId", OtherKey="ChangeId", IsForeignKey=true)]
		public ExchangeContact ExchangeContact
		{
			get
			{
				// Reading Entity may run the deferred query that loads the contact.
				return this._ExchangeContact.Entity;
			}
			set
			{
				ExchangeContact previousValue = this._ExchangeContact.Entity;
				// Runs when the contact differs, or when the reference was never loaded or
				// assigned: assigning null to a fresh error still marks the reference assigned and
				// sets ChangeId to 0.
				if (((previousValue != value) 
							|| (this._ExchangeContact.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Cleared before the old contact's collection is told, so a re-entrant
						// call of this setter with null from that collection finds no previous
						// contact and an assigned reference, and does nothing.
						this._ExchangeContact.Entity = null;
						previousValue.UpsertErrors.Remove(this);
					}
					this._ExchangeContact.Entity = value;
					if ((value != null))
					{
						// Adds this error to the new contact's UpsertErrors so both ends agree,
						// then copies that contact's key.
						value.UpsertErrors.Add(this);
						// Written to the field, not the ChangeId property, whose setter would
						// throw now that the reference is assigned.
						this._ChangeId = value.ChangeId;
					}
					else
					{
						// With no contact the key falls back to 0.
						this._ChangeId = default(int);
					}
					this.SendPropertyChanged("ExchangeContact");
				}
			}
		}

		
		/// <summary>
		/// Same notification pair as the other entities.
		/// </summary>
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
		/// Resets the reference to an empty EntityRef with no loaded value and no deferred source.
		/// </summary>
		private void Initialize()
		{
			this._ExchangeContact = default(EntityRef<ExchangeContact>);
		}

		/// <summary>
		/// DataContractSerializer creates the object without running its constructor, so this hook
		/// gives _ExchangeContact the same empty state a constructed UpsertError has before its
		/// members are read.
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
