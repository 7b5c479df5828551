using System;
using System.Windows.Forms;

namespace welvitec
{
	/// <summary>
	/// Step 3 of the new TBL wizard: the field mapping, edited in the mapping editor. Next is
	/// enabled once the editor has closed.
	/// </summary>
	public class frmWizard3 : Form
	{
		private TelephoneBroadcastListEx tbl;
		private Label lbMapping;
		private Button btEditMapping;
		private Button btNext;

		public frmWizard3(TelephoneBroadcastListEx _tbl)
		{
			tbl = _tbl;
			this.lbMapping = new Label();
			this.btEditMapping = new Button();
			this.lbMapping.SetBounds(12, 50, 396, 40);
			this.lbMapping.Text = "Map the agent's contact columns to the Alrorix fields in the mapping editor.";
			this.btEditMapping.SetBounds(12, 100, 120, 23);
			this.btEditMapping.Text = "Edit mapping...";
			this.btEditMapping.Click += new EventHandler(this.btEditMapping_Click);
			this.Controls.AddRange(new Control[] { this.lbMapping, this.btEditMapping });
			btNext = frmWizard1.AddStep(this, 3, "Field mapping", "Next >", null);
			CanContinue = false;
		}

		public bool CanContinue
		{
			set { btNext.Enabled = value; }
		}

		private void btEditMapping_Click(object sender, EventArgs e)
		{
			// As TelephoneBroadcastListManager.StartProp opens it; the editor's result toolbar is
			// disabled while the TBL is not saved yet.
			fMDIForm fmdi = new fMDIForm();
			fmdi.WindowState = FormWindowState.Maximized;

			Alrorix.frmMain main = new Alrorix.frmMain(tbl, fmdi);
			fmdi.fMain = main;
			main.SetMainForm(this);

			main.Show();
			main.ShowResult();

			fmdi.ShowDialog();
		}
	}
}
