/*
 * Holds the name and credential pair that identifies access to a BlackBerry server's MDS, and
 * converts it to and from the BlackberryServerMdsIdentity contract. Both values are normalized so
 * that null becomes String.Empty. FromContract turns a null contract into an identity with two
 * empty values, so converting a contract never yields a null identity.
 */
using System;
using Newtonsoft.Json;
using welvitec.Core;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
    /// <summary>
    /// A JSON-serializeable identity used to access the MDS of a BlackBerry server
    /// </summary>
    public sealed class StorageBlackberryServerMdsIdentity : Disposable, ICloneable
    {
        #region Fields

        private String _name;
        private String _credential;

        #endregion Fields
        #region Constructors

        [JsonConstructor]
        internal StorageBlackberryServerMdsIdentity(String name, String credential)
        {
            Name = name;
            Credential = credential;
        }

        #endregion Constructors
        #region Properties

        [JsonProperty]
        public String Name
        {
            get { return _name; }
            // A null value and an empty value are both stored as String.Empty, so Name is never
            // null.
            private set { _name = String.IsNullOrEmpty(value) ? String.Empty : value; }
        }

        [JsonProperty]
        public String Credential
        {
            get { return _credential; }
            private set { _credential = String.IsNullOrEmpty(value) ? String.Empty : value; }
        }

        #endregion Properties
        #region Public methods

        /// <summary>
        /// A human-readable description of this identity
        /// </summary>
        public override String ToString()
        {
            return Name + " : " + Credential;
        }

        /// <summary>
        /// Converts the provided contract into the storage identity
        /// </summary>
        internal static StorageBlackberryServerMdsIdentity FromContract(BlackberryServerMdsIdentity mdsIdentity)
        {
            // Returns an identity with two empty values rather than null.
            if (mdsIdentity == null)
                return new StorageBlackberryServerMdsIdentity(null, null);

            return new StorageBlackberryServerMdsIdentity(mdsIdentity.Name, mdsIdentity.Credential);
        }

        /// <summary>
        /// Creates an exact copy of this object
        /// </summary>
        public StorageBlackberryServerMdsIdentity Clone()
        {
            // Both values are immutable strings, so the copy shares nothing that can change.
            return new StorageBlackberryServerMdsIdentity(Name, Credential);
        }

        /// <summary>
        /// Creates an immutable <see cref="BlackberryServerMdsIdentity"/>
        /// </summary>
        public BlackberryServerMdsIdentity ToContract()
        {
            return new BlackberryServerMdsIdentity(Name, Credential);
        }

        #endregion Public methods
        #region ICloneable implementation

        /// <summary>
        /// The explicit ICloneable member hands back the typed Clone result.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion ICloneable implementation
    }
}
