/*
 * Edits an already saved TBL. It loads the TBL's XML from EmailStorage under fileName, or starts
 * an empty tbl document when nothing is returned. It fills the fields from the root's attributes
 * using the shared wizard helpers. On OK it copies the fields into the TBL object and onto the
 * same root, saves the document, and then asks the remoted export service to update the export for
 * that file.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using AgentEmailStorage;

namespace welvitec
{
	/// <summary>
	/// A saved TBL's name, Alrorix account and schedule. OK saves them in the TBL's Storage key
	/// (its other attributes kept) and asks the Alrorix export service to reschedule it.
	/// </summary>
	public class frmProperties : Form
	{
		private TelephoneBroadcastListEx tbl;
		private string fileName;
		private XmlDocument doc;
		private TextBox tbName;
		private TextBox tbUrl;
		private TextBox tbOrgName;
		private TextBox tbLogin;
		private TextBox tbPassword;
		private CheckBox[] cbDays;
		private DateTimePicker dtpTime;
		private Button btOK;
		private Button btCancel;

		public frmProperties(TelephoneBroadcastListEx _tbl, string _fileName)
		{
			tbl = _tbl;
			fileName = _fileName;
			doc = EmailStorage.GetInstance().LoadXml(fileName);
			if (doc == null)
			{
				doc = new XmlDocument();
				doc.AppendChild(doc.CreateNode(XmlNodeType.XmlDeclaration, null, null));
				doc.AppendChild(doc.CreateElement("tbl"));
			}
			// Index 1 is the element after the XML declaration, as in the document built just
			// above and in the one frmWizard5 saves.
			XmlElement root = (XmlElement)doc.ChildNodes[1];

			tbName = frmWizard2.AddField(this, 12, "TBL name:", root.GetAttribute("tbl_name"));
			tbUrl = frmWizard2.AddField(this, 42, "Service URL:", root.GetAttribute("url"));
			tbOrgName = frmWizard2.AddField(this, 72, "Organisation:", root.GetAttribute("orgName"));
			tbLogin = frmWizard2.AddField(this, 102, "Login:", root.GetAttribute("login"));
			tbPassword = frmWizard2.AddField(this, 132, "Password:", root.GetAttribute("password"));
			tbPassword.UseSystemPasswordChar = true;
			// The days attribute holds one '1' or '0' per day, Sunday first; for example,
			// "0111110" checks Monday to Friday. A shorter or absent string leaves the remaining
			// days unchecked.
			bool[] days = new bool[7];
			for (int i = 0; i < 7 && i < root.GetAttribute("days").Length; i++)
				days[i] = root.GetAttribute("days")[i] == '1';
			cbDays = frmWizard4.AddDays(this, 165, days);
			TimeSpan time;
			// An absent or unparsable time passes DateTime.MinValue, which AddTime leaves unset so
			// the picker shows now. For example, "08:30:00" gives today at 08:30.
			dtpTime = frmWizard4.AddTime(this, 195, TimeSpan.TryParse(root.GetAttribute("time"), out time) ? DateTime.Today + time : DateTime.MinValue);

			this.btOK = new Button();
			this.btCancel = new Button();
			this.btOK.SetBounds(251, 235, 75, 23);
			this.btOK.DialogResult = DialogResult.OK;
			this.btOK.Text = "OK";
			this.btOK.Click += new EventHandler(this.btOK_Click);
			this.btCancel.SetBounds(333, 235, 75, 23);
			this.btCancel.DialogResult = DialogResult.Cancel;
			this.btCancel.Text = "Cancel";
			this.Controls.AddRange(new Control[] { this.btOK, this.btCancel });
			this.AcceptButton = this.btOK;
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(420, 270);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			// The title uses the object's name, not the stored tbl_name attribute.
			this.Text = "Scheduler - " + tbl.name;
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			// The string is built in the same loop that sets tbl.days, so the object and the XML
			// get the same seven flags.
			string days = "";
			for (int i = 0; i < 7; i++)
			{
				tbl.days[i] = cbDays[i].Checked;
				days += cbDays[i].Checked ? "1" : "0";
			}
			tbl.name = tbName.Text;
			tbl.url = tbUrl.Text;
			tbl.orgName = tbOrgName.Text;
			tbl.login = tbLogin.Text;
			tbl.password = tbPassword.Text;
			// Only the hour and minute are kept, dated today; seconds are dropped.
			tbl.time = DateTime.Today + new TimeSpan(dtpTime.Value.Hour, dtpTime.Value.Minute, 0);

			XmlElement root = (XmlElement)doc.ChildNodes[1];
			root.SetAttribute("tbl_name", tbl.name);
			root.SetAttribute("url", tbl.url);
			root.SetAttribute("orgName", tbl.orgName);
			root.SetAttribute("login", tbl.login);
			root.SetAttribute("password", tbl.password);
			root.SetAttribute("days", days);
			// TimeOfDay.ToString writes "hh:mm:ss" (08:30 becomes "08:30:00"), which the
			// constructor's TimeSpan.TryParse reads back.
			root.SetAttribute("time", tbl.time.TimeOfDay.ToString());
			// The file is saved before the service is contacted, so a failed connection still
			// leaves the new settings stored.
			EmailStorage.GetInstance().SaveXml(fileName, doc);

			try
			{
				welvitec.Utils.RemoteClassUtil.SetConnection("http", "127.0.0.1", 3308, "alrorixremoting");
				welvitec.Utils.RemoteClassUtil.RegisterRemoteClass(typeof(AlrorixImportRemoting.AlrorixImportRemoting),
					welvitec.Utils.RemoteClassUtil.SinkProviderType.http);
				// Held in a variable: Mono calls a method on "new T()" of a remoted type locally.
				AlrorixImportRemoting.AlrorixImportRemoting SyncObject = new AlrorixImportRemoting.AlrorixImportRemoting();
				// The service is given the file name, not the values.
				SyncObject.UpdateExport(fileName);
			}
			catch (Exception exc)
			{
				// The dialog still closes with OK afterwards, because the button's DialogResult is
				// OK.
				MessageBox.Show(this, "Cannot connect to Alrorix export Service", "TBL manager");
				welvitec.Logging.Logger.WriteException(exc, "Cannot connect to Alrorix export Service");
			}
		}
	}
}
