namespace welvitec.ECOPlatform.DataDictionary.Merge
{
    /// <summary>
    /// Value of merge dictionary
    /// </summary>
    public sealed class MergingValue
    {
        /// <summary>
        /// Initializes the <see cref="MergingValue"/>
        /// </summary>
        /// <param name="contactA">First source contact to merge.</param>
        /// <param name="contactB">Second source contact to merge.</param>
        internal MergingValue(MergingContact contactA, MergingContact contactB)
        {
            // Holds the two source contacts that a MergingKey's pair of indexes refers to.
            ContactA = contactA;
            ContactB = contactB;
        }

        /// <summary>
        /// First serialized contact
        /// </summary>
        internal MergingContact ContactA { get; private set; }

        /// <summary>
        /// Second serialized contact
        /// </summary>
        internal MergingContact ContactB { get; private set; }

        public override string ToString()
        {
            // ContactA and ContactB must both be set, or this throws.
            return "{" + ContactA.ToString() + "," + ContactB.ToString() + "}";
        }
    }
}
