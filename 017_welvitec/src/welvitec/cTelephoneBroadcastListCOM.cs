/*
 * Exposes a COM-visible manager that lets an external caller create, modify or delete telephone
 * broadcast list mappings, and the list objects passed across that boundary. Create and modify
 * both check a single-instance guard, point the logger at a per-list log path, and require two
 * reference XML files before opening any UI. Create either reopens an existing saved mapping in
 * the property view or runs a five-step wizard. Delete removes the stored XML locally and then
 * asks a remoting service on the local machine to delete the export. The property view reads the
 * list from a field that ShowProp sets just before opening it.
 */
namespace welvitec
{

    using System.Runtime.InteropServices;
    using AgentEmailStorage;
    using System;
	using System.Xml;
	using System.IO;
    using System.Collections; // using for arraylist

    [ClassInterface(ClassInterfaceType.AutoDual)]
    [GuidAttribute("DB8008D0-1D9B-4432-BD2A-458A09C41FB1")]
    [ComVisible(true)]
	public class TelephoneBroadcastListManager : welvitec.IWaitForCloseForm
    {
        /// <summary>
        /// Set by ShowProp and read by StartProp, so StartProp must only run after ShowProp has
        /// stored a list.
        /// </summary>
        private TelephoneBroadcastListEx last_tbl = null;

        public TelephoneBroadcastListManager()
        {
        }

		public void FormIsClosed()
		{
		}

        /// <summary>
        /// Returns null when another instance is running, a reference file is missing, an existing
        /// mapping was reopened or the wizard was cancelled; after a caught exception the partly
        /// filled object is returned instead.
        /// </summary>
        public TelephoneBroadcastList createTBL(string mclName, string mclId)
        {
            TelephoneBroadcastListEx res_tbl = new TelephoneBroadcastListEx();
            try
            {
				if (!fMDIForm.isFirstInstance())
				{
					System.Windows.Forms.MessageBox.Show("You have already TBL Mapping running", "TBL manager");
					return null;
				}

				welvitec.Logging.Logger.SetLogParams(res_tbl.LogName);
				welvitec.Logging.Logger.WriteText("Start createTBL", welvitec.Logging.Logger.InfoImportance.Medium);

                if (!ExistXmlFiles(res_tbl.XmlFolderName))
                    return null;

				// get MCL
                EmailStorage es = EmailStorage.GetInstance();
                res_tbl.originalMCL = mclName;
                res_tbl.originalMCLid = mclId;
                res_tbl.name = mclName;
				// try to find TBL id for the mcl
                string newId = System.Guid.NewGuid().ToString();
                res_tbl.id = newId;
                string oldGuid = es.FindGuidForMCL_ID(res_tbl.originalMCLid);
                // A stored GUID whose XML no longer loads is discarded, and the list falls back to
                // the fresh GUID and the wizard.
                if (oldGuid != null)
                {
                    res_tbl.id = oldGuid;
                    // check saved xml
                    XmlDocument xml = es.LoadXml(res_tbl.FileName);
                    if (xml != null)
                    {
                        // existening id
                        ShowProp(res_tbl);
                        return null;
                    }
                    else
                    {
                        res_tbl.id = newId;
                    }
                }

				return StartWizard(res_tbl);
            }
			catch(Exception exc)
            {
				welvitec.Logging.Logger.WriteException(exc, "createTBL");
				System.Windows.Forms.MessageBox.Show(exc.ToString(), "TBL manager");
            }
			finally
			{
				// Runs on every exit from the try, including the early null returns and the path
				// where the instance check failed.
				fMDIForm.FinishMutex();
			}

			return res_tbl;
        }

		/// <summary>
		/// Copies only name, id and provider into the extended type, shows the property view, and
		/// returns that copy; a null argument gets a message and is returned as null.
		/// </summary>
		public TelephoneBroadcastList modifyTBL(TelephoneBroadcastList tbl0)
		{
			if (tbl0 == null)
			{
				System.Windows.Forms.MessageBox.Show("IA don't set TelephoneBroadcastListEx object", "TBL manager");
				return tbl0;
			}

			TelephoneBroadcastListEx tbl = new TelephoneBroadcastListEx(tbl0);
			
			try
			{
				if (!fMDIForm.isFirstInstance())
				{
					System.Windows.Forms.MessageBox.Show("You have already TBL Mapping running", "TBL manager");
					return null;
				}

				welvitec.Logging.Logger.SetLogParams(tbl.LogName);
				welvitec.Logging.Logger.WriteText("Start modifyTBL", welvitec.Logging.Logger.InfoImportance.Medium);

				if (!ExistXmlFiles(tbl.XmlFolderName))
					return null;

				ShowProp(tbl);
			
				return tbl;
			}
			catch(Exception exc)
			{
				welvitec.Logging.Logger.WriteException(exc, "modifyTBL");
				System.Windows.Forms.MessageBox.Show(exc.ToString(), "TBL manager");
			}
			finally
			{
				fMDIForm.FinishMutex();
			}

			return tbl;
		}

        /// <summary>
        /// Checks ListMCL.xml first and stops there, so only one missing-file message appears even
        /// if both files are absent.
        /// </summary>
        bool ExistXmlFiles(string XmlPath)
        {
            if (!ExistXmlFile(XmlPath, "ListMCL.xml"))
                return false;
            if (!ExistXmlFile(XmlPath, "SourceMCL.xml"))
                return false;

            return true;
        }

        bool ExistXmlFile(string XmlPath, string file)
        {
            // The folder from XmlFolderName ends in "Reference" with no trailing backslash, so one
            // is added here.
            string namefile = XmlPath + @"\" + file;
            if (!File.Exists(namefile))
            {
                string message = string.Format("Cannot find file '{0}'. Please generate it by IAgent.", namefile);
                welvitec.Logging.Logger.WriteText(message, welvitec.Logging.Logger.InfoImportance.Medium);

                System.Windows.Forms.MessageBox.Show(message, "TBL manager");
                return false;
            }
            return true;
        }

        void ShowProp(TelephoneBroadcastListEx tbl)
        {
			last_tbl = tbl;
			StartProp();
        }

        /// <summary>
        /// The frame form is shown modally, so this call blocks until it closes; the main form is
        /// shown as a non-modal child first and handed the list stored in last_tbl.
        /// </summary>
        void StartProp()
        {
			fMDIForm fmdi = new fMDIForm();
			fmdi.WindowState = System.Windows.Forms.FormWindowState.Maximized;

			Alrorix.frmMain main = new Alrorix.frmMain(last_tbl, fmdi);
			fmdi.fMain = main;
			
			main.Show();
			main.ShowResult();

			fmdi.ShowDialog();
		}



		/// <summary>
		/// Yes moves to the next dialog, No to the previous one, and Cancel ends with null; any
		/// other result shows the same dialog again. Five Yes answers in a row take the step from 0
		/// to 5, ending the loop and returning the filled list.
		/// </summary>
		static TelephoneBroadcastList StartWizard(TelephoneBroadcastListEx tbl)
		{
			int DIALOG_COUNT = 5;
			System.Windows.Forms.Form [] dialogs = new System.Windows.Forms.Form[DIALOG_COUNT];
			dialogs[0] = new frmWizard1(tbl);
			dialogs[1] = new frmWizard2(tbl);
			dialogs[2] = new frmWizard3(tbl);
			dialogs[3] = new frmWizard4(tbl);
			dialogs[4] = new frmWizard5(tbl);
			int current_step = 0;
			for ( ; current_step < DIALOG_COUNT; )
			{
				System.Windows.Forms.Form wdialog = dialogs[current_step];
				System.Windows.Forms.DialogResult dlres = wdialog.ShowDialog();

				if (dlres == System.Windows.Forms.DialogResult.Cancel)
				{
					return null;
				}
				else if (dlres == System.Windows.Forms.DialogResult.Yes)
				{
					current_step++;
				}
				else if (dlres == System.Windows.Forms.DialogResult.No)
				{
					current_step--;
				}
			}

			return tbl;
		}

		/// <summary>
		/// Deletes the locally stored XML first; true is returned only when the remote export
		/// deletion also succeeds, so a failed connection leaves the local file already removed.
		/// </summary>
		public bool deleteTBL(string id)
		{
			bool result = false;

			try
			{
				TelephoneBroadcastListEx tbl = new TelephoneBroadcastListEx();
				tbl.id = id;

				EmailStorage es = EmailStorage.GetInstance();
				es.DeleteXml(tbl.FileName);

				try
				{
					// Connects over HTTP to the loopback address on port 3308 before the remoting
					// class is registered and instantiated.
					welvitec.Utils.RemoteClassUtil.SetConnection(
						"http", "127.0.0.1", 3308, "alrorixremoting");

					welvitec.Utils.RemoteClassUtil.RegisterRemoteClass(
						typeof(AlrorixImportRemoting.AlrorixImportRemoting),
						welvitec.Utils.RemoteClassUtil.SinkProviderType.http);

					// delete export
					AlrorixImportRemoting.AlrorixImportRemoting SyncObject =
						new AlrorixImportRemoting.AlrorixImportRemoting();
				
					SyncObject.DeleteExport(tbl.FileName);
					result = true;
				}
				catch(Exception exc)
				{
					System.Windows.Forms.MessageBox.Show("Cannot connect to Alrorix export Service", "TBL manager");
					welvitec.Logging.Logger.WriteException(exc, "Cannot connect to Alrorix export Service");
				}
			}
			catch(Exception exc)
			{
				welvitec.Logging.Logger.WriteException(exc, "deleteTBL");
				System.Windows.Forms.MessageBox.Show(exc.ToString(), "TBL manager");
			}

			return result;
		}
    }





	[GuidAttribute("DB8008D0-1D9B-4432-BD2A-458A09C41FB2")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class TelephoneBroadcastList
	{
		public string name;
		public string id;
		public string provider;

		public TelephoneBroadcastList() {}
	}



	/// <summary>
	/// Adds mapping settings that stay out of the COM base class: source MCL name and id,
	/// connection fields, and a schedule of time, seven day flags and a day type.
	/// </summary>
	public class TelephoneBroadcastListEx : TelephoneBroadcastList
	{
        public string originalMCL;
        public string originalMCLid;

        public string url = null;

        public string login = null;
        public string password = null;
        public string orgName = null;

		public System.DateTime time = System.DateTime.MinValue;
		public bool[] days = new bool[7];
		public int day_type = 0;

        public TelephoneBroadcastListEx() { ; }
		public TelephoneBroadcastListEx(TelephoneBroadcastList _tbl)
		{
			name = _tbl.name;
			id = _tbl.id;
			provider = _tbl.provider;
		}

        /// <summary>
        /// Uses the "path" app setting when set; otherwise it reads LastPath under
        /// HKLM\Software\welvitec\welvitecAgent and appends "Reference".
        /// </summary>
        public string XmlFolderName
        {
            get
            {
                string path = System.Configuration.ConfigurationManager.AppSettings["path"];
                if (string.IsNullOrEmpty(path))
                {
					Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software").OpenSubKey("welvitec").OpenSubKey("welvitecAgent");
					path = k.GetValue("LastPath").ToString();
                   if (!path.EndsWith(@"\")) path += @"\";
                   path += @"Reference";
                }
                return path;
            }
        }

        public string FolderName
        {
            get
            {
                string path = System.Configuration.ConfigurationManager.AppSettings["path"];
                if (string.IsNullOrEmpty(path))
                {
					Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software").OpenSubKey("welvitec").OpenSubKey("welvitecAgent");
					path = k.GetValue("LastPath").ToString();
                   if (!path.EndsWith(@"\")) path += @"\";
                   path += @"Reference";
                }

                // "Reference" has nine characters, so a path such as C:\Data\Reference becomes
                // C:\Data\Mapping; a configured path with another ending is returned unchanged.
                if (path.EndsWith(@"Reference"))
                    path = path.Substring(0, path.Length-9) + "Mapping";

                return path;
            }
        }

		public string LogName
		{
			get
			{
				string path = System.Configuration.ConfigurationManager.AppSettings["path"];
				if (string.IsNullOrEmpty(path))
				{
					Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software").OpenSubKey("welvitec").OpenSubKey("welvitecAgent");
					path = k.GetValue("LastPath").ToString();
					if (!path.EndsWith(@"\")) path += @"\";
					path += @"Reference";
				}

				if (path.EndsWith(@"Reference"))
					path = path.Substring(0, path.Length-9) + "Logs";

				// The "<DayOfWeek>" text is appended literally, giving for example
				// C:\Data\Logs\<DayOfWeek>\alrorix.log.
				path += @"\<DayOfWeek>\alrorix.log";
				return path;
			}
		}


        public string FileName
        {
            get
            {
                // Swaps colons, backslashes and slashes for underscores, so "a:b/c" becomes
                // "a_b_c"; GUID ids contain none of these and pass through unchanged.
                string filename = id.Replace(':', '_').Replace(@"\", "_").Replace(@"/", "_");
                return filename;
            }
        }
        public string FileNameDefault
        {
            get
            {
                return "mapping";
            }
        }
	}
}
