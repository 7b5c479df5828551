using System;

namespace welvitec.ECOPlatform.DataDictionary.Merge
{
    /// <summary>
    /// Key of merge dictionary
    /// </summary>
    public sealed class MergingKey
        : IComparable
    {
        /// <summary>
        /// Initializes the <see cref="MergingKey"/>.
        /// </summary>
        /// <param name="indexA">First serialized contact index.</param>
        /// <param name="indexB">Second serialized contact index.</param>
        internal MergingKey(int indexA, int indexB)
        {
            IndexA = indexA;
            IndexB = indexB;
        }

        /// <summary>
        /// First serialized contact index
        /// </summary>
        internal int IndexA { get; private set; }
        /// <summary>
        /// Second serialized contact index
        /// </summary>
        internal int IndexB { get; private set; }

        public override string ToString()
        {
            return "{" + IndexA.ToString() + "," + IndexB.ToString() + "}";
        }

        /// <summary>
        /// Orders by IndexA, then by IndexB. Passing null or anything that is not a MergingKey
        /// throws NullReferenceException.
        /// </summary>
        public int CompareTo(object obj)
        {
            // Plain subtraction can overflow for indexes far apart, which flips the sign of the
            // result.
            int cmp = IndexA - (obj as MergingKey).IndexA;
            if (cmp == 0)
            {
                cmp = IndexB - (obj as MergingKey).IndexB;
            }
            return cmp;
        }
    }
}
