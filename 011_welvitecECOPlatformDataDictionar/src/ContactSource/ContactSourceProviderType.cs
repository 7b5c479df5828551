/*
 * Kinds of contact source provider, numbered from Exchange = 0 in declaration order, so reordering
 * shifts the values.
 */
namespace welvitec.ECOPlatform.DataDictionary.ContactSource
{
    public enum ContactSourceProviderType
    {
        Exchange = 0,
        AlternateContactSourceOLE,
        ActiveDirectory,
        BlackberryEnterpriseServerer,
        SQLiteAttachment,
        XMLFile,
        SalesForce,
    }
}
