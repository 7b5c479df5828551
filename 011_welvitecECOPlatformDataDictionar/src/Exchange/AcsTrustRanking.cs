/*
 * Describes one trust-ranking entry. Equality and hashing use the name compared without regard to
 * case, while ordering uses Index alone. Two entries can therefore be equal yet sort differently,
 * or sort equally yet be unequal.
 */
using System;
using System.Linq;

namespace welvitec.ECOPlatform.DataDictionary.Exchange
{
    public class AcsTrustRanking : IDataDictionaryComparable<AcsTrustRanking>
    {
        private readonly string _lowerCaseName;

        internal AcsTrustRanking(string name, int index, bool isVirtual)
        {
            // The lowercased copy is taken once here, so name must not be null. SetName later
            // changes Name but not this key.
            _lowerCaseName = name.ToLower();
            Name = name;
            Index = index;
            IsVirtual = isVirtual;
        }

        public override bool Equals(object obj)
        {
            var trustRanking = obj as AcsTrustRanking;
            if (trustRanking == null)
                return false;

            return trustRanking._lowerCaseName.Equals(_lowerCaseName);
        }

        public override int GetHashCode()
        {
            return _lowerCaseName.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            return CompareTo(obj as AcsTrustRanking);
        }

        public int CompareTo(AcsTrustRanking obj)
        {
            // A null argument, or an object that is not an AcsTrustRanking, sorts before this one.
            if (obj == null)
                return 1;

            return Index.CompareTo(obj.Index);
        }

        public string Name { get; private set; }
        public int Index { get; private set; }
        public bool IsVirtual { get; private set; }

        internal void SetName(string newName)
        {
            // Empty names are rejected as well as null.
            if (string.IsNullOrEmpty(newName))
                throw new ArgumentNullException("NewName");

            Name = newName;
        }

        internal void SetReal()
        {
            IsVirtual = false;
        }
    }
}
