using System;
using System.Windows.Forms;

namespace welvitec.PublicFolderMigrationWizard
{
    static class Program
    {
        /// <summary>
        /// Runs the wizard form until it is closed.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new WizardForm());
        }
    }
}
