namespace welvitec.ECOPlatform.DataDictionary.ContactSource
{
    public enum HHMobileType
    {
        /// <summary>
        /// Zero, the default value: a number of this type is not used.
        /// </summary>
        Ignore = 0,

        /// <summary>
        /// Mobile phone number
        /// </summary>
        MobilePhone = 1,
        /// <summary>
        /// Pager number
        /// </summary>
        Pager = 2,
        /// <summary>
        /// Other phone number (fixed)
        /// </summary>
        OtherPhone = 3
    }
}
