using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinStatusBar;
using welvitec;
using welvitec.Utils;

namespace Alrorix
{
	/// <summary>
	/// The mapping results: the MCL's contacts as they will be uploaded (frmMain.MakeResult binds
	/// ugResult), and the toolbar that acts on the saved TBL through the Alrorix export service.
	/// Closing by the user only hides it.
	/// </summary>
	public class frmResult : Form
	{
		private frmMain main;
		public UltraGrid ugResult;
		public UltraStatusBar usbStatus;
		public Panel pnControl;
		public UltraButton ubDelete;
		public UltraButton btRunExport;
		public UltraButton btExportLog;
		public UltraButton btSheduler;
		public UltraButton btLoadEBData;
		/// <summary>
		/// tmDelete runs only while a deletion is being polled, and its Enabled state is what the
		/// Delete button checks.
		/// </summary>
		private Timer tmDelete;
		/// <summary>
		/// Index returned by DeleteMembers and passed back on each poll; -1 before any deletion has
		/// started.
		/// </summary>
		private int deleteIndex = -1;
		private bool stopDelete = false;

		public frmResult(frmMain _main)
		{
			main = _main;
			this.ugResult = new UltraGrid();
			this.usbStatus = new UltraStatusBar();
			this.pnControl = new Panel();
			this.tmDelete = new Timer();
			this.ugResult.Dock = DockStyle.Fill;
			this.ugResult.DisplayLayout.Override.CellClickAction = CellClickAction.EditAndSelectText;
			this.pnControl.Dock = DockStyle.Top;
			// 61 pixels holds the 45-pixel buttons placed 6 pixels from the top.
			this.pnControl.Height = 61;
			this.ubDelete = AddButton("Delete All", 12, new EventHandler(this.ubDelete_Click));
			this.btRunExport = AddButton("Run Now", 102, new EventHandler(this.btLoadEBData_Click));
			this.btExportLog = AddButton("View Log", 192, new EventHandler(this.btExportLog_Click));
			this.btSheduler = AddButton("Scheduler", 282, new EventHandler(this.btSheduler_Click));
			this.btLoadEBData = AddButton("View EB Contacts", 372, new EventHandler(this.btLoadEBData2_Click));
			this.tmDelete.Interval = 500;
			this.tmDelete.Tick += new EventHandler(this.tmDelete_Tick);
			this.ClientSize = new System.Drawing.Size(968, 300);
			this.Controls.Add(this.ugResult);
			this.Controls.Add(this.pnControl);
			this.Controls.Add(this.usbStatus);
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "Mapping results";
			this.FormClosing += new FormClosingEventHandler(this.frmResult_FormClosing);
		}

		/// <summary>
		/// Buttons are 84 wide and the callers space them 90 apart, e.g. lefts 12, 102 and 192,
		/// leaving a 6-pixel gap.
		/// </summary>
		private UltraButton AddButton(string text, int left, EventHandler click)
		{
			UltraButton button = new UltraButton();
			button.SetBounds(left, 6, 84, 45);
			button.Tag = "Result";
			button.Text = text;
			button.Click += click;
			pnControl.Controls.Add(button);
			return button;
		}

		private void frmResult_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Only a close by the user is cancelled; a close for any other reason disposes the
			// form.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				this.Hide();
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Registration and a new proxy happen on every call, each timer tick included.
		/// </summary>
		private static AlrorixImportRemoting.AlrorixImportRemoting Connect()
		{
			RemoteClassUtil.SetConnection("http", "127.0.0.1", 3308, @"alrorixremoting");
			RemoteClassUtil.RegisterRemoteClass(typeof(AlrorixImportRemoting.AlrorixImportRemoting), RemoteClassUtil.SinkProviderType.Binary);
			return new AlrorixImportRemoting.AlrorixImportRemoting();
		}

		private void CannotConnect(Exception exc)
		{
			MessageBox.Show(this, "Cannot connect to Alrorix export Service", "TBL manager");
			welvitec.Logging.Logger.WriteException(exc, "Cannot connect to Alrorix export Service");
		}

		/// <summary>
		/// Delete All: the service deletes every member of the TBL from Alrorix on a thread, and its
		/// progress is polled; clicking again while it runs asks to stop it.
		/// </summary>
		public void ubDelete_Click(object sender, EventArgs e)
		{
			// While a deletion is polled, a second click only sets the stop flag, which the
			// service receives on the next tick.
			if (tmDelete.Enabled)
			{
				if (MessageBox.Show(this, "Do you want to stop deleting?", "TBL manager", MessageBoxButtons.YesNo) == DialogResult.Yes)
					stopDelete = true;
				return;
			}
			if (MessageBox.Show(this, "Do you want to delete all members of '" + main.tbl.name + "' from Alrorix?", "TBL manager",
				MessageBoxButtons.YesNo) != DialogResult.Yes)
				return;
			try
			{
				deleteIndex = Connect().DeleteMembers(main.tbl.FileName);
			}
			catch (Exception exc)
			{
				CannotConnect(exc);
				return;
			}
			// The flag is cleared before polling starts, so a stop from an earlier run does not
			// end the new one at once.
			stopDelete = false;
			tmDelete.Enabled = true;
		}

		private void tmDelete_Tick(object sender, EventArgs e)
		{
			int cur, max;
			string error;
			// The value sent to the service is the same one that decides below whether polling
			// ends.
			bool stop = stopDelete;
			try
			{
				Connect().GetProgress(deleteIndex, stop, out cur, out max, out error);
			}
			catch (Exception exc)
			{
				// A failed poll stops the timer before the error box, so the failure is reported
				// once.
				tmDelete.Enabled = false;
				CannotConnect(exc);
				return;
			}
			usbStatus.Text = String.Format("Deleting {0} of {1}", cur, max);
			if (stop)
			{
				tmDelete.Enabled = false;
				usbStatus.Text += ": stopped";
			}
			else if (!string.IsNullOrEmpty(error))
			{
				tmDelete.Enabled = false;
				MessageBox.Show(this, error, "TBL manager");
			}
			else if (max > 0 && cur == max)
				tmDelete.Enabled = false;
		}

		/// <summary>
		/// Run Now: the service uploads the MCL's members with the saved mapping, so unsaved
		/// changes are offered to be saved first.
		/// </summary>
		public void btLoadEBData_Click(object sender, EventArgs e)
		{
			// Saving is offered only when frmMain reports changes, and only a Yes saves.
			if (main.isChanged && MessageBox.Show(this, "The export uses the saved mapping. Do you want to save your changes first?",
				"TBL manager", MessageBoxButtons.YesNo) == DialogResult.Yes)
				main.btSaveMapping_Click(null, null);

			int ce = 0, cok = 0, ced = 0, cokd = 0;
			string error = "";
			using (frmWaiting f = new frmWaiting())
			{
				try
				{
					// Showing the waiting form and pumping messages lets it paint before the
					// remote call blocks the UI thread.
					f.Show();
					Application.DoEvents();
					Connect().LoadEBData(main.tbl.FileName, out ce, out cok, out ced, out cokd, out error);
				}
				catch (Exception exc)
				{
					// The waiting form is disposed here so it is gone before the error box
					// appears.
					f.Dispose();
					CannotConnect(exc);
					return;
				}
			}
			// Each total is successes plus failures, e.g. cok=8 and ce=2 read "8 of 10"; the
			// service error follows on its own line only when not empty.
			MessageBox.Show(this, String.Format("{0} of {1} contact(s) was (were) successfully uploaded.\n{2} of {3} group update(s) succeeded.{4}",
				cok, cok + ce, cokd, cokd + ced, string.IsNullOrEmpty(error) ? "" : "\n" + error), "TBL manager");
		}

		/// <summary>View Log: today's log of the Alrorix export service, read-only.</summary>
		public void btExportLog_Click(object sender, EventArgs e)
		{
			// English day names cut to three letters, e.g. Monday gives "Mon", the folder name the
			// log path uses.
			string day = DateTime.Today.DayOfWeek.ToString().Substring(0, 3);
			// The service logs to LastPath\Logs\<Ddd>\service_alrorix.log, or to <path>\<Ddd>\ when its path is set.
			string log = string.IsNullOrEmpty(ConfigurationManager.AppSettings["path"])
				? main.tbl.LogName.Replace("<DayOfWeek>", day).Replace(@"\alrorix.log", @"\service_alrorix.log")
				: main.Path + @"\" + day + @"\service_alrorix.log";
			if (!File.Exists(log))
			{
				MessageBox.Show(this, "Cannot find the log file '" + log + "'.", "TBL manager");
				return;
			}
			using (Form frm = new Form())
			{
				TextBox tbLog = new TextBox();
				tbLog.Multiline = true;
				tbLog.ReadOnly = true;
				tbLog.ScrollBars = ScrollBars.Both;
				tbLog.WordWrap = false;
				tbLog.Dock = DockStyle.Fill;
				// FileShare.ReadWrite allows reading while the service still has the log open for
				// writing.
				using (StreamReader reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
					tbLog.Text = reader.ReadToEnd();
				frm.Controls.Add(tbLog);
				frm.ClientSize = new System.Drawing.Size(700, 450);
				frm.ShowInTaskbar = false;
				frm.StartPosition = FormStartPosition.CenterParent;
				frm.Text = "Log - " + log;
				frm.ShowDialog(this);
			}
		}

		public void btSheduler_Click(object sender, EventArgs e)
		{
			// The caption of frmMain is refreshed after the dialog closes, whatever its result.
			new frmProperties(main.tbl, main.tbl.FileName).ShowDialog();
			main.SetCaption();
		}

		/// <summary>View EB Contacts: the Alrorix export checked against the TBLs' MCLs.</summary>
		public void btLoadEBData2_Click(object sender, EventArgs e)
		{
			// frmEB5 gets the SourceMCL and ListMCL tables of frmMain's data set with the TBL file
			// and path.
			new frmEB5(main.ds.Tables["SourceMCL"], main.ds.Tables["ListMCL"], main.tbl.FileName, main.Path).ShowDialog();
		}
	}
}
