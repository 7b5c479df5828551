/*
 * Shows a summary that is rebuilt whenever the form's visibility changes, so values edited in
 * earlier steps appear when the step is shown again. Finish, run by AddStep's Finish button,
 * builds a new XML document from the TBL, saves it under tbl.FileName, lists it for its MCL in
 * EmailStorage, and asks the export service to add the export.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using AgentEmailStorage;

namespace welvitec
{
	/// <summary>
	/// Step 5 of the new TBL wizard: a summary; Finish saves the TBL in the Storage, lists it for
	/// its MCL and hands it to the Alrorix export service's schedule.
	/// </summary>
	public class frmWizard5 : Form
	{
		private TelephoneBroadcastListEx tbl;
		private Label lbSummary;

		public frmWizard5(TelephoneBroadcastListEx _tbl)
		{
			tbl = _tbl;
			this.lbSummary = new Label();
			this.lbSummary.SetBounds(12, 50, 396, 140);
			this.Controls.Add(this.lbSummary);
			this.VisibleChanged += new EventHandler(this.frmWizard5_VisibleChanged);
			frmWizard1.AddStep(this, 5, "Summary", "Finish", this.Finish);
		}

		/// <summary>
		/// VisibleChanged fires on hide as well as show; rebuilding the text on hide changes
		/// nothing visible.
		/// </summary>
		private void frmWizard5_VisibleChanged(object sender, EventArgs e)
		{
			// Days become three-letter DayOfWeek names; for example, days[1] and days[5] give
			// "Mon, Fri". They are shown only when day_type is not 0.
			string days = "";
			for (int i = 0; i < 7; i++)
				if (tbl.days[i])
					days += (days.Length > 0 ? ", " : "") + ((DayOfWeek)i).ToString().Substring(0, 3);
			lbSummary.Text = String.Format("TBL name: {0}\nMCL: {1}\nService URL: {2}\nOrganisation: {3}\nLogin: {4}\nUpload: {5} at {6:HH:mm}",
				tbl.name, tbl.originalMCL, tbl.url, tbl.orgName, tbl.login, tbl.day_type == 0 ? "every day" : days, tbl.time);
		}

		private bool Finish()
		{
			// This is the same seven-character Sunday-first encoding that frmProperties reads
			// back.
			string days = "";
			for (int i = 0; i < 7; i++)
				days += tbl.days[i] ? "1" : "0";

			// The document is built from scratch with the declaration at index 0 and tbl at index
			// 1, the layout that frmProperties expects.
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateNode(XmlNodeType.XmlDeclaration, null, null));
			XmlElement root = doc.CreateElement("tbl");
			doc.AppendChild(root);
			root.SetAttribute("tbl_name", tbl.name);
			root.SetAttribute("original_name", tbl.originalMCL);
			root.SetAttribute("original_name_id", tbl.originalMCLid);
			root.SetAttribute("original_id", tbl.id);
			root.SetAttribute("login", tbl.login);
			root.SetAttribute("password", tbl.password);
			root.SetAttribute("orgName", tbl.orgName);
			root.SetAttribute("url", tbl.url);
			root.SetAttribute("days", days);
			root.SetAttribute("time", tbl.time.TimeOfDay.ToString());

			EmailStorage es = EmailStorage.GetInstance();
			es.SaveXml(tbl.FileName, doc);
			// The TBL is listed for its MCL only after the save.
			es.addTBL(tbl.id, tbl.originalMCLid);

			try
			{
				welvitec.Utils.RemoteClassUtil.SetConnection("http", "127.0.0.1", 3308, "alrorixremoting");
				welvitec.Utils.RemoteClassUtil.RegisterRemoteClass(typeof(AlrorixImportRemoting.AlrorixImportRemoting),
					welvitec.Utils.RemoteClassUtil.SinkProviderType.http);
				// Held in a variable: Mono calls a method on "new T()" of a remoted type locally.
				AlrorixImportRemoting.AlrorixImportRemoting SyncObject = new AlrorixImportRemoting.AlrorixImportRemoting();
				SyncObject.AddExport(tbl.FileName);
			}
			catch (Exception exc)
			{
				MessageBox.Show(this, "Cannot connect to Alrorix export Service", "TBL manager");
				welvitec.Logging.Logger.WriteException(exc, "Cannot connect to Alrorix export Service");
			}
			// Finish returns true even when the service cannot be reached, so the step closes with
			// Yes while the TBL stays saved and listed.
			return true;
		}
	}
}
