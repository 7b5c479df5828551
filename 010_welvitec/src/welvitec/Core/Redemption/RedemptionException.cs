/*
 * Declares an exception subclass with no added members, so callers can catch it separately from
 * other exceptions.
 */
using System;

namespace welvitec.Core.Redemption
{
    public class RedemptionException : Exception
    {
        public RedemptionException() : base() { }
        public RedemptionException(string message) : base(message) { }
        /// <summary>
        /// Keeps the causing exception as InnerException when wrapping another failure.
        /// </summary>
        public RedemptionException(string message, Exception innerException) : base(message, innerException) { }
    }
}
