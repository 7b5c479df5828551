/*
 * Holds a pair of contact sequences, those removed and those added by one merge step, with value
 * equality. Two instances are equal when both sequences hold equal elements in the same order, and
 * the hash is built from the same ordered contents.
 */
using System.Collections.Generic;
using System.Linq;

namespace welvitec.ECOPlatform.DataDictionary.Merge
{
    internal sealed class RemovedAdded<TContact>
    {
        private readonly IEnumerable<TContact> _removed;
        private readonly IEnumerable<TContact> _added;

        public RemovedAdded(IEnumerable<TContact> removed, TContact added)
        {
            _removed = removed;
            // A single contact is wrapped in a one-element list, so callers see a sequence in
            // either form.
            _added = (new TContact[] { added }).ToList();
        }
        public RemovedAdded(IEnumerable<TContact> removed, IEnumerable<TContact> added)
        {
            _removed = removed;
            _added = added;
        }
        public RemovedAdded(TContact removed, IEnumerable<TContact> added)
        {
            _removed = (new TContact[] { removed }).ToList();
            _added = added;
        }

        public IEnumerable<TContact> Removed { get { return _removed; } }
        public IEnumerable<TContact> Added { get { return _added; } }

        private bool Equals(RemovedAdded<TContact> other)
        {
            // The sequences are enumerated on every comparison, so a lazy query passed to a
            // constructor is re-run each time.
            return _removed.SequenceEqual(other._removed) && _added.SequenceEqual(other._added);
        }
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;

            return Equals((RemovedAdded<TContact>) obj);
        }
        public override int GetHashCode()
        {
            unchecked
            {
                // The hash is taken from the collection contents in order, matching Equals.
                return (SequenceHash(_removed) * 397) ^ SequenceHash(_added);
            }
        }
        private static int SequenceHash(IEnumerable<TContact> items)
        {
            if (items == null)
                return 0;
            unchecked
            {
                // Example: an empty sequence hashes to 17, and one item with hash h gives 17*31 +
                // h = 527 + h, with overflow wrapping under unchecked.
                int hash = 17;
                foreach (var item in items)
                    hash = hash * 31 + EqualityComparer<TContact>.Default.GetHashCode(item);
                return hash;
            }
        }
    }
}
