/*
 * Builds property-value accessors for one MAPI property object, by numeric property tag or by
 * named-property parameters, passing the autosave flag on to each.
 */
using System;
using Redemption;

namespace welvitec.Core.Redemption
{
	public class RedemptionProperty
	{
		public RedemptionPropertyValue this[int propertyIDs]
		{
			get
			{
				return new RedemptionPropertyValue(_propertyObject, propertyIDs, _autoSave);
			}
		}

		public RedemptionPropertyValue this[RedemptionPropertyParameter propertyParameter]
		{
			get
			{
				return new RedemptionPropertyValue(_propertyObject, propertyParameter, _autoSave);
			}
		}

		private readonly _MAPIProp _propertyObject;
		private readonly bool _autoSave;

		internal RedemptionProperty(_MAPIProp propertyObject, bool autoSave)
		{
			_propertyObject = propertyObject;
			_autoSave = autoSave;
		}
	}

	public struct RedemptionPropertyParameter
	{
		public readonly object ID;
		public readonly string GUID;
		public readonly RDOPropType Type;

		public RedemptionPropertyParameter(object id, string guid, RDOPropType type)
		{
			ID = id;
			GUID = guid;
			Type = type;
		}

		public int GetIDsFromNames(dynamic rdoObject)
		{
			// ID and GUID are resolved to a tag at runtime through the dynamic object, and Type is
			// OR'ed in to form the full tag.
			return rdoObject.GetIDsFromNames(GUID, ID) | (int)Type;
		}
	}
}
