/*
 * Stores and reads the contact sync state in a SQL database through LINQ to SQL: service
 * configuration, per-user mailbox settings, folder sync anchors, captured contact changes, commit
 * rows, alerts and upsert errors. Each public method builds a fresh SqlDataContext from the stored
 * connection string, loads or creates entities, and writes them with a single SubmitChanges, so no
 * context or tracked entity is shared between calls. A changed contact enters through
 * HandleContactChange, which copies its properties by reflection into an ExchangeContact left in
 * Pending or OnHold state. GetAllPending lists the pending records, SaveCommittedChanges moves one
 * to Committed or Posted with its CommittedChange rows, and WriteBackTargetId records the target
 * id. Many methods catch and log their own errors and return a default value, while
 * SetContactStatus, SetTargetUserId, WriteBackTargetId, LogUpsertError and the plain lookups and
 * queries let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

using Redemption;

using welvitec.ECOPlatform.Service.DataStorage.Upsync;

using NLog;

namespace welvitec.Upsync
{
    /// <summary>
    /// Handles all database updates for data change handlers and CoUpsync record processors.
    /// </summary>
    public class DataHandler
    {
        /// <summary>
        /// One logger for every instance; errors that the methods below catch are written here
        /// instead of being thrown, so the log is the only trace of them.
        /// </summary>
        private static Logger _logger = LogManager.GetLogger("DataHandler");

        public const string PR_WELVITEC_UNIQUE_ID = "welvitec.UniqueID";
        public const string PR_WELVITEC_SFDC = "welvitec.SFDC";
        public const string PR_WELVITEC_LAST_MODIFIED = "welvitecLastModified";

        /// <summary>
        /// Source text stored on the alert that GetConfiguration raises when it cannot read the
        /// configuration row.
        /// </summary>
        private const string Alert_Source = "Data Handler";
        /// <summary>
        /// Every method builds its own SqlDataContext from this string, so an entity returned by
        /// one call is tracked by a context that later calls never see.
        /// </summary>
        private string _cxnString;

        public DataHandler(string cxnString)
        {
            _cxnString = cxnString;
        }

        /// <summary>
        /// Get the service Configuration record, if it exists
        /// (Create one with the configTool)
        /// </summary>
        /// <returns></returns>
        public Configuration GetConfiguration()
        {
            try
            {
                var db = new SqlDataContext(_cxnString);
                var config = from c in db.Configurations
                             select c;
                // First throws when the table is empty, so a missing row and a connection failure
                // both end in the catch below, which returns null; callers must handle null. With
                // several rows, whichever row the query returns first is used.
                return config.First();
            }
            catch (Exception err)
            {
                _logger.Error<Exception>("GetConfiguration failure: {0}", err);
                // CreateAlert opens its own context and swallows its own errors, so when the
                // database itself is unreachable this alert is only logged, not stored.
                CreateAlert(Alert_Source, "Missing Configuration", "", "Unable to read Configuration record from db");
            }
            return null;
        }
        /// <summary>
        /// Sets running status for items still in the local contacts db
        /// </summary>
        /// <param name="changeId"></param>
        /// <param name="status"></param>
        public void SetContactStatus(int changeId, ExchangeContactStatus status)
        {
            // The record is loaded and saved through one context so the status change is tracked
            // and written by SubmitChanges; an unknown changeId writes nothing, and database
            // errors are not caught here.
            var db = new SqlDataContext(_cxnString);
            var er = GetExContact(changeId, db);
            if (er != null)
            {
                er.Status = (int)status;
                db.SubmitChanges();
            }
        }

        /// <summary>
        /// Convenience overload; passing null makes the two-argument form open a context of its
        /// own.
        /// </summary>
        public User GetUser(int userId) { return GetUser(userId, null); }

        /// <summary>
        /// Get the Exchange user record
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public User GetUser(int userId, SqlDataContext db)
        {
            // Callers that change and then submit the user pass their own context so the edit is
            // tracked by the context they submit; with null the entity belongs to a context no
            // caller holds. SingleOrDefault gives null for an unknown id.
            if (db == null)
                db = new SqlDataContext(_cxnString);
            return db.Users.SingleOrDefault(u => u.UserId == userId);
        }

        /// <summary>
        /// Write SFDC user id to the user record in EUS
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="targetUserId"></param>
        public void SetTargetUserId(int userId, string targetUserId)
        {
            var db = new SqlDataContext(_cxnString);
            // An unknown userId writes nothing; database errors are not caught and reach the
            // caller.
            User user = db.Users.SingleOrDefault(u => u.UserId == userId);
            if (user != null)
            {
                user.TargetUserId = targetUserId;
                db.SubmitChanges();
            }
        }

        /// <summary>
        /// Get the Exchange mailbox id for impersonation
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public string GetMailboxId(int userId)
        {
            var db = new SqlDataContext(_cxnString);
            User user = db.Users.SingleOrDefault(u => u.UserId == userId);
            // A missing user returns string.Empty, and a found user returns MailboxId as stored,
            // which can itself be empty, so the result alone does not show whether the user
            // exists.
            if (user != null)
                return user.MailboxId;
            return string.Empty;
        }

        /// <summary>
        /// Get the saved sync anchor for a folder and an associated mailbox
        /// </summary>
        /// <param name="folderSourceKey"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public string GetSyncAnchor(String folderSourceKey, int userId)
        {
            try
            { 
                var db = new SqlDataContext(_cxnString);
                // Anchors are keyed by folder and user together; two rows with the same pair make
                // SingleOrDefault throw, and the catch turns that into the empty result.
                var anchor = db.SyncAnchors.SingleOrDefault(a => a.FolderId == folderSourceKey && a.UserId == userId);
                if (anchor != null)
                    return anchor.SyncData; 
            }
            catch (Exception ex)
            {
                _logger.Error("GetSyncAnchor: {0}", ex.Message);
            }
            // No anchor and a read error both return an empty string, so the two cases look the
            // same to the caller.
            return "";
        }

        /// <summary>
        /// Save the last sync anchor for a notification subscription and an associated mailbox
        /// </summary>
        /// <param name="syncData"></param>
        /// <param name="folderSourceKey"></param>
        /// <param name="userId"></param>
        public void SaveSyncAnchor(string syncData, string folderSourceKey, int userId, bool clearReload)
        {
            try
            {
                var db = new SqlDataContext(_cxnString);
                var anchor = db.SyncAnchors.SingleOrDefault(a => a.FolderId == folderSourceKey && a.UserId == userId);
                // Upsert: an existing anchor for this folder and user gets the new data, otherwise
                // a new row is queued for insert in the same context.
                if (anchor != null)
                    anchor.SyncData = syncData;
                else
                {
                    anchor = new SyncAnchor();
                    anchor.FolderId = folderSourceKey;
                    anchor.UserId = userId;
                    anchor.SyncData = syncData;
                    db.SyncAnchors.InsertOnSubmit(anchor);
                }
                if (clearReload)
                {
                    // The user is loaded in the same context so clearing ReloadContactsEX goes out
                    // in the same SubmitChanges as the anchor; if the user does not exist, the
                    // null dereference jumps to the catch before the submit and neither change is
                    // saved.
                    var user = GetUser(userId, db);
                    user.ReloadContactsEX = false;
                }
                db.SubmitChanges();
            }
            catch (Exception ex)
            {
                // Only logged; the caller is not told that the anchor was not saved.
                _logger.Error("SaveSyncAnchor err: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Create a pending item for an changed contact
        /// </summary>
        /// <param name="contact"></param>
        /// <returns></returns>
        public void HandleContactChange(RDOContactItem contact, String uniqueId, String itemSourceKey, String folderSourceKey, int userId, String mbx)
        {
            try
            {
                var db = new SqlDataContext(_cxnString);
                // The user is read in the same context; a missing user causes a
                // NullReferenceException at the SyncToTarget check, the catch below handles it and
                // nothing is saved.
                var user = GetUser(userId, db);

                // An open record for the same item, folder and user is updated in place, so
                // repeated changes before upsync collapse into one record; otherwise a new record
                // is queued for insert.
                ExchangeContact record = FindUpdateableRecord(itemSourceKey, folderSourceKey, userId, db);
                if (record != null)
                {
                    _logger.Debug<string, string>("HandleContactChange: updating existing record for {0} from {1}", contact.FullName, mbx);
                }
                else
                {
                    _logger.Debug<string, string>("HandleContactChange: inserting new record for {0} from {1}", contact.FullName, mbx);
                    record = new ExchangeContact();
                    record.ItemId = itemSourceKey;
                    record.FolderId = folderSourceKey;
                    record.UserId = userId;
                    db.ExchangeContacts.InsertOnSubmit(record);
                }

                // Times are stored in UTC and set before the property copy, which skips these two
                // names, so the converted values are the ones kept.
                record.CreationTime = contact.CreationTime.ToUniversalTime();
                record.LastModificationTime = contact.LastModificationTime.ToUniversalTime();

                //  see if this record is destined for upsync
                if (user.SyncToTarget)
                    record.Status = (int)ExchangeContactStatus.Pending;
                else
                    record.Status = (int)ExchangeContactStatus.OnHold;

                // Users with SyncToTarget get Pending and the others OnHold; both states stay
                // matchable by FindUpdateableRecord. The copy below fills every same-named
                // property and silently skips those it cannot copy, so a partly filled record can
                // still be saved.
                CopyContactToRecord(ref record, contact);

                // An existing TargetId is never replaced here; uniqueId fills it only when empty,
                // e.g. TargetId null with uniqueId "A" gives "A", while TargetId "B" stays "B".
                if (string.IsNullOrEmpty(record.TargetId) && !string.IsNullOrEmpty(uniqueId))
                    record.TargetId = uniqueId;
                db.SubmitChanges();
            }
            catch (Exception ex)
            {
                // Any failure, including a missing user, is logged and the whole change is
                // dropped, because SubmitChanges was not reached.
                _logger.Error<String, String, string>("error processing change to {0} from {1}: {2}", contact.Subject, mbx, ex.Message);
            }
        }

        /// <summary>
        /// Handle deletion on an uncommitted contact.  (Any deletion from Exchange brings the contact into our scope.  Only pending contacts
        /// should then be deleted; this action only applies on EX contacts not committed to the target).
        /// </summary>
        /// <param name="itemSourceKey"></param>
        /// <param name="folderSourceKey"></param>
        /// <param name="userId"></param>
        public void HandleContactDelete(string itemSourceKey, string folderSourceKey, int userId, string mbx)
        {
            try
            {
                var db = new SqlDataContext(_cxnString);
                // Only an open record in Pending or OnHold state is deleted; once committed, a
                // deletion on the mail server leaves the stored record untouched.
                var record = FindUpdateableRecord(itemSourceKey, folderSourceKey, userId, db);
                if (record != null)
                {
                    _logger.Info<string, int, string>("HandleContactDelete: deleting uncommitted change to {0} with id {1}; Exchange record deleted by {2}",
                        record.FullName, record.ChangeId, mbx);
                    // The delete goes through the same context that found the record, since
                    // DeleteOnSubmit needs an entity that context is tracking.
                    db.ExchangeContacts.DeleteOnSubmit(record);
                    db.SubmitChanges();
                }
            }
            catch (Exception e)
            {
                _logger.Error<string, string>("Error on delete from {0}: {1}", mbx, e.Message);
            }
        }

        /// <summary>
        /// Stamps the user's last mailbox sync in UTC and stores error as given, so a null or empty
        /// error replaces any earlier message; only a run with no error also clears
        /// ReloadContactsEX. An unknown user or a database error writes nothing.
        /// </summary>
        public void SetLastSyncEX(int userId, string mbx, string error)
        {
            try
            {
                var db = new SqlDataContext(_cxnString);
                User user = GetUser(userId, db);
                if (user != null)
                {
                    user.LastSyncEX = DateTime.UtcNow;
                    user.LastSyncErrorEX = error;
                    if (string.IsNullOrEmpty(error))
                        user.ReloadContactsEX = false;
                    db.SubmitChanges();
                }
            }
            catch (Exception ex)
            {
                _logger.Error<string, string>("error saving LastSyncEX for {0}: {1}", mbx, ex.Message);
            }
        }

        /// <summary>
        /// Get all users configured in EUS
        /// </summary>
        /// <returns></returns>
        public IEnumerable<User> GetAllUsers()
        {
            var db = new SqlDataContext(_cxnString);
            // Deferred query: it runs when enumerated, against a context created here; the User
            // entities it yields belong to that context, not to the one a later save opens.
            return from u in db.Users select u;
        }

        /// <summary>
        /// Get users that are enabled for sync
        /// </summary>
        /// <returns></returns>
        public IEnumerable<User> GetExSyncUsers()
        {
            var db = new SqlDataContext(_cxnString);
            // Filters in SQL on SyncFromEX and runs lazily, like GetAllUsers.
            return from u in db.Users where u.SyncFromEX == true select u;
        }

        // Ex Contacts

        /// <summary>
        /// Get all Update requests
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ExchangeContact> GetAllPending()
        {
            var db = new SqlDataContext(_cxnString);
            // Only Pending records are listed; OnHold records, written for users without
            // SyncToTarget, stay out until their status changes.
            return from c in db.ExchangeContacts
                   where c.Status == (int)ExchangeContactStatus.Pending
                   select c;
        }

        /// <summary>
        /// Get the specified ExchangeContact, so long as it is still in the Local state (not committed)
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public ExchangeContact GetUncommittedContact(int userId, string itemId)
        {
            // The public form always opens its own context through the private overload.
            return GetUncommittedContact(userId, itemId, null);
        }

        public IEnumerable<ExchangeContact> GetUserCommitList(int userId)
        {
            var db = new SqlDataContext(_cxnString);
            // Lazy query of the records left in Committed state by SaveCommittedChanges with
            // posted set to false.
            return from c in db.ExchangeContacts where c.UserId == userId && c.Status == (int)ExchangeContactStatus.Committed select c;
        }

        /// <summary>
        /// Get the list of mapped fields
        /// </summary>
        /// <returns></returns>
        public IEnumerable<MappedField> GetMappedFields()
        {
            var db = new SqlDataContext(_cxnString);
            // Only rows with EnabledForSync set; the query runs lazily when enumerated.
            return from mf in db.MappedFields 
                   where mf.EnabledForSync == true
                   select mf;
        }

        /// <summary>
        /// Record committed contact versions
        /// </summary>
        /// <param name="changeId"></param>
        /// <param name="commitList"></param>
        /// <param name="posted"></param>
        public void SaveCommittedChanges(int changeId, List<CommittedChange> commitList, bool posted)
        {
            try
            {
                // posted chooses the end state: true marks the record Posted, false marks it
                // Committed, which is the state GetUserCommitList reads back.
                ExchangeContactStatus newStatus = posted ? ExchangeContactStatus.Posted : ExchangeContactStatus.Committed;

                var db = new SqlDataContext(_cxnString);
                // An unknown changeId returns before anything is queued, so neither the status
                // change nor the commit rows are written.
                var record = db.ExchangeContacts.SingleOrDefault(c => c.ChangeId == changeId);
                if (record == null)
                    return;
                
                record.Status = (int)newStatus;

                // The status change and every CommittedChange insert go out in one SubmitChanges,
                // which LINQ to SQL runs in one transaction, so all are written or none; an empty
                // list only changes the status.
                foreach (CommittedChange chg in commitList)
                    db.CommittedChanges.InsertOnSubmit(chg);

                db.SubmitChanges();
            }
            catch (Exception ex)
            {
                // Failures are logged only; the record keeps its earlier status and no commit rows
                // are stored.
                _logger.Error<Exception>("error committing contact changes: {0}", ex);
            }
        }

        /// <summary>
        /// Unlike HandleContactChange, this replaces any existing TargetId. An empty or null
        /// targetId or an unknown changeId is a no-op, and database errors reach the caller.
        /// </summary>
        public void WriteBackTargetId(int changeId, string targetId)
        {
            if (string.IsNullOrEmpty(targetId))
                return;
            var db = new SqlDataContext(_cxnString);
            var record = db.ExchangeContacts.SingleOrDefault(c => c.ChangeId == changeId);
            if (record == null)
                return;

            record.TargetId = targetId;
            db.SubmitChanges();
        }

        public IEnumerable<ExchangeContact> GetAllExContacts()
        {
            var db = new SqlDataContext(_cxnString);
            // Every ExchangeContact in any status, run lazily when enumerated.
            return from c in db.ExchangeContacts select c;
        }

        /// <summary>
        /// Get the specified ExchangeContact
        /// </summary>
        /// <param name="changeId"></param>
        /// <returns></returns>
        public ExchangeContact GetExContact(int changeId)
        {
            // The public form always opens its own context through the private overload.
            return GetExContact(changeId, null);
        }

        /// <summary>
        /// Save or update a configuration record
        /// </summary>
        /// <param name="change"></param>
        /// <returns></returns>
        public int SaveConfig(Configuration change)
        {
            try
            {
                var db = new SqlDataContext(_cxnString);

                // When no row has change.ConfigId, a new Configuration is queued for insert and
                // then filled below.
                Configuration config = (from e in db.Configurations
                                        where e.ConfigId == change.ConfigId
                                        select e).SingleOrDefault();
                if (config == null)
                {
                    config = new Configuration();
                    db.Configurations.InsertOnSubmit(config);
                }

                // Only these nine fields are copied from change; any other property on it is
                // ignored, and on insert the rest keep the new object's defaults.
                config.ExMbx = change.ExMbx;
                config.ExProfile = change.ExProfile;
                config.ExServer = change.ExServer;
                config.MinimumScore = change.MinimumScore;
                config.SubfolderName = change.SubfolderName;
                config.SyncInterval = change.SyncInterval;
                config.TargetLogon = change.TargetLogon;
                config.TargetPwd = change.TargetPwd;
                config.MaxExThreads = change.MaxExThreads;

                db.SubmitChanges();
                // Returned after the submit; 0 from the catch path marks failure.
                return config.ConfigId;
            }
            catch (Exception ex)
            {
                _logger.Error<string>("error saving configuration: {0}", ex.Message);
            }

            return 0;
        }

        /// <summary>
        /// Create a new mailbox configuration
        /// </summary>
        /// <param name="change"></param>
        /// <returns></returns>
        public int SaveUser(User change)
        {
            try
            {
                var db = new SqlDataContext(_cxnString);
                // A nonzero UserId is taken as an existing row: Attach brings the detached object
                // into this context, and Refresh with KeepCurrentValues loads the stored row while
                // keeping the object's values, so properties that differ are written as an update.
                // A zero id is inserted.
                if (change.UserId != 0)
                {
                    db.Users.Attach(change);
                    db.Refresh(RefreshMode.KeepCurrentValues, change);
                }
                else
                    db.Users.InsertOnSubmit(change);

                db.SubmitChanges();
                // Returned after the submit; 0 from the catch path marks failure.
                return change.UserId;
            }
            catch (Exception ex)
            {
                _logger.Error<string>("error on SaveUser: {0}", ex.Message);
            }
            return 0;
        }

        public bool DeleteUser(int userId)
        {
            try
            {
                var db = new SqlDataContext(_cxnString);

                // Loaded in this context so DeleteOnSubmit can track it; the result is false for
                // an unknown user or any error, and true only after the delete is submitted.
                var user = GetUser(userId, db);
                if (user == null)
                    return false;
                db.Users.DeleteOnSubmit(user);
                db.SubmitChanges();
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error<int, string>("error deleting user {0}: {1}", userId, ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Save changes to a single change record
        /// </summary>
        /// <param name="change"></param>
        /// <returns></returns>
        public bool SaveContactChange(ExchangeContact change)
        {
            try
            {
                var db = new SqlDataContext(_cxnString);

                ExchangeContact entity = (from c in db.ExchangeContacts
                                          where c.ChangeId == change.ChangeId
                                          select c).SingleOrDefault();
                // Only IgnoredFieldMask and Status are taken from change; other edits on the
                // passed object are dropped. An unknown ChangeId or an error gives false.
                if (entity == null)
                    return false;

                entity.IgnoredFieldMask = change.IgnoredFieldMask;
                entity.Status = change.Status;
                db.SubmitChanges();
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error<string>("error saving contact change: {0}", ex.Message);
            }
            return false;
        }

        public bool DeleteExContact(int changeId)
        {
            try
            {
                var db = new SqlDataContext(_cxnString);

                // Loaded in this context so the delete can be tracked; false for an unknown
                // changeId or an error.
                ExchangeContact entity = GetExContact(changeId, db);
                if (entity == null)
                    return false;

                db.ExchangeContacts.DeleteOnSubmit(entity);
                db.SubmitChanges();
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error<int, string>("error deleting contact {0}: {1}", changeId, ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Writes one Alert row stamped in UTC. Errors are logged and never thrown, so code already
        /// inside a catch block can call it without raising a second failure.
        /// </summary>
        public void CreateAlert(string source, string category, string code, string description)
        {
            try
            {
                var db = new SqlDataContext(_cxnString);
                var alert = new Alert();
                alert.Source = source;
                alert.Category = category;
                alert.Code = code;
                alert.Description = description;
                alert.AlertDate = DateTime.UtcNow;

                db.Alerts.InsertOnSubmit(alert);
                db.SubmitChanges();
            }
            catch (Exception err) { _logger.Error<Exception>("CreateAlert error {0}", err); }
        }

        /// <summary>
        /// Records one upsert failure for a change record, stamped in UTC. Nothing is caught here,
        /// so database errors reach the caller.
        /// </summary>
        public void LogUpsertError(int changeId, string message, string code, string[] fields)
        {
            var db = new SqlDataContext(_cxnString);

            var upsertError = new UpsertError();
            upsertError.ChangeId = changeId;
            upsertError.Message = message;
            upsertError.Code = code;
            upsertError.UpsertDate = DateTime.UtcNow;
            // Field names are joined with semicolons, e.g. {"Email1Address","LastName"} becomes
            // "Email1Address;LastName"; a null array leaves Fields unset.
            if (fields != null)
                upsertError.Fields = String.Join(";", fields);
            db.UpsertErrors.InsertOnSubmit(upsertError);
            db.SubmitChanges();
        }

        // ----------- helpers ---------
        private ExchangeContact GetExContact(int changeId, SqlDataContext db)
        {
            // A null context makes this open its own, which is how the public overload calls it.
            if (db == null)
                db = new SqlDataContext(_cxnString);
            return db.ExchangeContacts.SingleOrDefault(c => c.ChangeId == changeId);
        }

        private ExchangeContact GetUncommittedContact(int userId, string itemId, SqlDataContext db)
        {
            // A null context makes this open its own, which is how the public overload calls it.
            if (db == null)
                db = new SqlDataContext(_cxnString);
            // Matches only records still in Pending or OnHold state; SingleOrDefault throws if
            // more than one matches for the same user and item.
            return db.ExchangeContacts.SingleOrDefault(c => c.UserId == userId
                && (c.ItemId == itemId && (c.Status == (int)ExchangeContactStatus.Pending || c.Status == (int)ExchangeContactStatus.OnHold)));
        }

        /// <summary>
        /// For each public property of the entity, reads the contact's property of the same name
        /// with InvokeMember and writes the value to the entity. A property the contact lacks or
        /// cannot read, or a value of the wrong type, throws inside the inner try and is skipped,
        /// leaving the record's earlier value. Example: the entity's FullName gets
        /// contact.FullName, while a property the contact does not have is left as it was.
        /// </summary>
        private void CopyContactToRecord(ref ExchangeContact entity, RDOContactItem contact)
        {
            try
            {
                var props = entity.GetType().GetProperties();
                foreach (PropertyInfo prop in props)
                {
                    try
                    {
                        // The read happens before the name check, so the two time fields are still
                        // read; they are then skipped so the UTC values set by HandleContactChange
                        // are kept.
                        var val = contact.GetType().InvokeMember(prop.Name, BindingFlags.GetProperty, null, contact, null);
                        switch (prop.Name)
                        {
                            case "LastModificationTime": continue;
                            case "CreationTime": continue;
                            case "Birthday":
                            case "Anniversary":
                                // Date fields pass through EvalDateEX, which can turn them into
                                // null.
                                prop.SetValue(entity, EvalDateEX(val), null);
                                break;
                            default:
                                prop.SetValue(entity, val, null);
                                break;
                        }
                    }
                    catch
                    {
                        continue;    // some fields are not available to some users
                    }
                }
            }
            catch (Exception err)
            {
                // Reached only outside the per-property step, for example when entity is null;
                // errors on single properties never get here.
                _logger.Error<Exception>("CopyContactToRecord err: {0}", err);
            }
        }

        /// <summary>
        /// Returns a date only when the input's runtime type name ends in DateTime and its year is
        /// not 4501; any other case gives null. Example: a DateTime in 1980 comes back unchanged,
        /// and a string gives null. A null input throws on GetType, which CopyContactToRecord
        /// catches, and that field is skipped.
        /// </summary>
        private DateTime? EvalDateEX(object input)
        {
            if (input.GetType().Name.EndsWith("DateTime"))
            {
                var dt = Convert.ToDateTime(input);
                if (dt.Year.Equals(4501))
                    return null;

                return dt;
            }
            return null;
        }

        /// <summary>
        /// Copies only the fields whose SourceFieldName is enabled for sync, choosing each by a
        /// switch on the name. Names not in the switch are ignored, and the mapped-field query runs
        /// against the context passed in.
        /// </summary>
        private void UpdateMappedFields(ref ExchangeContact record, RDOContactItem contact, SqlDataContext db)
        {
            var workWith = db.MappedFields
                           .Where(mf => mf.EnabledForSync == true)
                           .Select(mf => mf.SourceFieldName);

            // A name listed twice just assigns the same value again.
            foreach (string s in workWith)
            {
                switch (s)
                {
                    case "Anniversary": record.Anniversary = contact.Anniversary; break;
                    case "AssistantName": record.AssistantName = contact.AssistantName; break;
                    case "AssistantTelephoneNumber": record.AssistantTelephoneNumber = contact.AssistantTelephoneNumber; break;
                    case "BillingInformation": record.BillingInformation = contact.BillingInformation; break;
                    case "Birthday": record.Birthday = contact.Birthday; break;
                    case "Body": record.Body = contact.Body; break;
                    case "Business2TelephoneNumber": record.Business2TelephoneNumber = contact.Business2TelephoneNumber; break;
                    case "BusinessAddress": record.BusinessAddress = contact.BusinessAddress; break;
                    case "BusinessAddressCity": record.BusinessAddressCity = contact.BusinessAddressCity; break;
                    case "BusinessAddressCountry": record.BusinessAddressCountry = contact.BusinessAddressCountry; break;
                    case "BusinessAddressPostalCode": record.BusinessAddressPostalCode = contact.BusinessAddressPostalCode; break;
                    case "BusinessAddressPostOfficeBox": record.BusinessAddressPostOfficeBox = contact.BusinessAddressPostOfficeBox; break;
                    case "BusinessAddressState": record.BusinessAddressState = contact.BusinessAddressState; break;
                    case "BusinessAddressStreet": record.BusinessAddressStreet = contact.BusinessAddressStreet; break;
                    case "BusinessFaxNumber": record.BusinessFaxNumber = contact.BusinessFaxNumber; break;
                    case "BusinessHomePage": record.BusinessHomePage = contact.BusinessHomePage; break;
                    case "BusinessTelephoneNumber": record.BusinessTelephoneNumber = contact.BusinessTelephoneNumber; break;
                    case "CallbackTelephoneNumber": record.CallbackTelephoneNumber = contact.CallbackTelephoneNumber; break;
                    case "CarTelephoneNumber": record.CarTelephoneNumber = contact.CarTelephoneNumber; break;
                    case "Categories": record.Categories = contact.Categories; break;
                    case "Children": record.Children = contact.Children; break;
                    case "CompanyMainTelephoneNumber": record.CompanyMainTelephoneNumber = contact.CompanyMainTelephoneNumber; break;
                    case "CompanyName": record.CompanyName = contact.CompanyName; break;
                    case "ComputerNetworkName": record.ComputerNetworkName = contact.ComputerNetworkName; break;
                    case "CreationTime": record.CreationTime = contact.CreationTime; break;
                    case "CustomerID": record.CustomerID = contact.CustomerID; break;
                    case "Department": record.Department = contact.Department; break;
                    case "Email1Address": record.Email1Address = contact.Email1Address; break;
                    case "Email1AddressType": record.Email1AddressType = contact.Email1AddressType; break;
                    case "Email1DisplayName": record.Email1DisplayName = contact.Email1DisplayName; break;
                    case "Email2Address": record.Email2Address = contact.Email2Address; break;
                    case "Email2AddressType": record.Email2AddressType = contact.Email2AddressType; break;
                    case "Email2DisplayName": record.Email2DisplayName = contact.Email2DisplayName; break;
                    case "Email3Address": record.Email3Address = contact.Email3Address; break;
                    case "Email3AddressType": record.Email3AddressType = contact.Email3AddressType; break;
                    case "Email3DisplayName": record.Email3DisplayName = contact.Email3DisplayName; break;
                    case "FileAs": record.FileAs = contact.FileAs; break;
                    case "FirstName": record.FirstName = contact.FirstName; break;
                    case "FTPSite": record.FTPSite = contact.FTPSite; break;
                    case "FullName": record.FullName = contact.FullName; break;
                    case "GovernmentIDNumber": record.GovernmentIDNumber = contact.GovernmentIDNumber; break;
                    case "HasPicture": record.HasPicture = contact.HasPicture; break;
                    case "Hobby": record.Hobby = contact.Hobby; break;
                    case "Home2TelephoneNumber": record.Home2TelephoneNumber = contact.Home2TelephoneNumber; break;
                    case "HomeAddress": record.HomeAddress = contact.HomeAddress; break;
                    case "HomeAddressCity": record.HomeAddressCity = contact.HomeAddressCity; break;
                    case "HomeAddressCountry": record.HomeAddressCountry = contact.HomeAddressCountry; break;
                    case "HomeAddressPostalCode": record.HomeAddressPostalCode = contact.HomeAddressPostalCode; break;
                    case "HomeAddressPostOfficeBox": record.HomeAddressPostOfficeBox = contact.HomeAddressPostOfficeBox; break;
                    case "HomeAddressState": record.HomeAddressState = contact.HomeAddressState; break;
                    case "HomeAddressStreet": record.HomeAddressStreet = contact.HomeAddressStreet; break;
                    case "HomeFaxNumber": record.HomeFaxNumber = contact.HomeFaxNumber; break;
                    case "HomeTelephoneNumber": record.HomeTelephoneNumber = contact.HomeTelephoneNumber; break;
                    case "IMAddress": record.IMAddress = contact.IMAddress; break;
                    case "Importance": record.Importance = contact.Importance; break;
                    case "Initials": record.Initials = contact.Initials; break;
                    case "InternetFreeBusyAddress": record.InternetFreeBusyAddress = contact.InternetFreeBusyAddress; break;
                    case "ISDNNumber": record.ISDNNumber = contact.ISDNNumber; break;
                    case "JobTitle": record.JobTitle = contact.JobTitle; break;
                    case "Language": record.Language = contact.Language; break;
                    case "LastName": record.LastName = contact.LastName; break;
                    case "MailingAddress": record.MailingAddress = contact.MailingAddress; break;
                    case "MailingAddressCity": record.MailingAddressCity = contact.MailingAddressCity; break;
                    case "MailingAddressCountry": record.MailingAddressCountry = contact.MailingAddressCountry; break;
                    case "MailingAddressPostalCode": record.MailingAddressPostalCode = contact.MailingAddressPostalCode; break;
                    case "MailingAddressPostOfficeBox": record.MailingAddressPostOfficeBox = contact.MailingAddressPostOfficeBox; break;
                    case "MailingAddressState": record.MailingAddressState = contact.MailingAddressState; break;
                    case "MailingAddressStreet": record.MailingAddressStreet = contact.MailingAddressStreet; break;
                    case "ManagerName": record.ManagerName = contact.ManagerName; break;
                    case "MessageClass": record.MessageClass = contact.MessageClass; break;
                    case "MiddleName": record.MiddleName = contact.MiddleName; break;
                    case "Mileage": record.Mileage = contact.Mileage; break;
                    case "MobileTelephoneNumber": record.MobileTelephoneNumber = contact.MobileTelephoneNumber; break;
                    case "NickName": record.NickName = contact.NickName; break;
                    case "OfficeLocation": record.OfficeLocation = contact.OfficeLocation; break;
                    case "OrganizationalIDNumber": record.OrganizationalIDNumber = contact.OrganizationalIDNumber; break;
                    case "OtherAddress": record.OtherAddress = contact.OtherAddress; break;
                    case "OtherAddressCity": record.OtherAddressCity = contact.OtherAddressCity; break;
                    case "OtherAddressCountry": record.OtherAddressCountry = contact.OtherAddressCountry; break;
                    case "OtherAddressPostalCode": record.OtherAddressPostalCode = contact.OtherAddressPostalCode; break;
                    case "OtherAddressPostOfficeBox": record.OtherAddressPostOfficeBox = contact.OtherAddressPostOfficeBox; break;
                    case "OtherAddressState": record.OtherAddressState = contact.OtherAddressState; break;
                    case "OtherAddressStreet": record.OtherAddressStreet = contact.OtherAddressStreet; break;
                    case "OtherFaxNumber": record.OtherFaxNumber = contact.OtherFaxNumber; break;
                    case "OtherTelephoneNumber": record.OtherTelephoneNumber = contact.OtherTelephoneNumber; break;
                    case "PagerNumber": record.PagerNumber = contact.PagerNumber; break;
                    case "PersonalHomePage": record.PersonalHomePage = contact.PersonalHomePage; break;
                    case "PrimaryTelephoneNumber": record.PrimaryTelephoneNumber = contact.PrimaryTelephoneNumber; break;
                    case "Profession": record.Profession = contact.Profession; break;
                    case "RadioTelephoneNumber": record.RadioTelephoneNumber = contact.RadioTelephoneNumber; break;
                    case "Sensitivity": record.Sensitivity = contact.Sensitivity; break;
                    case "Size": record.Size = contact.Size; break;
                    case "Spouse": record.Spouse = contact.Spouse; break;
                    case "Subject": record.Subject = contact.Subject; break;
                    case "Suffix": record.Suffix = contact.Suffix; break;
                    case "TelexNumber": record.TelexNumber = contact.TelexNumber; break;
                    case "Title": record.Title = contact.Title; break;
                    case "TTYTDDTelephoneNumber": record.TTYTDDTelephoneNumber = contact.TTYTDDTelephoneNumber; break;
                    case "User1": record.User1 = contact.User1; break;
                    case "User2": record.User2 = contact.User2; break;
                    case "User3": record.User3 = contact.User3; break;
                    case "User4": record.User4 = contact.User4; break;
                    case "UserCertificate": record.UserCertificate = contact.UserCertificate; break;
                    case "WebPage": record.WebPage = contact.WebPage; break;
                }
            }
        }

        private ExchangeContact FindUpdateableRecord(string itemSourceKey, string folderSourceKey, int userId, SqlDataContext db)
        {
            // Only records still in Pending or OnHold state match, so a contact already committed
            // or processed is never overwritten or deleted here; a later change to it gets a fresh
            // record instead. SingleOrDefault throws if two open records share the same item,
            // folder and user, so callers depend on at most one open record per item.
            return db.ExchangeContacts.SingleOrDefault(
                r => (r.Status == (int)ExchangeContactStatus.Pending || r.Status == (int)ExchangeContactStatus.OnHold) && r.ItemId == itemSourceKey &&
                r.FolderId == folderSourceKey && r.UserId == userId);
        }

        /// <summary>
        /// Reads a named property through the contact's indexer, with the library's public-strings
        /// prefix; a null value or any error gives an empty string instead of throwing.
        /// </summary>
        private string GetUniqueId(RDOContactItem contact)
        {
            try
            {
                var id = contact[RDO.DASL_PUBLIC_STRINGS + "welvitecUniqueID"];
                if (id != null)
                    return Convert.ToString(id);
            }
            catch { }

            return string.Empty;
        }
    }
}
