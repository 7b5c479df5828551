using System.Windows.Forms;

namespace welvitec.PublicFolderMigrationWizard
{
	/// <summary>
	/// Shows a long text (an error with its exception chain, a warning, the connection string)
	/// read-only, so it can be scrolled and copied.
	/// </summary>
	public partial class ShowMessageForm : Form
	{
		public ShowMessageForm(string message, string caption)
		{
			InitializeComponent();
			Text = caption;
			txtMessage.Text = message;
			txtMessage.Select(0, 0);
		}
	}
}
