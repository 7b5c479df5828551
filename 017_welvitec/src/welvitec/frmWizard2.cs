/*
 * Shows the Alrorix account in text boxes prefilled from the TBL. AddStep runs TakeAccount when
 * Next is clicked, and only then are the values copied into tbl, so Back or Cancel leaves the
 * object unchanged. AddField is shared with frmProperties.
 */
using System;
using System.Windows.Forms;

namespace welvitec
{
	/// <summary>
	/// Step 2 of the new TBL wizard: the Alrorix account the TBL uploads to.
	/// </summary>
	public class frmWizard2 : Form
	{
		private TelephoneBroadcastListEx tbl;
		private TextBox tbUrl;
		private TextBox tbOrgName;
		private TextBox tbLogin;
		private TextBox tbPassword;

		public frmWizard2(TelephoneBroadcastListEx _tbl)
		{
			tbl = _tbl;
			tbUrl = AddField(this, 50, "Service URL:", tbl.url);
			tbOrgName = AddField(this, 80, "Organisation:", tbl.orgName);
			tbLogin = AddField(this, 110, "Login:", tbl.login);
			tbPassword = AddField(this, 140, "Password:", tbl.password);
			tbPassword.UseSystemPasswordChar = true;
			frmWizard1.AddStep(this, 2, "Alrorix account", "Next >", this.TakeAccount);
		}

		private bool TakeAccount()
		{
			// Only the URL is required. A blank or all-space URL keeps the step open, while the
			// other three fields are taken as typed, untrimmed and possibly empty.
			if (tbUrl.Text.Trim().Length == 0)
			{
				MessageBox.Show(this, "Please enter the URL of the Alrorix service.", "TBL manager");
				return false;
			}
			tbl.url = tbUrl.Text.Trim();
			tbl.orgName = tbOrgName.Text;
			tbl.login = tbLogin.Text;
			tbl.password = tbPassword.Text;
			return true;
		}

		/// <summary>A label and a text box holding text, at y on the form.</summary>
		internal static TextBox AddField(Form form, int y, string caption, string text)
		{
			Label label = new Label();
			// The label sits 3 pixels lower than its box so the text lines up. The box spans x 120
			// to 408, inside the 420-wide forms that use it.
			label.SetBounds(12, y + 3, 100, 20);
			label.Text = caption;
			TextBox textBox = new TextBox();
			textBox.SetBounds(120, y, 288, 20);
			textBox.Text = text;
			form.Controls.Add(label);
			form.Controls.Add(textBox);
			return textBox;
		}
	}
}
