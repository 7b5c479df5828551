using System.Windows.Forms;

namespace Alrorix
{
	/// <summary>
	/// Shown during a call to the Alrorix export service; the caller disposes it.
	/// </summary>
	public class frmWaiting : Form
	{
		private Label lbWait;

		public frmWaiting()
		{
			this.lbWait = new Label();
			this.lbWait.Dock = DockStyle.Fill;
			this.lbWait.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lbWait.Text = "Please wait...";
			this.ClientSize = new System.Drawing.Size(220, 60);
			this.Controls.Add(this.lbWait);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.ControlBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.TopMost = true;
			this.Text = "TBL manager";
		}
	}
}
