/*
 * Pairs an ExchangeField description with a string value, built either from raw parts or by
 * copying another field's parts. The value can be changed only inside the assembly. That is how
 * items update a stored field in place before sending it to the provider.
 */
using System;
using Microsoft.Exchange.WebServices.Data;
using welvitec.Core.Redemption;

namespace welvitec.ECOPlatform.ExchangeProvider.Content
{
    public class ExchangeFieldValue : ExchangeField
    {
        // copy-write (.ctor)
        private string _value;



        public ExchangeFieldValue(string fieldName, long? tagNum, string propID, string propGUID, RDOPropType valueType, string propName, string value, bool resolutionNeeded = false)
            : base(fieldName, tagNum, propID, propGUID, valueType, propName, resolutionNeeded)
        {
            _value = value;
        }


        /// <summary>
        /// Copies each member of exchangeField, so the new object keeps no reference to it; a null
        /// exchangeField throws while the base arguments are being evaluated.
        /// </summary>
        public ExchangeFieldValue(ExchangeField exchangeField, string value)
            : base(exchangeField.FieldName, 
                   exchangeField.TagNum, 
                   exchangeField.PropID, 
                   exchangeField.PropGUID, 
                   exchangeField.ValueType, 
                   exchangeField.PropName,
                   exchangeField.ResolutionNeeded)
        {
            _value = value;
        }



        public string Value
        {
            get { return _value; }
            internal set { _value = value; }
        }
    }
}
