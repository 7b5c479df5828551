/*
 * Groups merging contacts that share any email address into MergedContact groups, and _mapping
 * points each email of a grouped contact at its current group. Adding a contact unites every group
 * reachable through its emails into one new group. Removing a contact dissolves its group and
 * re-adds the remaining members, which can split it. Both operations report the groups to drop and
 * the groups to add.
 */
using System.Collections.Generic;
using System.Linq;
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;

namespace welvitec.ECOPlatform.DataDictionary.Merge
{
    internal class InternalMerger
    {
        public RemovedAdded<MergedContact> AddMergingContact(MergingContact contact)
        {
            var emails = new List<string> { contact.Email1, contact.Email2, contact.Email3 };

            var nonEmptyEmails = emails.Where(w => !string.IsNullOrEmpty(w)).ToList();

            var mergedContacts = nonEmptyEmails.Where(_mapping.ContainsKey).
                                         SelectMany(email => _mapping[email].SourceContacts).
                                         ToSet();

            // Drops any earlier version from the same storage type and name, so a re-sent contact
            // replaces itself instead of appearing twice.
            mergedContacts.RemoveWhere(
                c => c.StorageType == contact.StorageType && c.StorageName == contact.StorageName);

            mergedContacts.Add(contact);

            // A contact without emails still forms a group here, but no email can map to it.
            var mergedElem = new MergedContact(mergedContacts);
            var allContactsEmails = GetAllContactsEmails(mergedContacts).ToList();

            // The old groups are collected before SetKeyRange overwrites the mapping. Example: a@x
            // maps to G1, which holds an older copy from storage S; adding the S contact with a@x
            // and b@x replaces that copy, and the result removes G1, adds the new group and remaps
            // both emails.
            var mergedContactsSourceToRemove = (allContactsEmails.Where(_mapping.ContainsKey).Select(email => _mapping[email]).ToSet());

            _mapping.SetKeyRange(allContactsEmails, mergedElem);

            return new RemovedAdded<MergedContact>(mergedContactsSourceToRemove, mergedElem);
        }

        /// <summary>
        /// Finds the group by the first of Email1, Email2 and Email3 that is mapped; a contact in
        /// no group removes and adds nothing.
        /// </summary>
        public RemovedAdded<MergedContact> RemoveMergingContact(MergingContact contact)
        {
            var key = new[] { contact.Email1, contact.Email2, contact.Email3 }.FirstOrDefault(email => !string.IsNullOrEmpty(email) && _mapping.ContainsKey(email));
            if (key == null)
            {
                Tracer.TraceMessage(string.Format("Merging contact {0} is in no merged contact", contact), EntryType.Warning);
                return new RemovedAdded<MergedContact>(new MergedContact[0], new MergedContact[0]);
            }

            var current = _mapping[key];

            var mergedContacts = current.SourceContacts.ToSet();

            var emails = GetAllContactsEmails(mergedContacts);

            // All of the group's emails are unmapped first, so re-adding the remaining members
            // starts from scratch. Example: removing Q(a,b) from {P(a), Q(a,b), R(b)} re-adds P
            // and R as two separate groups, and both are reported as added.
            _mapping.RemoveKeyRange<string, MergedContact>(emails);

            var removed = mergedContacts.RemoveWhere(c => c.EqualsByEmailsAndStorage(contact));
            // A failed match is logged as an error, but the remaining members are still re-added.
            if (removed == 0)
            {
                Tracer.TraceMessage(
                    string.Format("Cannot remove merging contact {0} from {1}", contact,
                                  mergedContacts.Select(c => c.ToString()).Join(";")), EntryType.Error);
            }

            foreach (var mergedContact in mergedContacts)
            {
                AddMergingContact(mergedContact);
            }

            var allContactsEmails = GetAllContactsEmails(mergedContacts);
            return new RemovedAdded<MergedContact>(current, (allContactsEmails).Select(email => _mapping[email]).ToSet());
        }

        public IEnumerable<MergedContact> GetMergedContacts()
        {
            return _mapping.Values.ToSet();
        }

        private IEnumerable<string> GetAllContactsEmails(IEnumerable<MergingContact> contacts)
        {
            return contacts.SelectMany(subcontact => new List<string>(2) { subcontact.Email1, subcontact.Email2, subcontact.Email3 }).
                            Where(s => !string.IsNullOrEmpty(s));
        }

        private readonly Dictionary<string, MergedContact> _mapping = new Dictionary<string, MergedContact>();
    }
}
