/*
 * Outcome of looking up a contact field value; ValueFound is 0, the default.
 */
namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
    public enum GetContactFieldValueResult
    {
        ValueFound = 0,
        FieldAbsent,
        ColumnAbsent,
        ContactAbsent
    }
}
