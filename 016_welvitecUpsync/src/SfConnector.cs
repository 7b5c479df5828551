/*
 * Pushes pending contact changes from a local data store to Salesforce Contact records through the
 * partner SOAP service and records what was committed. PerformUpserts drives one run: Initialize
 * clears the per-run dictionaries, loads field mappings and configuration, and opens a session.
 * Contacts with a TargetId are fetched in one retrieve call; the rest are matched by email or
 * built as new records. Each contact with changes is queued as an sObject keyed by ChangeId and
 * sent in a single upsert. Results are then matched back to ChangeIds to save committed field
 * changes, statuses and TargetId write-backs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using welvitec.Upsync.SfdcService;
using welvitec.ECOPlatform.Service.DataStorage.Upsync;
using System.Reflection;

namespace welvitec.Upsync
{
    /// <summary>
    /// Keeps its service session and per-run dictionaries between calls, so one instance can run
    /// PerformUpserts repeatedly; the dictionaries are cleared at the start of each run that has
    /// pending work.
    /// </summary>
    public class SfConnector
    {
        private NLog.Logger _logger = NLog.LogManager.GetLogger("SfdcConnector");
        private const string Alert_Source = "Salesforce Connector";

        /// <summary>
        /// Created lazily by ValidateSession; login replaces its session id and Url.
        /// </summary>
        private SforceService _service;
        private DataHandler _dataHandler;

        /// <summary>
        /// ChangeId to the sObject that will be sent in the upsert; the first entry added for a
        /// ChangeId is kept and later ones are skipped.
        /// </summary>
        private Dictionary<int, sObject> _updateList;
        /// <summary>
        /// ChangeId to the Salesforce Id that should be written back to the source record; empty
        /// values are skipped when written.
        /// </summary>
        private Dictionary<int, string> _writeBackIds;
        /// <summary>
        /// Salesforce Id to the pending contact that carries it, used to match retrieve results
        /// back to contacts.
        /// </summary>
        private Dictionary<string, ExchangeContact> _searchIds;
        /// <summary>
        /// ChangeId to the field-level change rows built while evaluating or creating a contact;
        /// looked up again when upsert results arrive.
        /// </summary>
        private Dictionary<int, List<CommittedChange>> _committedChanges;
        private IEnumerable<MappedField> _mappedFields;
        /// <summary>
        /// Comma-separated target field names plus Id and LastModifiedDate, used as the select list
        /// for both retrieve and email queries.
        /// </summary>
        private string _fieldList;
        /// <summary>
        /// Ticks to add to a Salesforce timestamp to express it on this machine's clock; zero when
        /// it cannot be measured.
        /// </summary>
        private long _serverOffset;
        private Configuration _config;
        /// <summary>
        /// When true, the target's LastModifiedDate is not checked and source values overwrite
        /// target values.
        /// </summary>
        private bool _exAlwaysWins = false;

        public SfConnector(string cxnString)
        {
            _dataHandler = new DataHandler(cxnString);

            _updateList = new Dictionary<int, sObject>();
            _writeBackIds = new Dictionary<int, string>();
            _searchIds = new Dictionary<string, ExchangeContact>();
            _committedChanges = new Dictionary<int, List<CommittedChange>>();
        }

        /// <summary>
        /// Returns early without logging in when nothing is pending. Queueing happens in three
        /// places: unlinked contacts here, linked ones in FindExistingContacts, and unresolved
        /// links again through EvalUnlinkedContact. All queued records go out in one upsert call.
        /// Any exception aborts the rest of the run and is only logged.
        /// </summary>
        public void PerformUpserts()
        {
            try
            {
                var pendingContacts = _dataHandler.GetAllPending();
                if (pendingContacts.Count() == 0)
                {
                    _logger.Debug("no pending records, nothing to upsert");
                    return;
                }

                // Initialize must run after the pending check and before any evaluation, because
                // it sets the mappings, field list, configuration, session and clock offset that
                // the evaluation methods read.
                if (!Initialize())
                {
                    _logger.Info("Initialization failed, exiting");
                    return;
                }

                _logger.Info("examining {0} pending records", pendingContacts.Count());
                foreach (var pendingContact in pendingContacts)
                {
                    // see if contact exists: only search if
                    // we have a Targetid. Otherwise, attempt to locate
                    // by other means if necessary
                    // ...otherwise, look for an existing SF contact or create one new
                    if (string.IsNullOrEmpty(pendingContact.TargetId))
                    {
                        EvalUnlinkedContact(pendingContact);
                    }
                    // otherwise, build list of IDs to search on later
                    else
                    {
                        // If two pending contacts share a TargetId, only the first is searched and
                        // evaluated; the second is not queued in this run.
                        if (!_searchIds.ContainsKey(pendingContact.TargetId))
                        {
                            _searchIds.Add(pendingContact.TargetId, pendingContact);
                        }
                    }
                }

                // Must run after the loop so that all linked contacts go out in a single retrieve
                // call.
                FindExistingContacts();
                _logger.Info("PerformUpserts: found {0} changed records to submit to target", _updateList.Count);

                int insertCount = 0;
                int updateCount = 0;
                int errorCount = 0;
                if (_updateList.Count > 0)
                {
                    // Keys and Values of the same unchanged Dictionary enumerate in the same
                    // order, so chgIdArray[i] is the ChangeId of sObjectArray[i].
                    var sObjectArray = new sObject[_updateList.Count];
                    var chgIdArray = new int[_updateList.Count];
                    _updateList.Values.CopyTo(sObjectArray, 0);
                    _updateList.Keys.CopyTo(chgIdArray, 0);

                    // Every queued sObject is sent with "id" as the external id field. Evaluated
                    // contacts carry their Salesforce Id and are updated. Objects from
                    // CreateContact carry none and are created.
                    var upsertResults = Upsert(sObjectArray, "id");
                    DateTime commitDate = DateTime.UtcNow;

                    if (upsertResults == null)
                    {
                        var warnText = String.Format("Upsert request returned no results on {0} submitted changes", _updateList.Count);
                        _logger.Warn(warnText);
                        _dataHandler.CreateAlert(Alert_Source, "Upsert Failure", "", warnText);
                    }
                    else
                    {
                        _logger.Info("Upsert request returned {1} results on {0} submitted changes", _updateList.Count, upsertResults.Count());
                        // Results are read by position, relying on the service returning one
                        // result per submitted object in submission order.
                        for (int i = 0; i < upsertResults.Count(); i++)
                        {
                            var upsertResult = upsertResults[i];
                            // Every queued ChangeId has an entry here, because CreateContact and
                            // EvalContactChange register the change rows before the object is
                            // added to _updateList.
                            var committed = _committedChanges[chgIdArray[i]];

                            if (upsertResult.success)
                            {
                                // Created records only now have an Id, so it is copied into each
                                // change row before saving and written back at once.
                                if (upsertResult.created)
                                {
                                    insertCount += 1;
                                    _logger.Info("Upsert created new record for ChangeId {1} with TargetId {0}", upsertResult.id, chgIdArray[i]);

                                    _writeBackIds[chgIdArray[i]] = upsertResult.id;
                                    foreach (var committedrow in committed)
                                    {
                                        committedrow.TargetId = upsertResult.id;
                                        committedrow.CommitDate = commitDate;
                                    }
                                    _dataHandler.SaveCommittedChanges(chgIdArray[i], committed, false);
                                    _dataHandler.WriteBackTargetId(chgIdArray[i], upsertResult.id);
                                    // Removing the entry keeps ProcessWriteBacks from writing the
                                    // same Id a second time.
                                    _writeBackIds.Remove(chgIdArray[i]);
                                }
                                else
                                {
                                    updateCount += 1;
                                    _logger.Info("Upsert updated existing record for ChangeId {1} with TargetId {0}", upsertResult.id, chgIdArray[i]);

                                    foreach (var committedrow in committed)
                                    {
                                        committedrow.CommitDate = commitDate;
                                    }
                                    // The trailing flag is false for creations and true for
                                    // updates; the change rows keep the TargetId they were built
                                    // with.
                                    _dataHandler.SaveCommittedChanges(chgIdArray[i], committed, true);
                                    // Only contacts linked by email match have an entry here;
                                    // contacts that already had a TargetId need no write-back.
                                    if (_writeBackIds.ContainsKey(chgIdArray[i]))
                                    {
                                        _dataHandler.WriteBackTargetId(chgIdArray[i], upsertResult.id);
                                        _writeBackIds.Remove(chgIdArray[i]);
                                    }
                                }

                            }
                            else
                            {
                                errorCount += 1;
                                var sb = new StringBuilder();
                                // Each error is stored separately and also joined into one alert
                                // text, one line per error, for example "Required field
                                // missing(REQUIRED_FIELD_MISSING), fields: LastName".
                                for (int j = 0; j < upsertResult.errors.Length; j++)
                                {
                                    _dataHandler.LogUpsertError(chgIdArray[i], upsertResult.errors[j].message, upsertResult.errors[j].statusCode.ToString(), upsertResult.errors[j].fields);
                                    sb.Append(string.Format("{0}({1}), fields: {2}", upsertResult.errors[j].message, upsertResult.errors[j].statusCode, string.Join(";", upsertResult.errors[j].fields)));
                                    if (j < upsertResult.errors.Length - 1)
                                        sb.Append(System.Environment.NewLine);
                                }

                                // mark contact as target failure, create an alert for user
                                var errorText = String.Format("Upsert failed for ChangeId {0} with errors: {1}", chgIdArray[i], sb.ToString());
                                // Failed contacts are marked UpsertFailure and no write-back is
                                // made for their ChangeId from this branch.
                                _dataHandler.SetContactStatus(chgIdArray[i], ExchangeContactStatus.UpsertFailure);
                                _logger.Warn(errorText);
                                _dataHandler.CreateAlert(Alert_Source, "Upsert Failure", "", errorText);
                            }
                        }
                    }
                }
                // Writes whatever remains in _writeBackIds, including email-linked contacts that
                // were skipped as TargetNewer or NoChanges and were never sent. This also runs
                // when the upsert returned no results.
                ProcessWriteBacks();
            }
            catch (Exception ex)
            {
                _logger.Error("PerformUpserts error: {0}", ex);
            }
        }

        /// <summary>
        /// Clears the previous run's queues first, so no ChangeId or TargetId carries over between
        /// runs. Returns false only when no session can be opened.
        /// </summary>
        private bool Initialize()
        {
            // reset any objects and variables
            _updateList.Clear();
            _writeBackIds.Clear();
            _searchIds.Clear();
            _committedChanges.Clear();

            // this must come first, sets _mappedFields used later on
            _mappedFields = _dataHandler.GetMappedFields();
            _fieldList = BuildFieldList(_mappedFields);
            // Configuration must be loaded before ValidateSession, because InitSession reads the
            // logon, password and token from it.
            _config = _dataHandler.GetConfiguration();
            try
            {
                // If reading the flag throws, the previous value stays; on the first run that is
                // false.
                _exAlwaysWins = _config.ExAlwaysWins;
            }
            catch { }

            if (!ValidateSession())
            {
                return false;
            }

            // Measured once per run after the session exists; every timestamp comparison in this
            // run uses it.
            _serverOffset = ComputeOffset();
            return true;
        }

        /// <summary>
        /// retrieve returns one slot per requested Id in request order, with null where no record
        /// exists. That is why a null slot is traced back through searchIds[i] rather than through
        /// the record.
        /// </summary>
        private void FindExistingContacts()
        {
            if (_searchIds.Count > 0)
            {
                var searchIds = new string[_searchIds.Count];
                _searchIds.Keys.CopyTo(searchIds, 0);

                // A null result means the session or the call failed; no linked contact is
                // evaluated or queued in that case.
                var sfContacts = Retrieve(_fieldList, "Contact", searchIds);
                if (sfContacts == null)
                {
                    _logger.Warn("Retrieve returned no results for {0} TargetIds", searchIds.Length);
                    return;
                }

                for (int i = 0; i < sfContacts.Count(); i++)
                {
                    var sfContact = sfContacts[i];
                    if (sfContact != null)
                    {
                        // pending contact found in target: insert or update
                        var exContact = _searchIds[sfContact.Id];

                        // upsert required
                        if (EvalContactChange(exContact, ref sfContact))
                        {
                            _logger.Info("adding ChangeId {0} ({1}) with TargetId {2} as update", exContact.ChangeId, exContact.FullName, exContact.TargetId);
                            if (!_updateList.ContainsKey(exContact.ChangeId))
                            {
                                _updateList.Add(exContact.ChangeId, sfContact);
                            }
                        }
                    }
                    else
                    {
                        // The stale TargetId is cleared before the unlinked path runs, so a new
                        // record can be created when no email match is found.
                        var exContact = _searchIds[searchIds[i]];
                        // no match found in target for pending contact
                        // with a TargetId reference to target. Strange but true:
                        // 1) 'sticky' id from previous upsert didn't really happen, or
                        // 2) target object was deleted, or
                        // 3) this might be a new source db, speculatively
                        //    applied with ids from the old source db
                        // clear the id and perform the unlinked logic
                        _logger.Warn("Retrieve did not return match on TargetId {0} for ChangeId {1} ({2})", exContact.TargetId, exContact.ChangeId, exContact.FullName);
                        exContact.TargetId = "";
                        // perform unlinked contact logic
                        EvalUnlinkedContact(exContact);
                    }
                }
            }
        }

        /// <summary>
        /// Links a contact without a valid TargetId to a Salesforce contact when its first email
        /// address matches exactly one Contact; otherwise it builds a new record. In both cases a
        /// write-back entry is recorded. For new records that entry holds the still-empty TargetId,
        /// which ProcessWriteBacks skips; a successful creation overwrites it with the new Id.
        /// </summary>
        private void EvalUnlinkedContact(ExchangeContact exContact)
        {
            if (!string.IsNullOrEmpty(exContact.Email1Address))
            {
                // look for existing contact with email address. If found, assign ID to exContact then evaluate/update as necessary
                var sfContact = FindSfContact(exContact.Email1Address, _fieldList);
                // found existing target, upsert required
                if (sfContact != null)
                {
                    // remember the object id for this match: we won't find
                    // it in the ChangeId writeback logic (because this was
                    // an "unlinked change").
                    exContact.TargetId = sfContact.Id;
                    // The write-back entry below is recorded even when this returns false, so an
                    // email match is linked even when nothing is sent.
                    if (EvalContactChange(exContact, ref sfContact))
                    {
                        _logger.Info("adding ChangeId {0} ({1}) as update", exContact.ChangeId, exContact.FullName);
                        if (!_updateList.ContainsKey(exContact.ChangeId))
                        {
                            // update
                            _updateList.Add(exContact.ChangeId, sfContact);
                        }
                    }

                    // record identifier for writeback processing
                    if (!_writeBackIds.ContainsKey(exContact.ChangeId))
                        _writeBackIds.Add(exContact.ChangeId, sfContact.Id);
                    return;
                }
            }

            // no existing contact, create passing it entity
            var sfNewContact = CreateContact(exContact);
            // A contact that cannot be built is not queued, but its empty write-back entry is
            // still recorded below.
            if (sfNewContact == null)
            {
                _logger.Warn("CreateContact failed for ChangeId {0} ({1}), unable to perform upsert", exContact.ChangeId, exContact.FullName);
            }
            else
            {
                // insert
                _logger.Info("adding ChangeId {0} ({1}) as insert", exContact.ChangeId, exContact.FullName);
                if (!_updateList.ContainsKey(exContact.ChangeId))
                {
                    _updateList.Add(exContact.ChangeId, sfNewContact);
                }
            }

            // record identifier for writeback processing
            if (!_writeBackIds.ContainsKey(exContact.ChangeId))
                _writeBackIds.Add(exContact.ChangeId, exContact.TargetId);
        }

        /// <summary>
        /// Only entries with a non-empty Id are written. An exception from the data handler ends
        /// the loop, so later entries in that run are not written; it is logged.
        /// </summary>
        private void ProcessWriteBacks()
        {
            try
            {
                // process write backs
                if (_writeBackIds == null || _writeBackIds.Keys.Count.Equals(0))
                    return;
                _logger.Debug("processing {0} writebacks", _writeBackIds.Keys.Count);
                var writeIds = _writeBackIds.Keys;
                foreach (var chgId in writeIds)
                {
                    if (!string.IsNullOrEmpty(_writeBackIds[chgId]))
                    {
                        _dataHandler.WriteBackTargetId(chgId, _writeBackIds[chgId]);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error on write backs {0}", ex);
            }
        }

        /// <summary>
        /// Returns true only when at least one mapped field differs. In that case it shrinks
        /// sfContact.Any to the changed elements and registers the change rows under the contact's
        /// ChangeId. When the target is newer or nothing differs, it records that status and
        /// returns false. Any exception, such as an unparseable date, is logged and returns false
        /// with no status set.
        /// </summary>
        private bool EvalContactChange(ExchangeContact exContact, ref sObject sfContact)
        {
            bool changes = false;

            try
            {
                // check timestamp: if target last modified date is after the
                // last modified date in exContact, skip it and flag the contact
                // as changed in target. Otherwise, run update.
                if (!_exAlwaysWins)
                {
                    // A missing LastModifiedDate field gives an empty string here. The offset
                    // shifts the server time onto the local clock. Example: with the local clock 2
                    // seconds ahead, 10:00:00 from the server becomes 10:00:02.
                    DateTime sfLastModifiedDate = Convert.ToDateTime(GetSfFieldValue("LastModifiedDate", sfContact.Any)).AddTicks(_serverOffset);
                    // Brings the shifted value to UTC when it is marked Local, before it is
                    // compared with the source's LastModificationTime.
                    if (sfLastModifiedDate.Kind == DateTimeKind.Local)
                        sfLastModifiedDate = sfLastModifiedDate.ToUniversalTime();

                    // Strictly later wins, so equal timestamps still let the source update the
                    // target.
                    if (sfLastModifiedDate > exContact.LastModificationTime)
                    {
                        _logger.Info("Skipping ChangeId {0} ({3}): target LastModified {1} > Ex value {2}",
                            exContact.ChangeId, sfLastModifiedDate, exContact.LastModificationTime, exContact.FullName);
                        _dataHandler.SetContactStatus(exContact.ChangeId, ExchangeContactStatus.TargetNewer);
                        return false;
                    }
                }

                // new fields
                var updatedFields = new List<XmlElement>();
                // collect values for record of committed change
                var committed = new List<CommittedChange>();

                // evaluate each field mapping, update all that have
                // changed values (diff'd by datatype)
                foreach (var field in _mappedFields)
                {
                    // Id and LastModifiedDate are system fields added by BuildFieldList and are
                    // never written.
                    switch (field.TargetFieldName)
                    {
                        case "Id":
                        case "LastModifiedDate":
                            continue;
                    }

                    // Source fields are read by reflection using the mapping's property name; a
                    // mapping whose name matches no public property is ignored.
                    var sourceProperty = GetEntityProperty(field.SourceFieldName, exContact);
                    if (sourceProperty == null)
                    {
                        continue;
                    }

                    // Targets are looked up by element name without regard to case, because the
                    // retrieved XML names may differ in case from the mapping.
                    var targetValueIndex = GetSfFieldIndex(field.TargetFieldName, sfContact.Any);
                    var newString = Convert.ToString(sourceProperty.GetValue(exContact, null));
                    // The retrieved value is compared with the source value converted to a string;
                    // the element sent in the upsert holds the trimmed value.
                    if (DiffField(sfContact.Any[targetValueIndex].InnerText, newString))
                    {
                        changes = true;
                        updatedFields.Add(CreateNewXmlElement(field.TargetFieldName, newString));
                        // add to committed changes
                        committed.Add(new CommittedChange()
                        {
                            ChangeId = exContact.ChangeId,
                            TargetId = exContact.TargetId,
                            NewValue = newString,
                            OriginalValue = sfContact.Any[targetValueIndex].InnerText,
                            SourceColumnName = field.SourceFieldName,
                            TargetColumnName = field.TargetFieldName
                        });

                    }
                }

                if (changes)
                {
                    // need to submit for update
                    var upArray = new XmlElement[updatedFields.Count];
                    updatedFields.CopyTo(upArray);
                    // Replacing Any leaves only the changed fields in the object. The upsert
                    // therefore writes just those, while the object keeps the Id it was retrieved
                    // with.
                    sfContact.Any = upArray;

                    // remember this set of changes, so we can update the 'commited date'
                    // for each field changed in this record
                    if (!_committedChanges.ContainsKey(exContact.ChangeId))
                        _committedChanges.Add(exContact.ChangeId, committed);
                    return true;
                }

                _logger.Info("no syncable changes for ChangeId {0} ({1})", exContact.ChangeId, exContact.FullName);
                // NoChanges is recorded so the contact is not reported as pending after this run.
                _dataHandler.SetContactStatus(exContact.ChangeId, ExchangeContactStatus.NoChanges);
                return false;
            }
            catch (Exception ex)
            {
                _logger.Error("EvalContactChange error {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// Treats null and empty as equal and otherwise compares exactly, including case and
        /// whitespace. For example, null against "" is no change, while "Smith" against "smith" is
        /// a change.
        /// </summary>
        private bool DiffField(string source, string target)
        {
            if (string.IsNullOrEmpty(source))
                source = "";
            if (string.IsNullOrEmpty(target))
                target = "";

            return (source != target);
        }

        /// <summary>
        /// Example: mappings to FirstName and Email give "FirstName,Email,Id,LastModifiedDate".
        /// With no mappings it gives "Id,LastModifiedDate". On an exception it returns an empty
        /// string.
        /// </summary>
        private string BuildFieldList(IEnumerable<MappedField> mappedFields)
        {
            try
            {
                // add extra fields to accomodate id and last modified columns
                var fieldList = new string[mappedFields.Count() + 2];
                int ix = 0;
                foreach (var mapping in mappedFields)
                {
                    fieldList[ix] = mapping.TargetFieldName;
                    ix += 1;
                }
                // Id and LastModifiedDate are always fetched because matching by Id and the
                // timestamp check in EvalContactChange read them.
                fieldList[ix] = "Id";
                fieldList[ix + 1] = "LastModifiedDate";

                return string.Join(",", fieldList);
            }
            catch (Exception ex)
            {
                _logger.Error("Error building field list {0}", ex);
            }

            return "";
        }

        /// <summary>
        /// Returns the position of the first element whose local name equals fieldName without
        /// regard to case. Returns -1 when there is no such element or the array is null.
        /// </summary>
        private int GetSfFieldIndex(string fieldName, XmlElement[] fields)
        {
            if (fields != null)
            {
                for (int i = 0; i < fields.Length; i++)
                {
                    if (fields[i].LocalName.ToLower().Equals(fieldName.ToLower()))
                        return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns an empty string rather than null when the field is absent.
        /// </summary>
        private string GetSfFieldValue(string fieldName, XmlElement[] fields)
        {
            var ix = GetSfFieldIndex(fieldName, fields);
            if (ix == -1)
                return "";

            return fields[ix].InnerText;
        }

        /// <summary>
        /// Returns null when the contact type has no public property of that name.
        /// </summary>
        private PropertyInfo GetEntityProperty(string fieldName, ExchangeContact exContact)
        {
            return exContact.GetType().GetProperty(fieldName);
        }

        /// <summary>
        /// Each element gets its own throwaway XmlDocument; the serializer only needs its name and
        /// text.
        /// </summary>
        private XmlElement CreateNewXmlElement(string Name, string nodeValue)
        {
            XmlDocument xd = new XmlDocument();
            var newNode = xd.CreateElement(Name);
            newNode.InnerText = nodeValue.Trim();
            return newNode;
        }

        /// <summary>
        /// Builds a Contact holding only non-empty, trimmed mapped values, plus OwnerId when the
        /// source user maps to a Salesforce user. It registers those values as change rows with no
        /// original value. The object has no Id, so the upsert creates it.
        /// </summary>
        private sObject CreateContact(ExchangeContact exContact)
        {
            var newContact = new sObject();
            var nodesCreated = new List<XmlElement>();

            // collect values for record of committed change
            var changeList = new List<CommittedChange>();

            foreach (var field in _mappedFields)
            {
                var sourceProperty = GetEntityProperty(field.SourceFieldName, exContact);
                if (sourceProperty != null)
                {
                    var newString = Convert.ToString(sourceProperty.GetValue(exContact, null)).Trim();
                    if (!string.IsNullOrEmpty(newString))
                    {
                        // add to committed changes
                        changeList.Add(new CommittedChange()
                        {
                            ChangeId = exContact.ChangeId,
                            TargetId = exContact.TargetId,
                            NewValue = newString,
                            SourceColumnName = field.SourceFieldName,
                            TargetColumnName = field.TargetFieldName
                        });
                        nodesCreated.Add(CreateNewXmlElement(field.TargetFieldName, newString));
                    }
                }
            }

            // When no owner can be resolved, OwnerId is left out of the object.
            var ownerId = GetOwnerId(exContact.UserId);
            if (!string.IsNullOrEmpty(ownerId))
            {
                nodesCreated.Add(CreateNewXmlElement("OwnerId", ownerId));
            }

            var destArray = new XmlElement[nodesCreated.Count];
            nodesCreated.CopyTo(destArray);
            newContact.Any = destArray;
            newContact.type = "Contact";

            // Add, not an indexer set, so a ChangeId already present here throws; the exception
            // reaches PerformUpserts.
            _committedChanges.Add(exContact.ChangeId, changeList);
            return newContact;
        }

        /// <summary>
        /// Returns null when no session can be opened or the call throws, and PerformUpserts treats
        /// that as no results.
        /// </summary>
        private UpsertResult[] Upsert(sObject[] sObjects, string idFieldName)
        {
            if (!ValidateSession())
            {
                return null;
            }

            try
            {
                return _service.upsert(idFieldName, sObjects);
            }
            catch (Exception ex)
            {
                _logger.Error("Upsert error {0}", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns local ticks minus server ticks. For example, a local clock 2 seconds ahead gives
        /// +20,000,000 ticks. Any failure gives zero, which leaves timestamps unshifted.
        /// </summary>
        private long ComputeOffset()
        {
            if (!ValidateSession())
            {
                return 0;
            }

            try
            {
                // Taken just before the server call, so the round-trip time is part of the
                // measured offset.
                DateTime exLocalTime = DateTime.Now;
                var sfServerTime = GetServerTimestamp();

                if (!sfServerTime.HasValue)
                    return 0;

                // Converts the local time to UTC only when the server value is marked UTC, so both
                // tick counts use the same basis.
                if (sfServerTime.Value.Kind == DateTimeKind.Utc)
                {
                    exLocalTime = exLocalTime.ToUniversalTime();
                }

                return exLocalTime.Ticks - sfServerTime.Value.Ticks;
            }
            catch (Exception ex)
            {
                _logger.Error("GetOffset error {0}", ex);
            }
            return 0;
        }

        /// <summary>
        /// Returns null when no session can be opened or the call throws; otherwise it returns the
        /// service's array, which follows the order of ids.
        /// </summary>
        private sObject[] Retrieve(string fieldList, string sObjectType, string[] ids)
        {
            if (!ValidateSession())
            {
                return null;
            }

            try
            {
                return _service.retrieve(fieldList, sObjectType, ids);
            }
            catch (Exception ex)
            {
                _logger.Error("Retrieve error {0}", ex);
            }
            return null;
        }

        private SearchResult Search(string searchString)
        {
            if (!ValidateSession())
            {
                return null;
            }

            try
            {
                return _service.search(searchString);
            }
            catch (Exception ex)
            {
                _logger.Error("Search error {0}", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns null only when no session can be opened. Otherwise it returns a list, empty when
        /// the call fails or nothing matches. It may be partial when a later page throws.
        /// </summary>
        private List<sObject> Query(string queryString)
        {
            if (!ValidateSession())
            {
                return null;
            }

            List<sObject> ret = new List<sObject>();
            try
            {
                _logger.Debug("calling Query method with {0}", queryString);
                var queryResults = _service.query(queryString);
                if (queryResults != null)
                {
                    if (queryResults.records != null)
                    {
                        bool done = false;
                        // Follows queryMore with the returned locator until the service reports
                        // done, so every matching record is collected across pages.
                        while (!done)
                        {
                            foreach (sObject sObject in queryResults.records)
                            {
                                ret.Add(sObject);
                            }
                            done = queryResults.done;
                            if (!done)
                            {
                                queryResults = _service.queryMore(queryResults.queryLocator);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Query error {0}", ex);
            }
            return ret;
        }

        /// <summary>
        /// Reuses the current session when a server timestamp call succeeds with it. Otherwise it
        /// clears the session id and logs in again. Every wrapper calls this first, so each
        /// operation makes one extra server call.
        /// </summary>
        private bool ValidateSession()
        {
            // The service object is created once and then reused, along with its session header,
            // for the life of this instance.
            if (_service == null)
            {
                _logger.Info("initializing SforceService object");
                _service = new SforceService();
                _service.SessionHeaderValue = new SessionHeader();
            }

            if (_service == null)
            {
                _logger.Fatal("failed to instantiate SforceService object");
                _dataHandler.CreateAlert(Alert_Source, "Connection", "", "unable to instantiate SforceService object");
                return false;
            }

            // check for session now
            if (!string.IsNullOrEmpty(_service.SessionHeaderValue.sessionId))
            {
                // A failed call returns null here, which sends the code to a fresh login.
                DateTime? testTime = GetServerTimestamp();
                if (testTime.HasValue && testTime > DateTime.MinValue)
                {
                    // values look ok, use it
                    return true;
                }
                // Cleared so a failed login does not leave an unusable session id in the header.
                _service.SessionHeaderValue.sessionId = "";
            }

            // otherwise, do the login
            return InitSession();
        }

        /// <summary>
        /// Returns false and raises an alert when the logon or password is missing, or when the
        /// password has expired. Exceptions from the login call itself propagate to the caller.
        /// </summary>
        private bool InitSession()
        {
            string logon = "";
            string pwd = "";
            if (string.IsNullOrEmpty(_config.TargetLogon))
            {
                _logger.Error("InitSession failure: missing TargetLogon");
                _dataHandler.CreateAlert(Alert_Source, "Session Failure", "", "Unable to create session: missing logon");
                return false;
            }
            logon = _config.TargetLogon;

            if (string.IsNullOrEmpty(_config.TargetPwd))
            {
                _logger.Error("InitSession failure: missing TargetPwd");
                _dataHandler.CreateAlert(Alert_Source, "Session Failure", "", "Unable to create session: missing password");
                return false;
            }
            pwd = _config.TargetPwd;
            try
            {
                // The token is appended to the password, as Salesforce expects when a security
                // token is required.
                pwd += _config.TargetToken;
            }
            catch { }

            var loginResult = _service.login(logon, pwd);
            if (loginResult.passwordExpired)
            {
                _logger.Warn("InitSession failure: password has expired");
                _dataHandler.CreateAlert(Alert_Source, "Session Failure", "", "Unable to create session: password/token has expired");
                return false;
            }

            // Later calls must carry this session id and go to the returned server URL, not the
            // login endpoint.
            _service.SessionHeaderValue.sessionId = loginResult.sessionId;
            _service.Url = loginResult.serverUrl;
            return true;
        }

        /// <summary>
        /// Returns null on any exception or empty response, so callers can use it to probe whether
        /// the session still works.
        /// </summary>
        private DateTime? GetServerTimestamp()
        {
            try
            {
                var timestampResult = _service.getServerTimestamp();
                if (timestampResult != null)
                    return timestampResult.timestamp;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Returns a contact only when exactly one Contact has this exact email address. Zero
        /// matches, several matches or a failure give null, which leads the caller to create a new
        /// record.
        /// </summary>
        private sObject FindSfContact(string email, string fieldList)
        {
            try
            {
                var queryString = string.Format("SELECT {0} FROM Contact WHERE Email='{1}'", fieldList, EscapeSoqlLiteral(email));
                var queryResults = Query(queryString);
                if (queryResults.Count == 1)
                {
                    return queryResults[0];
                }
            }
            catch (Exception ex)
            {
                _logger.Error("FindSfContact error {0}", ex);
            }
            return null;
        }

        /// <summary>
        /// Resolves the Salesforce owner for a source user and stores a newly found mapping through
        /// the data handler. Later contacts of the same user then skip the query. Returns an empty
        /// string on any exception.
        /// </summary>
        private string GetOwnerId(int userId)
        {
            try
            {
                var sourceUser = _dataHandler.GetUser(userId);
                // Only users without a stored target id are looked up, so a stored mapping is
                // never refreshed here.
                if (string.IsNullOrEmpty(sourceUser.TargetUserId))
                {
                    sourceUser.TargetUserId = FindSfUserId(sourceUser.MailboxId);
                    if (!string.IsNullOrEmpty(sourceUser.TargetUserId))
                    {
                        _dataHandler.SetTargetUserId(sourceUser.UserId, sourceUser.TargetUserId);
                    }
                }
                return sourceUser.TargetUserId;
            }
            catch (Exception ex)
            {
                _logger.Error("GetOwnerId error {0}", ex);
            }
            return "";
        }

        /// <summary>
        /// Returns the Id only when exactly one User has this email address; otherwise it returns
        /// an empty string.
        /// </summary>
        private string FindSfUserId(string email)
        {
            try
            {
                var queryString = string.Format("SELECT Id FROM User WHERE Email='{0}'", EscapeSoqlLiteral(email));
                var queryResults = Query(queryString);
                if (queryResults.Count == 1)
                {
                    return queryResults[0].Id;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("FindSfUserId error {0}", ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns null for null input. Backslashes are doubled before quotes are escaped, so the
        /// backslash added for each quote is not doubled again. Example: O'Neil becomes O\'Neil.
        /// </summary>
        private static string EscapeSoqlLiteral(string value)
        {
            if (value == null)
                return null;

            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

    }
}
