/*
 * Holds a name and credential pair, either split from one separator-joined string or given
 * directly, with null or empty parts stored as empty strings. Equality, hashing and the == and !=
 * operators all compare the joined ToString text. The pair can be turned into a storage identity
 * or built from a contract object.
 */
using System;

namespace welvitec.ECOPlatform.DataDictionary.Exchange {
	internal struct ExchangeMdsIdentity {
		private string _name;
		private string _credential;

		internal ExchangeMdsIdentity( string mdsIdentity ) {
			string name = null;
			string credential = null;

			if( !string.IsNullOrEmpty( mdsIdentity ) ) {
				// Empty segments are dropped before counting, so only input that splits into
				// exactly two non-empty parts sets both fields; one part or three parts leave both
				// empty.
				string[] collection = mdsIdentity.Split( new char[] { DataDictionaryContainer.eData.BlackberryMDSIdentitySeparator }, StringSplitOptions.RemoveEmptyEntries );
				if( collection.Length == 2 ) {
					name = collection[ 0 ];
					credential = collection[ 1 ];
				}
			}

			_name = string.IsNullOrEmpty( name ) ? string.Empty : name;
			_credential = string.IsNullOrEmpty( credential ) ? string.Empty : credential;
		}

		internal ExchangeMdsIdentity( string name, string credential ) {
			_name = string.IsNullOrEmpty( name ) ? string.Empty : name;
			_credential = string.IsNullOrEmpty( credential ) ? string.Empty : credential;
		}

		internal string Name {
			get {
				return _name;
			}
		}

		internal string Credential {
			get {
				return _credential;
			}
		}

		internal static ExchangeMdsIdentity Empty {
			get {
				// The cast selects the single-string constructor, which yields empty name and
				// credential.
				return new ExchangeMdsIdentity( (string)null );
			}
		}

		public override int GetHashCode() {
			// Hashing the same joined text that Equals compares keeps equal identities at equal
			// hash codes.
			return this.ToString().GetHashCode();
		}

		public override bool Equals( object obj ) {
			if( obj == null || !( obj is ExchangeMdsIdentity ) ) {
				return false;
			}
			ExchangeMdsIdentity foreignIdentity = (ExchangeMdsIdentity)obj;
			return this.ToString() == foreignIdentity.ToString();
		}

		public override string ToString() {
			return this.Name + DataDictionaryContainer.eData.BlackberryMDSIdentitySeparator.ToString() + this.Credential;
		}

		public static bool operator ==( ExchangeMdsIdentity objA, ExchangeMdsIdentity objB ) {
			return objA.Equals( objB );
		}

		public static bool operator !=( ExchangeMdsIdentity objA, ExchangeMdsIdentity objB ) {
			return !( objA == objB );
		}

		internal StorageData.StorageBlackberryServerMdsIdentity ToStorageIdentity() {
			return new StorageData.StorageBlackberryServerMdsIdentity( this.Name, this.Credential );
		}

		internal static ExchangeMdsIdentity FromContract( Core.Communication.Contracts.DataDictionary.BlackberryServerMdsIdentity mdsIdentity ) {
			if( mdsIdentity == null ) {
				// A null contract throws here rather than giving an empty identity.
				throw new ArgumentNullException( "MdsIdentity" );
			}
			return new ExchangeMdsIdentity( mdsIdentity.Name, mdsIdentity.Credential );
		}
	}
}
