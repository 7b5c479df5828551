using System.Drawing;
using System.Windows.Forms;

namespace Alrorix
{
	/// <summary>
	/// The caption of the column being dragged, shown next to the cursor; frmMain moves it and
	/// disposes it when the drag ends.
	/// </summary>
	public class frmDrag : Form
	{
		private Label lbCaption;

		public frmDrag(string caption)
		{
			this.lbCaption = new Label();
			this.lbCaption.AutoSize = true;
			this.lbCaption.Location = new Point(4, 4);
			this.lbCaption.Text = caption;
			this.Controls.Add(this.lbCaption);
			this.BackColor = SystemColors.Info;
			this.FormBorderStyle = FormBorderStyle.None;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.TopMost = true;
			this.ClientSize = new Size(this.lbCaption.PreferredWidth + 8, this.lbCaption.PreferredHeight + 8);
			// No caller shows it.
			this.Show();
		}

		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}
	}
}
