using System;
using System.Windows.Forms;

namespace welvitec.ConfigurationTool
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Visual styles must be enabled before any form or control is created, so this runs
            // first.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Blocks on the message loop until the main form closes.
            Application.Run(new MainForm());
        }
    }
}
