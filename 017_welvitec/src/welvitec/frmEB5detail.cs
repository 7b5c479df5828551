/*
 * Shows the DataTable passed in by the caller in a read-only grid that fills most of the form. Its
 * columns and rows come straight from that table. The Close button is also the form's Cancel
 * button, so pressing Escape or clicking Close ends ShowDialog with DialogResult.Cancel.
 */
using System.Data;
using System.Windows.Forms;

namespace welvitec
{
	/// <summary>
	/// The fields of one Alrorix contact (columns Field and Value), read-only.
	/// </summary>
	public class frmEB5detail : Form
	{
		private DataGridView dgvDetail;
		private Button btClose;

		public frmEB5detail(DataTable dt)
		{
			this.dgvDetail = new DataGridView();
			this.btClose = new Button();
			this.dgvDetail.SetBounds(12, 12, 376, 300);
			// The grid is anchored on all four sides, so it grows with the form while the Close
			// button stays at the bottom right.
			this.dgvDetail.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.dgvDetail.ReadOnly = true;
			this.dgvDetail.AllowUserToAddRows = false;
			this.dgvDetail.AllowUserToDeleteRows = false;
			this.dgvDetail.RowHeadersVisible = false;
			this.dgvDetail.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			// Binding to the table itself means an empty table shows only the column headers.
			this.dgvDetail.DataSource = dt;
			this.btClose.SetBounds(313, 322, 75, 23);
			this.btClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btClose.DialogResult = DialogResult.Cancel;
			this.btClose.Text = "Close";
			this.ClientSize = new System.Drawing.Size(400, 357);
			this.Controls.Add(this.dgvDetail);
			this.Controls.Add(this.btClose);
			this.CancelButton = this.btClose;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "EB contact";
		}
	}
}
