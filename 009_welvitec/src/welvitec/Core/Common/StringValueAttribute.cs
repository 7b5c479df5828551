/*
 * Attribute that attaches one string, fixed at construction, to the element it marks.
 */
using System;

namespace welvitec.Core.Common
{
    public class StringValueAttribute : Attribute
    {
        public StringValueAttribute(string value)
        {
            Value = value;
        }

        /// <summary>
        /// No null check is made, so a null argument stays null here.
        /// </summary>
        public string Value { get; private set; }
    }

}
