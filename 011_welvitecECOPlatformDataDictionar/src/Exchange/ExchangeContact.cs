/*
 * Wraps an Exchange contact item so that its typed fields can be read and written, and so that its
 * picture can be managed. Field access goes through GetFieldValue and SetFieldValue, with a
 * converter chosen by the column's property type. UpdateProperties maps incoming name/value
 * strings onto data dictionary columns, and GetProperties reads requested fields back into a
 * dictionary. A picture is stored in two places: as a hidden full-size attachment named by the
 * configured display name, and as the contact's own picture at the configured size. JPEG copies
 * are cached on disk under Runtime.PicturesPath, named by the normalized long-term entry ID plus
 * an optional size suffix. GetPicture fills that cache lazily through CachePicture, while
 * SetPicture and RemovePicture clear every cached file before they change any attachments.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using welvitec.Core;
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;
using welvitec.Core.Redemption;
using welvitec.ECOPlatform.Core;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.ECOPlatform.ExchangeProvider;
using welvitec.ECOPlatform.ExchangeProvider.Content;

namespace welvitec.ECOPlatform.DataDictionary.Exchange
{
	internal sealed class ExchangeContact : ExchangeItemBase
	{
		internal ExchangeContact(ExchangeItem exchangeItem) : base(exchangeItem) { }

		#region Properties

		internal bool HasPicture
		{
			// Reads the raw field once through the converter, passing false as the fallback for
			// the bool conversion, and then unwraps the cached nullable value.
			get { return GetFieldValue<NullableClass<bool>>(ExchangeField.HasPicture.FieldName, exchangeValue => new ExchangeCachedFieldValue(ExchangeProviderBase.ConvertValueTo(exchangeValue, false))).Value; }
			set { SetFieldValue(ExchangeField.HasPicture.FieldName, new ExchangeCachedFieldValue(value)); }
		}

		/// <summary>
		/// Lock guarding the one-time creation of the picture column set.
		/// </summary>
		private static object _columnsPictureLockObject = new object();
		private static ExchangeField[] _columnsPicture = null;
		/// <summary>
		/// Column set built only once, on first read; the second null check inside the lock stops
		/// two threads that both saw null from each building the array.
		/// </summary>
		internal static ExchangeField[] ColumnsPicture
		{
			get
			{
				if (_columnsPicture == null)
				{
					lock (_columnsPictureLockObject)
					{
						if (_columnsPicture == null) _columnsPicture = new[]
						                                               	{
						                                               		ExchangeField.LongTermEntryID,
						                                               		ExchangeField.Subject,
						                                               		ExchangeField.HasPicture,
						                                               	};
					}
				}
				return _columnsPicture;
			}
		}

		private static object _columnsAttachmentLockObject = new object();
		private static ExchangeField[] _columnsAttachment = null;
		/// <summary>
		/// Same lazy pattern as ColumnsPicture; only DisplayName is needed, because
		/// FindCustomPictureAttachmentIndex matches attachments by that field alone.
		/// </summary>
		internal static ExchangeField[] ColumnsAttachment
		{
			get
			{
				if (_columnsAttachment == null)
				{
					lock (_columnsAttachmentLockObject)
					{
						if (_columnsAttachment == null) _columnsAttachment = new[]
						                                                     	{
						                                                     		ExchangeField.DisplayName,
						                                                     	};
					}
				}
				return _columnsAttachment;
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Builds a one-element filter: the key "uniqueID" filters directly on EntryID, and any
		/// other key is resolved through the data dictionary column, which turns the text into a
		/// typed filter value.
		/// </summary>
		internal static ExchangeFieldValue[] MakeFilter(string keyFieldName, string keyFieldValue)
		{
			return new[]
			       	{
			       		keyFieldName == "uniqueID" ? new ExchangeFieldValue(ExchangeField.EntryID, keyFieldValue) : DataDictionaryContainer.Instance.GetColumnByName(keyFieldName, true).ToExchangeFieldValue(keyFieldValue),
			       	};
		}

		/// <summary>
		/// Stages each pair as a typed field value; it only calls SetFieldValue and never calls
		/// SaveChanges. Unknown column names and unhandled value types are logged as warnings and
		/// skipped rather than thrown, so one bad pair does not stop the rest.
		/// </summary>
		internal void UpdateProperties(IDictionary<string, string> propertyValues)
		{
			foreach (KeyValuePair<string, string> itemPair in propertyValues)
			{
				ContactSource.SourceProviderColumn matchedColumn = DataDictionaryContainer.Instance.GetColumnByName(itemPair.Key, true);
				if (matchedColumn == null)
					Tracer.TraceMessage("[" + itemPair.Key + "] column was not found and will be skipped", EntryType.Warning);
				else switch (matchedColumn.ExchangeValueType)
				{
					case RDOPropType.PT_LONG:
						// For example, "42" becomes the int 42; 0 is passed as the fallback for
						// the conversion.
						SetFieldValue(matchedColumn.FieldName, new ExchangeCachedFieldValue(ExchangeProviderBase.ConvertValueTo(itemPair.Value, 0)));
						break;
					case RDOPropType.PT_I8:
						SetFieldValue(matchedColumn.FieldName, new ExchangeCachedFieldValue(ExchangeProviderBase.ConvertValueTo(itemPair.Value, 0L)));
						break;
					case RDOPropType.PT_BOOLEAN:
						SetFieldValue(matchedColumn.FieldName, new ExchangeCachedFieldValue(ExchangeProviderBase.ConvertValueTo(itemPair.Value, false)));
						break;
					case RDOPropType.PT_STRING8:
						SetFieldValue(matchedColumn.FieldName, new ExchangeCachedFieldValue(itemPair.Value));
						break;
					case RDOPropType.PT_SYSTIME:
						SetFieldValue(matchedColumn.FieldName, new ExchangeCachedFieldValue(ExchangeProviderBase.ConvertValueTo(itemPair.Value, DateTime.MinValue)));
						break;
					case RDOPropType.PT_MV_UNICODE:
						// The multi-value string is converted to a string array and cached with a
						// null separator.
						SetFieldValue(matchedColumn.FieldName, new ExchangeCachedFieldValue(ExchangeProviderBase.ConvertValueTo(itemPair.Value, (String[])null), (String)null));
						break;
					default:
						Tracer.TraceMessage("[" + matchedColumn.ExchangeValueType + "] is unhandled type of Exchange Field Value and it will be skipped", EntryType.Warning);
						break;
				}
			}
		}

		/// <summary>
		/// Reads each requested field through the same type-keyed converters that UpdateProperties
		/// uses and keys the result by FieldName. Dictionary.Add throws on a field name that
		/// appears twice, and an unknown value type throws, unlike the skip-and-warn behaviour of
		/// UpdateProperties.
		/// </summary>
		internal Dictionary<string, ExchangeValue> GetProperties(IEnumerable<ExchangeField> propertys)
		{
			Dictionary<string, ExchangeValue> retVal = new Dictionary<string, ExchangeValue>();
			foreach (var field in propertys)
			{
				switch (field.ValueType)
				{
					case RDOPropType.PT_LONG:
						retVal.Add(field.FieldName, new ExchangeValue(GetFieldValue<NullableClass<int>>(field.FieldName, exchangeValue => new ExchangeCachedFieldValue(ExchangeProviderBase.ConvertValueTo(exchangeValue, 0))).Value));
						break;
					case RDOPropType.PT_I8:
						retVal.Add(field.FieldName, new ExchangeValue(GetFieldValue<NullableClass<long>>(field.FieldName, exchangeValue => new ExchangeCachedFieldValue(ExchangeProviderBase.ConvertValueTo(exchangeValue, 0L))).Value));
						break;
					case RDOPropType.PT_BOOLEAN:
						retVal.Add(field.FieldName, new ExchangeValue(GetFieldValue<NullableClass<bool>>(field.FieldName, exchangeValue => new ExchangeCachedFieldValue(ExchangeProviderBase.ConvertValueTo(exchangeValue, false))).Value));
						break;
					case RDOPropType.PT_STRING8:
						retVal.Add(field.FieldName, new ExchangeValue(GetFieldValue<String>(field.FieldName, exchangeValue => new ExchangeCachedFieldValue(exchangeValue))));
						break;
					case RDOPropType.PT_SYSTIME:
						retVal.Add(field.FieldName, new ExchangeValue(GetFieldValue<NullableClass<DateTime>>(field.FieldName, exchangeValue => new ExchangeCachedFieldValue(ExchangeProviderBase.ConvertValueTo(exchangeValue, DateTime.MinValue))).Value));
						break;
					case RDOPropType.PT_MV_UNICODE:
						retVal.Add(field.FieldName, new ExchangeValue(GetFieldValue<String[]>(field.FieldName, exchangeValue => new ExchangeCachedFieldValue(ExchangeProviderBase.ConvertValueTo(exchangeValue, (String[])null), (String)null))));
						break;
					default:
						throw new Exception("[" + field.ValueType + "] type of Exchange property is unknown");
				}
			}
			return retVal;
		}

		#endregion Methods

		#region Picture

		/// <summary>
		/// Looks for the cached file for this size, for example the normalized ID followed by
		/// "_96.jpg" when the size is 96, and fills it on a miss. CachePicture logs its failures
		/// instead of throwing, and it writes nothing when HasPicture is false, so in that case
		/// ReadAllBytes throws because the file is missing.
		/// </summary>
		internal byte[] GetPicture(int pictureSize)
		{
			String sizePicturePath = GetPictureFilePath(BaseItem.LongTermEntryID, pictureSize);
			if (!File.Exists(sizePicturePath)) CachePicture(pictureSize, sizePicturePath);
			return File.ReadAllBytes(sizePicturePath);
		}

		/// <summary>
		/// A null picture removes the current one. Otherwise the input must have pixels and be
		/// square, and a size must be configured, all checked before anything is changed.
		/// </summary>
		internal void SetPicture(ContactPicture picture)
		{
			if (picture == null)
			{
				RemovePicture();
				return;
			}
			if (picture.Pixels == null) throw new ArgumentNullException("PicturePixels");
			if (picture.Width != picture.Height) throw new ArgumentException("Picture width and height should be equal", "size");
			if (DataDictionaryContainer.eData.McrContactPictureSize == null) throw new ArgumentNullException("McrContactPictureSize");

			try
			{
				// Clears the old cached files, attachments and contact picture first, so that
				// stale resized copies cannot be served after the change.
				RemovePicture();
				
				// Pixels are row-major ARGB ints: with width 4, row 1 and column 2 read index
				// 1*4+2 = 6.
				Bitmap originalPicture = new Bitmap(picture.Width, picture.Height);
				for (Int32 row = 0; row < picture.Height; row++)
					for (Int32 column = 0; column < picture.Width; column++)
						originalPicture.SetPixel(column, row, Color.FromArgb(picture.Pixels[row * picture.Width + column]));

				// The full-size file uses the path without a size suffix and is attached hidden
				// under the configured display name; FindCustomPictureAttachmentIndex later finds
				// it by that name.
				String attachmentPath = GetPictureFilePath();
				using (var fullImageFileStream = new FileStream(attachmentPath, FileMode.Create))
					SavePictureToFile(originalPicture, fullImageFileStream);
				
				BaseItem.AddAttachment(attachmentPath
					, new ExchangeFieldValue(ExchangeField.DisplayName, DataDictionaryContainer.eData.McrContactPictureExchangeDisplayName)
					, new ExchangeFieldValue(ExchangeField.AttachmentLongFileName, DataDictionaryContainer.eData.McrContactPictureExchangeDisplayName)
					, new ExchangeFieldValue(ExchangeField.AttachmentHidden, "TRUE"));
				Tracer.TraceMessage("Full size custom picture was added to [" + Subject + "] Exchange contact", EntryType.Debug);

				// A square resize to the configured size is written to the size-suffixed cache
				// path and becomes the contact's own picture.
				var resizedImagePath = GetPictureFilePath(DataDictionaryContainer.eData.McrContactPictureSize.Value);
				using (var resizedImageFileStream = new FileStream(resizedImagePath, FileMode.Create))
					SavePictureToFile(welvitec.Core.Common.Graphics.ResizeImage(originalPicture, DataDictionaryContainer.eData.McrContactPictureSize.Value, DataDictionaryContainer.eData.McrContactPictureSize.Value), resizedImageFileStream);

				BaseItem.AddPictureToContact(resizedImagePath);
				Tracer.TraceMessage("Picture was added to [" + Subject + "] Exchange contact", EntryType.Debug);

			}
			catch (Exception error) { throw new Exception("Can't save picture of [" + Subject + "] Exchange contact", error); }
		}

		/// <summary>
		/// A null size means the full-size file. For a sized request, it first calls itself with a
		/// null size to make sure the full-size file exists, then resizes from that file on disk.
		/// It returns early when the target is already cached or the contact has no picture, and
		/// any failure is traced rather than thrown.
		/// </summary>
		private void CachePicture(Int32? size, String picturePath)
		{
			if (picturePath == null) picturePath = GetPictureFilePath(size);

			try
			{
				if (File.Exists(picturePath) || !HasPicture) return;

				String fullImagePath = GetPictureFilePath();
				// The recursive call uses fullImagePath, so the full-size file is written before
				// the sized branch below checks for it.
				if (size != null) CachePicture(null, fullImagePath);

				if (size == null)
				{
					Bitmap picture = null;
					Int32[] attachmentsIndexs = FindCustomPictureAttachmentIndex();
					// Projecting to Int32? makes FirstOrDefault return null for no match, rather
					// than 0, which would be a valid attachment index.
					Int32? attachmentsIndex = (from attachmentIndex in attachmentsIndexs select (Int32?)attachmentIndex).FirstOrDefault();

					if (attachmentsIndex.HasValue)
					{
						ExchangeAttachment attachment = BaseItem.GetAttachment(attachmentsIndex.Value);
						if (attachment != null)
							using (MemoryStream attachmentData = new MemoryStream(attachment.Data))
							{
								// Image.FromStream throws ArgumentException on undecodable data;
								// catching it leaves picture null so that the fallback to the
								// contact picture runs.
								try { picture = new Bitmap(Image.FromStream(attachmentData)); }
								catch (ArgumentException) { Tracer.TraceMessage("Picture of Exchange contact has invalid data stream", EntryType.Warning); }
								if (picture != null) Tracer.TraceMessage("Custom picture of [" + this.Subject + "] Exchange contact was retrieved from attachment", EntryType.Debug);
								else Tracer.TraceMessage("Custom picture of [" + this.Subject + "] Exchange contact was not found in the attachments", EntryType.Warning);
							}
					}
					if (picture == null)
					{
						// Falls back to the contact's own picture when there is no usable custom
						// attachment.
						picture = BaseItem.GetPictureOfContact();
						if (picture != null) Tracer.TraceMessage("Default contact picture of [" + this.Subject + "] Exchange contact was retrieved as custom picture", EntryType.Debug);
						else Tracer.TraceMessage("Default contact picture of [" + this.Subject + "] Exchange contact was not fetched", EntryType.Warning);
					}
					if (picture != null)
					{
						using (var fileStream = new FileStream(picturePath, FileMode.Create))
							SavePictureToFile(picture, fileStream);
						Tracer.TraceMessage("Custom picture of [" + this.Subject + "] Exchange contact was saved to file + [" + picturePath + "]", EntryType.Debug);
					}
				}
				else if (File.Exists(fullImagePath))
				{
					// Resizes the full-size cached file to a square of the requested size.
					using (var fullImage = new Bitmap(fullImagePath))
					using (var fileStream = new FileStream(picturePath, FileMode.Create))
						SavePictureToFile(welvitec.Core.Common.Graphics.ResizeImage(fullImage, size.Value, size.Value), fileStream);
					Tracer.TraceMessage("Resized picture of [" + this.Subject + "] Exchange contact was saved to file + [" + picturePath + "]", EntryType.Debug);
				}
			}
			catch (Exception error) { Tracer.TraceException(new Exception("Can't cache picture of [" + Subject + "] Exchange contact", error), EntryType.Error); }
		}

		/// <summary>
		/// Deletes every cached JPEG whose name starts with the normalized entry ID, which covers
		/// the full-size file and all sized copies. It then removes each matching attachment and
		/// the contact picture, and wraps any failure with the contact's subject.
		/// </summary>
		private void RemovePicture()
		{
			try
			{
				// Only the top directory is searched, which matches where GetPictureFilePath puts
				// the files.
				var picturesInDirectory = Directory.GetFiles(Runtime.PicturesPath, Utils.NormalizeFileName(BaseItem.LongTermEntryID) + "*.jpg", SearchOption.TopDirectoryOnly);
				foreach (String picturePath in picturesInDirectory)
				{
					File.Delete(picturePath);
					Tracer.TraceMessage("[" + picturePath + "] picture file of [" + Subject + "] Exchange contact was removed", EntryType.Debug);
				}
				Tracer.TraceMessage("All cached pictures of [" + Subject + "] Exchange contact was removed", EntryType.Debug);

				Int32[] attachmentsIndexs = FindCustomPictureAttachmentIndex();
				if (attachmentsIndexs != null && attachmentsIndexs.Length > 0)
				{
					foreach(Int32 attachmentsIndex in attachmentsIndexs) BaseItem.RemoveAttachment(attachmentsIndex);
					Tracer.TraceMessage("Full size custom picture of [" + Subject + "] Exchange contact was removed", EntryType.Debug);
				}
				else Tracer.TraceMessage("Full size custom picture of [" + Subject + "] Exchange contact was not found in the attachments", EntryType.Warning);

				BaseItem.RemovePictureFromContact();
				Tracer.TraceMessage("Picture of [" + Subject + "] Exchange contact was removed", EntryType.Debug);
			}
			catch (Exception error) { throw new Exception("Can't remove picture of [" + Subject + "] Exchange contact", error); }
		}

		/// <summary>
		/// Loads each attachment with only the DisplayName column and returns the indexes whose
		/// name equals the configured picture display name; the array is empty when none match.
		/// </summary>
		private int[] FindCustomPictureAttachmentIndex()
		{
			List<int> indexList = new List<int>();
			Int32 attachmentsCount = BaseItem.GetAttachmentsCount();
			for (Int32 index = 0; index < attachmentsCount; index++)
			{
				ExchangeAttachment attachment = BaseItem.GetAttachment(index, false, ColumnsAttachment);
				if (attachment.DisplayName == DataDictionaryContainer.eData.McrContactPictureExchangeDisplayName) indexList.Add(index);
			}
			return indexList.ToArray();
		}

		private void SavePictureToFile(Bitmap picture, FileStream fileStream)
		{
			// SingleOrDefault gives null when no JPEG encoder is found and throws if more than one
			// matches.
			var jpegCodecInfo = (from codec in System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders() where codec.MimeType == "image/jpeg" select codec).SingleOrDefault();
			if (jpegCodecInfo == null) throw new Exception("Can't find [image/jpeg] image encoder");

			var encoder = System.Drawing.Imaging.Encoder.Quality;
			// JPEG quality is set to 100.
			var encoderParameter = new System.Drawing.Imaging.EncoderParameter(encoder, 100L);

			// The parameterless EncoderParameters constructor allocates a single slot, which is
			// filled at index 0.
			var encoderParameters = new System.Drawing.Imaging.EncoderParameters();
			encoderParameters.Param[0] = encoderParameter;

			//file stream is opened and closed properly in upper code
			picture.Save(fileStream, jpegCodecInfo, encoderParameters);
		}

		private string GetPictureFilePath(Int32? size = null)
		{
			return GetPictureFilePath(BaseItem.LongTermEntryID, size);
		}

		private string GetPictureFilePath(string uniqueID, Int32? size = null)
		{
			// For example, a normalized ID "X" with size 48 gives PicturesPath/X_48.jpg; with no
			// size it gives PicturesPath/X.jpg.
			return Path.Combine(Runtime.PicturesPath, Utils.NormalizeFileName(uniqueID) + (size.HasValue ? "_" + size.Value.ToString() : String.Empty) + ".jpg");
		}

		#endregion Picture
	}
}
