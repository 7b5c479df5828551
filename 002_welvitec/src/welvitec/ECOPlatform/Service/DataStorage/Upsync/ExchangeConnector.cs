/*
 * Defines two enums for upsync: ExchangeFieldIndex numbers contact fields, and
 * ExchangeContactStatus gives signed codes for a contact's sync state. Nothing here holds state or
 * runs code. Every member carries an explicit value, so adding a member does not renumber the
 * others, and code that casts to or from integers depends on these exact numbers.
 */
namespace welvitec.ECOPlatform.Service.DataStorage.Upsync
{
    /// <summary>
    /// Fields are numbered 8 through 112 with no gaps, which makes 105 members; no member has 0, so
    /// default(ExchangeFieldIndex) names no field.
    /// </summary>
    public enum ExchangeFieldIndex
    {
        Anniversary = 8,
        AssistantName = 9,
        AssistantTelephoneNumber = 10,
        BillingInformation = 11,
        Birthday = 12,
        Body = 13,
        Business2TelephoneNumber = 14,
        /// <summary>
        /// Each address block is the whole address followed by City, Country, PostalCode,
        /// PostOfficeBox, State and Street, so BusinessAddress at 15 runs to BusinessAddressStreet
        /// at 21; Home (52-58), Mailing (70-76) and Other (85-91) keep the same order.
        /// </summary>
        BusinessAddress = 15,
        BusinessAddressCity = 16,
        BusinessAddressCountry = 17,
        BusinessAddressPostalCode = 18,
        BusinessAddressPostOfficeBox = 19,
        BusinessAddressState = 20,
        BusinessAddressStreet = 21,
        BusinessFaxNumber = 22,
        BusinessHomePage = 23,
        BusinessTelephoneNumber = 24,
        CallbackTelephoneNumber = 25,
        CarTelephoneNumber = 26,
        Categories = 27,
        Children = 28,
        CompanyMainTelephoneNumber = 29,
        CompanyName = 30,
        ComputerNetworkName = 31,
        CreationTime = 32,
        CustomerID = 33,
        Department = 34,
        /// <summary>
        /// The three e-mail slots each repeat address, type and display name, so slot n's address
        /// is 35 + 3*(n-1): Email3Address is 35 + 6 = 41.
        /// </summary>
        Email1Address = 35,
        Email1AddressType = 36,
        Email1DisplayName = 37,
        Email2Address = 38,
        Email2AddressType = 39,
        Email2DisplayName = 40,
        Email3Address = 41,
        Email3AddressType = 42,
        Email3DisplayName = 43,
        FileAs = 44,
        FirstName = 45,
        FTPSite = 46,
        FullName = 47,
        GovernmentIDNumber = 48,
        HasPicture = 49,
        Hobby = 50,
        Home2TelephoneNumber = 51,
        HomeAddress = 52,
        HomeAddressCity = 53,
        HomeAddressCountry = 54,
        HomeAddressPostalCode = 55,
        HomeAddressPostOfficeBox = 56,
        HomeAddressState = 57,
        HomeAddressStreet = 58,
        HomeFaxNumber = 59,
        HomeTelephoneNumber = 60,
        IMAddress = 61,
        Importance = 62,
        Initials = 63,
        InternetFreeBusyAddress = 64,
        ISDNNumber = 65,
        JobTitle = 66,
        Language = 67,
        LastModificationTime = 68,
        LastName = 69,
        MailingAddress = 70,
        MailingAddressCity = 71,
        MailingAddressCountry = 72,
        MailingAddressPostalCode = 73,
        MailingAddressPostOfficeBox = 74,
        MailingAddressState = 75,
        MailingAddressStreet = 76,
        ManagerName = 77,
        MessageClass = 78,
        MiddleName = 79,
        Mileage = 80,
        MobileTelephoneNumber = 81,
        NickName = 82,
        OfficeLocation = 83,
        OrganizationalIDNumber = 84,
        OtherAddress = 85,
        OtherAddressCity = 86,
        OtherAddressCountry = 87,
        OtherAddressPostalCode = 88,
        OtherAddressPostOfficeBox = 89,
        OtherAddressState = 90,
        OtherAddressStreet = 91,
        OtherFaxNumber = 92,
        OtherTelephoneNumber = 93,
        PagerNumber = 94,
        PersonalHomePage = 95,
        PrimaryTelephoneNumber = 96,
        Profession = 97,
        RadioTelephoneNumber = 98,
        Sensitivity = 99,
        Size = 100,
        Spouse = 101,
        Subject = 102,
        Suffix = 103,
        TelexNumber = 104,
        Title = 105,
        TTYTDDTelephoneNumber = 106,
        User1 = 107,
        User2 = 108,
        User3 = 109,
        User4 = 110,
        UserCertificate = 111,
        WebPage = 112
    }

    /// <summary>
    /// Negative values are the four outcomes from UpsertFailure through Ignore, OnHold is 0, and
    /// the positive values rise from Pending to Posted; any check by sign or order relies on these
    /// numbers.
    /// </summary>
    public enum ExchangeContactStatus
    {
        UpsertFailure = -4,
        TargetNewer = -3,
        NoChanges = -2,
        Ignore = -1,
        OnHold = 0,
        Pending = 1,
        Committed = 2,
        Posted = 3
    }
}
