/*
 * Wraps an EPS reference XML storage item, which holds columns and contacts. It can copy itself
 * and convert itself to a ReferenceXmlFile contract whose file type is EPS. Both the copy and the
 * contract are built inside the base class's ExecRead wrapper.
 */
namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
	using System;

	using ECOContractsDataDictionary = Core.Communication.Contracts.DataDictionary;

	public sealed class StorageReferenceXmlEPS: StorageReferenceXml
	{
		internal StorageReferenceXmlEPS(StorageColumnCollection columns, StorageSourceContactCollection contacts)
			: base(ECOContractsDataDictionary.DataDictionaryItemType.ReferenceXMLEPS, ECOContractsDataDictionary.DataDictionaryItemType.ReferenceXMLEPS.ToString(), columns, contacts) { }

		#region StorageItem Members
		/// <summary>
		/// When withoutContacts is true, the copy still gets cloned columns but no contacts.
		/// </summary>
		internal override StorageItem Clone(bool withoutContacts)
		{
			if (!withoutContacts)
				return Clone();
			else
				return CloneWithoutContacts();
		}

		/// <summary>
		/// T must be exactly ReferenceXmlFile, or the call throws. Because of that check, the later
		/// 'as T' cast never yields null.
		/// </summary>
		protected override T ToContract<T>()
		{
			if (typeof(T) != typeof(ECOContractsDataDictionary.ReferenceXmlFile))
				throw new ArgumentException(string.Concat("Type must be a [", typeof(ECOContractsDataDictionary.ReferenceXmlFile).FullName, "]"), "T");
			return ToContract() as T;
		}
		#endregion

		#region Public Members
		public StorageReferenceXmlEPS Clone()
		{
			return ExecRead<StorageReferenceXmlEPS>(() => new StorageReferenceXmlEPS(Columns.Clone(), Contacts.Clone()));
		}

		public StorageReferenceXmlEPS CloneWithoutContacts()
		{
			// Null is passed for contacts, so what the copy ends up with is decided by the
			// StorageReferenceXml constructor.
			return ExecRead<StorageReferenceXmlEPS>(() => new StorageReferenceXmlEPS(Columns.Clone(), null));
		}

		public ECOContractsDataDictionary.ReferenceXmlFile ToContract()
		{
			return ExecRead<ECOContractsDataDictionary.ReferenceXmlFile>(() =>
				new ECOContractsDataDictionary.ReferenceXmlFile(
					Type, Name, Columns.ToContract(), ECOContractsDataDictionary.ReferenceXmlFileType.EPS, Contacts.ToContract()));
		}
		#endregion
	}
}
