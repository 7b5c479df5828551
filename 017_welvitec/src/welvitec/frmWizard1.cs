using System;
using System.Drawing;
using System.Windows.Forms;

namespace welvitec
{
	/// <summary>
	/// Step 1 of the new TBL wizard: the TBL's name, the MCL's name by default.
	/// </summary>
	public class frmWizard1 : Form
	{
		private TelephoneBroadcastListEx tbl;
		private Label lbMCL;
		private Label lbName;
		private TextBox tbName;

		public frmWizard1(TelephoneBroadcastListEx _tbl)
		{
			tbl = _tbl;
			this.lbMCL = new Label();
			this.lbName = new Label();
			this.tbName = new TextBox();
			this.lbMCL.SetBounds(12, 50, 396, 20);
			this.lbMCL.Text = "MCL: " + tbl.originalMCL;
			this.lbName.SetBounds(12, 83, 100, 20);
			this.lbName.Text = "TBL name:";
			this.tbName.SetBounds(120, 80, 288, 20);
			this.tbName.Text = tbl.name;
			this.Controls.AddRange(new Control[] { this.lbMCL, this.lbName, this.tbName });
			AddStep(this, 1, "Name", "Next >", this.TakeName);
		}

		private bool TakeName()
		{
			if (tbName.Text.Trim().Length == 0)
			{
				MessageBox.Show(this, "Please enter the TBL name.", "TBL manager");
				return false;
			}
			tbl.name = tbName.Text.Trim();
			return true;
		}

		/// <summary>
		/// Lays out a wizard step: its title, then "&lt; Back" (DialogResult No, disabled on step 1),
		/// the next button (Yes once takeValues, if any, has taken the step's values; false keeps
		/// the step open) and "Cancel" (Cancel). Returns the next button.
		/// </summary>
		internal static Button AddStep(Form step, int number, string title, string next, Func<bool> takeValues)
		{
			Label lbTitle = new Label();
			lbTitle.SetBounds(12, 12, 396, 20);
			lbTitle.Font = new Font(step.Font, FontStyle.Bold);
			lbTitle.Text = String.Format("Step {0} of 5: {1}", number, title);
			Button btBack = new Button();
			btBack.SetBounds(170, 205, 75, 23);
			btBack.DialogResult = DialogResult.No;
			btBack.Enabled = number > 1;
			btBack.Text = "< Back";
			Button btNext = new Button();
			btNext.SetBounds(251, 205, 75, 23);
			btNext.Text = next;
			btNext.Click += delegate
			{
				if (takeValues == null || takeValues())
					step.DialogResult = DialogResult.Yes;
			};
			Button btCancel = new Button();
			btCancel.SetBounds(333, 205, 75, 23);
			btCancel.DialogResult = DialogResult.Cancel;
			btCancel.Text = "Cancel";
			step.Controls.AddRange(new Control[] { lbTitle, btBack, btNext, btCancel });
			step.AcceptButton = btNext;
			step.CancelButton = btCancel;
			step.ClientSize = new Size(420, 240);
			step.FormBorderStyle = FormBorderStyle.FixedDialog;
			step.MaximizeBox = false;
			step.MinimizeBox = false;
			step.StartPosition = FormStartPosition.CenterScreen;
			step.Text = "New TBL";
			return btNext;
		}
	}
}
