using System.Windows.Forms;

namespace welvitec
{
	/// <summary>
	/// Shown while the mapping editor (Alrorix.frmMain) loads; it steps pbLoading ten times.
	/// </summary>
	public class frmLoadMapping : Form
	{
		public ProgressBar pbLoading;

		public frmLoadMapping()
		{
			this.pbLoading = new ProgressBar();
			this.pbLoading.Maximum = 10;
			this.pbLoading.SetBounds(12, 12, 276, 23);
			this.ClientSize = new System.Drawing.Size(300, 47);
			this.Controls.Add(this.pbLoading);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.ControlBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "Loading mapping...";
		}
	}
}
