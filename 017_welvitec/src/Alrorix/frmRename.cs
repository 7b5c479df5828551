/*
 * Modal dialog that asks for a column's new caption, prefilled with the current one. Its result is
 * Yes only after OK with a non-blank name, and Cancel or Escape returns Cancel.
 */
using System;
using System.Windows.Forms;

namespace Alrorix
{
	/// <summary>
	/// Asks for a column's new caption: OK (with a name) gives Yes and newName, Cancel gives Cancel.
	/// </summary>
	public class frmRename : Form
	{
		/// <summary>
		/// Stays null unless OK accepted a name, and then holds the trimmed text.
		/// </summary>
		public string newName = null;
		private Label lbName;
		private TextBox tbName;
		private Button btOK;
		private Button btCancel;

		public frmRename(string caption)
		{
			this.lbName = new Label();
			this.tbName = new TextBox();
			this.btOK = new Button();
			this.btCancel = new Button();
			this.lbName.AutoSize = true;
			this.lbName.Location = new System.Drawing.Point(12, 15);
			this.lbName.Text = "Column name:";
			this.tbName.SetBounds(100, 12, 188, 20);
			this.tbName.Text = caption;
			this.btOK.SetBounds(132, 44, 75, 23);
			this.btOK.Text = "OK";
			this.btOK.Click += new EventHandler(this.btOK_Click);
			this.btCancel.SetBounds(213, 44, 75, 23);
			// Having a DialogResult, this button closes the modal dialog without a handler, and
			// CancelButton ties Escape to it.
			this.btCancel.DialogResult = DialogResult.Cancel;
			this.btCancel.Text = "Cancel";
			this.ClientSize = new System.Drawing.Size(300, 79);
			this.Controls.AddRange(new Control[] { this.lbName, this.tbName, this.btOK, this.btCancel });
			this.AcceptButton = this.btOK;
			this.CancelButton = this.btCancel;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Rename Column";
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			// A blank or whitespace-only entry such as "  " trims to length 0, so the dialog stays
			// open with no message.
			if (tbName.Text.Trim().Length == 0)
				return;
			newName = tbName.Text.Trim();
			// Setting DialogResult on a modal form closes it, and the caller sees Yes rather than
			// OK.
			DialogResult = DialogResult.Yes;
		}
	}
}
