/*
 * Describes one MAPI property, either by a numeric tag or by a named-property ID plus a
 * property-set GUID, together with its value type. It converts that description into the forms two
 * back ends need. ToProperty yields an int tag or a RedemptionPropertyParameter, ToIDs resolves
 * the latter to a tag through a folder, and ToExtendedPropertyDefinition builds the EWS managed
 * API definition. The static properties are predefined fields, and each read builds a new
 * instance, so code elsewhere matches fields by FieldName rather than by reference. Instances do
 * not change after construction.
 */
using System;
using Microsoft.Exchange.WebServices.Data;
using welvitec.Core.Redemption;

namespace welvitec.ECOPlatform.ExchangeProvider.Content
{
    public class ExchangeField
    {
        private readonly string _fieldName;
        /// <summary>
        /// Set for standard properties; when it is null, PropID and PropGUID must both be present
        /// or the conversion methods throw.
        /// </summary>
        private readonly long? _tagNum;
        private readonly string _propID;
        private readonly string _propGUID;
        private readonly RDOPropType _valueType;
        private readonly string _propName;
        /// <summary>
        /// Among the predefined fields only Subject sets this flag; this class only stores and
        /// exposes it.
        /// </summary>
        private readonly bool _resolutionNeeded;

        

        public static ExchangeField EntryID
        {
            get { return new ExchangeField("EntryID", (long)RDOProperties.PR_ENTRYID, null, null, RDOPropType.PT_BINARY, RDOProperties.PR_ENTRYID.ToString()); }
        }

        public static ExchangeField LongTermEntryID
        {
            get { return new ExchangeField("LongTermEntryID", (long)RDOProperties.PR_LONGTERM_ENTRYID_FROM_TABLE, null, null, RDOPropType.PT_BINARY, RDOProperties.PR_LONGTERM_ENTRYID_FROM_TABLE.ToString()); }
        }

        public static ExchangeField DeliveryTime
        {
            get { return new ExchangeField("DeliveryTime", (long)RDOProperties.PR_MESSAGE_DELIVERY_TIME, null, null, RDOPropType.PT_SYSTIME, RDOProperties.PR_MESSAGE_DELIVERY_TIME.ToString()); }
        }

        public static ExchangeField Subject
        {
            get { return new ExchangeField("Subject", (long)RDOProperties.PR_SUBJECT, null, null, RDOPropType.PT_STRING8, RDOProperties.PR_SUBJECT.ToString(), true); }
        }

        public static ExchangeField DisplayName
        {
            get { return new ExchangeField("DisplayName", (long)RDOProperties.PR_DISPLAY_NAME, null, null, RDOPropType.PT_STRING8, RDOProperties.PR_DISPLAY_NAME.ToString()); }
        }

        /// <summary>
        /// A named property with no tag: the ID is hex text paired with its GUID, so ToProperty
        /// parses "8015" into the number 32789.
        /// </summary>
        public static ExchangeField HasPicture
        {
            get { return new ExchangeField("HasPicture", null, "8015", "{00062004-0000-0000-C000-000000000046}", RDOPropType.PT_BOOLEAN, "dispidHasPicture"); } 
        }

        /// <summary>
        /// Here the ID is a name; hex parsing fails on "Keywords", so both converters fall back to
        /// passing the name itself. PropName is null for this field.
        /// </summary>
        public static ExchangeField Keywords
        {
            get { return new ExchangeField("Keywords", null, "Keywords", "{00020329-0000-0000-C000-000000000046}", RDOPropType.PT_MV_UNICODE, null); }
        }

        /// <summary>
        /// The FieldName differs from the property's name, so lookups by field name must use
        /// "lastEditedDate".
        /// </summary>
        public static ExchangeField LastModificationTime
        {
            get { return new ExchangeField("lastEditedDate", (long)RDOProperties.PR_LAST_MODIFICATION_TIME, null, null, RDOPropType.PT_SYSTIME, RDOProperties.PR_LAST_MODIFICATION_TIME.ToString()); }

        }

        public static ExchangeField AttachmentNumber
        {
            get { return new ExchangeField("AttachmentNumber", (long)RDOProperties.PR_ATTACH_NUM, null, null, RDOPropType.PT_STRING8, RDOProperties.PR_ATTACH_NUM.ToString()); }
        }

        public static ExchangeField AttachmentLongFileName
        {
            get { return new ExchangeField("AttachmentLongFileName", (long)RDOProperties.PR_ATTACH_LONG_FILENAME, null, null, RDOPropType.PT_STRING8, RDOProperties.PR_ATTACH_LONG_FILENAME.ToString()); }
        }

        public static ExchangeField AttachmentHidden
        {
            get { return new ExchangeField("AttachmentHidden", (long)RDOProperties.PR_ATTACHMENT_HIDDEN, null, null, RDOPropType.PT_BOOLEAN, RDOProperties.PR_ATTACHMENT_HIDDEN.ToString()); }
        }

        public static ExchangeField AttachmentContactPhoto
        {
            get { return new ExchangeField("AttachmentContactPhoto", (long)RDOProperties.PR_ATTACHMENT_CONTACTPHOTO, null, null, RDOPropType.PT_STRING8, RDOProperties.PR_ATTACHMENT_CONTACTPHOTO.ToString()); }
        }

        /// <summary>
        /// A fixed file name string kept beside the attachment-photo field; it is not an
        /// ExchangeField.
        /// </summary>
        public static string AttachmentContactPhotoName { get { return "ContactPicture.jpg"; } }



        /// <summary>
        /// Only fieldName is validated. A field with neither a tag nor an ID/GUID pair is accepted
        /// here and fails only when it is converted.
        /// </summary>
        public ExchangeField(string fieldName, long? tagNum, string propID, string propGUID, RDOPropType valueType, string propName, bool resolutionNeeded = false)
        {
            if (string.IsNullOrEmpty(fieldName))
            {
                throw new ArgumentNullException("FieldName");
            }

            _fieldName = fieldName;
            _tagNum = tagNum;
            _propID = propID;
            _propGUID = propGUID;
            _valueType = valueType;
            _propName = propName;
            _resolutionNeeded = resolutionNeeded;
        }



        public string FieldName { get { return _fieldName; } }

        public long? TagNum { get { return _tagNum; } }

        public string PropID { get { return _propID; } }

        public string PropGUID { get { return _propGUID; } }

        public RDOPropType ValueType { get { return _valueType; } }

        public string PropName { get { return _propName; } }

        public bool ResolutionNeeded { get { return _resolutionNeeded; } }




        /// <summary>
        /// Returns dynamic so callers get either a boxed int tag or a RedemptionPropertyParameter.
        /// When a tag is present it takes precedence over the ID and GUID.
        /// </summary>
        public dynamic ToProperty()
        {
            if (TagNum != null)
            {
                // Convert.ToInt32 throws OverflowException for a tag outside the int range instead
                // of truncating it.
                return Convert.ToInt32(TagNum.Value);
            }

            if ((PropID != null) && (PropGUID != null))
            {
                int tag = 0;
                // If parsing fails, tag stays 0 and the string ID is passed instead. For example
                // "8015" becomes 32789, while "Keywords" stays text. An ID that parses to 0 also
                // goes the string route.
                int.TryParse(PropID, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out tag);
                return new RedemptionPropertyParameter((tag != 0) ? tag : (object)PropID, PropGUID, ValueType);
            }

            throw new ArgumentNullException("ExchangeField", "ExchangeId or ExchangePropID and ExchangePropGUID properties shouldn't be NULL");
        }

        /// <summary>
        /// Produces a numeric property tag: a plain tag passes straight through, while a named
        /// property is looked up with the folder's GetIDsFromNames.
        /// </summary>
        public int ToIDs(IRedemptionFolder redemptionFolder)
        {
            dynamic property = ToProperty();
            return (property is int)
                ? (int)property
                : redemptionFolder.GetIDsFromNames((RedemptionPropertyParameter)property);
        }


        /// <summary>
        /// A tag maps through the RDOProperties extension. A named property maps by GUID plus a
        /// numeric ID, or by name when hex parsing fails. The MAPI type comes from ValueType.
        /// </summary>
        internal ExtendedPropertyDefinition ToExtendedPropertyDefinition()
        {
            ExtendedPropertyDefinition definition;
            if (TagNum != null)
            {
                definition = ((RDOProperties)(Convert.ToInt32(TagNum.Value))).ToExtendedPropertyDefinition();
            }
            else if (!string.IsNullOrEmpty(PropGUID) && !string.IsNullOrEmpty(PropID))
            {
                // new Guid throws FormatException when PropGUID is not valid GUID text.
                Guid propertyGuid = new Guid(PropGUID);
                int propertyId = -1;
                // Unlike ToProperty, an ID that parses to 0 stays numeric here, and parsing uses a
                // fixed culture rather than the current one.
                if (int.TryParse(PropID, System.Globalization.NumberStyles.HexNumber, new System.Globalization.CultureInfo("en-US"), out propertyId))
                {
                    definition = new ExtendedPropertyDefinition(propertyGuid, propertyId, ValueType.ToMapiPropertyType());
                }
                else
                {
                    definition = new ExtendedPropertyDefinition(propertyGuid, PropID, ValueType.ToMapiPropertyType());
                }
            }
            else
            {
                throw new ArgumentNullException("ExchangeField", "ExchangeId or ExchangePropID and ExchangePropGUID properties shouldn't be NULL");
            }
            return definition;
        }
    }
}
