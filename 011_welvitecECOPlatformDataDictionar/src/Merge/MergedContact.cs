using System.Collections.Generic;
using System.Linq;
using welvitec.Core.Common;

namespace welvitec.ECOPlatform.DataDictionary.Merge
{
    /// <summary>
    /// Merged contact created by merging different source contacts
    /// </summary>
    internal sealed class MergedContact
    {
        private readonly string _id;
        private readonly IList<MergingContact> _sourceContacts;

        /// <summary>
        /// Initializes new instance of MergedContact with possibly distinct items
        /// </summary>
        /// <param name="sourceContacts">Items, forming merged contact</param>
        public MergedContact(IEnumerable<MergingContact> sourceContacts)
        {
            // Every instance gets a new generated ID, so a group rebuilt from the same contacts is
            // still a different merged contact.
            _id = Utils.GenerateSsuId();
            _sourceContacts = sourceContacts.ToList();
        }

        /// <summary>
        /// Unique Identifier 
        /// </summary>
        public string ID
        {
            get
            {
                return _id;
            }
        }

        /// <summary>
        /// All source contacts which formed current merged contact
        /// </summary>
        public IList<MergingContact> SourceContacts
        {
            get
            {
                return _sourceContacts;
            }
        }

        /// <summary>
        /// Checks if two objects are equal. 
        /// Objects are considered equal if they have the same <see cref="ID"/> and the same <see cref="SourceContacts"/> list
        /// </summary>
        /// <param name="other"><see cref="MergedContact"/> instance to compare with</param>
        /// <returns>True if <see cref="MergedContact.ID"/>'s are equal and <see cref="MergedContact.SourceContacts"/> are equal, false otherwise</returns>
        private bool Equals(MergedContact other)
        {
            // The lists are compared by reference, so two instances are equal only when they share
            // one list object; a list built from the same contacts does not count.
            return string.Equals(_id, other._id) && Equals(_sourceContacts, other._sourceContacts);
        }

        /// <summary>
        /// Checks if two objects which can be represented as object are equal
        /// </summary>
        /// <param name="obj">Some other object to check</param>
        /// <returns>True if objects are equal or represent one real object, false otherwise</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return obj is MergedContact && Equals((MergedContact)obj);
        }

        /// <summary>
        /// Hashcode of current element
        /// </summary>
        /// <returns>Hashcode combined from the <see cref="ID"/> and the <see cref="SourceContacts"/> list.</returns>
        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes the list reference, which agrees with the reference comparison in Equals.
                return ((_id != null ? _id.GetHashCode() : 0) * 397) ^ (_sourceContacts != null ? _sourceContacts.GetHashCode() : 0);
            }
        }
    }
}
