/*
 * Runs as a Windows service that sends contact members from local XML recordsets to a remote web
 * service as generated CSV uploads, either on a weekly schedule or when a remoting client asks.
 * OnStart publishes a remoting object whose events route to the remoting_* handlers, reloads the
 * saved task list and starts a one-minute timer. timer_Elapsed starts due tasks through
 * remoting_runExport. Each export reads a mapping file's attributes, calls PrepareDB to load the
 * recordsets and dial codes, builds CSV rows with PushValues and uploads them with
 * clientFileUpload. Progress and error text live in four parallel lists, one slot per run handed
 * out by StartNewTask and read back through remoting_getProgress. Background runs receive their
 * inputs through start_* fields passed over under start_lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Configuration.Install;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Timers;
using System.Xml;
using AlrorixImport.net.alrorix.qa;
using ADODB;
using AgentEmailStorage;
using welvitec.Logging;
using welvitec.Utils;
using AlrorixImportRemoting;

namespace AlrorixImport
{
    public class AlrorixImport : ServiceBase
    {
        /// <summary>
        /// Parallel progress lists with one entry per run: export_cur, export_max, export_error and
        /// export_stop share the index that StartNewTask returns. Every read or write in this class
        /// locks export_cur itself, so that one object guards all four lists. Entries are only
        /// appended, never removed, so an index stays valid for the life of the service.
        /// </summary>
        private List<int> export_cur;
        private List<int> export_max;
        private List<string> export_error;
        private List<bool> export_stop;

        /// <summary>
        /// Disposes the designer container only when called from Dispose(); with disposing false,
        /// managed objects are left to their own finalization.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Created in OnStart; its events are how client requests reach the private remoting_*
        /// methods of this class.
        /// </summary>
        private AlrorixImportRemoting.AlrorixImportRemoting remoting = null;
        private bool IsStop = false;

        /// <summary>
        /// Dial-code table that PrepareDB loads from CountryCodes.xml and PushValues reads when it
        /// normalises phone numbers. PushValues therefore needs an earlier PrepareDB call, and each
        /// PrepareDB call replaces the table.
        /// </summary>
        private DataSet _DS_DIAL_CODE = null;
        /// <summary>
        /// _IsAmericaPhoneNumbers and _DefaultCountryCode are passed unchanged to
        /// Util.ParsePhoneNumber.Parse; the default code is cast to short at that call.
        /// </summary>
        private bool _IsAmericaPhoneNumbers = true;
        private int _DefaultCountryCode = -1;

        public AlrorixImport()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Scheduled exports, one TaskItem per mapping file id. SaveTasks persists them as the
        /// 'tasks' XML and OnStart reloads them.
        /// </summary>
        private List<TaskItem> tasks = new List<TaskItem>();
        /// <summary>
        /// Folder holding CountryCodes.xml, ListMCL.xml and SourceMCL.xml, set from GetRootPath
        /// with a trailing backslash so file names can be appended directly.
        /// </summary>
        private string Path = null;
        private System.Timers.Timer timer = null;
        private AgentEmailStorage.EmailStorage emailStorage = null;

        protected override void OnStart(string[] args)
        {
            // Logging parameters are set before anything else, so messages from the later steps go
            // to the configured file.
            SetLogPath();
            emailStorage = AgentEmailStorage.EmailStorage.GetInstance();
            
            // The lists are created before the remoting object is published, because its handlers
            // call StartNewTask, which appends to them.
            export_cur   = new List<int>();
            export_max   = new List<int>();
            export_error = new List<string>();
            export_stop  = new List<bool>();

            remoting = new AlrorixImportRemoting.AlrorixImportRemoting();
            // Publishes the remoting object through RemoteClassUtil. The handlers attached below
            // each forward one kind of client call to the matching private method.
            RemoteClassUtil.MarshalRemoteClass(3308, @"alrorixremoting", remoting, RemoteClassUtil.SinkProviderType.BinaryIncludeXmlExceptions);
            remoting.runExport  += new AlrorixImportRemoting.AlrorixImportRemoting.dRunExport(remoting_runExport);
            remoting.addExport  += new AlrorixImportRemoting.AlrorixImportRemoting.dAddExport(remoting_addExport);
            remoting.getProgress += new AlrorixImportRemoting.AlrorixImportRemoting.dGetProgress(remoting_getProgress);
            remoting.deleteExport += new AlrorixImportRemoting.AlrorixImportRemoting.dDeleteExport(remoting_deleteExport);
            remoting.updateExport += new AlrorixImportRemoting.AlrorixImportRemoting.dUpdateExport(remoting_updateExport);
            remoting.loadEBData += new AlrorixImportRemoting.AlrorixImportRemoting.dLoadEBData(remoting_loadEBData);
            remoting.fixEBData += new AlrorixImportRemoting.AlrorixImportRemoting.dFixEBData(remoting_fixEBData);
            remoting.deleteMembers += new AlrorixImportRemoting.AlrorixImportRemoting.dDeleteMembers(remoting_deleteMembers);
            remoting.purge += new AlrorixImportRemoting.AlrorixImportRemoting.dPurge(remoting_purge);

            Path = GetRootPath();
            StartLogging();

            // The stored document is read in the layout SaveTasks writes: ChildNodes[0] is the XML
            // declaration and ChildNodes[1] is the tasks element, whose children each carry a name
            // attribute holding a mapping file id. With no stored document the list stays empty
            // and ParseTasks is skipped.
            XmlDocument doc = emailStorage.LoadXml("tasks");
            if (doc != null)
            {
                foreach (XmlNode node in doc.ChildNodes[1])
                {
                    string tn = node.Attributes["name"].InnerText;
                    tasks.Add(new TaskItem(tn));
                }

                // Computes the next start time of each task whose mapping file exists, so the
                // first timer tick knows which tasks are due.
                ParseTasks();
            }
            // The timer is started last, after the tasks have their next times.
            // System.Timers.Timer without a synchronizing object raises Elapsed on a thread-pool
            // thread.
            this.timer = new System.Timers.Timer();
            this.timer.Interval = 60000; // каждую минут будем проверять могут ли задачи быть запущенными.
            this.timer.Elapsed += new ElapsedEventHandler(this.timer_Elapsed);
            this.timer.Enabled = true;
        }

        /// <summary>
        /// Uploads a CSV that first deletes (D) and then re-adds (A) every SourceMCL member found
        /// in ids. ids maps a member id (SMTP, else PIN, else MobilePhone) to a comma-separated
        /// list of group names. The method runs on the caller's thread and returns its results
        /// through the out counters and errors. The progress slot only receives setup failures.
        /// </summary>
        private void remoting_fixEBData(string mapping_file, Dictionary<string,string> ids, out int ce, out int cok, out int ced, out int cokd, out string errors)
        {
            ce  = 0;
            cok = 0;
            ced = 0;
            cokd = 0;
            errors = "";
            try
            {
                // A progress slot is taken so that SetError has somewhere to record setup
                // failures; its index is not returned to the caller.
                int export_ind = StartNewTask();

                if (!ifExist(mapping_file))
                {
                    SetError(export_ind, "File is not founded: " + mapping_file, Logger.InfoImportance.Debug);
                    return;
                }

                // ChildNodes[1] is taken as the root element, with the XML declaration expected as
                // the first child. A missing attribute comes back from getAtt as an empty string
                // and a log line.
                XmlDocument file = emailStorage.LoadXml(mapping_file);
                XmlNode file_attributes = file.ChildNodes[1];
                string login         = getAtt(file_attributes, "login", mapping_file);
                string password      = getAtt(file_attributes, "password", mapping_file);
                string orgName       = getAtt(file_attributes, "orgName", mapping_file);
                string url           = getAtt(file_attributes, "url", mapping_file);
                string tbl_name      = getAtt(file_attributes, "tbl_name", mapping_file);
                string original_name = getAtt(file_attributes, "original_name", mapping_file);

                XmlDocument map = emailStorage.LoadXml("mapping");
                // Column mapping: each child item pairs a SourceMCL column (ia attribute) with a
                // CSV header name ('alrorix' attribute). Both attributes must exist on every item
                // because they are read without a null check. Items with an empty value are
                // skipped here and in PushValues alike, which keeps the header and the rows
                // aligned.
                XmlNodeList mapping = map.ChildNodes[1].ChildNodes[0].ChildNodes;

                Logger.WriteText(String.Format("Start fixEBData to Alrorix for file TBL='{1}' MCL='{2}' (id='{0}')", mapping_file, tbl_name, original_name), Logger.InfoImportance.Medium);

                DataSet ds;
                int MCLid;
                // Loads ListMCL and SourceMCL into ds and finds the id of the MCL named
                // original_name. On false the error has already been written to the progress slot.
                if (!PrepareDB(export_ind, original_name, out ds, out MCLid))
                    return;

                WebServices3 WS = new WebServices3();
                WS.Url = url;

                AuthorizeBean au = new AuthorizeBean();
                au.loginId  = login;
                au.password = password;
                au.orgName  = orgName;

                // write the csv file header line, which contains the columns names
                string file_content = "Action,External Id,Member Id"; // fixed columns from mapping
                // Name of the SourceMCL column mapped to the header Country, if any. PushValues
                // uses it to choose the dial code for phone columns.
                string ia_country = null;

                foreach (XmlNode node in mapping)
                {
                    string ia_name = node.Attributes["ia"].InnerText;
                    string e_name = node.Attributes["alrorix"].InnerText;

                    if (String.IsNullOrEmpty(ia_name) || String.IsNullOrEmpty(e_name)) // reject mapping items that does not contain alrorix or ia attribute
                        continue;

                    file_content += "," + e_name; // add column name from mapping

                    if (e_name == "Country")
                    {
                        ia_country = ia_name;
                    }
                    
                    // Any header containing 'phone' in any letter case gets two extra columns,
                    // matching the three fields PushValues writes for a phone value. For example,
                    // 'Mobile Phone' adds 'Mobile Phone Country Calling Code' and 'Mobile Phone
                    // Ext'.
                    if (e_name.ToLower().IndexOf("phone") >= 0)
                    {
                        file_content += "," + e_name + " Country Calling Code";
                        file_content += "," + e_name + " Ext";
                    }
                }

                // calculate max group names
                int max_group_count = 0;
                // First pass: finds the largest number of comma-separated group names among
                // members that appear in ids, so that every row can be padded to the same number
                // of Member of Group columns. For example, the values 'A,B' and 'C' give
                // max_group_count 2.
                foreach (DataRow dr in ds.Tables["SourceMCL"].Rows)
                {
                    string FirstName = Get(dr, "FirstName");
                    string LastName = Get(dr, "LastName");
                    string id = Get(dr, "MCLID");
                    string PIN = Get(dr, "PIN");
                    string SMTP = Get(dr, "SMTP");
                    string MobilePhone = Get(dr, "MobilePhone");

                    // The member id falls back from SMTP to PIN to MobilePhone, and a row with
                    // none of them is skipped. For example, an empty SMTP and a PIN of '1234' give
                    // member_id '1234'.
                    string member_id = SMTP;
                    if (string.IsNullOrEmpty(member_id)) member_id = PIN;
                    if (string.IsNullOrEmpty(member_id)) member_id = MobilePhone;
                    if (string.IsNullOrEmpty(member_id)) continue;


                    // Only members listed in ids take part, matched by the same fallback id that
                    // becomes the row's key.
                    if (!ids.ContainsKey(member_id)) continue;

                    string gr_names = ids[member_id];
                    int l = gr_names.Split(new char[] { ',' }).Length;
                    if (l > max_group_count)
                        max_group_count = l;
                }
                if (max_group_count > 99) max_group_count = 99; // max number of groups per member is 99
                // add to file headers the Member of Group n columns respectively

                for (int i = 1 ; i <= max_group_count; i++)
                    file_content += ",Member of Group " + i;

                // close the header line
                file_content += ",END\r\n";

                // Second pass: writes two rows per matching member with identical values, so the
                // file lists each member's D row directly before its A row.
                foreach (DataRow dr in ds.Tables["SourceMCL"].Rows)
                {
                    // add delete command for this contact
                    string FirstName = Get(dr, "FirstName");
                    string LastName = Get(dr, "LastName");
                    string id = Get(dr, "MCLID");
                    string PIN = Get(dr, "PIN");
                    string SMTP = Get(dr, "SMTP");
                    string MobilePhone = Get(dr, "MobilePhone");

                    string member_id = SMTP;
                    if (string.IsNullOrEmpty(member_id)) member_id = PIN;
                    if (string.IsNullOrEmpty(member_id)) member_id = MobilePhone;
                    if (string.IsNullOrEmpty(member_id)) continue;

                    if (!ids.ContainsKey(member_id)) continue;

                    string gr_names = ids[member_id];
                    int gr_count = gr_names.Split(new char[] { ',' }).Length;

                    // Pads with empty fields up to the header's group count. With max_group_count
                    // 3, 'A' becomes 'A,,'.
                    while (gr_count < max_group_count) // fill not exists groups to empty names
                    {
                        gr_names += ",";
                        gr_count++;
                    }
                    // Each written member is logged at debug level with its names, which lets a
                    // failure in the response be traced back to a source row.
                    string errorm = string.Format("remoting_fixEBData Debug info  TBL='{4}' MCL='{5}' (file id='{3}') member id={0} First Name={1} Last Name={2}\r\n\r\n", member_id, FirstName, LastName, mapping_file, tbl_name, original_name);
                    Logger.WriteText(errorm, Logger.InfoImportance.Debug);

                    file_content += "D,";
                    // push the values
                    file_content = PushValues(mapping, file_content, dr, member_id, gr_names, ia_country);
                    file_content += "A,";
                    // push the values
                    file_content = PushValues(mapping, file_content, dr, member_id, gr_names, ia_country);
                }

                Logger.WriteText(file_content, Logger.InfoImportance.Debug);

                // The whole file goes out as a single upload; batchId and fileName are fixed
                // values.
                UploadFileBean[] fileArr = new UploadFileBean[1];
                fileArr[0] = new UploadFileBean();
                fileArr[0].file = Encoding.UTF8.GetBytes(file_content);
                fileArr[0].batchId = "11212";
                fileArr[0].fileName = "11212.csv";

                UploadManagerMemberResponse resp = WS.clientFileUpload(au, fileArr);

                errors = "";

                ce = 0;
                cok = 0;
                // A missing response or responseArr counts as a single failure. An empty
                // responseArr leaves all counters at zero.
                if (resp == null || resp.responseArr == null)
                {
                    string errorm = string.Format("remoting_fixEBData Invalid AlroRix result (responseArr == null) TBL='{1}' MCL='{2}' (file id='{0}')  status={3} message={4}\r\n\r\n", mapping_file, tbl_name, original_name, resp == null ? "null" : resp.status, resp == null ? "null" : resp.statusMessage);
                    Logger.WriteText(errorm, Logger.InfoImportance.Debug);
                    ce = 1;

                    errors += String.Format("Invalid AlroRix result (responseArr == null) status={0} message={1}\r\n\r\n", resp == null ? "null" : resp.status, resp == null ? "null" : resp.statusMessage);
                }
                else if (resp.responseArr.Length > 0)
                {
                    if (resp.responseArr[0].memberInfoBeans == null)
                    {
                        string errorm = string.Format("remoting_fixEBData Invalid AlroRix result (memberInfoBeans == null). Maybe CSV file is empty. TBL='{1}' MCL='{2}' (file id='{0}')  status={3} message={4}\r\n\r\n", mapping_file, tbl_name, original_name, resp.responseArr[0].status, resp.responseArr[0].statusMessage);
                        Logger.WriteText(errorm, Logger.InfoImportance.Debug);
                        ce = 1;

                        errors += String.Format("Invalid AlroRix result (memberInfoBeans == null). Maybe CSV file is empty.  status={0} message={1}\r\n\r\n", resp.responseArr[0].status, resp.responseArr[0].statusMessage);
                    }
                    else
                    {
                        // Entries are split by index parity: odd indexes go to ce or cok, even
                        // ones to ced or cokd. Each non-SUCCESS entry also adds its message to
                        // errors.
                        for (int i = 0; i < resp.responseArr[0].memberInfoBeans.Length; i++)
                        {
                            if (resp.responseArr[0].memberInfoBeans[i].status != "SUCCESS")
                            {
                                string errorm = string.Format("remoting_fixEBData Error  TBL='{6}' MCL='{7}' (file id='{5}') member id={0} First Name={3} Last Name={4} status={1} message={2}\r\n\r\n", resp.responseArr[0].memberInfoBeans[i].memberId, resp.responseArr[0].memberInfoBeans[i].status, resp.responseArr[0].memberInfoBeans[i].statusMessage, resp.responseArr[0].memberInfoBeans[i].firstName, resp.responseArr[0].memberInfoBeans[i].lastName, mapping_file, tbl_name, original_name);
                                Logger.WriteText(errorm, Logger.InfoImportance.Debug);

                                errors += resp.responseArr[0].memberInfoBeans[i].statusMessage + "\r\n";

                                if (i % 2 == 1)
                                    ce++;
                                else
                                    ced++;
                            }
                            else
                            {
                                if (i % 2 == 1)
                                    cok++;
                                else
                                    cokd++;

                            }
                        }
                    }
                }

                // The logged total is cok + ce, which covers only the odd-index entries.
                Logger.WriteText(String.Format("Finish fixEBData to Alrorix for file TBL='{1}' MCL='{2}' Total records={3} Errors={4} (id='{0}')", mapping_file, tbl_name, original_name, cok + ce, ce), Logger.InfoImportance.Medium);
            }
            catch (Exception ex)
            {
                // Any exception, including one during setup, adds its message to errors and one to
                // ce. The out values were assigned at the top, so the caller still receives them.
                errors += ex.Message + "\r\n";
                ce++;
                Logger.WriteException(ex, "remoting_fixEBData method");
            }
        }
        /// <summary>
        /// Starts a background deletion of every SourceMCL member of the mapping file's MCL and
        /// returns the progress slot index at once, for polling through remoting_getProgress.
        /// Monitor.Wait releases start_lock until remoting_deleteMember_inner has copied the
        /// start_* fields and set start_taken. This stops a concurrent start from overwriting those
        /// fields before they are read.
        /// </summary>
        private int remoting_deleteMembers(string mapping_file)
        {
            int export_ind = StartNewTask();

            lock (start_lock)
            {
                start_mapping_file = mapping_file;
                start_export_ind   = export_ind;
                start_taken = false;
                thread = new Thread(new ThreadStart(remoting_deleteMember_inner));
                thread.Start();
                while (!start_taken) Monitor.Wait(start_lock);
            }

            return export_ind;
        }
        /// <summary>
        /// Worker for remoting_deleteMembers: sends D rows keyed by member id in requests of at
        /// most 100 rows. It updates the progress slot after each row and stops when export_stop is
        /// set. Messages and counters from every request are collected and written to the slot at
        /// the end.
        /// </summary>
        private void remoting_deleteMember_inner()
        {
            int export_ind = -1;
            try
            {
                string mapping_file;
                // Copies the inputs that were passed over and wakes the waiting starter; the lock
                // is released before any slow work begins.
                lock (start_lock)
                {
                    mapping_file = start_mapping_file;
                    export_ind = start_export_ind;
                    start_taken = true;
                    Monitor.PulseAll(start_lock);
                }

                if (!ifExist(mapping_file))
                {
                    SetError(export_ind, "File is not founded: " + mapping_file, Logger.InfoImportance.Debug);
                    return;
                }

                bool canceled = false;

                XmlDocument file = emailStorage.LoadXml(mapping_file);
                XmlNode file_attributes = file.ChildNodes[1];
                string login = getAtt(file_attributes, "login", mapping_file);
                string password = getAtt(file_attributes, "password", mapping_file);
                string orgName = getAtt(file_attributes, "orgName", mapping_file);
                string url = getAtt(file_attributes, "url", mapping_file);
                string tbl_name = getAtt(file_attributes, "tbl_name", mapping_file);
                string original_name = getAtt(file_attributes, "original_name", mapping_file);

                Logger.WriteText(String.Format("Start delete members from Alrorix for file TBL='{1}' MCL='{2}' (id='{0}')", mapping_file, tbl_name, original_name), Logger.InfoImportance.Medium);

                DataSet ds;
                int MCLid;
                if (!PrepareDB(export_ind, original_name, out ds, out MCLid))
                    return;

                WebServices3 WS = new WebServices3();
                WS.Url = url;

                AuthorizeBean au = new AuthorizeBean();
                au.loginId = login;
                au.password = password;
                au.orgName = orgName;

                // write the csv file header line, which contains the columns names
                string file_content = "Action,External Id"; // fixed columns from mapping
                file_content += ",END\r\n";

                string errors = "";
                int cok = 0;
                int ce = 0;
                int j = 0;
                int cur = 0;
                // Selects the members whose MCLID lists this MCL. The braces keep ids apart: with
                // MCLid 7, '{3}{7}' matches but '{17}' does not.
                string mcl_filter = "MCLID LIKE '*{" + MCLid + "}*'"; // the members of the TBL's MCL, as in LoadEBData
                // total counts only the selected rows that have at least one of SMTP, PIN or
                // MobilePhone. These are the rows the loop sends, so cur reaches total once all of
                // them are queued.
                int total = ds.Tables["SourceMCL"].Select(mcl_filter + " AND (ISNULL(SMTP,'') <> '' OR ISNULL(PIN,'') <> '' OR ISNULL(MobilePhone,'') <> '')").Length;
                if (export_ind >= 0)
                    lock (export_cur)
                    {
                        // Progress starts at 1 of total; for example, 250 members show 1/250
                        // before the first request.
                        export_cur[export_ind] = 1;
                        export_max[export_ind] = total;
                    }

                // The loop visits every selected row, including rows without an id, which are
                // skipped below without touching the counters.
                foreach (DataRow dr in ds.Tables["SourceMCL"].Select(mcl_filter))
                {
                    // add delete command for this contact
                    string id = Get(dr, "MCLID");
                    string PIN = Get(dr, "PIN");
                    string SMTP = Get(dr, "SMTP");
                    string MobilePhone = Get(dr, "MobilePhone");

                    string member_id = SMTP;
                    if (string.IsNullOrEmpty(member_id)) member_id = PIN;
                    if (string.IsNullOrEmpty(member_id)) member_id = MobilePhone;

                    if (string.IsNullOrEmpty(member_id))
                        continue;

                    // Only the External Id column is filled, so each row reads 'D,<id>,END'.
                    file_content += "D," + member_id;
                    file_content += ",END\r\n";
                    j++;
                    cur++;

                    // update progress; the last member counts once it is sent, so the errors come first
                    if (export_ind >= 0)
                        lock (export_cur)
                        {
                            if (cur < total)
                                export_cur[export_ind] = cur;
                            export_max[export_ind] = total;

                            // A cancellation requested through remoting_getProgress with stop true
                            // is checked after each row. Breaking here leaves the current partial
                            // batch unsent, and batches already sent are not undone.
                            if (export_stop[export_ind])
                            {
                                canceled = true;
                                break;
                            }
                        }
                    // 100 records per request
                    if (j >= 100)
                    {
                        // For example, 250 members give requests of 100 and 100 rows here, and the
                        // remaining 50 rows go in the call after the loop.
                        DoDelete(WS, au, file_content, ref errors, ref ce, ref cok, mapping_file, tbl_name, original_name);

                        // Each request must be a complete CSV file, so the next batch starts with
                        // a fresh header.
                        j = 0;
                        file_content = "Action,External Id";
                        file_content += ",END\r\n";
                    }
                }
                if (!canceled && j > 0) // save the rest of members
                    DoDelete(WS, au, file_content, ref errors, ref ce, ref cok, mapping_file, tbl_name, original_name);
                // Failures are reported once, with totals, such as 'Errors=2 Succeeded=248'
                // followed by the collected messages.
                if (ce > 0 || !String.IsNullOrEmpty(errors))
                    SetError(export_ind, String.Format("Errors={0} Succeeded={1}\r\n{2}", ce, cok, errors), Logger.InfoImportance.Debug);
                // Set last, so a poller sees cur equal to total only after the errors are
                // recorded. After a cancellation it shows how many rows had been queued.
                if (export_ind >= 0)
                    lock (export_cur)
                        export_cur[export_ind] = cur;
            }
            catch (Exception ex)
            {
                // export_ind stays -1 only if the handoff itself failed; in that case the
                // exception reaches only the log.
                if (export_ind >= 0)
                    SetError(export_ind, ex.Message, Logger.InfoImportance.Debug);
                Logger.WriteException(ex, "remoting_runExport_inner method");
            }
        }

        /// <summary>
        /// Uploads one batch of delete rows and adds the outcome to the caller's counters. Each
        /// non-SUCCESS entry adds its message to errors and one to ce, and each SUCCESS entry adds
        /// one to cok. A missing response or a null memberInfoBeans assigns 1 to ce and appends a
        /// status line instead.
        /// </summary>
        private static void DoDelete(WebServices3 WS, AuthorizeBean au, String file_content, 
            ref string errors, ref int ce, ref int cok, string mapping_file, string tbl_name, string original_name)
        {
            UploadFileBean[] fileArr;
            UploadManagerMemberResponse resp;

            fileArr = new UploadFileBean[1];
            fileArr[0] = new UploadFileBean();
            fileArr[0].file = Encoding.UTF8.GetBytes(file_content);
            fileArr[0].batchId = "11212";
            fileArr[0].fileName = "11212.csv";

            resp = WS.clientFileUpload(au, fileArr);

            string error;
            if (resp == null || resp.responseArr == null)
            {
                error = string.Format("DoDelete Invalid AlroRix result (responseArr == null) TBL='{1}' MCL='{2}' (file id='{0}')  status={3} message={4}\r\n\r\n", mapping_file, tbl_name, original_name, resp == null ? "null" : resp.status, resp == null ? "null" : resp.statusMessage);
                Logger.WriteText(error, Logger.InfoImportance.Debug);
                ce = 1;

                errors += string.Format("Invalid AlroRix result (responseArr == null) status={0} message={1}\r\n\r\n", resp == null ? "null" : resp.status, resp == null ? "null" : resp.statusMessage);
            }
            else if (resp.responseArr.Length > 0)
            {
                if (resp.responseArr[0].memberInfoBeans == null)
                {
                    error = string.Format("DoDelete Invalid AlroRix result (memberInfoBeans == null). Maybe CSV file is empty. TBL='{1}' MCL='{2}' (file id='{0}')  status={3} message={4}\r\n\r\n", mapping_file, tbl_name, original_name, resp.responseArr[0].status, resp.responseArr[0].statusMessage);
                    Logger.WriteText(error, Logger.InfoImportance.Debug);
                    ce = 1;

                    errors += String.Format("Invalid AlroRix result (memberInfoBeans == null). Maybe CSV file is empty.  status={0} message={1}\r\n\r\n", resp.responseArr[0].status, resp.responseArr[0].statusMessage);
                }
                else
                {
                    for (int i = 0; i < resp.responseArr[0].memberInfoBeans.Length; i++)
                    {
                        if (resp.responseArr[0].memberInfoBeans[i].status != "SUCCESS")
                        {
                            error = string.Format("DoDelete Error  TBL='{6}' MCL='{7}' (file id='{5}') member id={0} First Name={3} Last Name={4} status={1} message={2}\r\n\r\n",
                                resp.responseArr[0].memberInfoBeans[i].memberId,
                                resp.responseArr[0].memberInfoBeans[i].status,
                                resp.responseArr[0].memberInfoBeans[i].statusMessage,
                                resp.responseArr[0].memberInfoBeans[i].firstName, 
                                resp.responseArr[0].memberInfoBeans[i].lastName, 
                                mapping_file, tbl_name, original_name);
                            Logger.WriteText(error, 
                                Logger.InfoImportance.Debug);

                            errors += resp.responseArr[0].memberInfoBeans[i].statusMessage + "\r\n";

                            ce++;
                        }
                        else
                        {
                            cok++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uploads a CSV holding, for every SourceMCL member who belongs to the mapping file's MCL,
        /// a B row followed by a C row with the same mapped values and group names. Group names
        /// come from the member's MCLID list, keeping only MCLs whose category matches a scheduled
        /// task. The method runs on the caller's thread, whether called by a remote client or by
        /// remoting_runExport_inner, and reports through the out counters and errors.
        /// </summary>
        private void remoting_loadEBData(string mapping_file, out int ce, out int cok, out int ced, out int cokd, out string errors)
        {
            ce  = 0;
            cok = 0;
            ced = 0;
            cokd = 0;
            errors = "";
            try
            {
                // This slot is separate from the one remoting_runExport returns; setup errors such
                // as a missing file are recorded here.
                int export_ind = StartNewTask();

                if (!ifExist(mapping_file))
                {
                    SetError(export_ind, "File is not founded: " + mapping_file, Logger.InfoImportance.Debug);
                    return;
                }

                XmlDocument file = emailStorage.LoadXml(mapping_file);
                XmlNode file_attributes = file.ChildNodes[1];
                string login = getAtt(file_attributes, "login", mapping_file);
                string password = getAtt(file_attributes, "password", mapping_file);
                string orgName = getAtt(file_attributes, "orgName", mapping_file);
                string url = getAtt(file_attributes, "url", mapping_file);
                string tbl_name = getAtt(file_attributes, "tbl_name", mapping_file);
                string original_name = getAtt(file_attributes, "original_name", mapping_file);

                XmlDocument map = emailStorage.LoadXml("mapping");
                XmlNodeList mapping = map.ChildNodes[1].ChildNodes[0].ChildNodes;
                Logger.WriteText(String.Format("Start LoadEBData to Alrorix for file TBL='{1}' MCL='{2}' (id='{0}')", mapping_file, tbl_name, original_name), Logger.InfoImportance.Medium);

                DataSet ds;
                int MCLid;
                if (!PrepareDB(export_ind, original_name, out ds, out MCLid))
                    return;

                WebServices3 WS = new WebServices3();
                WS.Url = url;

                AuthorizeBean au = new AuthorizeBean();
                au.loginId  = login;
                au.password = password;
                au.orgName  = orgName;

                // write the csv file header line, which contains the columns names
                string file_content = "Action,External Id,Member Id"; // fixed columns from mapping
                                                                      // write tables mapped columns with alrorix attributes



                string ia_country = null;

                foreach (XmlNode node in mapping)
                {
                    string ia_name = node.Attributes["ia"].InnerText;
                    string e_name = node.Attributes["alrorix"].InnerText;

                    if (String.IsNullOrEmpty(ia_name) || String.IsNullOrEmpty(e_name)) // reject mapping items that does not contain alrorix or ia attribute
                        continue;

                    // add mapped column name to the file header
                    file_content += "," + e_name;

                    if (e_name == "Country")
                    {
                        ia_country = ia_name;
                    }
                    
                    // if current column is phone number
                    // we add two extra columns with Country and Extension
                    if (e_name.ToLower().IndexOf("phone") >= 0)
                    {
                        file_content += "," + e_name + " Country Calling Code";
                        file_content += "," + e_name + " Ext";
                    }
                }

                // calculate max group names
                int max_group_count = 0;
                // First pass: finds the largest group count among members of this MCL so the
                // header gets that many Member of Group columns. The names joined here with '^'
                // only feed gr_count; the second pass rebuilds them with commas.
                foreach (DataRow dr in ds.Tables["SourceMCL"].Rows)
                {
                    string FirstName  = Get(dr, "FirstName");
                    string LastName   = Get(dr, "LastName");
                    string id         = Get(dr, "MCLID");
                    string PIN        = Get(dr, "PIN");
                    string SMTP       = Get(dr, "SMTP");
                    string MobilePhone = Get(dr, "MobilePhone");

                    string member_id = SMTP;
                    if (string.IsNullOrEmpty(member_id)) member_id = PIN;
                    if (string.IsNullOrEmpty(member_id)) member_id = MobilePhone;
                    if (string.IsNullOrEmpty(member_id)) continue;

                    // MCLID holds ids in braces; splitting on '}' and dropping the leading '{'
                    // yields them. For example, '{3}{7}' splits into '{3}', '{7}' and '', which
                    // give 3 and 7, and the empty piece is skipped. A non-numeric id throws and
                    // ends the run in the catch below.
                    string[] grs1 = id.Split(new char[] { '}' });
                    string gr_names = "";
                    bool isMCLFounded = false;
                    int gr_count = 0;
                    foreach(string group in grs1) 
                    {
                        if (string.IsNullOrEmpty(group)) continue;
                        string gr1 = group.Substring(1);
                        if (string.IsNullOrEmpty(gr1)) continue;
                        int gr = int.Parse(gr1);

                        // Each id must match exactly one ListMCL row. Otherwise it is logged and
                        // left out of the member's groups.
                        DataRow[] drs = ds.Tables["ListMCL"].Select("MCLID='" + gr.ToString() + "'");
                        if (drs == null || drs.Length != 1)
                        {
                            string errorm = string.Format("remoting_loadEBData Error: MCL with id='{1}' has {2} records in ListMCL   TBL='{6}' MCL='{7}' (file id='{5}') member id={0} First Name={3} Last Name={4}\r\n\r\n", member_id, gr, drs.Length, FirstName, LastName, mapping_file, tbl_name, original_name);
                            Logger.WriteText(errorm, Logger.InfoImportance.Debug);
                            continue;
                        }

                        // tasks_group returns a name only when some scheduled task's mcl equals
                        // the category without its 'MCL:' prefix, so groups that have no task are
                        // dropped.
                        string categ = tasks_group(drs[0]["Category"].ToString());
                        if (categ == null) continue;

                        if (gr_names.Length > 0) gr_names += "^";
                        gr_names += categ;
                        gr_count++;

                        // A member is exported only when the file's own MCL is among its ids; with
                        // MCLid 7, '{3}{7}' is kept and '{3}' is dropped. This check comes after
                        // the lookups, so the file's MCL must itself resolve to a task's group.
                        if (gr == MCLid)
                        {
                            isMCLFounded = true;
                        }
                    }
                    if (!isMCLFounded) continue;

                    if (gr_count > max_group_count)
                        max_group_count = gr_count;
                }
                if (max_group_count > 99) max_group_count = 99; // max number of groups per member is 99
                // add to file headers the Member of Group n columns respectively

                for (int i = 1 ;
                    i <= max_group_count;
                    i++)
                    file_content += ",Member of Group " + i;

                // close the header line
                file_content += ",END\r\n";

                // Second pass: repeats the first pass's filters, so exactly the members counted
                // there are written.
                foreach (DataRow dr in ds.Tables["SourceMCL"].Rows)
                {
                    string FirstName  = Get(dr, "FirstName");
                    string LastName   = Get(dr, "LastName");
                    string id         = Get(dr, "MCLID");
                    string PIN        = Get(dr, "PIN");
                    string SMTP       = Get(dr, "SMTP");
                    string MobilePhone = Get(dr, "MobilePhone");

                    string member_id = SMTP;
                    if (string.IsNullOrEmpty(member_id)) member_id = PIN;
                    if (string.IsNullOrEmpty(member_id)) member_id = MobilePhone;
                    if (string.IsNullOrEmpty(member_id)) continue;

                    string[] grs1 = id.Split(new char[] { '}' });
                    string gr_names = "";
                    bool   isMCLFounded = false;
                    int gr_count = 0;
                    foreach(string group in grs1) 
                    {
                        if (string.IsNullOrEmpty(group)) continue;
                        string gr1 = group.Substring(1);
                        if (string.IsNullOrEmpty(gr1)) continue;
                        int gr = int.Parse(gr1);

                        DataRow[] drs = ds.Tables["ListMCL"].Select("MCLID='" + gr.ToString() + "'");
                        if (drs == null || drs.Length != 1)
                        {
                            string errormcl = string.Format("remoting_loadEBData Error: MCL with id='{1}' has {2} records in ListMCL   TBL='{6}' MCL='{7}' (file id='{5}') member id={0} First Name={3} Last Name={4}\r\n\r\n", member_id, gr, drs.Length, FirstName, LastName, mapping_file, tbl_name, original_name);
                            Logger.WriteText(errormcl, Logger.InfoImportance.Debug);
                            continue;
                        }

                        string categ = tasks_group(drs[0]["Category"].ToString());
                        if (categ == null) continue;

                        if (gr_names.Length > 0) gr_names += ",";
                        gr_names += categ;
                        gr_count++;

                        if (gr == MCLid)
                        {
                            isMCLFounded = true;
                        }
                    }
                    if (!isMCLFounded) continue;

                    // Pads to the header's group count. With max_group_count 3 and the single
                    // group 'Sales', the field becomes 'Sales,,'.
                    while (gr_count < max_group_count)
                    {
                        gr_names += ",";
                        gr_count++;
                    }
                    string errorm = string.Format("remoting_loadEBData Debug info  TBL='{4}' MCL='{5}' (file id='{3}') member id={0} First Name={1} Last Name={2}\r\n\r\n", member_id, FirstName, LastName, mapping_file, tbl_name, original_name);
                    Logger.WriteText(errorm, Logger.InfoImportance.Debug);

                    // The file's rows alternate B and C per member, and the counters below split
                    // response entries by the same even/odd pattern.
                    file_content += "B,";
                    // push the values
                    file_content = PushValues(mapping, file_content, dr, member_id, gr_names, ia_country);
                    file_content += "C,";
                    // push the values
                    file_content = PushValues(mapping, file_content, dr, member_id, gr_names, ia_country);
                }

                Logger.WriteText(file_content, Logger.InfoImportance.Debug);

                UploadFileBean[] fileArr = new UploadFileBean[1];
                fileArr[0] = new UploadFileBean();
                fileArr[0].file = Encoding.UTF8.GetBytes(file_content);
                fileArr[0].batchId = "11212";
                fileArr[0].fileName = "11212.csv";

                // The whole file is sent in one request, whatever the member count.
                UploadManagerMemberResponse resp = WS.clientFileUpload(au, fileArr);

                errors = "";

                ce = 0;
                cok = 0;
                if (resp == null || resp.responseArr == null)
                {
                    string errorm = string.Format("remoting_loadEBData Invalid AlroRix result (responseArr == null) TBL='{1}' MCL='{2}' (file id='{0}')  status={3} message={4}\r\n\r\n", mapping_file, tbl_name, original_name, resp == null ? "null" : resp.status, resp == null ? "null" : resp.statusMessage);
                    Logger.WriteText(errorm, Logger.InfoImportance.Debug);
                    ce = 1;

                    errors += String.Format("Invalid AlroRix result (responseArr == null) status={0} message={1}\r\n\r\n", resp == null ? "null" : resp.status, resp == null ? "null" : resp.statusMessage);
                }
                else if (resp.responseArr.Length > 0)
                {
                    if (resp.responseArr[0].memberInfoBeans == null)
                    {
                        string errorm = string.Format("remoting_loadEBData Invalid AlroRix result (memberInfoBeans == null). Maybe CSV file is empty. TBL='{1}' MCL='{2}' (file id='{0}')  status={3} message={4}\r\n\r\n", mapping_file, tbl_name, original_name, resp.responseArr[0].status, resp.responseArr[0].statusMessage);
                        Logger.WriteText(errorm, Logger.InfoImportance.Debug);
                        ce = 1;

                        errors += String.Format("Invalid AlroRix result (memberInfoBeans == null). Maybe CSV file is empty.  status={0} message={1}\r\n\r\n", resp.responseArr[0].status, resp.responseArr[0].statusMessage);
                    }
                    else
                    {
                        for (int i = 0; i < resp.responseArr[0].memberInfoBeans.Length; i++)
                        {
                            if (resp.responseArr[0].memberInfoBeans[i].status != "SUCCESS")
                            {
                                string errorm = string.Format("remoting_loadEBData Error  TBL='{6}' MCL='{7}' (file id='{5}') member id={0} First Name={3} Last Name={4} status={1} message={2}\r\n\r\n", resp.responseArr[0].memberInfoBeans[i].memberId, resp.responseArr[0].memberInfoBeans[i].status, resp.responseArr[0].memberInfoBeans[i].statusMessage, resp.responseArr[0].memberInfoBeans[i].firstName, resp.responseArr[0].memberInfoBeans[i].lastName, mapping_file, tbl_name, original_name);
                                Logger.WriteText(errorm, Logger.InfoImportance.Debug);

                                errors += resp.responseArr[0].memberInfoBeans[i].statusMessage + "\r\n";

                                // Even indexes count into ce or cok, odd ones into ced or cokd.
                                // For example, the entries SUCCESS, FAILED, SUCCESS, SUCCESS give
                                // cok 2, ced 1 and cokd 1.
                                if (i % 2 == 0)
                                    ce++;
                                else
                                    ced++;
                            }
                            else
                            {
                                if (i % 2 == 0)
                                    cok++;
                                else
                                    cokd++;
                            }
                        }
                    }
                }

                // The logged total is cok + ce, the even-index entries only.
                Logger.WriteText(String.Format("Finish LoadEBData to Alrorix for file TBL='{1}' MCL='{2}' Total records={3} Errors={4} (id='{0}')", mapping_file, tbl_name, original_name, cok + ce, ce), Logger.InfoImportance.Medium);
            }
            catch (Exception ex)
            {
                // The exception adds one to ce on top of any counts already made, and errors keeps
                // its earlier text.
                errors += ex.Message + "\r\n";
                ce++;
                Logger.WriteException(ex, "remoting_loadEBData method");
            }
        }

        /// <summary>
        /// Deletes the given member ids with one upload of D rows, writing each id as both External
        /// Id and Member Id. The ids are used as given, without checking SourceMCL. PrepareDB still
        /// runs and must find the MCL, otherwise nothing is sent. Counts come back in ce and cok;
        /// an exception is only logged and leaves the counters as they stood.
        /// </summary>
        private void remoting_purge(string mapping_file, List<string> ids, out int ce, out int cok, out string errors)
        {
            ce = 0;
            cok = 0;
            errors = "";
            try
            {
                int export_ind = StartNewTask();

                if (!ifExist(mapping_file))
                {
                    SetError(export_ind, "File is not founded: " + mapping_file, Logger.InfoImportance.Debug);
                    return;
                }

                XmlDocument file = emailStorage.LoadXml(mapping_file);
                XmlNode file_attributes = file.ChildNodes[1];
                string login = getAtt(file_attributes, "login", mapping_file);
                string password = getAtt(file_attributes, "password", mapping_file);
                string orgName = getAtt(file_attributes, "orgName", mapping_file);
                string url = getAtt(file_attributes, "url", mapping_file);
                string tbl_name = getAtt(file_attributes, "tbl_name", mapping_file);
                string original_name = getAtt(file_attributes, "original_name", mapping_file);

                XmlDocument map = emailStorage.LoadXml("mapping");
                XmlNodeList mapping = map.ChildNodes[1].ChildNodes[0].ChildNodes;
                Logger.WriteText(String.Format("Start Purge to Alrorix for file TBL='{1}' MCL='{2}' (id='{0}')", mapping_file, tbl_name, original_name), Logger.InfoImportance.Medium);

                DataSet ds;
                int MCLid;
                if (!PrepareDB(export_ind, original_name, out ds, out MCLid))
                    return;

                WebServices3 WS = new WebServices3();
                WS.Url = url;

                AuthorizeBean au = new AuthorizeBean();
                au.loginId  = login;
                au.password = password;
                au.orgName  = orgName;

                // write the csv file header line, which contains the columns names
                string file_content = "Action,External Id,Member Id"; // fixed columns from mapping

                file_content += ",END\r\n";
                
                // One row per id in list order. An empty list still sends a file that holds only
                // the header line.
                foreach (string member_id in ids)
                {
                    // add delete command for this contact

                    string errorm = string.Format("remoting_purge Debug info  TBL='{2}' MCL='{3}' (file id='{1}') member id={0}\r\n\r\n", member_id, mapping_file, tbl_name, original_name);
                    Logger.WriteText(errorm, Logger.InfoImportance.Debug);

                    // Each id is wrapped in double quotes so commas inside it stay in one field;
                    // for example, a,b is written as "a,b".
                    file_content += "D,\"" + member_id + "\",\"" + member_id + "\",END\r\n";
                }

                UploadFileBean[] fileArr = new UploadFileBean[1];
                fileArr[0] = new UploadFileBean();
                fileArr[0].file = Encoding.UTF8.GetBytes(file_content);
                fileArr[0].batchId = "11212";
                fileArr[0].fileName = "11212.csv";

                UploadManagerMemberResponse resp = WS.clientFileUpload(au, fileArr);

                errors = "";

                ce = 0;
                cok = 0;
                if (resp == null || resp.responseArr == null)
                {
                    string errorm = string.Format("remoting_purge Invalid AlroRix result (responseArr == null) TBL='{1}' MCL='{2}' (file id='{0}')  status={3} message={4}\r\n\r\n", mapping_file, tbl_name, original_name, resp == null ? "null" : resp.status, resp == null ? "null" : resp.statusMessage);
                    Logger.WriteText(errorm, Logger.InfoImportance.Debug);
                    ce = 1;

                    errors += string.Format("Invalid AlroRix result (responseArr == null) status={0} message={1}\r\n\r\n", resp == null ? "null" : resp.status, resp == null ? "null" : resp.statusMessage);
                }
                else if (resp.responseArr.Length > 0)
                {
                    if (resp.responseArr[0].memberInfoBeans == null)
                    {
                        string errorm = string.Format("remoting_purge Invalid AlroRix result (memberInfoBeans == null). Maybe CSV file is empty. TBL='{1}' MCL='{2}' (file id='{0}')  status={3} message={4}\r\n\r\n", mapping_file, tbl_name, original_name, resp.responseArr[0].status, resp.responseArr[0].statusMessage);
                        Logger.WriteText(errorm, Logger.InfoImportance.Debug);
                        ce = 1;

                        errors += String.Format("Invalid AlroRix result (memberInfoBeans == null). Maybe CSV file is empty.  status={0} message={1}\r\n\r\n", resp.responseArr[0].status, resp.responseArr[0].statusMessage);
                    }
                    else
                    {
                        for (int i = 0; i < resp.responseArr[0].memberInfoBeans.Length; i++)
                        {
                            if (resp.responseArr[0].memberInfoBeans[i].status != "SUCCESS")
                            {
                                string errorm = string.Format("remoting_purge Error  TBL='{4}' MCL='{5}' (file id='{3}') external member id={0} status={1} message={2}\r\n\r\n", resp.responseArr[0].memberInfoBeans[i].externalMemberId, resp.responseArr[0].memberInfoBeans[i].status, resp.responseArr[0].memberInfoBeans[i].statusMessage, mapping_file, tbl_name, original_name);
                                Logger.WriteText(errorm, Logger.InfoImportance.Debug);

                                errors += resp.responseArr[0].memberInfoBeans[i].statusMessage + "\r\n";

                                ce++;
                            }
                            else
                            {
                                cok++;

                                // Successful entries log their index and actionCode at debug
                                // level.
                                Logger.WriteText(string.Format("index={0} actionCode={1}", i, resp.responseArr[0].memberInfoBeans[i].actionCode), Logger.InfoImportance.Debug);
                            }
                        }
                    }
                }

                Logger.WriteText(String.Format("Finish Purge to Alrorix for file TBL='{1}' MCL='{2}' Total records={3} Errors={4} (id='{0}')", mapping_file, tbl_name, original_name, cok + ce, ce), Logger.InfoImportance.Medium);
            }
            catch (Exception ex)
            {
                Logger.WriteException(ex, "remoting_purge method");
            }
        }

        /// <summary>
        /// Appends one CSV row for a member. The row holds the id twice (External Id and Member
        /// Id), then one field per usable mapping item in header order, with three fields for a
        /// phone column, then the padded group names and END. The extended string is returned, and
        /// the caller assigns it back.
        /// </summary>
        private string PushValues(XmlNodeList mapping, string file_content, DataRow contact, string id, string gr_names, string ia_country)
        {
            file_content += id + "," + id;
            foreach (XmlNode node in mapping)
            {
                string ia_name = node.Attributes["ia"].InnerText;
                string e_name  = node.Attributes["alrorix"].InnerText;

                if (String.IsNullOrEmpty(ia_name) || String.IsNullOrEmpty(e_name)) // reject mapping items that does not contain alrorix or ia attribute
                    continue;
                
                // Get returns null for DBNull, and CsvField passes null through, so the field is
                // empty.
                string val = Get(contact, ia_name);
                
                if (e_name.ToLower().IndexOf("phone") >= 0)
                {
                    // dc_uid stays 0 unless the member's country matches a row in the dial-code
                    // table by CountryName or ShortCountryCode; the first matching row wins.
                    int dc_uid = 0;

                    if (!string.IsNullOrEmpty(ia_country))
                    {
                        string country = Get(contact, ia_country);
                        if (!string.IsNullOrEmpty(country))
                        {
                            // Single quotes are doubled for the Select expression, so a country
                            // text A'B is searched as 'A''B'.
                            DataRow[] drs = _DS_DIAL_CODE.Tables["Country"].Select(string.Format("CountryName='{0}' or ShortCountryCode='{0}'", country.Replace("'", "''")));

                            if (drs.Length == 0)
                            {
                                string errorm = string.Format("Not found Country: '{0}'! ", country);
                                Logger.WriteText(errorm, Logger.InfoImportance.Debug);
                            }
                            else
                            {
                                dc_uid = (int)drs[0]["UID"];
                            }
                        }
                    }

                    short countryCode = 0;
                    string ext = null, dialCode = null;
                    // Parse returns the normalised number and reports countryCode, ext and
                    // dialCode through out parameters. A null value is passed as an empty string.
                    string norm_val = Util.ParsePhoneNumber.Parse(_DS_DIAL_CODE, _IsAmericaPhoneNumbers, dc_uid, (short)_DefaultCountryCode, val ?? "", out countryCode, out ext, out dialCode);
                    // Without a country code, the raw value is written, then an empty country-code
                    // field, and val is cleared so that the Ext field below is empty. Otherwise
                    // the three fields are the normalised number, the code and the extension; for
                    // example, code 1 with ext '12' gives ',<number>,1,12'.
                    if (countryCode <= 0)
                    {
                        file_content += "," + val;
                        file_content += ",";
                        val = "";
                    }
                    else
                    {
                        val = ext;
                        file_content += "," + norm_val;
                        file_content += "," + countryCode;
                    }
                    
                }

                // separate the value with a comma
                file_content += "," + CsvField(val);
            }
            // push the groups memebership
            file_content += "," + gr_names;

            // close the records
            file_content += ",END\r\n";

            return file_content;
        }

        /// <summary>
        /// Quotes a field only when it contains a comma, a double quote, CR or LF, and doubles any
        /// inner quotes. For example, x,"y" becomes "x,""y""". Plain text and null come back
        /// unchanged.
        /// </summary>
        private static string CsvField(string val)
        {
            if (val == null || val.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) < 0)
                return val;
            return "\"" + val.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Linear search of tasks by mapping file id, returning -1 when the id is absent.
        /// remoting_addExport relies on it to keep ids unique.
        /// </summary>
        private int tasks_IndexOf(string id)
        {
            for (int i=0; i<tasks.Count; i++) {
                if (tasks[i].id == id) return i;
            }
            return -1;
        }
        /// <summary>
        /// Maps a ListMCL Category to a group name: it strips a leading 'MCL:' and returns the name
        /// only if some task's mcl equals it, else null. For example, 'MCL:Sales' gives 'Sales'
        /// when a task was computed with original_name Sales. A task's mcl is set only by CalcDate
        /// when it finds a start day, so other tasks never match.
        /// </summary>
        private string tasks_group(string mcl)
        {
            if (mcl.StartsWith("MCL:")) mcl = mcl.Substring(4);
            for (int i = 0; i < tasks.Count; i++)
            {
                if (tasks[i].mcl == mcl) return tasks[i].mcl;
            }
            return null;
        }
        /// <summary>
        /// Recomputes a task's next start after its mapping file has changed. An empty list or an
        /// unknown id is logged and ignored.
        /// </summary>
        private void remoting_updateExport(string mapping_file)
        {
            try
            {
                if (tasks == null || tasks.Count == 0)
                {
                    Logger.WriteText("remoting_updateExport method: task list is empty ", Logger.InfoImportance.Medium);
                    return;
                }

                int ind = tasks_IndexOf(mapping_file);
                if (ind < 0)
                {
                    Logger.WriteText("remoting_updateExport method: cannot find item " + mapping_file, Logger.InfoImportance.Medium);
                    return;
                }

                CalcDate(ind);
            }
            catch (Exception ex)
            {
                Logger.WriteException(ex, "remoting_updateExport method");
            }
        }

        /// <summary>
        /// Removes a task from the schedule and rewrites the stored list. The mapping file itself
        /// is not deleted here.
        /// </summary>
        private void remoting_deleteExport(string mapping_file)
        {
            try
            {
                if (tasks == null || tasks.Count == 0)
                {
                    Logger.WriteText("remoting_deleteExport method: task list is empty ", Logger.InfoImportance.Medium);
                    return;
                }

                int ind = tasks_IndexOf(mapping_file);
                if (ind < 0)
                {
                    Logger.WriteText("remoting_deleteExport method: cannot find item " + mapping_file, Logger.InfoImportance.Medium);
                    return;
                }

                tasks.RemoveAt(ind);
                SaveTasks();
            }
            catch (Exception ex)
            {
                Logger.WriteException(ex, "remoting_deleteExport method");
            }
        }

        /// <summary>
        /// Tests existence by loading the whole document through EmailStorage; a null result means
        /// the file is absent.
        /// </summary>
        private bool ifExist(string name)
        {
            XmlDocument doc = emailStorage.LoadXml(name);
            if (doc == null) return false;
            return true;
        }

        /// <summary>
        /// Reads one progress slot and, in the same step, records the caller's stop request for it.
        /// remoting_deleteMember_inner checks that flag between rows. A negative index returns 0/0
        /// with 'Process is not started', and an index that StartNewTask never handed out throws.
        /// </summary>
        private void remoting_getProgress(int ind, bool stop, out int cur, out int max, out string error)
        {
            cur = 0;
            max = 0;
            error = "Process is not started";

            if (ind < 0) return;

            lock (export_cur)
            {
                export_stop[ind] = stop;
                cur = export_cur[ind];
                max = export_max[ind];
                error = export_error[ind];
            }
        }

        /// <summary>
        /// Runs every minute. On a new day it writes the banner again and recomputes all start
        /// times. It then starts at most one due task per tick, in list order, after moving that
        /// task's next time forward so the following tick does not start it again.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // next day changed
                if (dtLastStart != DateTime.Today)
                {
                    StartLogging();

                    // calculate next day start time
                    ParseTasks();

                    dtLastStart = DateTime.Today;
                }
                
                if (tasks == null || tasks.Count == 0) return;

                for (int i = 0; i < tasks.Count; i++)
                {
                    // A task whose next is still MinValue is due at once, but it runs only if its
                    // mapping file exists; otherwise it is skipped on every tick.
                    if (tasks[i].next < DateTime.Now)
                    {
                        if (!ifExist(tasks[i].id)) continue;
                        
                        CalcDate(i);
                        // Returns as soon as the worker has taken its inputs, so the tick does not
                        // wait for the upload.
                        remoting_runExport(tasks[i].id);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteException(ex, "timer_Elapsed method");
            }
        }

        /// <summary>
        /// Resets every next time to MinValue, then recomputes it for tasks whose mapping file
        /// exists. Tasks without a file keep MinValue.
        /// </summary>
        private void ParseTasks()
        {
            for (int i = 0; i < tasks.Count; i++)
            {
                tasks[i].next = DateTime.MinValue;
            }

            Logger.WriteText("Current Task list: ", Logger.InfoImportance.Debug);
            for (int i = 0; i < tasks.Count; i++)
            {
                if (!ifExist(tasks[i].id)) continue;

                CalcDate(i);
            }
        }
        /// <summary>
        /// Sets tasks[i].next to the first time not before now on a day allowed by the file's
        /// 'days' mask, and also sets mcl and tbl. 'days' is indexed by DayOfWeek with Sunday as 0,
        /// so it needs at least seven characters, and 'time' must parse as a TimeSpan. Example:
        /// with days '0111110', time '08:30' and a run on Saturday at 09:00, Saturday 08:30 has
        /// passed, so start moves to Sunday, whose flag is '0', then to Monday, whose flag is '1'.
        /// next is therefore Monday 08:30.
        /// </summary>
        private void CalcDate(int i)
        {
            if (!ifExist(tasks[i].id)) return; 

            XmlDocument file = emailStorage.LoadXml(tasks[i].id);
            XmlNode file_attributes = file.ChildNodes[1];

            string day    = getAtt(file_attributes, "days", tasks[i].id);
            TimeSpan ts   = TimeSpan.Parse(getAtt(file_attributes, "time", tasks[i].id));
            string tbl    = getAtt(file_attributes, "tbl_name", tasks[i].id);
            string mcl    = getAtt(file_attributes, "original_name", tasks[i].id);

            DateTime start = DateTime.Today + ts;
            if (start < DateTime.Now) start = start.AddDays(1);
            
            for (int j = 0; j < 7; j++)
            {
                if (day[(int)start.DayOfWeek] == '1')
                {
                    tasks[i].next = start;
                    tasks[i].mcl = mcl;
                    tasks[i].tbl = tbl;
                    Logger.WriteText(String.Format("Task: TBL='{1}' will start={2:dd MMM yyyy HH:mm} (id='{0}')", tasks[i].id, tbl, start), Logger.InfoImportance.Debug);
                    return;
                }
                start = start.AddDays(1);
            }

            // No allowed day was found in the seven tries, so the task is parked at MaxValue and
            // never becomes due until it is recomputed.
            tasks[i].next = DateTime.MaxValue;
            Logger.WriteText(String.Format("Cannot start timer for file TBL='{1}' (id='{0}')", tasks[i].id, tbl), Logger.InfoImportance.Debug);
        }

        /// <summary>
        /// Starts a background run of remoting_loadEBData for one mapping file. It returns the
        /// progress slot index once the worker has copied its inputs, using the same handoff as
        /// remoting_deleteMembers, which shares start_lock and the start_* fields.
        /// </summary>
        private int remoting_runExport(string mapping_file)
        {         
            int export_ind = StartNewTask();

            lock (start_lock)
            {
                start_mapping_file = mapping_file;
                start_export_ind = export_ind;
                start_taken = false;
                thread = new Thread(new ThreadStart(remoting_runExport_inner));
                thread.Start();
                while (!start_taken) Monitor.Wait(start_lock);
            }

            return export_ind;
        }

        /// <summary>
        /// Appends a zeroed slot to all four progress lists under the lock and returns its index,
        /// which equals the new list length minus one. For example, the third call since start
        /// returns 2.
        /// </summary>
        private int StartNewTask()
        {
            int export_ind = -1;
            lock (export_cur)
            {
                export_cur.Add(0);
                export_max.Add(0);
                export_error.Add("");
                export_stop.Add(false);
                export_ind = export_cur.Count - 1;
            }
            return export_ind;
        }
        /// <summary>
        /// Adds a mapping file id to the schedule unless it is already present, saves the list,
        /// then computes the first start time. Saving comes before CalcDate, so the task is stored
        /// even if its file cannot be read yet.
        /// </summary>
        private void remoting_addExport(string mapping_file)
        {
            try
            {
                if (tasks != null)
                {
                    if (tasks_IndexOf(mapping_file) >= 0) return;
                }

                tasks.Add(new TaskItem(mapping_file));
                int ind = tasks.Count - 1;
                SaveTasks();

                CalcDate(ind);
            }
            catch (Exception ex)
            {
                Logger.WriteException(ex, "remoting_addExport method");
            }
        }

        /// <summary>
        /// Rewrites the stored list as an XML declaration followed by a tasks element with one task
        /// element per id. This is the layout OnStart reads back through ChildNodes[1].
        /// </summary>
        private void SaveTasks()
        {
            XmlDocument doc = new XmlDocument();
            XmlNode node = doc.CreateNode(XmlNodeType.XmlDeclaration, null, null);
            doc.AppendChild(node);
            XmlNode config = doc.CreateNode(XmlNodeType.Element, "tasks", "");
            doc.AppendChild(config);

            foreach (TaskItem ti in tasks)
            {
                XmlNode task = doc.CreateNode(XmlNodeType.Element, "task", "");
                XmlAttribute name = doc.CreateAttribute("name");
                name.InnerText = ti.id;
                task.Attributes.Append(name);
                config.AppendChild(task);
            }
            emailStorage.SaveXml("tasks", doc);
        }

        /// <summary>
        /// Returns an attribute's text, or an empty string plus a log line when the attribute is
        /// missing. The third parameter only names the file in that message.
        /// </summary>
        private string getAtt(XmlNode node, string att_name, string start_mapping_file)
        {
            if (node.Attributes[att_name] == null)
            {
                Logger.WriteText(String.Format("Cannot find attribute '{0}' in file '{1}'", att_name, start_mapping_file), Logger.InfoImportance.Debug);
                return "";
            }

            return node.Attributes[att_name].InnerText;
        }

        /// <summary>
        /// Appends text to a slot's error, separated by newlines, so 'A' followed by 'B' gives
        /// 'A\nB', and also logs it. The log write happens outside the lock.
        /// </summary>
        private void SetError(int export_ind, string text, Logger.InfoImportance pri)
        {   
            lock (export_cur) // lock the thread while processing
            {
                if (!String.IsNullOrEmpty(export_error[export_ind]))
                    export_error[export_ind] = export_error[export_ind] + "\n";

                export_error[export_ind] = export_error[export_ind] + text;
            }
            Logger.WriteText(text, pri);
        }

        /// <summary>
        /// Loads the dial-code table, then reads the ListMCL and SourceMCL recordsets from their
        /// persisted XML files into ds. It then looks up the id of the MCL whose Category is 'MCL:'
        /// plus originalMCL. Exactly one match is required; otherwise the error goes to the
        /// progress slot and the method returns false with MCLid -1. The files are reread on every
        /// call.
        /// </summary>
        private bool PrepareDB(int export_ind, string originalMCL, out DataSet ds, out int MCLid)
        {
            // Replaces the shared field that PushValues reads, and every run goes through this
            // same field.
            _DS_DIAL_CODE = new System.Data.DataSet();
            _DS_DIAL_CODE.ReadXml(Path + "CountryCodes.xml");

            MCLid = -1;
            ds = new DataSet("Recordset");

            RecordsetAdapter da = new RecordsetAdapter();
            Recordset rs = new Recordset();

            // The same Recordset object is opened for each file in turn, and each file is copied
            // into its own table.
            rs.Open(Path + "ListMCL.xml", "Provider=MSPersist;", CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockReadOnly, 0); // refresh the recordset.
            da.Fill(ds, rs, "ListMCL");

            rs.Open(Path + "SourceMCL.xml", "Provider=MSPersist;", CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockReadOnly, 0); // refresh the recordset.
            da.Fill(ds, rs, "SourceMCL");

            // Quotes in the name are doubled for the filter; for example, the name Sales gives
            // Category='MCL:Sales'.
            DataRow[] drs = ds.Tables["ListMCL"].Select("Category='MCL:" + originalMCL.Replace("'", "''") + "'");
            if (drs == null || drs.Length != 1)
            {
                SetError(export_ind, "Cannot find MCL with name: '" + originalMCL + "'", Logger.InfoImportance.Debug);
                return false;
            }
            // MCLID is read as text and parsed, so a non-numeric value throws to the caller.
            MCLid = int.Parse(drs[0]["MCLID"].ToString());

            // Strips a leading 'EPS' and the spaces around the rest from column names, so a column
            // 'EPS Title' is addressed as 'Title' by the mapping and Get calls.
            for (int i = 0; i < ds.Tables["SourceMCL"].Columns.Count; i++)
            {
                if (ds.Tables["SourceMCL"].Columns[i].ColumnName.StartsWith("EPS"))
                    ds.Tables["SourceMCL"].Columns[i].ColumnName = ds.Tables["SourceMCL"].Columns[i].ColumnName.Substring(3).Trim();
            }

            return true;
        }
        /// <summary>
        /// Handoff fields: remoting_runExport or remoting_deleteMembers writes them under
        /// start_lock, and the started worker reads them once, then sets start_taken to release the
        /// starter. thread holds only the most recently started worker.
        /// </summary>
        private string start_mapping_file = null;
        private int start_export_ind = -1;
        private Thread thread = null;
        private readonly object start_lock = new object();
        private bool start_taken = false;
        /// <summary>
        /// Worker for remoting_runExport: it takes its inputs and runs remoting_loadEBData on this
        /// thread. Afterwards it sets both the slot's current and maximum to cok + ce and appends
        /// any errors.
        /// </summary>
        private void remoting_runExport_inner()
        {
            string mapping_file;
            int export_ind;
            lock (start_lock)
            {
                mapping_file = start_mapping_file;
                export_ind = start_export_ind;
                start_taken = true;
                Monitor.PulseAll(start_lock);
            }

            string errors = "";
            int cok = 0;
            int ce = 0;
            int cokd = 0;
            int ced = 0;

            // remoting_loadEBData takes a slot of its own, so its setup errors, such as a missing
            // file, are recorded there rather than in export_ind.
            remoting_loadEBData(mapping_file, out ce, out cok, out ced, out cokd, out errors); 

            if (export_ind >= 0)
            {
                lock (export_cur)
                {
                    export_cur[export_ind] = cok + ce;
                    export_max[export_ind] = cok + ce;
                }
                if (!String.IsNullOrEmpty(errors))
                    SetError(export_ind, errors, Logger.InfoImportance.Debug);
            }
        }

        /// <summary>
        /// Day of the last daily recompute. It starts as today because OnStart already computed the
        /// start times, so the timer's first recompute happens after midnight.
        /// </summary>
        private DateTime dtLastStart = DateTime.Today;

        /// <summary>
        /// Data folder: the 'path' app setting if it is set, otherwise the LastPath registry value
        /// under HKLM\Software with 'Reference\' appended. A trailing backslash is added when
        /// missing.
        /// </summary>
        private static string GetRootPath()
        {
            string path = ConfigurationManager.AppSettings["path"];
            if (string.IsNullOrEmpty(path))
            {
                try
                {
                    path = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software").
                        OpenSubKey("welvitec").
                        OpenSubKey("welvitecAgent").GetValue("LastPath").ToString();
                    if (!path.EndsWith("\\")) path += "\\";
                    path += "Reference\\";
                }
                catch (Exception ex)
                {
                    Logger.WriteException(ex, @"Cannot find registry key HKLM\Software\welvitec\welvitecAgent\LastPath");
                }
            }
            if (!path.EndsWith("\\")) path += "\\";

            return path;
        }


        /// <summary>
        /// Uses the same lookup as GetRootPath but appends 'Logs\'. It then passes Logger a file
        /// name under the literal '&lt;DayOfWeek&gt;' folder text and writes the first log line.
        /// </summary>
        private static void SetLogPath()
        {
            string path = ConfigurationManager.AppSettings["path"];
            if (string.IsNullOrEmpty(path))
            {
                try
                {
                    path = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software").
                        OpenSubKey("welvitec").
                        OpenSubKey("welvitecAgent").GetValue("LastPath").ToString();
                    if (!path.EndsWith("\\")) path += "\\";
                    path += "Logs\\";
                }
                catch (Exception ex)
                {
                    Logger.WriteException(ex, @"Cannot find registry key HKLM\Software\welvitec\welvitecAgent\LastPath");
                }
            }
            if (!path.EndsWith("\\")) path += "\\";

            path = path + "<DayOfWeek>\\service_alrorix.log";
            Logger.SetLogParams(path);

            Logger.WriteText("Service Started", Logger.InfoImportance.Debug);
        }

        /// <summary>
        /// Returns null for DBNull and the value's text otherwise. An unknown column name makes the
        /// DataRow indexer throw ArgumentException.
        /// </summary>
        private static string Get(DataRow contact, string column)
        {
            if (contact[column] == DBNull.Value)
                return null;
            else
                return contact[column].ToString();
        }

        protected override void OnStop()
        {
            IsStop = true;
            Logger.WriteText("Service stopped", Logger.InfoImportance.Debug);
        }

        /// <summary>
        /// Scheduled export whose id is the mapping file name. CalcDate fills next, tbl and mcl.
        /// next starts at MinValue, so a task is due until it has been computed.
        /// </summary>
        private class TaskItem
        {
            public TaskItem(string _id) { id = _id; }
            public string id = null;
            public DateTime next = DateTime.MinValue;
            public string tbl = null;
            public string mcl = null;
        }

        /// <summary>
        /// Writes a banner with the assembly version, machine and user, OS, assembly location, IPv4
        /// addresses and log path. It runs at start and again on each new day through
        /// timer_Elapsed.
        /// </summary>
        private void StartLogging()
        {
            // Get a list of all addresses associated with this computer.
            System.Net.IPHostEntry thisComputer = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
            System.Net.IPAddress[] thisIPAddresses = thisComputer.AddressList;
            string IP = "";
            // Each IPv4 address is followed by a newline and padding so later addresses line up
            // under the first in the banner. Trim then drops the trailing padding.
            foreach (System.Net.IPAddress tempAddr in thisIPAddresses)
            {
                if (tempAddr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    IP += " - " + tempAddr + "\r\n                ";
                }
            }
            System.Reflection.Assembly ass = System.Reflection.Assembly.GetExecutingAssembly();
            System.Reflection.AssemblyName assName = ass.GetName();
            String ver = assName.Version.ToString();
            Logger.WriteText(String.Format(@"
**********************************************************************************
IA Everbride Service
-------------------------------------------------------------------------
Version          - {0}
Computer Name    - {1}
User Name        - {2}\{3} 
Operation System - {4}
Service location - {5}
IP Addresses     {6}
Log location     - {7}
**********************************************************************************",
             ver, System.Environment.MachineName, System.Environment.UserDomainName, System.Environment.UserName, System.Environment.OSVersion, ass.Location, IP.Trim(), Logger.LogFilePath), Logger.InfoImportance.Medium);
        }
    }
}
