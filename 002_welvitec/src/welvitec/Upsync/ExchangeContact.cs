/*
 * Maps one row of the dbo.ExchangeContacts table to an object that LINQ to SQL can track and that
 * a DataContractSerializer can send across a boundary. It carries about a hundred contact columns,
 * plus a database-generated ChangeId key, a UserId foreign key and three child collections keyed
 * on ChangeId. Every scalar setter follows the same order: compare the old and new values, raise
 * PropertyChanging, store the value, then raise PropertyChanged with the property name. Initialize
 * builds the child collections and their attach and detach callbacks, and both the constructor and
 * the pre-deserialization hook call it. A serializing flag set around serialization makes unloaded
 * child collections read as null, so the serializer leaves them out.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
namespace welvitec.Upsync {
	/// <summary>
	/// DataContract means only members marked DataMember are serialized, so the User reference
	/// further down never travels with the contact. Table binds the class to dbo.ExchangeContacts.
	/// The two notification interfaces let a LINQ to SQL change tracker learn of edits as they
	/// happen instead of comparing snapshots.
	/// </summary>
	[global::System.Runtime.Serialization.DataContractAttribute()]
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ExchangeContacts")]
	public class ExchangeContact : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One instance is shared by every contact and every changing notification, so raising
		/// PropertyChanging allocates nothing. Its property name is empty, so listeners learn only
		/// that some value is about to change, not which one.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// Backing store for the identity key. It stays 0 on a new object until an insert is
		/// submitted and the generated value is read back.
		/// </summary>
		private int _ChangeId;
		
		/// <summary>
		/// The FolderId and ItemId fields map to fixed-length NChar(75) columns that must not be
		/// null.
		/// </summary>
		private string _FolderId;
		
		private string _ItemId;
		
		/// <summary>
		/// Raw foreign key value. It can be written either through the UserId setter or as a side
		/// effect of assigning the User reference, which copies the user's key in here.
		/// </summary>
		private int _UserId;
		
		private string _TargetId;
		
		private int _Status;
		
		/// <summary>
		/// The _ComputedScore and _IgnoredFieldMask fields map to NOT NULL int columns, so a
		/// contact created in code inserts 0 for each unless a caller sets them.
		/// </summary>
		private int _ComputedScore;
		
		private int _IgnoredFieldMask;
		
		/// <summary>
		/// Nullable because the Anniversary column allows NULL. A null here is written as a
		/// database NULL, not as a default date.
		/// </summary>
		private System.Nullable<System.DateTime> _Anniversary;
		
		private string _AssistantName;
		
		private string _AssistantTelephoneNumber;
		
		private string _BillingInformation;
		
		private System.Nullable<System.DateTime> _Birthday;
		
		private string _Body;
		
		private string _Business2TelephoneNumber;
		
		private string _BusinessAddress;
		
		private string _BusinessAddressCity;
		
		private string _BusinessAddressCountry;
		
		private string _BusinessAddressPostalCode;
		
		private string _BusinessAddressPostOfficeBox;
		
		private string _BusinessAddressState;
		
		private string _BusinessAddressStreet;
		
		private string _BusinessFaxNumber;
		
		private string _BusinessHomePage;
		
		private string _BusinessTelephoneNumber;
		
		private string _CallbackTelephoneNumber;
		
		private string _CarTelephoneNumber;
		
		private string _Categories;
		
		private string _Children;
		
		private string _CompanyMainTelephoneNumber;
		
		private string _CompanyName;
		
		private string _ComputerNetworkName;
		
		/// <summary>
		/// Non-nullable, unlike the anniversary and birthday fields, because the CreationTime
		/// column is NOT NULL. A fresh object holds DateTime.MinValue here until it is set.
		/// </summary>
		private System.DateTime _CreationTime;
		
		private string _CustomerID;
		
		private string _Department;
		
		private string _Email1Address;
		
		private string _Email1AddressType;
		
		private string _Email1DisplayName;
		
		private string _Email2Address;
		
		private string _Email2AddressType;
		
		private string _Email2DisplayName;
		
		private string _Email3Address;
		
		private string _Email3AddressType;
		
		private string _Email3DisplayName;
		
		private string _FileAs;
		
		private string _FirstName;
		
		private string _FTPSite;
		
		private string _FullName;
		
		private string _GovernmentIDNumber;
		
		private bool _HasPicture;
		
		private string _Hobby;
		
		private string _Home2TelephoneNumber;
		
		private string _HomeAddress;
		
		private string _HomeAddressCity;
		
		private string _HomeAddressCountry;
		
		private string _HomeAddressPostalCode;
		
		private string _HomeAddressPostOfficeBox;
		
		private string _HomeAddressState;
		
		private string _HomeAddressStreet;
		
		private string _HomeFaxNumber;
		
		private string _HomeTelephoneNumber;
		
		private string _IMAddress;
		
		/// <summary>
		/// The _Importance, _Sensitivity and _Size fields are nullable ints because their Int
		/// columns allow NULL. A missing value stays null rather than becoming 0.
		/// </summary>
		private System.Nullable<int> _Importance;
		
		private string _Initials;
		
		private string _InternetFreeBusyAddress;
		
		private string _ISDNNumber;
		
		private string _JobTitle;
		
		private string _Language;
		
		/// <summary>
		/// Also NOT NULL in the database, so like the creation time it needs a real value before
		/// the row is inserted.
		/// </summary>
		private System.DateTime _LastModificationTime;
		
		private string _LastName;
		
		private string _MailingAddress;
		
		private string _MailingAddressCity;
		
		private string _MailingAddressCountry;
		
		private string _MailingAddressPostalCode;
		
		private string _MailingAddressPostOfficeBox;
		
		private string _MailingAddressState;
		
		private string _MailingAddressStreet;
		
		private string _ManagerName;
		
		private string _MessageClass;
		
		private string _MiddleName;
		
		private string _Mileage;
		
		private string _MobileTelephoneNumber;
		
		private string _NickName;
		
		private string _OfficeLocation;
		
		private string _OrganizationalIDNumber;
		
		private string _OtherAddress;
		
		private string _OtherAddressCity;
		
		private string _OtherAddressCountry;
		
		private string _OtherAddressPostalCode;
		
		private string _OtherAddressPostOfficeBox;
		
		private string _OtherAddressState;
		
		private string _OtherAddressStreet;
		
		private string _OtherFaxNumber;
		
		private string _OtherTelephoneNumber;
		
		private string _PagerNumber;
		
		private string _PersonalHomePage;
		
		private string _PrimaryTelephoneNumber;
		
		private string _Profession;
		
		private string _RadioTelephoneNumber;
		
		private System.Nullable<int> _Sensitivity;
		
		private System.Nullable<int> _Size;
		
		private string _Spouse;
		
		private string _Subject;
		
		private string _Suffix;
		
		private string _TelexNumber;
		
		private string _Title;
		
		private string _TTYTDDTelephoneNumber;
		
		private string _User1;
		
		private string _User2;
		
		private string _User3;
		
		private string _User4;
		
		private string _UserCertificate;
		
		private string _WebPage;

        /// <summary>
        /// Maps to a nullable VarChar(200) column. It is declared after all other scalar fields and
        /// takes the last scalar serialization slot.
        /// </summary>
        private string _TargetParentId;

		/// <summary>
		/// The _CaseMembers, _CommittedChanges and _UpsertErrors sets are not created where they
		/// are declared. Initialize builds them so that they get this instance's attach and detach
		/// callbacks, both on construction and before deserialization.
		/// </summary>
		private EntitySet<CaseMember> _CaseMembers;

		private EntitySet<CommittedChange> _CommittedChanges;

		private EntitySet<UpsertError> _UpsertErrors;

		/// <summary>
		/// EntityRef is a struct. Its default value holds no entity and reports that nothing has
		/// been loaded or assigned, which the UserId and User setters both test.
		/// </summary>
		private EntityRef<User> _User;

        /// <summary>
        /// DataContractSerializer does not run the constructor, so without this hook the three
        /// EntitySet fields would be null on a deserialized contact. The association setters call
        /// Assign on them, so they would then throw when the serializer fills them.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [OnDeserializing]
        public void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// True only between OnSerializing and OnSerialized for this instance. It tells the
        /// association getters to hide collections that were never loaded or assigned.
        /// </summary>
        private bool serializing;

        /// <summary>
        /// Runs before the serializer reads any member, so the association getters already see the
        /// flag by the time they are read.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [OnSerializing]
        public void OnSerializing(StreamingContext context)
        {
            serializing = true;
        }

        /// <summary>
        /// Clears the flag once serialization finishes, so later reads of the associations return
        /// the real EntitySet objects again and can load lazily as usual.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [OnSerialized]
        public void OnSerialized(StreamingContext context)
        {
            serializing = false;
        }

		/// <summary>
		/// New contacts get the same collection setup as deserialized ones. The User reference
		/// starts empty, so UserId can still be set directly until a User is assigned or loaded.
		/// </summary>
		public ExchangeContact()
		{
			Initialize();
		}
		
		/// <summary>
		/// IDENTITY together with IsDbGenerated means the database chooses the value on insert.
		/// AutoSync.OnInsert reads it back into this property after SubmitChanges. The three child
		/// associations join on this key.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ChangeId", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
		public int ChangeId
		{
			get
			{
				return this._ChangeId;
			}
			set
			{
				// Assigning the value the field already holds returns at once. Nothing is marked
				// as changed and no events fire. For example, setting ChangeId to 5 when it is
				// already 5 raises neither event.
				if ((this._ChangeId != value))
				{
					// Changing is raised before the field is overwritten, so a tracker listening
					// to it can still capture the original value. Changed is raised only after the
					// new value is stored.
					this.SendPropertyChanging();
					this._ChangeId = value;
					this.SendPropertyChanged("ChangeId");
				}
			}
		}
		
		/// <summary>
		/// NChar is fixed-length, so SQL Server pads shorter values with trailing spaces. A value
		/// read back may therefore be longer than the one written. CanBeNull=false matches the NOT
		/// NULL column, and an unset null is refused on submit.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FolderId", DbType="NChar(75) NOT NULL", CanBeNull=false)]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
		public string FolderId
		{
			get
			{
				return this._FolderId;
			}
			set
			{
				// The comparison uses ordinal string equality, so a padded value read from the
				// database and the same text without the padding count as different. Assigning the
				// shorter text raises both events and marks the contact as changed.
				if ((this._FolderId != value))
				{
					this.SendPropertyChanging();
					this._FolderId = value;
					this.SendPropertyChanged("FolderId");
				}
			}
		}
		
		/// <summary>
		/// Same fixed-length, non-null NChar(75) mapping as FolderId, with the same trailing-space
		/// padding on values shorter than 75 characters.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ItemId", DbType="NChar(75) NOT NULL", CanBeNull=false)]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
		public string ItemId
		{
			get
			{
				return this._ItemId;
			}
			set
			{
				if ((this._ItemId != value))
				{
					this.SendPropertyChanging();
					this._ItemId = value;
					this.SendPropertyChanged("ItemId");
				}
			}
		}
		
		/// <summary>
		/// Foreign key column pointing at the user row. It can be changed directly only while no
		/// User entity is loaded or assigned. Once one is, the key must change through the User
		/// property.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserId", DbType="Int NOT NULL")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=4)]
		public int UserId
		{
			get
			{
				return this._UserId;
			}
			set
			{
				if ((this._UserId != value))
				{
					// If a User is already attached, changing only the key would leave the
					// reference and the key disagreeing. The setter refuses instead, and this
					// check runs before any event is raised.
					if (this._User.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					// Writes only the key. The _User reference is left untouched, because the
					// check above guarantees it holds nothing yet.
					this._UserId = value;
					this.SendPropertyChanged("UserId");
				}
			}
		}
		
		/// <summary>
		/// VarChar is a non-Unicode type, so characters outside the database code page may not
		/// survive a round trip. Values longer than 200 characters are refused by the database on
		/// submit.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TargetId", DbType="VarChar(200)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=5)]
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
		
		/// <summary>
		/// NOT NULL int with no meaning attached to its values here. Whatever codes callers store
		/// are written as they are, and the equality check stops repeated writes of the same code
		/// from marking the row as changed.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Status", DbType="Int NOT NULL")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=6)]
		public int Status
		{
			get
			{
				return this._Status;
			}
			set
			{
				if ((this._Status != value))
				{
					this.SendPropertyChanging();
					this._Status = value;
					this.SendPropertyChanged("Status");
				}
			}
		}
		
		/// <summary>
		/// Plain NOT NULL int column. Nothing in this class computes it; the stored value is
		/// whatever a caller last assigned.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ComputedScore", DbType="Int NOT NULL")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=7)]
		public int ComputedScore
		{
			get
			{
				return this._ComputedScore;
			}
			set
			{
				if ((this._ComputedScore != value))
				{
					this.SendPropertyChanging();
					this._ComputedScore = value;
					this.SendPropertyChanged("ComputedScore");
				}
			}
		}
		
		/// <summary>
		/// Stored as one NOT NULL int. Changing any part of it counts as one change to this
		/// property.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IgnoredFieldMask", DbType="Int NOT NULL")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=8)]
		public int IgnoredFieldMask
		{
			get
			{
				return this._IgnoredFieldMask;
			}
			set
			{
				if ((this._IgnoredFieldMask != value))
				{
					this.SendPropertyChanging();
					this._IgnoredFieldMask = value;
					this.SendPropertyChanged("IgnoredFieldMask");
				}
			}
		}
		
		/// <summary>
		/// Nullable DateTime mapped to a nullable DateTime column. Clearing it with null writes a
		/// database NULL.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Anniversary", DbType="DateTime")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=9)]
		public System.Nullable<System.DateTime> Anniversary
		{
			get
			{
				return this._Anniversary;
			}
			set
			{
				// The != operator on nullable values is lifted: null against null counts as equal,
				// and null against any date counts as different. So clearing an already empty
				// Anniversary raises no events, while moving from null to a date raises both.
				if ((this._Anniversary != value))
				{
					this.SendPropertyChanging();
					this._Anniversary = value;
					this.SendPropertyChanged("Anniversary");
				}
			}
		}
		
		/// <summary>
		/// NVarChar stores Unicode text. A name longer than 200 characters passes this setter but
		/// is refused by the database when changes are submitted.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AssistantName", DbType="NVarChar(200)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=10)]
		public string AssistantName
		{
			get
			{
				return this._AssistantName;
			}
			set
			{
				if ((this._AssistantName != value))
				{
					this.SendPropertyChanging();
					this._AssistantName = value;
					this.SendPropertyChanged("AssistantName");
				}
			}
		}
		
		/// <summary>
		/// All the telephone number columns are NVarChar(100) except HomeFaxNumber, TelexNumber and
		/// TTYTDDTelephoneNumber, which use other types further down. Numbers are stored as free
		/// text with no format check here.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AssistantTelephoneNumber", DbType="NVarChar(100)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=11)]
		public string AssistantTelephoneNumber
		{
			get
			{
				return this._AssistantTelephoneNumber;
			}
			set
			{
				if ((this._AssistantTelephoneNumber != value))
				{
					this.SendPropertyChanging();
					this._AssistantTelephoneNumber = value;
					this.SendPropertyChanged("AssistantTelephoneNumber");
				}
			}
		}
		
		/// <summary>
		/// Free-text column limited to 500 characters. This class does no trimming or validation,
		/// so longer text surfaces only as a database error on submit.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BillingInformation", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=12)]
		public string BillingInformation
		{
			get
			{
				return this._BillingInformation;
			}
			set
			{
				if ((this._BillingInformation != value))
				{
					this.SendPropertyChanging();
					this._BillingInformation = value;
					this.SendPropertyChanged("BillingInformation");
				}
			}
		}
		
		/// <summary>
		/// Same nullable DateTime pattern as Anniversary. Only the date value is compared, so
		/// assigning an equal DateTime raises no events.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Birthday", DbType="DateTime")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=13)]
		public System.Nullable<System.DateTime> Birthday
		{
			get
			{
				return this._Birthday;
			}
			set
			{
				if ((this._Birthday != value))
				{
					this.SendPropertyChanging();
					this._Birthday = value;
					this.SendPropertyChanged("Birthday");
				}
			}
		}
		
		/// <summary>
		/// NVarChar(MAX) is the one text column here without a practical length limit, so the whole
		/// body text is stored and serialized with the contact.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Body", DbType="NVarChar(MAX)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=14)]
		public string Body
		{
			get
			{
				return this._Body;
			}
			set
			{
				if ((this._Body != value))
				{
					this.SendPropertyChanging();
					this._Body = value;
					this.SendPropertyChanged("Body");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Business2TelephoneNumber", DbType="NVarChar(100)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=15)]
		public string Business2TelephoneNumber
		{
			get
			{
				return this._Business2TelephoneNumber;
			}
			set
			{
				if ((this._Business2TelephoneNumber != value))
				{
					this.SendPropertyChanging();
					this._Business2TelephoneNumber = value;
					this.SendPropertyChanged("Business2TelephoneNumber");
				}
			}
		}
		
		/// <summary>
		/// The combined address and its City, Country, PostalCode, PostOfficeBox, State and Street
		/// parts are separate columns. Nothing here keeps them in step, so updating one part leaves
		/// the combined value as it was.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BusinessAddress", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=16)]
		public string BusinessAddress
		{
			get
			{
				return this._BusinessAddress;
			}
			set
			{
				if ((this._BusinessAddress != value))
				{
					this.SendPropertyChanging();
					this._BusinessAddress = value;
					this.SendPropertyChanged("BusinessAddress");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BusinessAddressCity", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=17)]
		public string BusinessAddressCity
		{
			get
			{
				return this._BusinessAddressCity;
			}
			set
			{
				if ((this._BusinessAddressCity != value))
				{
					this.SendPropertyChanging();
					this._BusinessAddressCity = value;
					this.SendPropertyChanged("BusinessAddressCity");
				}
			}
		}
		
		/// <summary>
		/// The country, postal code and post office box parts allow 250 characters, while the city,
		/// state and street parts allow 500.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BusinessAddressCountry", DbType="NVarChar(250)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=18)]
		public string BusinessAddressCountry
		{
			get
			{
				return this._BusinessAddressCountry;
			}
			set
			{
				if ((this._BusinessAddressCountry != value))
				{
					this.SendPropertyChanging();
					this._BusinessAddressCountry = value;
					this.SendPropertyChanged("BusinessAddressCountry");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BusinessAddressPostalCode", DbType="NVarChar(250)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=19)]
		public string BusinessAddressPostalCode
		{
			get
			{
				return this._BusinessAddressPostalCode;
			}
			set
			{
				if ((this._BusinessAddressPostalCode != value))
				{
					this.SendPropertyChanging();
					this._BusinessAddressPostalCode = value;
					this.SendPropertyChanged("BusinessAddressPostalCode");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BusinessAddressPostOfficeBox", DbType="NVarChar(250)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=20)]
		public string BusinessAddressPostOfficeBox
		{
			get
			{
				return this._BusinessAddressPostOfficeBox;
			}
			set
			{
				if ((this._BusinessAddressPostOfficeBox != value))
				{
					this.SendPropertyChanging();
					this._BusinessAddressPostOfficeBox = value;
					this.SendPropertyChanged("BusinessAddressPostOfficeBox");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BusinessAddressState", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=21)]
		public string BusinessAddressState
		{
			get
			{
				return this._BusinessAddressState;
			}
			set
			{
				if ((this._BusinessAddressState != value))
				{
					this.SendPropertyChanging();
					this._BusinessAddressState = value;
					this.SendPropertyChanged("BusinessAddressState");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BusinessAddressStreet", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=22)]
		public string BusinessAddressStreet
		{
			get
			{
				return this._BusinessAddressStreet;
			}
			set
			{
				if ((this._BusinessAddressStreet != value))
				{
					this.SendPropertyChanging();
					this._BusinessAddressStreet = value;
					this.SendPropertyChanged("BusinessAddressStreet");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BusinessFaxNumber", DbType="NVarChar(100)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=23)]
		public string BusinessFaxNumber
		{
			get
			{
				return this._BusinessFaxNumber;
			}
			set
			{
				if ((this._BusinessFaxNumber != value))
				{
					this.SendPropertyChanging();
					this._BusinessFaxNumber = value;
					this.SendPropertyChanged("BusinessFaxNumber");
				}
			}
		}
		
		/// <summary>
		/// Allows up to 400 characters, which is less than WebPage and more than PersonalHomePage.
		/// Text longer than 400 is refused on submit.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BusinessHomePage", DbType="NVarChar(400)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=24)]
		public string BusinessHomePage
		{
			get
			{
				return this._BusinessHomePage;
			}
			set
			{
				if ((this._BusinessHomePage != value))
				{
					this.SendPropertyChanging();
					this._BusinessHomePage = value;
					this.SendPropertyChanged("BusinessHomePage");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BusinessTelephoneNumber", DbType="NVarChar(100)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=25)]
		public string BusinessTelephoneNumber
		{
			get
			{
				return this._BusinessTelephoneNumber;
			}
			set
			{
				if ((this._BusinessTelephoneNumber != value))
				{
					this.SendPropertyChanging();
					this._BusinessTelephoneNumber = value;
					this.SendPropertyChanged("BusinessTelephoneNumber");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CallbackTelephoneNumber", DbType="NVarChar(100)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=26)]
		public string CallbackTelephoneNumber
		{
			get
			{
				return this._CallbackTelephoneNumber;
			}
			set
			{
				if ((this._CallbackTelephoneNumber != value))
				{
					this.SendPropertyChanging();
					this._CallbackTelephoneNumber = value;
					this.SendPropertyChanged("CallbackTelephoneNumber");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CarTelephoneNumber", DbType="NVarChar(100)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=27)]
		public string CarTelephoneNumber
		{
			get
			{
				return this._CarTelephoneNumber;
			}
			set
			{
				if ((this._CarTelephoneNumber != value))
				{
					this.SendPropertyChanging();
					this._CarTelephoneNumber = value;
					this.SendPropertyChanged("CarTelephoneNumber");
				}
			}
		}
		
		/// <summary>
		/// Stored as one text value of up to 500 characters. Any list the caller encodes into it is
		/// kept as written, with no splitting or ordering here.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Categories", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=28)]
		public string Categories
		{
			get
			{
				return this._Categories;
			}
			set
			{
				if ((this._Categories != value))
				{
					this.SendPropertyChanging();
					this._Categories = value;
					this.SendPropertyChanged("Categories");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Children", DbType="NVarChar(250)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=29)]
		public string Children
		{
			get
			{
				return this._Children;
			}
			set
			{
				if ((this._Children != value))
				{
					this.SendPropertyChanging();
					this._Children = value;
					this.SendPropertyChanged("Children");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CompanyMainTelephoneNumber", DbType="NVarChar(100)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=30)]
		public string CompanyMainTelephoneNumber
		{
			get
			{
				return this._CompanyMainTelephoneNumber;
			}
			set
			{
				if ((this._CompanyMainTelephoneNumber != value))
				{
					this.SendPropertyChanging();
					this._CompanyMainTelephoneNumber = value;
					this.SendPropertyChanged("CompanyMainTelephoneNumber");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CompanyName", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=31)]
		public string CompanyName
		{
			get
			{
				return this._CompanyName;
			}
			set
			{
				if ((this._CompanyName != value))
				{
					this.SendPropertyChanging();
					this._CompanyName = value;
					this.SendPropertyChanged("CompanyName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ComputerNetworkName", DbType="NVarChar(150)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=32)]
		public string ComputerNetworkName
		{
			get
			{
				return this._ComputerNetworkName;
			}
			set
			{
				if ((this._ComputerNetworkName != value))
				{
					this.SendPropertyChanging();
					this._ComputerNetworkName = value;
					this.SendPropertyChanged("ComputerNetworkName");
				}
			}
		}
		
		/// <summary>
		/// Non-nullable and mapped to a NOT NULL DateTime column. DateTime.MinValue, the default on
		/// a new object, is below the earliest value that the SQL DateTime type accepts, so this
		/// must be set before an insert is submitted.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreationTime", DbType="DateTime NOT NULL")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=33)]
		public System.DateTime CreationTime
		{
			get
			{
				return this._CreationTime;
			}
			set
			{
				if ((this._CreationTime != value))
				{
					this.SendPropertyChanging();
					this._CreationTime = value;
					this.SendPropertyChanged("CreationTime");
				}
			}
		}
		
		/// <summary>
		/// Like the email addresses and GovernmentIDNumber, this is a non-Unicode VarChar(250)
		/// column, so non-ASCII characters may be changed by the database code page.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CustomerID", DbType="VarChar(250)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=34)]
		public string CustomerID
		{
			get
			{
				return this._CustomerID;
			}
			set
			{
				if ((this._CustomerID != value))
				{
					this.SendPropertyChanging();
					this._CustomerID = value;
					this.SendPropertyChanged("CustomerID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Department", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=35)]
		public string Department
		{
			get
			{
				return this._Department;
			}
			set
			{
				if ((this._Department != value))
				{
					this.SendPropertyChanging();
					this._Department = value;
					this.SendPropertyChanged("Department");
				}
			}
		}
		
		/// <summary>
		/// VarChar(250), so an address containing non-ASCII characters may not come back unchanged.
		/// The display name next to it is NVarChar and keeps Unicode.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Email1Address", DbType="VarChar(250)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=36)]
		public string Email1Address
		{
			get
			{
				return this._Email1Address;
			}
			set
			{
				if ((this._Email1Address != value))
				{
					this.SendPropertyChanging();
					this._Email1Address = value;
					this.SendPropertyChanged("Email1Address");
				}
			}
		}
		
		/// <summary>
		/// Char(10) is fixed-length and non-Unicode, so a type shorter than ten characters comes
		/// back padded with spaces to ten. Equality checks against the unpadded text then see a
		/// change.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Email1AddressType", DbType="Char(10)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=37)]
		public string Email1AddressType
		{
			get
			{
				return this._Email1AddressType;
			}
			set
			{
				if ((this._Email1AddressType != value))
				{
					this.SendPropertyChanging();
					this._Email1AddressType = value;
					this.SendPropertyChanged("Email1AddressType");
				}
			}
		}
		
		/// <summary>
		/// Display names are NVarChar(500). They keep Unicode text, unlike the paired address
		/// column.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Email1DisplayName", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=38)]
		public string Email1DisplayName
		{
			get
			{
				return this._Email1DisplayName;
			}
			set
			{
				if ((this._Email1DisplayName != value))
				{
					this.SendPropertyChanging();
					this._Email1DisplayName = value;
					this.SendPropertyChanged("Email1DisplayName");
				}
			}
		}
		
		/// <summary>
		/// The second email slot repeats the first: VarChar(250) address, Char(10) type and
		/// NVarChar(500) display name, with the same padding and code-page rules.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Email2Address", DbType="VarChar(250)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=39)]
		public string Email2Address
		{
			get
			{
				return this._Email2Address;
			}
			set
			{
				if ((this._Email2Address != value))
				{
					this.SendPropertyChanging();
					this._Email2Address = value;
					this.SendPropertyChanged("Email2Address");
				}
			}
		}
		
		/// <summary>
		/// Fixed Char(10) like the first slot's type, so values shorter than ten characters are
		/// read back with trailing spaces.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Email2AddressType", DbType="Char(10)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=40)]
		public string Email2AddressType
		{
			get
			{
				return this._Email2AddressType;
			}
			set
			{
				if ((this._Email2AddressType != value))
				{
					this.SendPropertyChanging();
					this._Email2AddressType = value;
					this.SendPropertyChanged("Email2AddressType");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Email2DisplayName", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=41)]
		public string Email2DisplayName
		{
			get
			{
				return this._Email2DisplayName;
			}
			set
			{
				if ((this._Email2DisplayName != value))
				{
					this.SendPropertyChanging();
					this._Email2DisplayName = value;
					this.SendPropertyChanged("Email2DisplayName");
				}
			}
		}
		
		/// <summary>
		/// The third email slot follows the same three-column layout as the first two. Nothing here
		/// ties the three slots together or checks for duplicate addresses.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Email3Address", DbType="VarChar(250)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=42)]
		public string Email3Address
		{
			get
			{
				return this._Email3Address;
			}
			set
			{
				if ((this._Email3Address != value))
				{
					this.SendPropertyChanging();
					this._Email3Address = value;
					this.SendPropertyChanged("Email3Address");
				}
			}
		}
		
		/// <summary>
		/// Same fixed-length Char(10) rule as the other two type columns.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Email3AddressType", DbType="Char(10)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=43)]
		public string Email3AddressType
		{
			get
			{
				return this._Email3AddressType;
			}
			set
			{
				if ((this._Email3AddressType != value))
				{
					this.SendPropertyChanging();
					this._Email3AddressType = value;
					this.SendPropertyChanged("Email3AddressType");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Email3DisplayName", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=44)]
		public string Email3DisplayName
		{
			get
			{
				return this._Email3DisplayName;
			}
			set
			{
				if ((this._Email3DisplayName != value))
				{
					this.SendPropertyChanging();
					this._Email3DisplayName = value;
					this.SendPropertyChanged("Email3DisplayName");
				}
			}
		}
		
		/// <summary>
		/// Stored independently of FirstName, LastName and FullName. Changing a name part does not
		/// update this value, and the reverse holds too.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FileAs", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=45)]
		public string FileAs
		{
			get
			{
				return this._FileAs;
			}
			set
			{
				if ((this._FileAs != value))
				{
					this.SendPropertyChanging();
					this._FileAs = value;
					this.SendPropertyChanged("FileAs");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FirstName", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=46)]
		public string FirstName
		{
			get
			{
				return this._FirstName;
			}
			set
			{
				if ((this._FirstName != value))
				{
					this.SendPropertyChanging();
					this._FirstName = value;
					this.SendPropertyChanged("FirstName");
				}
			}
		}
		
		/// <summary>
		/// Limited to 50 characters, much shorter than the other text columns. Longer values are
		/// refused on submit.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FTPSite", DbType="NVarChar(50)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=47)]
		public string FTPSite
		{
			get
			{
				return this._FTPSite;
			}
			set
			{
				if ((this._FTPSite != value))
				{
					this.SendPropertyChanging();
					this._FTPSite = value;
					this.SendPropertyChanged("FTPSite");
				}
			}
		}
		
		/// <summary>
		/// An independent column that is not built from the name parts. Callers must set it
		/// themselves if they want it to match.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FullName", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=48)]
		public string FullName
		{
			get
			{
				return this._FullName;
			}
			set
			{
				if ((this._FullName != value))
				{
					this.SendPropertyChanging();
					this._FullName = value;
					this.SendPropertyChanged("FullName");
				}
			}
		}
		
		/// <summary>
		/// Non-Unicode VarChar(250), with the same code-page limits as CustomerID.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_GovernmentIDNumber", DbType="VarChar(250)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=49)]
		public string GovernmentIDNumber
		{
			get
			{
				return this._GovernmentIDNumber;
			}
			set
			{
				if ((this._GovernmentIDNumber != value))
				{
					this.SendPropertyChanging();
					this._GovernmentIDNumber = value;
					this.SendPropertyChanged("GovernmentIDNumber");
				}
			}
		}
		
		/// <summary>
		/// Bit NOT NULL maps to a non-nullable bool, so a new contact stores false unless a caller
		/// sets it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HasPicture", DbType="Bit NOT NULL")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=50)]
		public bool HasPicture
		{
			get
			{
				return this._HasPicture;
			}
			set
			{
				if ((this._HasPicture != value))
				{
					this.SendPropertyChanging();
					this._HasPicture = value;
					this.SendPropertyChanged("HasPicture");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Hobby", DbType="NVarChar(250)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=51)]
		public string Hobby
		{
			get
			{
				return this._Hobby;
			}
			set
			{
				if ((this._Hobby != value))
				{
					this.SendPropertyChanging();
					this._Hobby = value;
					this.SendPropertyChanged("Hobby");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Home2TelephoneNumber", DbType="NVarChar(100)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=52)]
		public string Home2TelephoneNumber
		{
			get
			{
				return this._Home2TelephoneNumber;
			}
			set
			{
				if ((this._Home2TelephoneNumber != value))
				{
					this.SendPropertyChanging();
					this._Home2TelephoneNumber = value;
					this.SendPropertyChanged("Home2TelephoneNumber");
				}
			}
		}
		
		/// <summary>
		/// Home address follows the same split as the business address: a combined 500-character
		/// value plus separate parts, none of them synchronized here.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HomeAddress", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=53)]
		public string HomeAddress
		{
			get
			{
				return this._HomeAddress;
			}
			set
			{
				if ((this._HomeAddress != value))
				{
					this.SendPropertyChanging();
					this._HomeAddress = value;
					this.SendPropertyChanged("HomeAddress");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HomeAddressCity", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=54)]
		public string HomeAddressCity
		{
			get
			{
				return this._HomeAddressCity;
			}
			set
			{
				if ((this._HomeAddressCity != value))
				{
					this.SendPropertyChanging();
					this._HomeAddressCity = value;
					this.SendPropertyChanged("HomeAddressCity");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HomeAddressCountry", DbType="NVarChar(250)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=55)]
		public string HomeAddressCountry
		{
			get
			{
				return this._HomeAddressCountry;
			}
			set
			{
				if ((this._HomeAddressCountry != value))
				{
					this.SendPropertyChanging();
					this._HomeAddressCountry = value;
					this.SendPropertyChanged("HomeAddressCountry");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HomeAddressPostalCode", DbType="NVarChar(250)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=56)]
		public string HomeAddressPostalCode
		{
			get
			{
				return this._HomeAddressPostalCode;
			}
			set
			{
				if ((this._HomeAddressPostalCode != value))
				{
					this.SendPropertyChanging();
					this._HomeAddressPostalCode = value;
					this.SendPropertyChanged("HomeAddressPostalCode");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HomeAddressPostOfficeBox", DbType="NVarChar(250)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=57)]
		public string HomeAddressPostOfficeBox
		{
			get
			{
				return this._HomeAddressPostOfficeBox;
			}
			set
			{
				if ((this._HomeAddressPostOfficeBox != value))
				{
					this.SendPropertyChanging();
					this._HomeAddressPostOfficeBox = value;
					this.SendPropertyChanged("HomeAddressPostOfficeBox");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HomeAddressState", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=58)]
		public string HomeAddressState
		{
			get
			{
				return this._HomeAddressState;
			}
			set
			{
				if ((this._HomeAddressState != value))
				{
					this.SendPropertyChanging();
					this._HomeAddressState = value;
					this.SendPropertyChanged("HomeAddressState");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HomeAddressStreet", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=59)]
		public string HomeAddressStreet
		{
			get
			{
				return this._HomeAddressStreet;
			}
			set
			{
				if ((this._HomeAddressStreet != value))
				{
					this.SendPropertyChanging();
					this._HomeAddressStreet = value;
					this.SendPropertyChanged("HomeAddressStreet");
				}
			}
		}
		
		/// <summary>
		/// VarChar(30), unlike the other fax and phone columns, which are NVarChar(100). Anything
		/// longer than 30 characters, or containing characters outside the code page, may fail to
		/// store or come back changed.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HomeFaxNumber", DbType="VarChar(30)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=60)]
		public string HomeFaxNumber
		{
			get
			{
				return this._HomeFaxNumber;
			}
			set
			{
				if ((this._HomeFaxNumber != value))
				{
					this.SendPropertyChanging();
					this._HomeFaxNumber = value;
					this.SendPropertyChanged("HomeFaxNumber");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HomeTelephoneNumber", DbType="NVarChar(100)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=61)]
		public string HomeTelephoneNumber
		{
			get
			{
				return this._HomeTelephoneNumber;
			}
			set
			{
				if ((this._HomeTelephoneNumber != value))
				{
					this.SendPropertyChanging();
					this._HomeTelephoneNumber = value;
					this.SendPropertyChanged("HomeTelephoneNumber");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IMAddress", DbType="NVarChar(250)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=62)]
		public string IMAddress
		{
			get
			{
				return this._IMAddress;
			}
			set
			{
				if ((this._IMAddress != value))
				{
					this.SendPropertyChanging();
					this._IMAddress = value;
					this.SendPropertyChanged("IMAddress");
				}
			}
		}
		
		/// <summary>
		/// Nullable Int column. The class gives no range, so any int, or null for no value, is
		/// stored as given.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Importance", DbType="Int")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=63)]
		public System.Nullable<int> Importance
		{
			get
			{
				return this._Importance;
			}
			set
			{
				if ((this._Importance != value))
				{
					this.SendPropertyChanging();
					this._Importance = value;
					this.SendPropertyChanged("Importance");
				}
			}
		}
		
		/// <summary>
		/// NChar(10), so initials shorter than ten characters are read back padded with spaces. The
		/// equality check then treats padded and unpadded text as different values.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Initials", DbType="NChar(10)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=64)]
		public string Initials
		{
			get
			{
				return this._Initials;
			}
			set
			{
				if ((this._Initials != value))
				{
					this.SendPropertyChanging();
					this._Initials = value;
					this.SendPropertyChanged("Initials");
				}
			}
		}
		
		/// <summary>
		/// The InternetFreeBusyAddress and IMAddress columns are NVarChar(250) and hold free text,
		/// with no check that the value is a valid address.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InternetFreeBusyAddress", DbType="NVarChar(250)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=65)]
		public string InternetFreeBusyAddress
		{
			get
			{
				return this._InternetFreeBusyAddress;
			}
			set
			{
				if ((this._InternetFreeBusyAddress != value))
				{
					this.SendPropertyChanging();
					this._InternetFreeBusyAddress = value;
					this.SendPropertyChanged("InternetFreeBusyAddress");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ISDNNumber", DbType="NVarChar(100)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=66)]
		public string ISDNNumber
		{
			get
			{
				return this._ISDNNumber;
			}
			set
			{
				if ((this._ISDNNumber != value))
				{
					this.SendPropertyChanging();
					this._ISDNNumber = value;
					this.SendPropertyChanged("ISDNNumber");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_JobTitle", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=67)]
		public string JobTitle
		{
			get
			{
				return this._JobTitle;
			}
			set
			{
				if ((this._JobTitle != value))
				{
					this.SendPropertyChanging();
					this._JobTitle = value;
					this.SendPropertyChanged("JobTitle");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Language", DbType="NVarChar(50)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=68)]
		public string Language
		{
			get
			{
				return this._Language;
			}
			set
			{
				if ((this._Language != value))
				{
					this.SendPropertyChanging();
					this._Language = value;
					this.SendPropertyChanged("Language");
				}
			}
		}
		
		/// <summary>
		/// NOT NULL DateTime like CreationTime. Nothing in this class updates it on edits, so
		/// callers must set it for it to change.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastModificationTime", DbType="DateTime NOT NULL")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=69)]
		public System.DateTime LastModificationTime
		{
			get
			{
				return this._LastModificationTime;
			}
			set
			{
				if ((this._LastModificationTime != value))
				{
					this.SendPropertyChanging();
					this._LastModificationTime = value;
					this.SendPropertyChanged("LastModificationTime");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastName", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=70)]
		public string LastName
		{
			get
			{
				return this._LastName;
			}
			set
			{
				if ((this._LastName != value))
				{
					this.SendPropertyChanging();
					this._LastName = value;
					this.SendPropertyChanged("LastName");
				}
			}
		}
		
		/// <summary>
		/// Third address group with the same combined-plus-parts layout and the same 500 and 250
		/// character limits as the business and home groups.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MailingAddress", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=71)]
		public string MailingAddress
		{
			get
			{
				return this._MailingAddress;
			}
			set
			{
				if ((this._MailingAddress != value))
				{
					this.SendPropertyChanging();
					this._MailingAddress = value;
					this.SendPropertyChanged("MailingAddress");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MailingAddressCity", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=72)]
		public string MailingAddressCity
		{
			get
			{
				return this._MailingAddressCity;
			}
			set
			{
				if ((this._MailingAddressCity != value))
				{
					this.SendPropertyChanging();
					this._MailingAddressCity = value;
					this.SendPropertyChanged("MailingAddressCity");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MailingAddressCountry", DbType="NVarChar(250)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=73)]
		public string MailingAddressCountry
		{
			get
			{
				return this._MailingAddressCountry;
			}
			set
			{
				if ((this._MailingAddressCountry != value))
				{
					this.SendPropertyChanging();
					this._MailingAddressCountry = value;
					this.SendPropertyChanged("MailingAddressCountry");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MailingAddressPostalCode", DbType="NVarChar(250)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=74)]
		public string MailingAddressPostalCode
		{
			get
			{
				return this._MailingAddressPostalCode;
			}
			set
			{
				if ((this._MailingAddressPostalCode != value))
				{
					this.SendPropertyChanging();
					this._MailingAddressPostalCode = value;
					this.SendPropertyChanged("MailingAddressPostalCode");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MailingAddressPostOfficeBox", DbType="NVarChar(250)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=75)]
		public string MailingAddressPostOfficeBox
		{
			get
			{
				return this._MailingAddressPostOfficeBox;
			}
			set
			{
				if ((this._MailingAddressPostOfficeBox != value))
				{
					this.SendPropertyChanging();
					this._MailingAddressPostOfficeBox = value;
					this.SendPropertyChanged("MailingAddressPostOfficeBox");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MailingAddressState", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=76)]
		public string MailingAddressState
		{
			get
			{
				return this._MailingAddressState;
			}
			set
			{
				if ((this._MailingAddressState != value))
				{
					this.SendPropertyChanging();
					this._MailingAddressState = value;
					this.SendPropertyChanged("MailingAddressState");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MailingAddressStreet", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=77)]
		public string MailingAddressStreet
		{
			get
			{
				return this._MailingAddressStreet;
			}
			set
			{
				if ((this._MailingAddressStreet != value))
				{
					this.SendPropertyChanging();
					this._MailingAddressStreet = value;
					this.SendPropertyChanged("MailingAddressStreet");
				}
			}
		}
		
		/// <summary>
		/// The ManagerName and Spouse columns are NVarChar(500) and hold plain names, not
		/// references to other contacts.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ManagerName", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=78)]
		public string ManagerName
		{
			get
			{
				return this._ManagerName;
			}
			set
			{
				if ((this._ManagerName != value))
				{
					this.SendPropertyChanging();
					this._ManagerName = value;
					this.SendPropertyChanged("ManagerName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MessageClass", DbType="NVarChar(150)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=79)]
		public string MessageClass
		{
			get
			{
				return this._MessageClass;
			}
			set
			{
				if ((this._MessageClass != value))
				{
					this.SendPropertyChanging();
					this._MessageClass = value;
					this.SendPropertyChanged("MessageClass");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MiddleName", DbType="NVarChar(150)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=80)]
		public string MiddleName
		{
			get
			{
				return this._MiddleName;
			}
			set
			{
				if ((this._MiddleName != value))
				{
					this.SendPropertyChanging();
					this._MiddleName = value;
					this.SendPropertyChanged("MiddleName");
				}
			}
		}
		
		/// <summary>
		/// Stored as text up to 500 characters, not as a number, so no arithmetic or range check
		/// applies.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Mileage", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=81)]
		public string Mileage
		{
			get
			{
				return this._Mileage;
			}
			set
			{
				if ((this._Mileage != value))
				{
					this.SendPropertyChanging();
					this._Mileage = value;
					this.SendPropertyChanged("Mileage");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MobileTelephoneNumber", DbType="NVarChar(100)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=82)]
		public string MobileTelephoneNumber
		{
			get
			{
				return this._MobileTelephoneNumber;
			}
			set
			{
				if ((this._MobileTelephoneNumber != value))
				{
					this.SendPropertyChanging();
					this._MobileTelephoneNumber = value;
					this.SendPropertyChanged("MobileTelephoneNumber");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NickName", DbType="NVarChar(150)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=83)]
		public string NickName
		{
			get
			{
				return this._NickName;
			}
			set
			{
				if ((this._NickName != value))
				{
					this.SendPropertyChanging();
					this._NickName = value;
					this.SendPropertyChanged("NickName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OfficeLocation", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=84)]
		public string OfficeLocation
		{
			get
			{
				return this._OfficeLocation;
			}
			set
			{
				if ((this._OfficeLocation != value))
				{
					this.SendPropertyChanging();
					this._OfficeLocation = value;
					this.SendPropertyChanged("OfficeLocation");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OrganizationalIDNumber", DbType="NVarChar(250)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=85)]
		public string OrganizationalIDNumber
		{
			get
			{
				return this._OrganizationalIDNumber;
			}
			set
			{
				if ((this._OrganizationalIDNumber != value))
				{
					this.SendPropertyChanging();
					this._OrganizationalIDNumber = value;
					this.SendPropertyChanged("OrganizationalIDNumber");
				}
			}
		}
		
		/// <summary>
		/// The fourth and last address group, laid out like the other three.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OtherAddress", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=86)]
		public string OtherAddress
		{
			get
			{
				return this._OtherAddress;
			}
			set
			{
				if ((this._OtherAddress != value))
				{
					this.SendPropertyChanging();
					this._OtherAddress = value;
					this.SendPropertyChanged("OtherAddress");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OtherAddressCity", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=87)]
		public string OtherAddressCity
		{
			get
			{
				return this._OtherAddressCity;
			}
			set
			{
				if ((this._OtherAddressCity != value))
				{
					this.SendPropertyChanging();
					this._OtherAddressCity = value;
					this.SendPropertyChanged("OtherAddressCity");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OtherAddressCountry", DbType="NVarChar(250)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=88)]
		public string OtherAddressCountry
		{
			get
			{
				return this._OtherAddressCountry;
			}
			set
			{
				if ((this._OtherAddressCountry != value))
				{
					this.SendPropertyChanging();
					this._OtherAddressCountry = value;
					this.SendPropertyChanged("OtherAddressCountry");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OtherAddressPostalCode", DbType="NVarChar(250)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=89)]
		public string OtherAddressPostalCode
		{
			get
			{
				return this._OtherAddressPostalCode;
			}
			set
			{
				if ((this._OtherAddressPostalCode != value))
				{
					this.SendPropertyChanging();
					this._OtherAddressPostalCode = value;
					this.SendPropertyChanged("OtherAddressPostalCode");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OtherAddressPostOfficeBox", DbType="NVarChar(250)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=90)]
		public string OtherAddressPostOfficeBox
		{
			get
			{
				return this._OtherAddressPostOfficeBox;
			}
			set
			{
				if ((this._OtherAddressPostOfficeBox != value))
				{
					this.SendPropertyChanging();
					this._OtherAddressPostOfficeBox = value;
					this.SendPropertyChanged("OtherAddressPostOfficeBox");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OtherAddressState", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=91)]
		public string OtherAddressState
		{
			get
			{
				return this._OtherAddressState;
			}
			set
			{
				if ((this._OtherAddressState != value))
				{
					this.SendPropertyChanging();
					this._OtherAddressState = value;
					this.SendPropertyChanged("OtherAddressState");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OtherAddressStreet", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=92)]
		public string OtherAddressStreet
		{
			get
			{
				return this._OtherAddressStreet;
			}
			set
			{
				if ((this._OtherAddressStreet != value))
				{
					this.SendPropertyChanging();
					this._OtherAddressStreet = value;
					this.SendPropertyChanged("OtherAddressStreet");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OtherFaxNumber", DbType="NVarChar(100)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=93)]
		public string OtherFaxNumber
		{
			get
			{
				return this._OtherFaxNumber;
			}
			set
			{
				if ((this._OtherFaxNumber != value))
				{
					this.SendPropertyChanging();
					this._OtherFaxNumber = value;
					this.SendPropertyChanged("OtherFaxNumber");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OtherTelephoneNumber", DbType="NVarChar(100)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=94)]
		public string OtherTelephoneNumber
		{
			get
			{
				return this._OtherTelephoneNumber;
			}
			set
			{
				if ((this._OtherTelephoneNumber != value))
				{
					this.SendPropertyChanging();
					this._OtherTelephoneNumber = value;
					this.SendPropertyChanged("OtherTelephoneNumber");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PagerNumber", DbType="NVarChar(100)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=95)]
		public string PagerNumber
		{
			get
			{
				return this._PagerNumber;
			}
			set
			{
				if ((this._PagerNumber != value))
				{
					this.SendPropertyChanging();
					this._PagerNumber = value;
					this.SendPropertyChanged("PagerNumber");
				}
			}
		}
		
		/// <summary>
		/// Allows only 50 characters, far fewer than BusinessHomePage at 400 or WebPage at 500.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PersonalHomePage", DbType="NVarChar(50)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=96)]
		public string PersonalHomePage
		{
			get
			{
				return this._PersonalHomePage;
			}
			set
			{
				if ((this._PersonalHomePage != value))
				{
					this.SendPropertyChanging();
					this._PersonalHomePage = value;
					this.SendPropertyChanged("PersonalHomePage");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PrimaryTelephoneNumber", DbType="NVarChar(100)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=97)]
		public string PrimaryTelephoneNumber
		{
			get
			{
				return this._PrimaryTelephoneNumber;
			}
			set
			{
				if ((this._PrimaryTelephoneNumber != value))
				{
					this.SendPropertyChanging();
					this._PrimaryTelephoneNumber = value;
					this.SendPropertyChanged("PrimaryTelephoneNumber");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Profession", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=98)]
		public string Profession
		{
			get
			{
				return this._Profession;
			}
			set
			{
				if ((this._Profession != value))
				{
					this.SendPropertyChanging();
					this._Profession = value;
					this.SendPropertyChanged("Profession");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RadioTelephoneNumber", DbType="NVarChar(100)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=99)]
		public string RadioTelephoneNumber
		{
			get
			{
				return this._RadioTelephoneNumber;
			}
			set
			{
				if ((this._RadioTelephoneNumber != value))
				{
					this.SendPropertyChanging();
					this._RadioTelephoneNumber = value;
					this.SendPropertyChanged("RadioTelephoneNumber");
				}
			}
		}
		
		/// <summary>
		/// Nullable Int like Importance. Null and 0 are distinct stored values.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Sensitivity", DbType="Int")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=100)]
		public System.Nullable<int> Sensitivity
		{
			get
			{
				return this._Sensitivity;
			}
			set
			{
				if ((this._Sensitivity != value))
				{
					this.SendPropertyChanging();
					this._Sensitivity = value;
					this.SendPropertyChanged("Sensitivity");
				}
			}
		}
		
		/// <summary>
		/// Nullable Int. Null is stored as a database NULL rather than 0, and nothing in this class
		/// fills it in.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Size", DbType="Int")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=101)]
		public System.Nullable<int> Size
		{
			get
			{
				return this._Size;
			}
			set
			{
				if ((this._Size != value))
				{
					this.SendPropertyChanging();
					this._Size = value;
					this.SendPropertyChanged("Size");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Spouse", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=102)]
		public string Spouse
		{
			get
			{
				return this._Spouse;
			}
			set
			{
				if ((this._Spouse != value))
				{
					this.SendPropertyChanging();
					this._Spouse = value;
					this.SendPropertyChanged("Spouse");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Subject", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=103)]
		public string Subject
		{
			get
			{
				return this._Subject;
			}
			set
			{
				if ((this._Subject != value))
				{
					this.SendPropertyChanging();
					this._Subject = value;
					this.SendPropertyChanged("Subject");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Suffix", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=104)]
		public string Suffix
		{
			get
			{
				return this._Suffix;
			}
			set
			{
				if ((this._Suffix != value))
				{
					this.SendPropertyChanging();
					this._Suffix = value;
					this.SendPropertyChanged("Suffix");
				}
			}
		}
		
		/// <summary>
		/// NChar(30) is fixed-length, so telex numbers shorter than thirty characters are read back
		/// with trailing spaces.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TelexNumber", DbType="NChar(30)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=105)]
		public string TelexNumber
		{
			get
			{
				return this._TelexNumber;
			}
			set
			{
				if ((this._TelexNumber != value))
				{
					this.SendPropertyChanging();
					this._TelexNumber = value;
					this.SendPropertyChanged("TelexNumber");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Title", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=106)]
		public string Title
		{
			get
			{
				return this._Title;
			}
			set
			{
				if ((this._Title != value))
				{
					this.SendPropertyChanging();
					this._Title = value;
					this.SendPropertyChanged("Title");
				}
			}
		}
		
		/// <summary>
		/// Same fixed NChar(30) mapping as TelexNumber, with the same padding on read.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TTYTDDTelephoneNumber", DbType="NChar(30)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=107)]
		public string TTYTDDTelephoneNumber
		{
			get
			{
				return this._TTYTDDTelephoneNumber;
			}
			set
			{
				if ((this._TTYTDDTelephoneNumber != value))
				{
					this.SendPropertyChanging();
					this._TTYTDDTelephoneNumber = value;
					this.SendPropertyChanged("TTYTDDTelephoneNumber");
				}
			}
		}
		
		/// <summary>
		/// The four numbered user fields are identical NVarChar(500) columns with consecutive
		/// serialization orders 108 to 111.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_User1", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=108)]
		public string User1
		{
			get
			{
				return this._User1;
			}
			set
			{
				if ((this._User1 != value))
				{
					this.SendPropertyChanging();
					this._User1 = value;
					this.SendPropertyChanged("User1");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_User2", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=109)]
		public string User2
		{
			get
			{
				return this._User2;
			}
			set
			{
				if ((this._User2 != value))
				{
					this.SendPropertyChanging();
					this._User2 = value;
					this.SendPropertyChanged("User2");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_User3", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=110)]
		public string User3
		{
			get
			{
				return this._User3;
			}
			set
			{
				if ((this._User3 != value))
				{
					this.SendPropertyChanging();
					this._User3 = value;
					this.SendPropertyChanged("User3");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_User4", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=111)]
		public string User4
		{
			get
			{
				return this._User4;
			}
			set
			{
				if ((this._User4 != value))
				{
					this.SendPropertyChanging();
					this._User4 = value;
					this.SendPropertyChanged("User4");
				}
			}
		}
		
		/// <summary>
		/// NChar(500) pads any shorter value with spaces to 500 characters on read. A certificate
		/// string therefore comes back longer than it went in unless it is exactly 500 characters.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserCertificate", DbType="NChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=112)]
		public string UserCertificate
		{
			get
			{
				return this._UserCertificate;
			}
			set
			{
				if ((this._UserCertificate != value))
				{
					this.SendPropertyChanging();
					this._UserCertificate = value;
					this.SendPropertyChanged("UserCertificate");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_WebPage", DbType="NVarChar(500)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=113)]
		public string WebPage
		{
			get
			{
				return this._WebPage;
			}
			set
			{
				if ((this._WebPage != value))
				{
					this.SendPropertyChanging();
					this._WebPage = value;
					this.SendPropertyChanged("WebPage");
				}
			}
        }

        /// <summary>
        /// Serialization order 114 follows WebPage, so a new scalar member would take an order
        /// after this one, ahead of the association numbers, which start at 115.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_TargetParentId", DbType = "VarChar(200)")]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order = 114)]
        public string TargetParentId
        {
            get
            {
                return this._TargetParentId;
            }
            set
            {
                if ((this._TargetParentId != value))
                {
                    this.SendPropertyChanging();
                    this._TargetParentId = value;
                    this.SendPropertyChanged("TargetParentId");
                }
            }
        }

		/// <summary>
		/// One-to-many link: each CaseMember whose ChangeId equals this contact's ChangeId belongs
		/// to this contact. EmitDefaultValue=false lets the serializer omit the collection when the
		/// getter returns null.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ExchangeContact_CaseMember", Storage="_CaseMembers", ThisKey="ChangeId", OtherKey="ChangeId")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=115, EmitDefaultValue=false)]
		public EntitySet<CaseMember> CaseMembers
		{
			get
            {
                // While serializing, a set that was never loaded or assigned is reported as null,
                // so the serializer skips it. Enumerating it instead would trigger a deferred
                // database load through the data context, or emit an empty list that says nothing
                // about the real rows.
                if (serializing && !_CaseMembers.HasLoadedOrAssignedValues)
                {
                    return null;
                }
				return this._CaseMembers;
			}
			set
			{
				// Assign replaces the contents of the existing set instead of swapping the field,
				// so the attach and detach callbacks from Initialize keep firing. This is also how
				// a deserialized collection gets merged into the set.
				this._CaseMembers.Assign(value);
			}
		}
		
		/// <summary>
		/// Same ChangeId-to-ChangeId one-to-many mapping for CommittedChange rows, with the same
		/// omission of unloaded collections during serialization.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ExchangeContact_CommittedChange", Storage="_CommittedChanges", ThisKey="ChangeId", OtherKey="ChangeId")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=116, EmitDefaultValue=false)]
		public EntitySet<CommittedChange> CommittedChanges
		{
			get
            {
                // The same serialization-time null rule as CaseMembers, applied to this set.
                if (serializing && !_CommittedChanges.HasLoadedOrAssignedValues)
                {
                    return null;
                }
                return this._CommittedChanges;
			}
			set
			{
				// Replaces the contents through the set, so each added CommittedChange gets its
				// ExchangeContact set through attach_CommittedChanges.
				this._CommittedChanges.Assign(value);
			}
		}
		
		/// <summary>
		/// UpsertError rows share this contact's ChangeId. Order 117 makes this the last serialized
		/// member.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ExchangeContact_UpsertError", Storage="_UpsertErrors", ThisKey="ChangeId", OtherKey="ChangeId")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=117, EmitDefaultValue=false)]
		public EntitySet<UpsertError> UpsertErrors
		{
			get
            {
                // The same serialization-time null rule as the other two sets.
                if (serializing && !_UpsertErrors.HasLoadedOrAssignedValues)
                {
                    return null;
                }
                return this._UpsertErrors;
			}
			set
			{
				this._UpsertErrors.Assign(value);
			}
		}
		
		/// <summary>
		/// IsForeignKey marks this side as the owner of the UserId key. There is no DataMember
		/// attribute, so the user is never serialized with the contact; only the UserId value
		/// travels.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="User_ExchangeContact", Storage="_User", ThisKey="UserId", OtherKey="UserId", IsForeignKey=true)]
		public User User
		{
			get
			{
				return this._User.Entity;
			}
			set
			{
				// Capture the current user before any change, so the contact can be removed from
				// that user's collection afterwards.
				User previousValue = this._User.Entity;
				// The setter proceeds when the target user differs, or when the reference was
				// never loaded or assigned. Setting null on a never-loaded reference therefore
				// still runs, and records an explicit assignment.
				if (((previousValue != value) 
							|| (this._User.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before removing the contact from the old user's
						// collection. Any call back into this setter with null during that removal
						// then finds previousValue already null and makes no second removal.
						this._User.Entity = null;
						previousValue.ExchangeContacts.Remove(this);
					}
					// The new user is stored before being added to its collection, so a call back
					// from that collection with the same user finds the values equal and returns.
					this._User.Entity = value;
					if ((value != null))
					{
						value.ExchangeContacts.Add(this);
						// The key is copied from the new user. For example, assigning a User whose
						// UserId is 42 leaves UserId at 42 without going through the UserId setter
						// and its guard.
						this._UserId = value.UserId;
					}
					else
					{
						// Detaching the user resets the key to 0 instead of leaving the old user's
						// id behind. A row saved this way carries UserId 0 in its NOT NULL column.
						this._UserId = default(int);
					}
					// Only one changed notification, named User, is raised, even though the stored
					// UserId also changed.
					this.SendPropertyChanged("User");
				}
			}
		}
		
		/// <summary>
		/// Raised with an empty property name before any mapped value or association changes,
		/// including when a child is attached or detached.
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging;
		
		/// <summary>
		/// Raised with the specific property name after a scalar property or the User reference has
		/// changed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Virtual, so a derived class can hook every change point. Nothing is raised when no
		/// listener is attached.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Allocates new event arguments for each change, unlike the shared empty arguments used
		/// for the changing event.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Called by the CaseMembers set when an entity is added. It announces a change on this
		/// contact, then points the child's reference back here, so both sides of the link agree.
		/// </summary>
		private void attach_CaseMembers(CaseMember entity)
		{
			this.SendPropertyChanging();
			entity.ExchangeContact = this;
		}
		
		/// <summary>
		/// Called when an entity leaves CaseMembers. It clears the child's reference to this
		/// contact.
		/// </summary>
		private void detach_CaseMembers(CaseMember entity)
		{
			this.SendPropertyChanging();
			entity.ExchangeContact = null;
		}
		
		/// <summary>
		/// Same attach pattern for CommittedChanges: raise changing on this contact, then set the
		/// child's reference to this contact.
		/// </summary>
		private void attach_CommittedChanges(CommittedChange entity)
		{
			this.SendPropertyChanging();
			entity.ExchangeContact = this;
		}
		
		/// <summary>
		/// Clears the back reference of a CommittedChange removed from the set.
		/// </summary>
		private void detach_CommittedChanges(CommittedChange entity)
		{
			this.SendPropertyChanging();
			entity.ExchangeContact = null;
		}
		
		/// <summary>
		/// Same attach pattern for UpsertErrors.
		/// </summary>
		private void attach_UpsertErrors(UpsertError entity)
		{
			this.SendPropertyChanging();
			entity.ExchangeContact = this;
		}
		
		/// <summary>
		/// Clears the back reference of an UpsertError removed from the set.
		/// </summary>
		private void detach_UpsertErrors(UpsertError entity)
		{
			this.SendPropertyChanging();
			entity.ExchangeContact = null;
		}

		/// <summary>
		/// Shared by the constructor and OnDeserializing, so both paths end up with empty sets
		/// wired to this instance's callbacks and an empty User reference.
		/// </summary>
		private void Initialize()
		{
			this._CaseMembers = new EntitySet<CaseMember>(new Action<CaseMember>(this.attach_CaseMembers), new Action<CaseMember>(this.detach_CaseMembers));
			this._CommittedChanges = new EntitySet<CommittedChange>(new Action<CommittedChange>(this.attach_CommittedChanges), new Action<CommittedChange>(this.detach_CommittedChanges));
			this._UpsertErrors = new EntitySet<UpsertError>(new Action<UpsertError>(this.attach_UpsertErrors), new Action<UpsertError>(this.detach_UpsertErrors));
			// Resets the reference to its empty default, so after deserialization
			// HasLoadedOrAssignedValue is false and UserId can be set directly again.
			this._User = default(EntityRef<User>);
		}
	}
}
#pragma warning restore 1591
