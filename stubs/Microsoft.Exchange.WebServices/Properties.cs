// Replacement of the EWS managed API (see README, "Replacements and stand-ins"): property definitions,
// property sets and search filters.
using System;
using System.Linq;
using ExchangeStandIn;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum MapiPropertyType
    {
        Null,
        Short,
        Integer,
        Long,
        Float,
        Double,
        Currency,
        Boolean,
        String,
        SystemTime,
        Binary,
        StringArray,
    }

    public enum EventType
    {
        Created,
        Modified,
        Deleted,
    }

    public enum BasePropertySet
    {
        IdOnly,
        FirstClassProperties,
    }

    public enum LogicalOperator
    {
        And,
        Or,
    }

    public abstract class PropertyDefinitionBase
    {
    }

    /// <summary>
    /// A MAPI property: by tag (the property id, the upper 16 bits of a MAPI tag), or named in a
    /// property set by number or by name. Its values are the MAPI type's: Short short, Integer int,
    /// Long long, Float/Double/Currency double, Boolean bool, String string, SystemTime DateTime,
    /// Binary byte[] (given as byte[] or base64), StringArray string[].
    /// </summary>
    public sealed class ExtendedPropertyDefinition : PropertyDefinitionBase
    {
        // PT_ types in the order of MapiPropertyType.
        private static readonly ushort[] Types =
        {
            PropertyValues.PT_UNSPECIFIED, PropertyValues.PT_I2, PropertyValues.PT_LONG, PropertyValues.PT_I8,
            PropertyValues.PT_R4, PropertyValues.PT_DOUBLE, PropertyValues.PT_CURRENCY, PropertyValues.PT_BOOLEAN,
            PropertyValues.PT_UNICODE, PropertyValues.PT_SYSTIME, PropertyValues.PT_BINARY, PropertyValues.PT_MV_UNICODE,
        };

        public ExtendedPropertyDefinition(int tag, MapiPropertyType mapiType)
        {
            Tag = tag;
            MapiType = mapiType;
        }

        public ExtendedPropertyDefinition(Guid propertySetId, int id, MapiPropertyType mapiType)
        {
            PropertySetId = propertySetId;
            Id = id;
            MapiType = mapiType;
        }

        public ExtendedPropertyDefinition(Guid propertySetId, string name, MapiPropertyType mapiType)
        {
            PropertySetId = propertySetId;
            Name = name;
            MapiType = mapiType;
        }

        public int? Tag { get; private set; }
        public Guid? PropertySetId { get; private set; }
        public int? Id { get; private set; }
        public string Name { get; private set; }
        public MapiPropertyType MapiType { get; private set; }

        internal PropertyKey Key
        {
            get
            {
                if (Tag != null)
                    return PropertyKey.Tag(Tag.Value);
                return Name != null ? PropertyKey.Named(PropertySetId.Value, Name) : PropertyKey.Named(PropertySetId.Value, Id.Value);
            }
        }

        internal ushort Type
        {
            get { return Types[(int)MapiType]; }
        }

        internal object GetValue(IPropertyHolder holder)
        {
            return holder.GetProperty(Key, Type);
        }

        internal void SetValue(IPropertyHolder holder, object value)
        {
            holder.SetProperty(Key, Type, ToStoreValue(value));
        }

        /// <summary>A value as the store takes it: binary text is base64, as EWS writes it.</summary>
        internal object ToStoreValue(object value)
        {
            return MapiType == MapiPropertyType.Binary && value is string ? Convert.FromBase64String((string)value) : value;
        }
    }

    public sealed class PropertySet
    {
        public PropertySet(BasePropertySet basePropertySet, params PropertyDefinitionBase[] additionalProperties)
        {
            BasePropertySet = basePropertySet;
            AdditionalProperties = additionalProperties;
        }

        public BasePropertySet BasePropertySet { get; private set; }
        public PropertyDefinitionBase[] AdditionalProperties { get; private set; }
    }

    public abstract class SearchFilter
    {
        internal abstract bool Matches(Item item);

        /// <summary>Equal as the store compares: strings ignoring case, binary by bytes, times in UTC, numbers by value.</summary>
        public sealed class IsEqualTo : SearchFilter
        {
            private readonly ExtendedPropertyDefinition _property;
            private readonly object _value;

            public IsEqualTo(PropertyDefinitionBase propertyDefinition, object value)
            {
                _property = (ExtendedPropertyDefinition)propertyDefinition;
                _value = value;
            }

            internal override bool Matches(Item item)
            {
                object given = PropertyValues.Convert(_property.ToStoreValue(_value), _property.Type);
                return PropertyValues.Compare(_property.GetValue(item.Stored), given) == 0;
            }
        }

        public sealed class SearchFilterCollection : SearchFilter
        {
            private readonly LogicalOperator _logicalOperator;
            private readonly SearchFilter[] _searchFilters;

            public SearchFilterCollection(LogicalOperator logicalOperator, params SearchFilter[] searchFilters)
            {
                _logicalOperator = logicalOperator;
                _searchFilters = searchFilters;
            }

            internal override bool Matches(Item item)
            {
                return _logicalOperator == LogicalOperator.And ? _searchFilters.All(f => f.Matches(item)) : _searchFilters.Any(f => f.Matches(item));
            }
        }
    }
}
