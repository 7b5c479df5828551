// Host stand-in for the FENRELIA service ("Exchange Data Layer", see README, "Replacements and stand-ins"):
// the operations on the Exchange stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ExchangeStandIn;

namespace FENRELIA.StandIn
{
    /// <summary>
    /// Carries out one request on the Exchange stand-in, for the request's user (else the service's
    /// own mailbox). Folders and items are found by hex entry ID in that mailbox or the public
    /// store; a sent message goes to Sent Items; the contact picture is ContactPicture.jpg;
    /// attachments are addressed by 0-based index.
    /// </summary>
    internal sealed class Operations
    {
        private const int PR_SUBJECT = 0x0037001F, PR_BODY = 0x1000001F, PR_ATTACHMENT_HIDDEN = 0x7FFE000B,
            PR_ATTACH_CONTENT_ID = 0x3712001F, PR_ATTACH_FLAGS = 0x37140003, PR_ATTACH_MIME_TAG = 0x370E001F;
        private readonly FENRELIA_Request _request;
        private readonly Mailbox _mailbox;
        private readonly FENRELIA_Response _response = new FENRELIA_Response();

        internal Operations(FENRELIA_Request request, string alias, string profile)
        {
            _request = request;
            Store store = Store.Open();
            string user = string.IsNullOrEmpty(request.User) ? alias : request.User;
            _mailbox = string.IsNullOrEmpty(user) ? store.LogonProfile(profile) : store.Logon(user);
        }

        internal FENRELIA_Response Run()
        {
            switch (_request.Operation)
            {
                case FENRELIA_Operation.Logon: Logon(); break;
                case FENRELIA_Operation.GetFolder: _response.Folders = new[] { Info(FindFolder()) }; break;
                case FENRELIA_Operation.GetSubFolders: _response.Folders = FindFolder().GetFolders().Select(Info).ToArray(); break;
                case FENRELIA_Operation.AddFolder: _response.Folders = new[] { Info(FindFolder().CreateFolder(_request.Name, _request.FolderClass ?? "IPF.Note")) }; break;
                case FENRELIA_Operation.GetItems: GetItems(); break;
                case FENRELIA_Operation.SetItemValues: SetItemValues(); break;
                case FENRELIA_Operation.DeleteItems: DeleteItems(); break;
                case FENRELIA_Operation.AddItem: AddItem(); break;
                case FENRELIA_Operation.SendMessage: SendMessage(); break;
                case FENRELIA_Operation.GetAttachmentCount: _response.Count = FindItem().Attachments.Count; break;
                case FENRELIA_Operation.GetAttachment: GetAttachment(); break;
                case FENRELIA_Operation.AddAttachment: AddAttachment(); break;
                case FENRELIA_Operation.RemoveAttachment: Change(item => item.Attachments.RemoveAt(_request.AttachmentIndex)); break;
                case FENRELIA_Operation.AddPicture: Change(item => item.SetContactPicture(_request.Data)); break;
                case FENRELIA_Operation.GetPicture: _response.Bytes = FindItem().GetContactPicture(); break;
                case FENRELIA_Operation.RemovePicture: Change(item => item.RemoveContactPicture()); break;
                default: throw new NotSupportedException("Unknown operation [" + _request.Operation + "]");
            }
            return _response;
        }

        /// <summary>The store roots: the mailbox's root folder and the public "All Public Folders".</summary>
        private void Logon()
        {
            _response.Data = new Hashtable
            {
                { "FENRELIA_MAILBOX_STORE_ENTRYID", _mailbox.Store.Root.EntryIdHex },
                { "FENRELIA_PF_STORE_ENTRYID", _mailbox.Store.Server.PublicStore.GetDefaultFolder("IpmSubtree").EntryIdHex },
                { "FENRELIA_USER_SMTP", _mailbox.Smtp },
            };
        }

        private void GetItems()
        {
            FENRELIA_Field[] fields = _request.Fields ?? new FENRELIA_Field[0];
            _response.Rows = FindFolder().GetItems()
                .Where(item => Matches(item, true))
                .Select(item => new FENRELIA_Row { EntryID = item.EntryIdHex, Values = fields.Select(f => FieldValues.Encode(f, item)).ToArray() })
                .ToArray();
        }

        private void SetItemValues()
        {
            Change(item => SetValues(item, _request.Values));
        }

        /// <summary>Deletes the items that match the filter; an empty filter deletes nothing.</summary>
        private void DeleteItems()
        {
            List<Item> items = FindFolder().GetItems().Where(item => Matches(item, false)).ToList();
            items.ForEach(item => item.Delete());
            _response.Count = items.Count;
        }

        private void AddItem()
        {
            Item item = FindFolder().CreateItem(_request.MessageClass ?? "IPM.Note");
            SetValues(item, _request.Values);
            item.Save();
            _response.EntryID = item.EntryIdHex;
        }

        /// <summary>
        /// Sends a message from the mailbox; attachments are inline images, as the RDO provider adds
        /// them: hidden, the name as content ID, flags 8, an image MIME type from the name's extension.
        /// </summary>
        private void SendMessage()
        {
            Item mail = _mailbox.Store.GetDefaultFolder("Outbox").CreateItem("IPM.Note");
            mail.SetProperty(PR_SUBJECT, _request.Subject);
            mail.SetProperty(PropertyKey.ForMember("BodyFormat"), PropertyValues.PT_LONG, _request.BodyFormat);
            if (_request.BodyFormat == 2 || _request.BodyFormat == 3)
                mail.SetProperty(PropertyKey.ForMember(_request.BodyFormat == 2 ? "HTMLBody" : "RTFBody"), PropertyValues.PT_UNICODE, _request.Body);
            else
                mail.SetProperty(PR_BODY, _request.Body);
            string[] addresses = _request.Recipients ?? new string[0];
            for (int i = 0; i < addresses.Length; i++)
                mail.Recipients.Add(new Recipient { Name = _request.RecipientNames != null ? _request.RecipientNames[i] : addresses[i], Address = addresses[i], AddressType = "SMTP" });
            string[] names = _request.AttachmentNames ?? new string[0];
            for (int i = 0; i < names.Length; i++)
            {
                Attachment attachment = mail.AddAttachment(names[i], _request.AttachmentData[i], names[i]);
                attachment.SetProperty(PR_ATTACHMENT_HIDDEN, true);
                attachment.SetProperty(PR_ATTACH_CONTENT_ID, names[i]);
                attachment.SetProperty(PR_ATTACH_FLAGS, 8);
                int dot = names[i].LastIndexOf('.');
                if (dot >= 0)
                    attachment.SetProperty(PR_ATTACH_MIME_TAG, "image/" + names[i].Substring(dot + 1));
            }
            mail.Submit(_mailbox.Store);
            _response.EntryID = mail.EntryIdHex;
        }

        private void GetAttachment()
        {
            Attachment attachment = FindItem().Attachments[_request.AttachmentIndex];
            FENRELIA_Field[] fields = _request.Fields ?? new FENRELIA_Field[0];
            _response.Bytes = attachment.Data;
            _response.Rows = new[] { new FENRELIA_Row { Values = fields.Select(f => FieldValues.Encode(f, attachment)).ToArray() } };
        }

        private void AddAttachment()
        {
            Item item = FindItem();
            Attachment attachment = item.AddAttachment(_request.Name, _request.Data, null);
            SetValues(attachment, _request.Values);
            item.Save();
            _response.Count = attachment.Number;
        }

        private void Change(Action<Item> change)
        {
            Item item = FindItem();
            change(item);
            item.Save();
        }

        private Folder FindFolder()
        {
            string entryId = _request.FolderEntryID ?? "";
            Folder folder = _mailbox.Store.FindFolder(entryId) ?? _mailbox.Store.Server.PublicStore.FindFolder(entryId);
            if (folder == null)
                throw MapiErrors.NotFound("Folder [" + entryId + "]");
            return folder;
        }

        private Item FindItem()
        {
            Item item = FindFolder().Store.FindItem(_request.ItemEntryID ?? "");
            if (item == null)
                throw MapiErrors.NotFound("Item [" + _request.ItemEntryID + "]");
            return item;
        }

        /// <summary>Path as Redemption's FolderPath: \\store name\names below the IPM subtree.</summary>
        private static FENRELIA_FolderInfo Info(Folder folder)
        {
            List<string> names = new List<string>();
            for (Folder f = folder; f.Parent != null && f.Role != "IpmSubtree"; f = f.Parent)
                names.Insert(0, f.Name);
            return new FENRELIA_FolderInfo
            {
                EntryID = folder.EntryIdHex,
                Name = folder.Name,
                FolderClass = folder.ContainerClass,
                Path = @"\\" + folder.Store.Name + string.Concat(names.Select(n => @"\" + n)),
                ItemCount = folder.GetItems().Count,
                HasSubFolders = folder.GetFolders().Count > 0,
            };
        }

        /// <summary>AND of the filter's restrictions, or OR with FilterIsOr; an empty filter gives whenNoFilter.</summary>
        private bool Matches(IPropertyHolder item, bool whenNoFilter)
        {
            FENRELIA_Restriction[] filter = _request.Filter;
            if (filter == null || filter.Length == 0)
                return whenNoFilter;
            Func<FENRELIA_Restriction, bool> test = restriction => FieldValues.Test(item, restriction);
            return _request.FilterIsOr ? filter.Any(test) : filter.All(test);
        }

        private static void SetValues(IPropertyHolder holder, FENRELIA_FieldValue[] values)
        {
            foreach (FENRELIA_FieldValue value in values ?? new FENRELIA_FieldValue[0])
                holder.SetProperty(FieldValues.Key(value.Field), FieldValues.Type(value.Field), FieldValues.Decode(value, value.Field));
        }
    }

    /// <summary>Fields and their values on the wire (see FENRELIA_FieldValue) and in the store.</summary>
    internal static class FieldValues
    {
        internal static PropertyKey Key(FENRELIA_Field field)
        {
            if (field.Tag != 0)
                return PropertyKey.Tag((field.Tag >> 16) & 0xFFFF);
            Guid set = new Guid(field.PropSetGuid);
            int id;
            return int.TryParse(field.PropId, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out id) ? PropertyKey.Named(set, id) : PropertyKey.Named(set, field.PropId);
        }

        /// <summary>The store's type: its strings are Unicode.</summary>
        internal static ushort Type(FENRELIA_Field field)
        {
            switch (field.Type)
            {
                case FENRELIA_FieldType.FENRELIA_FIELD_TYPE_PT_STRING8: return PropertyValues.PT_UNICODE;
                case FENRELIA_FieldType.FENRELIA_FIELD_TYPE_PT_MV_STRING8: return PropertyValues.PT_MV_UNICODE;
                default: return (ushort)field.Type;
            }
        }

        /// <summary>The holder's value of the field, or null when it has none.</summary>
        internal static FENRELIA_FieldValue Encode(FENRELIA_Field field, IPropertyHolder holder)
        {
            object value = holder.GetProperty(Key(field), Type(field));
            if (value == null)
                return null;
            FENRELIA_FieldValue result = new FENRELIA_FieldValue { Field = field, ColumnType = FENRELIA_ColumnType.FENRELIA_COLUMN_TYPE_STRING };
            switch (field.Type)
            {
                case FENRELIA_FieldType.FENRELIA_FIELD_TYPE_PT_I2:
                case FENRELIA_FieldType.FENRELIA_FIELD_TYPE_PT_LONG:
                case FENRELIA_FieldType.FENRELIA_FIELD_TYPE_PT_BOOLEAN:
                    result.ColumnType = FENRELIA_ColumnType.FENRELIA_COLUMN_TYPE_LONG;
                    result.LongValue = value is bool ? ((bool)value ? 1 : 0) : Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    break;
                case FENRELIA_FieldType.FENRELIA_FIELD_TYPE_PT_SYSTIME:
                    long fileTime = PropertyValues.ToUniversal(Convert.ToDateTime(value, CultureInfo.InvariantCulture)).ToFileTimeUtc();
                    result.StringValue = string.Format(CultureInfo.InvariantCulture, "{0},{1}", fileTime >> 32, fileTime & 0xFFFFFFFFL);
                    break;
                case FENRELIA_FieldType.FENRELIA_FIELD_TYPE_PT_BINARY:
                    result.StringValue = PropertyValues.ToHex((byte[])value);
                    break;
                case FENRELIA_FieldType.FENRELIA_FIELD_TYPE_PT_MV_STRING8:
                    result.StringValue = string.Join("\n", ((IEnumerable)value).Cast<object>());
                    break;
                default:
                    result.StringValue = Convert.ToString(value, CultureInfo.InvariantCulture);
                    break;
            }
            return result;
        }

        /// <summary>The value as the store takes it; no value (or empty text of a type other than a string) is null.</summary>
        internal static object Decode(FENRELIA_FieldValue value, FENRELIA_Field field)
        {
            if (value == null)
                return null;
            if (value.ColumnType == FENRELIA_ColumnType.FENRELIA_COLUMN_TYPE_LONG)
                return field.Type == FENRELIA_FieldType.FENRELIA_FIELD_TYPE_PT_BOOLEAN ? (object)(value.LongValue != 0) : value.LongValue;
            string text = value.StringValue;
            if (text == null || (text.Length == 0 && !PropertyValues.IsString(Type(field))))
                return null;
            switch (field.Type)
            {
                case FENRELIA_FieldType.FENRELIA_FIELD_TYPE_PT_SYSTIME:
                    // The low half may come as a negative int (Extensions.ToFILETIME): only its 32 bits count.
                    string[] halves = text.Split(',');
                    return DateTime.FromFileTimeUtc((long.Parse(halves[0], CultureInfo.InvariantCulture) << 32) | (long.Parse(halves[1], CultureInfo.InvariantCulture) & 0xFFFFFFFFL));
                case FENRELIA_FieldType.FENRELIA_FIELD_TYPE_PT_BINARY:
                    return PropertyValues.FromHex(text);
                case FENRELIA_FieldType.FENRELIA_FIELD_TYPE_PT_MV_STRING8:
                    return text.Split('\n');
                default:
                    return PropertyValues.Convert(text, Type(field));
            }
        }

        /// <summary>Compares the holder's value with the restriction's as the store does; a missing value matches nothing.</summary>
        internal static bool Test(IPropertyHolder holder, FENRELIA_Restriction restriction)
        {
            int? order = PropertyValues.Compare(holder.GetProperty(Key(restriction.Field), Type(restriction.Field)), Decode(restriction.Value, restriction.Field));
            if (order == null)
                return false;
            switch (restriction.Operator)
            {
                case FENRELIA_Operator.RELOP_LT: return order < 0;
                case FENRELIA_Operator.RELOP_LE: return order <= 0;
                case FENRELIA_Operator.RELOP_GT: return order > 0;
                case FENRELIA_Operator.RELOP_GE: return order >= 0;
                case FENRELIA_Operator.RELOP_EQ: return order == 0;
                default: return order != 0;
            }
        }
    }
}
