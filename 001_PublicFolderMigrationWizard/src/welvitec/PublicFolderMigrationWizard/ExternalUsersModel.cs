// EF4 classes of the external SSU database, mapped by attributes onto ExternalUsersModel.csdl; the
// metadata is embedded beside them (see the .csproj).
[assembly: System.Data.Objects.DataClasses.EdmSchemaAttribute()]
[assembly: System.Data.Objects.DataClasses.EdmRelationshipAttribute("ExternalUsersModel", "FK_tContactsInGroups_tGroups", "tGroups", System.Data.Metadata.Edm.RelationshipMultiplicity.ZeroOrOne, typeof(welvitec.PublicFolderMigrationWizard.tGroup), "tContactsInGroups", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(welvitec.PublicFolderMigrationWizard.tContactsInGroup), true)]
[assembly: System.Data.Objects.DataClasses.EdmRelationshipAttribute("ExternalUsersModel", "FK_tContactsInGroups_tContacts", "tContacts", System.Data.Metadata.Edm.RelationshipMultiplicity.ZeroOrOne, typeof(welvitec.PublicFolderMigrationWizard.tContact), "tContactsInGroups", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(welvitec.PublicFolderMigrationWizard.tContactsInGroup), true)]
[assembly: System.Data.Objects.DataClasses.EdmRelationshipAttribute("ExternalUsersModel", "FK_tFieldValues_tContacts", "tContacts", System.Data.Metadata.Edm.RelationshipMultiplicity.ZeroOrOne, typeof(welvitec.PublicFolderMigrationWizard.tContact), "tFieldValues", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(welvitec.PublicFolderMigrationWizard.tFieldValue), true)]

namespace welvitec.PublicFolderMigrationWizard
{
    using System;
    using System.Data.Objects;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;

    /// <summary>
    /// The external SSU database (schema version 3). The three foreign keys of ExternalUsersModel
    /// let SaveChanges copy a new group's or contact's identity into the rows added with its id.
    /// </summary>
    public class ExternalUsersDataContext : ObjectContext
    {
        #region Constructors

        /// <summary>
        /// Initialize a new ExternalUsersDataContext object from an EntityClient connection string.
        /// </summary>
        public ExternalUsersDataContext(string connectionString)
            : base(connectionString, "ExternalUsersDataContext")
        {
            // Lazy loading lets EF load related entities through navigation properties on first
            // access; none of the entity classes below declares one, so here it changes nothing
            // and related rows are reached only through the id columns.
            ContextOptions.LazyLoadingEnabled = true;
        }

        #endregion

        #region ObjectSet Properties

        /// <summary>
        /// Groups as an entity set, created on the first read and cached in _tGroups, so every
        /// later read returns the same ObjectSet and queries built from it share this context's
        /// tracking.
        /// </summary>
        public ObjectSet<tGroup> tGroups
        {
            get
            {
                // Only the first read creates the set; the field is never reset, so the set lives
                // as long as the context.
                if ((_tGroups == null))
                {
                    // The name must match an entity set of the ExternalUsersDataContext container
                    // in the model; if it does not, CreateObjectSet throws on this first access
                    // rather than when the context is constructed.
                    _tGroups = base.CreateObjectSet<tGroup>("tGroups");
                }
                return _tGroups;
            }
        }
        /// <summary>
        /// Null until tGroups is first read.
        /// </summary>
        private ObjectSet<tGroup> _tGroups;

        /// <summary>
        /// Same lazy, cached pattern as tGroups, for contacts.
        /// </summary>
        public ObjectSet<tContact> tContacts
        {
            get
            {
                if ((_tContacts == null))
                {
                    // Created once per context; a second context gets its own set and tracks its
                    // own contact objects.
                    _tContacts = base.CreateObjectSet<tContact>("tContacts");
                }
                return _tContacts;
            }
        }
        private ObjectSet<tContact> _tContacts;

        /// <summary>
        /// Join rows between groups and contacts; both relationships in the assembly attributes put
        /// many of these rows on one group or one contact.
        /// </summary>
        public ObjectSet<tContactsInGroup> tContactsInGroups
        {
            get
            {
                if ((_tContactsInGroups == null))
                {
                    // The set is named in the plural although its type is tContactsInGroup; the
                    // string must be the set name, not the type name.
                    _tContactsInGroups = base.CreateObjectSet<tContactsInGroup>("tContactsInGroups");
                }
                return _tContactsInGroups;
            }
        }
        /// <summary>
        /// Null until tContactsInGroups is first read.
        /// </summary>
        private ObjectSet<tContactsInGroup> _tContactsInGroups;

        #endregion

        #region AddTo Methods

        /// <summary>
        /// AddObject puts the group in the Added state under the "tGroups" set; no row is written
        /// until SaveChanges is called on this context.
        /// </summary>
        public void AddTotGroups(tGroup tGroup)
        {
            // The string is the entity set name; a name the model lacks makes this call throw.
            base.AddObject("tGroups", tGroup);
        }

        /// <summary>
        /// Adds a contact in the Added state; see email1 and ssuid for required values that a
        /// freshly constructed object still holds as null.
        /// </summary>
        public void AddTotContacts(tContact tContact)
        {
            base.AddObject("tContacts", tContact);
        }

        /// <summary>
        /// Adds a join row; groupId and contactId may stay null, matching the ZeroOrOne ends of
        /// both relationships.
        /// </summary>
        public void AddTotContactsInGroups(tContactsInGroup tContactsInGroup)
        {
            base.AddObject("tContactsInGroups", tContactsInGroup);
        }

        /// <summary>
        /// Adds to the "tFieldValues" set, which has no ObjectSet property on this context; reading
        /// those rows needs CreateObjectSet&lt;tFieldValue&gt;("tFieldValues").
        /// </summary>
        public void AddTotFieldValues(tFieldValue tFieldValue)
        {
            base.AddObject("tFieldValues", tFieldValue);
        }

        #endregion
    }

    /// <summary>
    /// Group row; EdmEntityType binds it to ExternalUsersModel.tGroup, and DataContract with
    /// IsReference keeps shared object references as references when the entity is serialized.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="ExternalUsersModel", Name="tGroup")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class tGroup : EntityObject
    {
        #region Primitive Properties

        /// <summary>
        /// Entity key: EntityKeyProperty marks it as the value the ObjectStateManager identifies
        /// the tracked group by.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int id
        {
            get
            {
                return _id;
            }
            set
            {
                // Skipping an unchanged value matters for a key: EntityObject refuses a reported
                // change to a key property once the entity is tracked, so reassigning the same id
                // must not report one.
                if (_id != value)
                {
                    // Changing before the assignment lets the state manager keep the original
                    // value; Changed after it records the new one.
                    this.ReportPropertyChanging("id");
                    // For value types SetValidValue returns the value unchanged.
                    _id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("id");
                }
            }
        }
        private int _id;

        /// <summary>
        /// Required string; unlike id, every assignment is reported, even of the text already held,
        /// so the property is marked modified each time it is set.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string entryId
        {
            get
            {
                return _entryId;
            }
            set
            {
                this.ReportPropertyChanging("entryId");
                // SetValidValue with false throws a ConstraintException on null; it runs after
                // ReportPropertyChanging, so for a null ReportPropertyChanged is never raised and
                // the old value stays.
                _entryId = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("entryId");
            }
        }
        private string _entryId;

        /// <summary>
        /// Required like entryId: a null throws and the old name stays.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                this.ReportPropertyChanging("name");
                _name = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("name");
            }
        }
        private string _name;

        /// <summary>
        /// Required; a null throws as for entryId.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string originalPath
        {
            get
            {
                return _originalPath;
            }
            set
            {
                this.ReportPropertyChanging("originalPath");
                _originalPath = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("originalPath");
            }
        }
        private string _originalPath;

        /// <summary>
        /// Required string, under the same rules as entryId.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string owner
        {
            get
            {
                return _owner;
            }
            set
            {
                this.ReportPropertyChanging("owner");
                _owner = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("owner");
            }
        }
        private string _owner;

        #endregion
    }

    /// <summary>
    /// Contact row of ExternalUsersModel.tContact; it is the one side of both the tContactsInGroups
    /// and the tFieldValues relationships.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="ExternalUsersModel", Name="tContact")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class tContact : EntityObject
    {
        #region Primitive Properties

        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int id
        {
            get
            {
                return _id;
            }
            set
            {
                // Same guarded key setter as tGroup.id.
                if (_id != value)
                {
                    this.ReportPropertyChanging("id");
                    _id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("id");
                }
            }
        }
        private int _id;

        /// <summary>
        /// Required; a null is rejected by SetValidValue after the change has already been
        /// reported.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string ssuid
        {
            get
            {
                return _ssuid;
            }
            set
            {
                this.ReportPropertyChanging("ssuid");
                _ssuid = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("ssuid");
            }
        }
        private string _ssuid;

        /// <summary>
        /// Nullable column; null clears the date, and SetValidValue passes both null and a value
        /// through.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> lastRequestDate
        {
            get
            {
                return _lastRequestDate;
            }
            set
            {
                this.ReportPropertyChanging("lastRequestDate");
                _lastRequestDate = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("lastRequestDate");
            }
        }
        private Nullable<global::System.DateTime> _lastRequestDate;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> lastUpdateDate
        {
            get
            {
                return _lastUpdateDate;
            }
            set
            {
                this.ReportPropertyChanging("lastUpdateDate");
                _lastUpdateDate = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("lastUpdateDate");
            }
        }
        private Nullable<global::System.DateTime> _lastUpdateDate;

        /// <summary>
        /// Non-nullable bool; a new tContact holds false until it is set.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool isEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                this.ReportPropertyChanging("isEnabled");
                _isEnabled = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("isEnabled");
            }
        }
        private bool _isEnabled;

        /// <summary>
        /// Required, yet a new tContact holds null here until assigned, because the setter that
        /// rejects null never runs for a field never set.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string email1
        {
            get
            {
                return _email1;
            }
            set
            {
                this.ReportPropertyChanging("email1");
                _email1 = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("email1");
            }
        }
        private string _email1;

        /// <summary>
        /// Non-nullable bool, false on a new contact.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool requestNow
        {
            get
            {
                return _requestNow;
            }
            set
            {
                this.ReportPropertyChanging("requestNow");
                _requestNow = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("requestNow");
            }
        }
        private bool _requestNow;

        /// <summary>
        /// Nullable int column; a new contact has null here, not 0.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> UserProfileDisplay
        {
            get
            {
                return _UserProfileDisplay;
            }
            set
            {
                this.ReportPropertyChanging("UserProfileDisplay");
                _UserProfileDisplay = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("UserProfileDisplay");
            }
        }
        private Nullable<int> _UserProfileDisplay;

        #endregion
    }

    /// <summary>
    /// Join row of ExternalUsersModel.tContactsInGroup linking a group to a contact through plain
    /// id columns; with no navigation properties, groupId and contactId are the only link.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="ExternalUsersModel", Name="tContactsInGroup")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class tContactsInGroup : EntityObject
    {
        #region Primitive Properties

        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int id
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    this.ReportPropertyChanging("id");
                    _id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("id");
                }
            }
        }
        private int _id;

        /// <summary>
        /// Foreign key to tGroup.id per FK_tContactsInGroups_tGroups; null is allowed because that
        /// end is ZeroOrOne.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> groupId
        {
            get
            {
                return _groupId;
            }
            set
            {
                this.ReportPropertyChanging("groupId");
                // Changing the id of a tracked row is recorded like any other scalar, so
                // SaveChanges writes it as an update.
                _groupId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("groupId");
            }
        }
        private Nullable<int> _groupId;

        /// <summary>
        /// Foreign key to tContact.id per FK_tContactsInGroups_tContacts; may be null for the same
        /// reason as groupId.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> contactId
        {
            get
            {
                return _contactId;
            }
            set
            {
                this.ReportPropertyChanging("contactId");
                _contactId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("contactId");
            }
        }
        private Nullable<int> _contactId;

        #endregion
    }

    /// <summary>
    /// One field value of a contact, mapped to ExternalUsersModel.tFieldValue.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="ExternalUsersModel", Name="tFieldValue")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class tFieldValue : EntityObject
    {
        #region Primitive Properties

        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int id
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    this.ReportPropertyChanging("id");
                    _id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("id");
                }
            }
        }
        private int _id;

        /// <summary>
        /// Foreign key to tContact.id per FK_tFieldValues_tContacts; null is allowed.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> contactId
        {
            get
            {
                return _contactId;
            }
            set
            {
                this.ReportPropertyChanging("contactId");
                _contactId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("contactId");
            }
        }
        private Nullable<int> _contactId;

        /// <summary>
        /// Required int; 0 on a new object until assigned.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int welvitecFieldId
        {
            get
            {
                return _welvitecFieldId;
            }
            set
            {
                this.ReportPropertyChanging("welvitecFieldId");
                _welvitecFieldId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("welvitecFieldId");
            }
        }
        private int _welvitecFieldId;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string value
        {
            get
            {
                return _value;
            }
            set
            {
                this.ReportPropertyChanging("value");
                // Passing true lets null through: unlike the other strings of this model, value
                // may be cleared.
                _value = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("value");
            }
        }
        private string _value;

        /// <summary>
        /// Non-nullable bool, false unless set.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool isPrivate
        {
            get
            {
                return _isPrivate;
            }
            set
            {
                this.ReportPropertyChanging("isPrivate");
                _isPrivate = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("isPrivate");
            }
        }
        private bool _isPrivate;

        #endregion
    }

    /// <summary>
    /// Config row of ExternalUsersModel.tConfig; the context above has no property or AddTo method
    /// for it, so reaching it there needs CreateObjectSet&lt;tConfig&gt;().
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="ExternalUsersModel", Name="tConfig")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class tConfig : EntityObject
    {
        #region Primitive Properties

        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int id
        {
            get
            {
                return _id;
            }
            set
            {
                // Guarded like the other key setters.
                if (_id != value)
                {
                    this.ReportPropertyChanging("id");
                    _id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("id");
                }
            }
        }
        private int _id;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string value
        {
            get
            {
                return _value;
            }
            set
            {
                this.ReportPropertyChanging("value");
                // Required; a null throws here, unlike tFieldValue.value.
                _value = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("value");
            }
        }
        private string _value;

        #endregion
    }
}
