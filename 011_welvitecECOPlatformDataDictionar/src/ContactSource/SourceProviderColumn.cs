/*
 * Holds one field of the dictionary, with how an Exchange store, Active Directory, an OLE source
 * and MAPI each name it. Every value is set once by the constructor. ToExchangeField and
 * ToExchangeFieldValue give the Exchange view of the field that the Exchange providers take.
 */
using welvitec.Core.Redemption;
using welvitec.ECOPlatform.DataDictionary.Database;
using welvitec.ECOPlatform.ExchangeProvider.Content;

namespace welvitec.ECOPlatform.DataDictionary.ContactSource
{
    /// <summary>
    /// A column of the field dictionary (tOutlookFieldDDC): its name and where each kind of source keeps it.
    /// </summary>
    public class SourceProviderColumn
    {
        public SourceProviderColumn(long? id, string fieldName, ExchangeSourceType exchangeSourceType, long? exchangeId, string exchangePropID,
                                    string exchangePropGUID, RDOPropType exchangeValueType, string activeDirectoryAttr, string oleAttr, string mapiName)
        {
            Id = id;
            FieldName = fieldName;
            ExchangeSourceType = exchangeSourceType;
            ExchangeId = exchangeId;
            ExchangePropID = exchangePropID;
            ExchangePropGUID = exchangePropGUID;
            ExchangeValueType = exchangeValueType;
            ActiveDirectoryAttr = activeDirectoryAttr;
            OleAttr = oleAttr;
            MapiName = mapiName;
        }

        /// <summary>
        /// Null for a column built from a source's own name, as OleSourceProvider does for an
        /// unmatched result column. ToStorageColumns then gives such a column a custom index.
        /// </summary>
        public long? Id { get; private set; }
        public string FieldName { get; private set; }
        public ExchangeSourceType ExchangeSourceType { get; private set; }
        public long? ExchangeId { get; private set; }
        public string ExchangePropID { get; private set; }
        public string ExchangePropGUID { get; private set; }
        public RDOPropType ExchangeValueType { get; private set; }
        public string ActiveDirectoryAttr { get; private set; }
        public string OleAttr { get; private set; }
        public string MapiName { get; private set; }

        /// <summary>
        /// Only the Exchange and MAPI parts travel with the field. ActiveDirectoryAttr, OleAttr and
        /// ExchangeSourceType are left out.
        /// </summary>
        public ExchangeField ToExchangeField()
        {
            return new ExchangeField(FieldName, ExchangeId, ExchangePropID, ExchangePropGUID, ExchangeValueType, MapiName);
        }

        /// <summary>
        /// Builds a new ExchangeField on each call and pairs it with the value as text.
        /// </summary>
        public ExchangeFieldValue ToExchangeFieldValue(string value)
        {
            return new ExchangeFieldValue(ToExchangeField(), value);
        }
    }
}
