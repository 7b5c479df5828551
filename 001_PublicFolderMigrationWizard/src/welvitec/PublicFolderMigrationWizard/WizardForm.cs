/*
 * Runs a tabbed wizard that either creates or updates a SQL Server database, or migrates contacts
 * from an Exchange folder into one. The designer's pages are kept in _tabPages and are added to or
 * removed from tabControl as the chosen action changes. Clicks on tab headers are cancelled
 * through manualTabSwitching, so only Next and Back move between pages. Next runs the
 * StepNComplete check for the current index; each check validates input and prepares state used
 * later: the SqlServerLogic authentication string, the ExchangeLogic instance and SelectedFolder.
 * Runtime setup, database creation or update, and the migration run on BackgroundWorker instances
 * whose completion handlers update the UI.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing;
using System.IO.Compression;
using System.Text;
using System.Windows.Forms;
using welvitec.Core;
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;
using welvitec.ECOPlatform.ExchangeProvider;
using welvitec.ECOPlatform.ExchangeProvider.Content;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.Service.Core;
using welvitec.ECOPlatform.Service.Core.Configuration;
using welvitec.ECOPlatform.Service.Core.Runtime;
using FENRELIA;

namespace welvitec.PublicFolderMigrationWizard
{
	public partial class WizardForm : Form
	{
        /// <summary>
        /// Captions of the two root nodes of the folder tree. treeFolders_BeforeExpand compares
        /// node text against these constants to choose which store to query, so a change here
        /// changes both places.
        /// </summary>
        private const string DefaultStoreNodeCaption = "Default Store";
        private const string PublicFoldersNodeCaption = "Public Folders";

        /// <summary>
        /// Set while the migration worker runs. Next and Back return early while it is true, and
        /// bw_RunWorkerCompleted clears it.
        /// </summary>
        private bool isMigrating;
        /// <summary>
        /// Built by Step3Complete from the chosen provider and login. The folder tree and the
        /// migration worker both read it, so it stays null until Step 3 succeeds once.
        /// </summary>
        private ExchangeLogic exchange;
        /// <summary>
        /// Created anew by bw_DoWork on each migration run.
        /// </summary>
        private MigrationController migrationController;
        /// <summary>
        /// Every page the designer created, captured once in the constructor before any page is
        /// removed. The add and remove helpers find pages here by Name, so this list is what keeps
        /// detached pages reachable.
        /// </summary>
        private List<TabPage> _tabPages;
        /// <summary>
        /// Read from Config.Global in b_DoWork after GlobalInit, and handed to MigrationController.
        /// </summary>
        private string[] _trustedDomains;

		/// <summary>
		/// While true, tabControl_Selecting cancels every selection change. Code that moves to
		/// another page sets it to false first; the handler lets that one change through and sets
		/// it back to true.
		/// </summary>
		private bool manualTabSwitching = true;

        /// <summary>
        /// Set by Step4Complete to the chosen contact folder and read by bw_DoWork.
        /// </summary>
        private ExchangeFolder SelectedFolder { get; set; }
		
		/// <summary>
		/// Carries Step 2 input into the create/update worker, so the worker uses a snapshot of the
		/// values instead of reading the text boxes. The base Argument is null; the instance itself
		/// is passed as the worker argument. Step6Complete writes error text into the inherited
		/// Result, and step6BGW_DoWork copies it to the worker's result.
		/// </summary>
		private class MigrationStep6DoWorkEventArgs : DoWorkEventArgs
		{
			public string SelectedServer { get; private set; }
			public string DbName { get; private set; }
			public bool ConnectWithTcp { get; private set; }
			public string TcpPort { get; set; }
			public string SelectedDb { get; private set; }
			public MigrationStep6DoWorkEventArgs(string server, string dbName, bool connectWithTcp, string tcpPort, string selectedDb) : base(null)
			{
				SelectedServer = server;
				DbName = dbName;
				ConnectWithTcp = connectWithTcp;
				TcpPort = tcpPort;
				SelectedDb = selectedDb;
			}
		}
		
		/// <summary>
		/// Server and database for the migration worker. SelectedServer is the ServerWithTcpPort
		/// form here, so the "tcp:" prefix and the port are already included.
		/// </summary>
		private class MigrationDoWorkEventArgs : DoWorkEventArgs
		{
			public string SelectedServer { get; private set; }
			public string SelectedDb { get; private set; }
			public MigrationDoWorkEventArgs(string server, string selectedDb) : base(null)
			{
				SelectedServer = server;
				SelectedDb = selectedDb;
			}
		}

		public WizardForm()
		{
			InitializeComponent();
            _tabPages = new List<TabPage>(tabControl.TabPages.ToArray<TabPage>());
            // false keeps tabInit as the only page while runtime initialization runs in the
            // background. Next stays disabled until it completes, Back until Step 2.
            RemoveAllFromTabCollection(false);
            // Runtime setup runs off the UI thread; b_RunWorkerCompleted then replaces the loading
            // page with the real steps.
            var bgw = new BackgroundWorker();
            bgw.RunWorkerCompleted += b_RunWorkerCompleted;
            bgw.DoWork += b_DoWork;
            bgw.RunWorkerAsync();
            btnNext.Enabled = false;
            btnBack.Enabled = false;
		}

        /// <summary>
        /// Runs on the worker thread. TrustedDomains is read only after GlobalInit has returned.
        /// </summary>
        void b_DoWork(object sender, DoWorkEventArgs e)
        {
            RuntimeObjectsContainer.GlobalInit();
            _trustedDomains = Config.Global.TrustedDomains;
        }

        /// <summary>
        /// Runs on the UI thread after initialization. Calling RemoveAllFromTabCollection with true
        /// also drops tabInit. The pages Step 1, Step 2 and tabStep6 are then added in _tabPages
        /// order, so they sit at indexes 0, 1 and 2.
        /// </summary>
        void b_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            RemoveAllFromTabCollection(true);
            AddToTabCollectionFirst2Steps();
            // Mono raises Selecting for the re-added pages, which the handler cancels, leaving no
            // page selected; Step 1 is selected here as SwitchTabForward selects a page.
            manualTabSwitching = false;
            tabControl.SelectedIndex = 0;
            manualTabSwitching = true;
            btnNext.Enabled = true;
        }


		private void WizardForm_Load(object sender, EventArgs e)
		{
            lblCopyright.Text = Global.Copyright;
            lblCopyright.Location = new Point((this.Width - lblCopyright.Width) / 2, lblCopyright.Location.Y);
		}

		/// <summary>
		/// Releases the runtime objects that b_DoWork set up, then ends the application.
		/// </summary>
		private void WizardForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			RuntimeObjectsContainer.GlobalRelease();	
            
            Application.Exit();
		}
        
#region Navigation

		/// <summary>
		/// Each StepNComplete returns false to keep the user on the current page.
		/// </summary>
		private void btnNext_Click(object sender, EventArgs e)
		{
            if (isMigrating)
            {
                return;
            }
		    // Indexes are positions in the current tab collection, not fixed pages. On the
		    // migration path, 0 to 4 are Step 1 to Step 5. On the create/update path, index 2 is
		    // the result page, and no case handles it here.
		    switch (tabControl.SelectedIndex)
		    {
		        case 0:
                    if (!Step1Complete())
                        return;
		            SwitchTabForward();
		            break;
                case 1:
                    if (!Step2Complete())
                        return;
                    SwitchTabForward();
                    break;

                case 2:
                    if (!Step3Complete())
                        return;
                    SwitchTabForward();
                    break;

                case 3:
                    if (Step4Complete())
                        SwitchTabForward();
                    break;
		    }


		}

		/// <summary>
		/// Ignored while a migration runs; otherwise steps back one page.
		/// </summary>
		private void btnBack_Click(object sender, EventArgs e)
		{
            if (isMigrating)
                return;
		    SwitchTabBackward();
		}

		/// <summary>
		/// This button reads Finish on the last page. The user must confirm with OK before the
		/// application ends.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e)
		{
            if (MessageBox.Show("Are you sure you want to quit the wizard?", Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
		        Application.Exit();
		}
#endregion
        #region SERVER_SETTINGS_TAB STEP 2

        #region Properties

        private string DbName
        {
            get { return txtDbName.Text; }
        }

        /// <summary>
        /// Uses the combo's text rather than its selected item, so a typed server name that is not
        /// in the list also works.
        /// </summary>
        private string SelectedServer
        {
            get { return cbAvailableServers.Text; }
        }

        private bool ConnectWithTcp
        {
            get { return cbConnectWithTcp.Checked; }
        }

        /// <summary>
        /// The server as the connection strings name it: with "tcp:" before it and ",port" after it
        /// when TCP is on, as SqlServerLogic.GetDirectConnectionString writes it.
        /// </summary>
        private string ServerWithTcpPort
        {
            get { return ConnectWithTcp ? "tcp:" + SelectedServer + (String.IsNullOrEmpty(TcpPort) ? "" : "," + TcpPort) : SelectedServer; }
        }

        /// <summary>
        /// Unfilled positions of the five-digit mask can show up as spaces in Text, and they are
        /// stripped here. A box holding 1433 gives "1433", and an empty box gives an empty string,
        /// which ServerWithTcpPort treats as no port.
        /// </summary>
        private string TcpPort
        {
            get { return txtTcpPort.Text.Replace(" ", ""); }
        }
        /// <summary>
        /// For an existing database, this is the selected combo item, or an empty string when
        /// nothing is selected; Step6Complete checks for that empty case. For a new database, it is
        /// the typed name.
        /// </summary>
        private string SelectedDb
        {
            get
            {
                if (radioExisting.Checked)
                {
                    if (cbAvailableDatabases.SelectedItem != null)
                        return cbAvailableDatabases.SelectedItem.ToString();
                    else
                        return String.Empty;
                } else
                    return txtDbName.Text;
            }
        }

        private string SqlServerLogin
        {
            get { return txtSqlServerLogin.Text; }
        }

        private string SqlServerPassword
        {
            get { return txtSqlServerPassword.Text; }
        }

        #endregion

        /// <summary>
        /// Resets the optional pages. It removes Step 3 to Step 5 and the result page; on the
        /// migration path it then adds Step 3 to Step 5 back. SwitchTabForward adds the
        /// create/update result page later. This check never blocks the move.
        /// </summary>
        private bool Step1Complete()
        {
            RemoveFromTabCollection();
            if (radioB_Migration.Checked)
                AddToTabCollection();
            return true;
        }

        /// <summary>
        /// Validates the server, the login when SQL authentication is chosen, and the name when a
        /// new database is created. Each failure shows a warning and keeps the page open. The
        /// shared authentication string in SqlServerLogic is set before any connection work starts.
        /// The method then branches on the Step 1 action.
        /// </summary>
        private bool Step2Complete()
        {
            bool result = false;

            #region Input validation

            if (String.IsNullOrEmpty(SelectedServer))
            {
                ShowWarning("SQL Server should be specified.");
                return false;
            }
            if (radioSqlServerAuth.Checked && String.IsNullOrEmpty(SqlServerLogin))
            {
                ShowWarning("SQL Server Login should be specified.");
                return false;
            }
            if (radioNew.Checked && String.IsNullOrEmpty(DbName))
            {
                ShowWarning("Database name should be specified.");
                return false;
            }

            if (radioWindowsAuth.Checked)
            {
                // Windows authentication passes an empty login and password.
                SqlServerLogic.SetAuthenticationString(true, "", "");
            } else if (radioSqlServerAuth.Checked)
            {
                SqlServerLogic.SetAuthenticationString(false, SqlServerLogin, SqlServerPassword);
            }

            #endregion

            // Captured on the UI thread. The raw TcpPort is passed rather than ServerWithTcpPort,
            // so SqlServerLogic receives the server and the port separately.
            var step6Args = new MigrationStep6DoWorkEventArgs(SelectedServer, DbName, ConnectWithTcp, TcpPort, SelectedDb);
                       

            // For create or update, the worker is only started here. result stays false, so the
            // method returns true at once, and the wizard moves to the result page while the work
            // continues; step6BGW_RunWorkerCompleted fills that page in later.
            if (radioB_Create.Checked || radioB_Update.Checked)
            {
                // Restored to the default cursor in step6BGW_RunWorkerCompleted.
                Cursor = Cursors.WaitCursor;
                var bgw = new BackgroundWorker();
                bgw.DoWork += step6BGW_DoWork;
                bgw.RunWorkerCompleted += step6BGW_RunWorkerCompleted;
                bgw.RunWorkerAsync(step6Args);
            }
            else
            {
                #region Load User Profiles && Test SQL Server Connection
                
                // Migration path: fills the profile list and prefills the alias and server boxes
                // of Step 3 from configuration, then runs the version check.
                try
                {
                    cbProfiles.DataSource = ExchangeLogic.GetUserProfiles();
                    txtUserName.Text = Configuration_.AgentExchangeAlias;
                    txtServerName.Text = Configuration_.AgentExchangeServerName;
                    // The page advances only when this returns false. An exception leaves result
                    // false as well, so the warning form appears and the wizard still advances.
                    result = SqlServerLogic.CheckingVersionConfigValue(SelectedServer, SelectedDb, ConnectWithTcp, TcpPort);
                }
                catch (Exception ex)
                {
                    string errorMessage = "Could not retrieve list of profiles. Reason: " + Environment.NewLine + ex.ToFullString();
                    // Cleared on failure so that the profile combo is empty.
                    cbProfiles.DataSource = null;
                    ShowWarningForm(errorMessage);
                }

                #endregion

                return !result;

            }


            return !result;

        }

        /// <summary>
        /// Runs on the UI thread once the create/update worker ends.
        /// </summary>
        private void step6BGW_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Cursor = Cursors.Default;
            string msg;

            // Error is tested first because RunWorkerCompletedEventArgs.Result throws when the
            // worker failed; a worker that threw shows its exception. Step6Complete sets a result
            // only on its error paths, so a null or empty result shows the success text.
            if (e.Error != null)
            {
                msg = e.Error.ToFullString();
            }
            else if (e.Result is string && (string)e.Result != String.Empty)
            {
                msg = e.Result.ToString();
            }
            else
            {
                // SwitchTabForward checks radioExisting for Update and radioNew for Create, so
                // this radio shows which action ran.
                if (radioExisting.Checked)
                    msg = "Update completed";
                else
                    msg = "Create successful.";
            }

            // Leaves the bar stopped, hidden and empty; the text box alone shows the outcome.
            progressBarCreateUpdate.Visible = false;
            progressBarCreateUpdate.Style = ProgressBarStyle.Continuous;
            progressBarCreateUpdate.Value = 0;
            textBoxCreateUpdate.Text = msg;
        }

        /// <summary>
        /// Runs on the worker thread. The bool that Step6Complete returns is not used here. The
        /// worker result is whatever Step6Complete stored on the argument: error text, or null when
        /// every step succeeded.
        /// </summary>
        private void step6BGW_DoWork(object sender, DoWorkEventArgs e)
        {
            Step6Complete(e);

            e.Result = (e.Argument as MigrationStep6DoWorkEventArgs).Result;
        }

        /// <summary>
        /// Either creates a new database and then its tables, or creates tables in the chosen
        /// existing database. This runs on the worker thread, so messages reach the UI through
        /// Invoke. Each failure path records its text in args.Result, and the method returns false.
        /// </summary>
        private bool Step6Complete(DoWorkEventArgs arg)
        {
            var args = arg.Argument as MigrationStep6DoWorkEventArgs;
            string selectedServer = args.SelectedServer;
            string dbName = args.DbName;
            bool connectWithTcp = args.ConnectWithTcp;
            string tcpPort = args.TcpPort;
            string selectedDb = args.SelectedDb;
            bool skipStep = false;

            // Step2Complete has already rejected an empty name for a new database. If radioNew is
            // checked with an empty name, the else-if below is also false, so nothing runs and the
            // method returns true.
            if (radioNew.Checked && dbName != String.Empty)
            {
                #region Create and fill database

                #region Create new Database

                try
                {
                    SqlServerLogic.CreateDatabase(selectedServer, dbName, connectWithTcp, tcpPort);
                }
                catch (Exception ex)
                {
                    string errorMessage = "Failed to create new database. Reason: " + Environment.NewLine + ex.ToFullString();
                    Invoke((Action)(() => ShowError(errorMessage)));
                    args.Result = errorMessage;
                    skipStep = true;
                }

                #endregion

                // Tables are created only when the database itself was created.
                if (!skipStep)
                {
                    #region Create Database Tables

                    try
                    {
                        // selectedDb equals dbName here, because SelectedDb returns the typed name
                        // when radioExisting is unchecked. The flag is true here and false for an
                        // existing database.
                        SqlServerLogic.CreateTables(selectedServer, selectedDb, true, connectWithTcp, tcpPort);
                    }
                    catch (Exception ex)
                    {
                        string errorMessage = "Failed to create db tables. Reason: " + Environment.NewLine + ex.ToFullString();
                        args.Result = errorMessage;
                        Invoke((Action)(() => ShowWarning(errorMessage)));
                        skipStep = true;
                    }

                    #endregion
                }

                #endregion
            }
            else if (radioExisting.Checked)
            {
                #region Fill existing database

                try
                {
                    // An empty value means no database was picked in the combo. The user is warned
                    // and SqlServerLogic is not called.
                    if (String.IsNullOrEmpty(selectedDb))
                    {
                        string message = "Please select database on specified server.";
                        args.Result = message;
                        Invoke((Action)(() => ShowWarning(message)));
                        return false;
                    }

                    SqlServerLogic.CreateTables(selectedServer, selectedDb, false, connectWithTcp, tcpPort);
                }
                catch (Exception ex)
                {
                    string errorMessage = "Failed to get tables from existing database. Reason: " + Environment.NewLine + ex.ToFullString();
                    args.Result = errorMessage;
                    Invoke((Action)(() => ShowError(errorMessage)));
                    skipStep = true;
                }
                #endregion
            }
            return !skipStep;
        }

        #endregion

        #region USER_SETTINGS_TAB STEP 3

        #region Properties

        /// <summary>
        /// Any state other than the FENRELIA radio counts as Redemption.
        /// </summary>
        private ExchangeProviderType ProviderType
        {
            get
            {
                if (!radioFENRELIA.Checked)
                    return ExchangeProviderType.RDO;
                else
                    return ExchangeProviderType.FENRELIA2;
            }
        }

        /// <summary>
        /// Any state other than the alias radio counts as profile login.
        /// </summary>
        private LoginMode ExchangeLoginMode
        {
            get
            {
                if (radioAliasAndName.Checked)
                    return LoginMode.AliasAndName;
                else
                    return LoginMode.Profile;
            }
        }

        private string ExchangeUserName
        {
            get { return txtUserName.Text; }
        }

        private string ExchangeServerName
        {
            get { return txtServerName.Text; }
        }

        private string ExchangeProfile
        {
            get { return cbProfiles.Text; }
        }

        private string FenreliaHostName
        {
            get { return txtFenreliaHostName.Text; }
        }

        private string FenreliaUserName
        {
            get { return txtFenreliaUserName.Text; }
        }

        private string FenreliaServerName
        {
            get { return txtFenreliaServerName.Text; }
        }

        /// <summary>
        /// Int32.Parse throws on an empty or blank box. Step3Complete checks the raw text first,
        /// and its catch handles any other parse failure.
        /// </summary>
        private int FenreliaBinPort
        {
            get { return Int32.Parse(txtFenreliaBinPort.Text.Replace(" ", "")); }
        }

        private int FenreliaPort1
        {
            get { return Int32.Parse(txtFenreliaPort1.Text.Replace(" ", "")); }
        }

        private int FenreliaPort2
        {
            get { return Int32.Parse(txtFenreliaPort2.Text.Replace(" ", "")); }
        }

        private int FenreliaPort3
        {
            get { return Int32.Parse(txtFenreliaPort3.Text.Replace(" ", "")); }
        }

        #endregion

        /// <summary>
        /// Builds the ExchangeLogic for the chosen provider and login, then resets the folder tree
        /// to two lazily loaded roots. Inside this method, result set to true means failure, and
        /// the method returns its negation. The wait cursor is restored on every path, because the
        /// catch does not rethrow.
        /// </summary>
        private bool Step3Complete()
        {
            bool result = false;

            Cursor = Cursors.WaitCursor;

            try
            {
                if (ProviderType == ExchangeProviderType.RDO)
                {
                    #region RDO login

                    if (ExchangeLoginMode == LoginMode.AliasAndName)
                    {
                                                if (String.IsNullOrWhiteSpace(ExchangeUserName) || String.IsNullOrWhiteSpace(ExchangeServerName))
                        {
                            ShowWarning("User Name and Server should be specified.");
                            // Marks a failure; exchange keeps its previous value.
                            result = true;
                        }
                        else
                            exchange = new ExchangeLogic(ExchangeUserName, ExchangeServerName, ProviderType);

                    }
                    else if (ExchangeLoginMode == LoginMode.Profile)
                    {
                        if (String.IsNullOrWhiteSpace(ExchangeProfile))
                        {
                            ShowWarning("Profile should be specified.");
                            result = true;
                        }
                        else
                            exchange = new ExchangeLogic(ExchangeProfile);
                    }
                    else
                    {
                        ShowWarning("Login Mode not specified or unknown.");
                        result = true;
                    }

                    #endregion
                }
                else if (ProviderType == ExchangeProviderType.FENRELIA2)
                {
                    #region FENRELIA login

                    // The raw text is trimmed rather than parsed, so an empty port box gets this
                    // warning instead of a FormatException from the port properties.
                    if (FenreliaHostName == "" || FenreliaUserName == "" || FenreliaServerName == "" || txtFenreliaBinPort.Text.Trim() == "" 
                        || txtFenreliaPort1.Text.Trim() == "" || txtFenreliaPort2.Text.Trim() == "" || txtFenreliaPort3.Text.Trim() == "")
                    {
                        ShowWarning("Please specify all FENRELIA parameters.");
                        result = true;
                    }
                    else
                    {
                        // Ports are passed in the order Port1, Port2, Port3, then BinPort.
                        var fenreliaCn = new FENRELIA_ConnectionParams(FenreliaHostName, FenreliaPort1, FenreliaPort2, FenreliaPort3, FenreliaBinPort);
                        // The connection settings are passed as a one-element array.
                        exchange = new ExchangeLogic(FenreliaUserName, FenreliaServerName, new FENRELIA_ConnectionParams[] { fenreliaCn });
                    }

                    #endregion
                }

                if (!result)
                {
                    #region init tree
                    // The tree is rebuilt each time Step 3 completes, so folders from an earlier
                    // login do not remain.
                    treeFolders.Nodes.Clear();
                    var rootNode1 = treeFolders.Nodes.Add(DefaultStoreNodeCaption);
                    rootNode1.ImageKey = "folder_icon.png";
                    rootNode1.SelectedImageKey = rootNode1.ImageKey;
                    // The "dummy" child makes the root expandable; treeFolders_BeforeExpand
                    // replaces it with real sub-folders on first expand.
                    rootNode1.Nodes.Add("dummy");

                    var rootNode2 = treeFolders.Nodes.Add(PublicFoldersNodeCaption);
                    rootNode2.ImageKey = "folder_icon.png";
                    rootNode2.SelectedImageKey = rootNode2.ImageKey;
                    rootNode2.Nodes.Add("dummy");
                    #endregion
                }
                
            }
            catch (Exception ex)
            {
                // Catches failures from building ExchangeLogic and from parsing the FENRELIA
                // ports.
                ShowError("Can't get available public folders from exchange server. Reason: " + Environment.NewLine + ex.ToFullString());
                result = true;
            }

            Cursor = Cursors.Default;


            return !result;
        }

        #endregion
        #region FOLDERS_SELECTION_TAB STEP 4
        /// <summary>
        /// Accepts only a selected node whose Tag is an ExchangeFolder with DefaultItemTypeName
        /// "Contact". Root nodes have no Tag, so they are rejected. On success it stores the
        /// folder, writes a settings summary to richTextBox1, and resets the Step 5 controls.
        /// </summary>
        private bool Step4Complete()
        {
            if (treeFolders.SelectedNode != null)
            {
                var selectedFolder = treeFolders.SelectedNode.Tag as ExchangeFolder;
                if (selectedFolder != null && selectedFolder.DefaultItemTypeName == "Contact")
                {
                    SelectedFolder = selectedFolder;
                    var result = new StringBuilder();
                    result.AppendLine("You have chosen the following settings:");
                    result.AppendLine();
                    result.AppendLine("Database Server: " + SelectedServer);
                    result.Append("Database: ");
                    result.AppendLine(SelectedDb);
                    result.Append("Exchange provider type: ");
                    if (ProviderType == ExchangeProviderType.FENRELIA2)
                        result.AppendLine("Exchange Data Layer");
                    else
                        result.AppendLine("Redemption");
                    // The Exchange server is listed only for Redemption alias login, the one mode
                    // that takes a server name.
                    if (ProviderType == ExchangeProviderType.RDO && ExchangeLoginMode == LoginMode.AliasAndName)
                    {
                        result.AppendLine("Exchange server: " + ExchangeServerName);
                    }
                    result.AppendLine("Public folder to export contacts from: " + selectedFolder.Name);
                    richTextBox1.Text = result.ToString();

                    // Resets the page after an earlier run: the result label is hidden, the start
                    // button is shown, and the bar is stopped and hidden.
                    lblResult.Visible = false;
                    btnStartMigration.Visible = true;
                    progressBarMigration.MarqueeAnimationSpeed = 0;
                    progressBarMigration.Style = ProgressBarStyle.Marquee;
                    progressBarMigration.Visible = false;

                    return true;
                }
                else
                {
                    ShowWarning("Please select public folder with contacts.");
                    return false;
                }
            }
            else
            {
                ShowWarning("Please select public folder with contacts.");
                return false;
            }
        }

        #endregion

        #region FINAL_STEP_OF_MIGRATION STEP 5
        /// <summary>
        /// Starts the migration on a worker. isMigrating blocks navigation until
        /// bw_RunWorkerCompleted runs. A marquee speed of 200 starts the bar's animation, and 0
        /// stops it.
        /// </summary>
        private void btnStartMigration_Click(object sender, EventArgs e)
        {
            progressBarMigration.Visible = true;
            progressBarMigration.MarqueeAnimationSpeed = 200;
            isMigrating = true;
            btnStartMigration.Visible = false;
            progressBarMigration.Focus();
            var migrateArgs = new MigrationDoWorkEventArgs(ServerWithTcpPort, SelectedDb);

            var bgw = new BackgroundWorker();
            bgw.DoWork += bw_DoWork;
            bgw.RunWorkerCompleted += bw_RunWorkerCompleted;
            bgw.RunWorkerAsync(migrateArgs);

        }

        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A worker exception becomes a MigrationResult whose Result holds the exception text,
            // so both kinds of failure go through one test. A result that is not a MigrationResult
            // gives null; that is reported as success, with no counts.
            var res = e.Error == null ? e.Result as MigrationResult : new MigrationResult { Result = e.Error.ToFullString() };
            string message;

            // A non-empty res.Result is the failure text from the migration or the worker's
            // exception; anything else is reported as success.
            if (res != null && !String.IsNullOrEmpty(res.Result))
            {
                ShowError("Public folder migration failed. Reason: " + Environment.NewLine + res.Result);
                message = "Migration failed.";
            }
            else
            {
                message = "Migration successful.";
            }

            progressBarMigration.Visible = false;
            progressBarMigration.Style = ProgressBarStyle.Continuous;
            progressBarMigration.Value = 0;
            btnStartMigration.Visible = false;
            lblResult.Visible = true;
            lblResult.Text = message;
            isMigrating = false;


            // The summary is built from the result's counts and lists, traced as Information, and
            // appended below the settings summary in richTextBox1. When res is null, only the two
            // frame lines are written.
            StringBuilder result = new StringBuilder();
            result.AppendLine("----------------Result---------------");
            if (res != null)
            {
                result.AppendLine("Users with empty emails added : " + res.EmptyEmailsCount);
                result.AppendLine("Users with invalid emails added : " + res.IncorrectEmails.Count);
                foreach (string eml in res.IncorrectEmails)
                {
                    result.AppendLine("     " + eml);
                }

                if (res.NotAddedUsers.Count > 0)
                {
                    result.AppendLine("Users with empty emails after AD fetch (legacyExchangeDN) added : " + res.NotAddedUsers.Count);
                    foreach (string str in res.NotAddedUsers)
                    {
                        result.AppendLine("     [" + str + "]");
                    }
                }
                if (res.CorrectDNEmails.Count > 0)
                {
                    result.AppendLine("Users with correct emails after AD fetch (legacyExchangeDN) added : " + res.CorrectDNEmails.Count);
                    foreach (string str in res.CorrectDNEmails)
                    {
                        result.AppendLine("     " + str);
                    }
                }
                if (res.ContactWithExistingEmails.Count > 0)
                {
                    result.AppendLine("Existing Users updated by email : " + res.ContactWithExistingEmails.Count);
                    foreach (string str in res.ContactWithExistingEmails)
                    {
                        result.AppendLine("     " + str);
                    }
                }
                result.AppendLine("Tottal users added = " + res.AddedCount);
            }
            result.AppendLine("-------------------------------------");
            Tracer.TraceMessage(result.ToString(), EntryType.Information);
            richTextBox1.Text += result.ToString();
        }

        /// <summary>
        /// Runs on the worker thread. It reads exchange, SelectedFolder and _trustedDomains, which
        /// earlier steps set. The value returned by StartMigration becomes the worker result.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            var args = e.Argument as MigrationDoWorkEventArgs;
            migrationController = new MigrationController(exchange, SelectedFolder, args.SelectedServer, args.SelectedDb, _trustedDomains);
            e.Result = migrationController.StartMigration();
        }
        #endregion

        #region OTHER EVENT HANDLERS

        /// <summary>
        /// A new server makes the loaded database list invalid. The next dropdown reloads it
        /// through RefreshDatabases.
        /// </summary>
        private void cbAvailableServers_TextChanged(object sender, EventArgs e)
		{
			cbAvailableDatabases.DataSource = null;
		}

		/// <summary>
		/// Login and password can be edited only with SQL Server authentication.
		/// </summary>
		private void radioSqlServerAuth_CheckedChanged(object sender, EventArgs e)
		{
			txtSqlServerLogin.Enabled = txtSqlServerPassword.Enabled = radioSqlServerAuth.Checked;
		}

		/// <summary>
		/// A new database takes a typed name; an existing one is picked from the list.
		/// </summary>
		private void radioNew_CheckedChanged(object sender, EventArgs e)
		{
			txtDbName.Enabled = radioNew.Checked;
			cbAvailableDatabases.Enabled = !radioNew.Checked;
		}

		/// <summary>
		/// Profile login uses the profile combo; alias login uses the user and server boxes.
		/// </summary>
		private void radioProfile_CheckedChanged(object sender, EventArgs e)
		{
			cbProfiles.Enabled = radioProfile.Checked;
			txtUserName.Enabled = txtServerName.Enabled = !radioProfile.Checked;
		}

		private void radioFENRELIA_CheckedChanged(object sender, EventArgs e)
		{
			// Login options apply only to Redemption, so they are disabled for FENRELIA. The alias and
			// profile fields are then re-derived from radioProfile.
			groupLoginWith.Enabled = !radioFENRELIA.Checked;

			//FENRELIA params
			txtFenreliaServerName.Enabled = 
				txtFenreliaUserName.Enabled = 
				txtFenreliaHostName.Enabled = 
				txtFenreliaBinPort.Enabled = 
				txtFenreliaPort1.Enabled = 
				txtFenreliaPort2.Enabled = 
				txtFenreliaPort3.Enabled = 
				radioFENRELIA.Checked;            

			//RDO params
			cbProfiles.Enabled = radioProfile.Checked;
			txtUserName.Enabled = txtServerName.Enabled = !radioProfile.Checked;
		}

		private void cbConnectWithTcp_CheckedChanged(object sender, EventArgs e)
		{
			txtTcpPort.Enabled = cbConnectWithTcp.Checked;
		}

		/// <summary>
		/// The server list is fetched only while DataSource is null. RefreshServers sets a list
		/// even when the fetch fails, so later dropdowns do not fetch again; the Refresh button
		/// forces a new fetch.
		/// </summary>
		private void cbAvailableServers_DropDown(object sender, EventArgs e)
		{
			if (cbAvailableServers.DataSource == null)
                RefreshServers();
		}

		/// <summary>
		/// The list is reloaded on every dropdown, using the current server and authentication.
		/// </summary>
		private void cbAvailableDatabases_DropDown(object sender, EventArgs e)
		{
			RefreshDatabases();
		}

		/// <summary>
		/// Loads children lazily: only a node whose single child is "dummy" is filled. Root nodes
		/// choose a store by caption, and deeper nodes ask the ExchangeFolder in their Tag. On
		/// failure, a red placeholder node is added. Because that node is not "dummy", later
		/// expansions of the same node do not retry.
		/// </summary>
		private void treeFolders_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Text == "dummy")
			{
				try
				{
					Cursor = Cursors.WaitCursor;
					e.Node.Nodes.Clear();

					// Stays empty for a root node whose caption matches neither constant, so such
					// a node gets no children.
					ExchangeFolder[] childs = new ExchangeFolder[] { };
                    if (e.Node.Parent == null)
                    {
                        #region root nodes
                        if (e.Node.Text == DefaultStoreNodeCaption)
                    {
                            childs = exchange.GetFolderSubFoldersByProviderType(ExchangeStoreType.MailboxStore, null);
                        }
                        else if (e.Node.Text == PublicFoldersNodeCaption)
                        {
                            childs = exchange.GetFolderSubFoldersByProviderType(ExchangeStoreType.PublicStore, null);
                        }
                        #endregion
                    }
                     else                    
                    {
                        var parent = (ExchangeFolder) e.Node.Tag;
                        childs = parent.GetSubFolders();
                    }
					PopulateSubFolders(childs, e.Node);
				}
				catch (Exception ex)
				{
					ShowError("Can't get child folders for this folder. Reason: " + Environment.NewLine + ex.ToFullString());
					e.Node.Nodes.Add("Failed to retrieve child nodes.").ForeColor = Color.Red;
				}
				finally
				{
					Cursor = Cursors.Default;
				}
			}
		}
        #endregion

		#region FUNCTIONS

		/// <summary>
		/// Cancels every selection change unless manualTabSwitching is false. In that case it lets
		/// one change through and sets the flag back to true, so clicks on tab headers never change
		/// the page.
		/// </summary>
		private void tabControl_Selecting(object sender, TabControlCancelEventArgs e)
		{
			if (manualTabSwitching)
				e.Cancel = true;
			else
				manualTabSwitching = true;
		}

		/// <summary>
		/// Appends Step 3 to Step 5, in _tabPages order, after the pages already in the control.
		/// </summary>
		private void AddToTabCollection()
		{
			foreach(TabPage page in _tabPages)
				switch (page.Name)
				{
					case "tabStep3":
                    case "tabStep4":
                    case "tabStep5":
							tabControl.TabPages.Add(page);
						break;
				}
		}

		/// <summary>
		/// Removes every optional page, leaving Step 1 and Step 2.
		/// </summary>
		private void RemoveFromTabCollection()
		{
            foreach (TabPage page in _tabPages)
                switch (page.Name)
                {
                    case "tabStep3":
                    case "tabStep6":
                    case "tabStep4":
                    case "tabStep5":
                        tabControl.TabPages.Remove(page);
                        break;
                }
		}

        /// <summary>
        /// With false, tabInit stays and every other page is removed; with true, every page is
        /// removed.
        /// </summary>
        private void RemoveAllFromTabCollection(bool isInitRemove)
        {
            foreach(TabPage tp in _tabPages)
                if (!tp.Name.Equals("tabInit")||isInitRemove)
                    tabControl.TabPages.Remove(tp);
        }

        /// <summary>
        /// _tabPages follows the designer order (tabInit, Step 1 to Step 5, tabStep6), so the pages
        /// land as Step 1, Step 2, tabStep6.
        /// </summary>
        private void AddToTabCollectionFirst2Steps()
        {
            foreach (TabPage page in _tabPages)
                switch (page.Name)
                {
                    case "tabStep1":
                    case "tabStep2":
                    case "tabStep6":
                        tabControl.TabPages.Add(page);
                        break;
                }
        }

        private void AddToTabCollectionResultStep()
        {
            foreach (TabPage page in _tabPages)
                switch (page.Name)
                {
                    case "tabStep6":
                        tabControl.TabPages.Add(page);
                        break;
                }
        }
		/// <summary>
		/// The flag is cleared so that tabControl_Selecting lets this change through. On every
		/// forward move, the Step 2 database radios are forced to match the action: Create allows
		/// only a new database, while Update and Migration allow only an existing one.
		/// </summary>
		private void SwitchTabForward()
		{
			manualTabSwitching = false;
			tabControl.SelectedIndex += 1;

            #region Enable-Disable Existing and New Controls on Step2
            if (radioB_Create.Checked)
            {
                radioExisting.Enabled = false;
                cbAvailableDatabases.Enabled = false;
                radioNew.Enabled = true;
                txtDbName.Enabled = true;
                radioNew.Checked = true;
            }
            else if (radioB_Update.Checked || radioB_Migration.Checked)
            {
                radioNew.Enabled = false;
                txtDbName.Enabled = false;
                radioExisting.Enabled = true;
                cbAvailableDatabases.Enabled = true;
                radioExisting.Checked = true;
            }
            #endregion

            if (tabControl.SelectedIndex == tabControl.TabCount - 1)
            {
                btnNext.Enabled = false;
                btnCancel.Text = "Finish";
            }

            // Reached only on the create/update path, where Step1Complete left just Step 1 and
            // Step 2 in the control. The last-page check above has already disabled Next and
            // turned Cancel into Finish here, so both are restored after tabStep6 is added. For
            // migration, Step 3 to Step 5 are appended instead.
            if (tabControl.SelectedIndex == 1 && tabControl.TabCount == 2)
            {
                RemoveFromTabCollection();

                if (radioB_Create.Checked || radioB_Update.Checked)
                {
                    AddToTabCollectionResultStep();
                    btnNext.Enabled = true;
                    btnCancel.Text = "Cancel";
				}
                else
                  AddToTabCollection();
            }

			btnBack.Enabled = true;
		}

		/// <summary>
		/// Returning to Step 1 resets the optional pages the same way Step1Complete does and
		/// disables Back. Next is re-enabled and Cancel gets its name back, because the current
		/// page is no longer the last.
		/// </summary>
		private void SwitchTabBackward()
		{
			manualTabSwitching = false;
			tabControl.SelectedIndex -= 1;

		    if (tabControl.SelectedIndex == 0)
		    {
                RemoveFromTabCollection();
                if(radioB_Migration.Checked)
                    AddToTabCollection();
                btnBack.Enabled = false;
		    }
                

			btnNext.Enabled = true;
			btnCancel.Text = "Cancel";
		}
		#region STEP2

		private void btnRefreshServers_Click(object sender, EventArgs e)
		{
            RefreshServers();
		}

        /// <summary>
        /// On error, the error is shown and the list stays empty. The finally block runs even after
        /// the return, so DataSource always ends up holding a list.
        /// </summary>
        private void RefreshServers()
        {
            Cursor = Cursors.WaitCursor;

            cbAvailableServers.DataSource = null;
            var availableServers = new List<string>();

            try
            {
                availableServers = SqlServerLogic.GetServersList();
            }
            catch (Exception ex)
            {
                ShowError("Can't get available SQL servers. Reason: " + Environment.NewLine + ex.ToFullString());
                return;
            }
            finally
            {
                cbAvailableServers.DataSource = availableServers;
                Cursor = Cursors.Default;
            }
        }

		/// <summary>
		/// Needs a server name; with none, the list is left empty. The authentication string is set
		/// from the current controls before listing. The connection string holds only the data
		/// source in its TCP form: for example, server db01 with TCP on and port 1433 gives "Data
		/// Source=tcp:db01,1433; ".
		/// </summary>
		private void RefreshDatabases()
		{
			Cursor = Cursors.WaitCursor;

			cbAvailableDatabases.DataSource = null;
			var availableDatabases = new List<string>();

			try
			{
				if (!String.IsNullOrEmpty(SelectedServer))
				{
					SqlServerLogic.SetAuthenticationString(radioWindowsAuth.Checked, SqlServerLogin, SqlServerPassword);
					string connectionString = String.Format("Data Source={0}; ", ServerWithTcpPort);

					availableDatabases = SqlServerLogic.GetDbList(connectionString);

				}
			}
			catch (Exception ex)
			{
				ShowError("Can't get available databases for this server. Reason: " + Environment.NewLine + ex.ToFullString());
				return;
			}
			finally
			{
				cbAvailableDatabases.DataSource = availableDatabases;
				Cursor = Cursors.Default;
			}
		}

        private void btnShowConnectionStringStep5_Click(object sender, EventArgs e)
        {
            ShowConnectionString();
        }
        private void btnShowConnectionString_Click(object sender, EventArgs e)
		{
            ShowConnectionString();
		}

        /// <summary>
        /// Shared by the Step 2 and Step 5 buttons. It is built from the current controls rather
        /// than from any stored state.
        /// </summary>
        private void ShowConnectionString()
        {
			string connString = SqlServerLogic.ConstructConnectionString(SelectedServer, SelectedDb, radioWindowsAuth.Checked,
				ConnectWithTcp, TcpPort, SqlServerLogin, SqlServerPassword);
            ShowMessageForm sm = new ShowMessageForm(connString, "Connection string");
            sm.ShowDialog();       
        }

		#endregion

		#region STEP4

		/// <summary>
		/// Builds a node's text from the folder's name, item count and item type; a folder Sales
		/// holding 12 Contact items gives "Sales [12 Contact(s)]". The folder goes in Tag for
		/// Step4Complete and for the next expansion, and a folder that has sub-folders gets a
		/// "dummy" child.
		/// </summary>
		private void PopulateSubFolders(ExchangeFolder[] folders, TreeNode parentNode)
		{
			if(folders != null && parentNode != null)
				foreach(var folder in folders)
				{
					var text = folder.Name + " [" + folder.CountItems + " " + folder.DefaultItemTypeName + "(s)]";
					TreeNode childNode = new TreeNode(text);
                    childNode.ImageKey = ExchangeFolderDataContract.GetIconName(folder.Name, folder.DefaultItemTypeName);
                    childNode.SelectedImageKey = childNode.ImageKey;
					childNode.Tag = folder;

					if (folder.HasSubFolders)
						childNode.Nodes.Add("dummy");

					parentNode.Nodes.Add(childNode);
				}
		}
		#endregion

		/// <summary>
		/// Shows the error in a modal ShowMessageForm, then traces it. ShowWarning uses a plain
		/// MessageBox, and ShowWarningForm uses the form, as Step2Complete does for exception text.
		/// </summary>
		private void ShowError(string message)
		{
            var mssgFrm = new ShowMessageForm(message, "Error");
            mssgFrm.ShowDialog();            
            Tracer.TraceMessage(message, EntryType.Error); 
		}

        private void ShowWarning(string message)
        {
            MessageBox.Show(message, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            Tracer.TraceMessage(message, EntryType.Warning); 
        }

        private void ShowWarningForm(string message)
        {
            var mssgFrm = new ShowMessageForm(message, "Warning");
            mssgFrm.ShowDialog();           
            Tracer.TraceMessage(message, EntryType.Warning); 
        }
        #endregion

        private void radioB_CreateUpdate_CheckedChanged(object sender, EventArgs e)
        {

        }
    }
}
