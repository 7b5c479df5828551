using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Enterprise.Tests.Core;
using welvitec.PublicFolderMigrationWizard;
using Timer = System.Windows.Forms.Timer;

namespace Enterprise.Tests.Wizard
{
    /// <summary>
    /// A WizardForm shown on the test's thread as a user sees it, once its start-up worker is done.
    /// Controls are found by name; every other form that opens (the wizard's message forms and
    /// message boxes, also those of its worker threads) is closed as OK and listed in Dialogs as
    /// "caption: text" (message boxes by caption only; their text is in the trace).
    /// </summary>
    internal sealed class Wizard : IDisposable
    {
        private readonly Timer _closer = new Timer { Interval = 100 };
        private readonly HashSet<Form> _closing = new HashSet<Form>();
        private readonly List<string> _dialogs = new List<string>();

        public Wizard()
        {
            Trace = new TraceCollector();
            Form = new WizardForm();
            Form.Show();
            _closer.Tick += CloseDialogs;
            _closer.Start();
            Pump(() => Pages.Contains("tabStep1"), 60, "start-up");
        }

        public WizardForm Form { get; private set; }

        public TraceCollector Trace { get; private set; }

        public string[] Dialogs
        {
            get { lock (_dialogs) return _dialogs.ToArray(); }
        }

        public T Find<T>(string name) where T : Control
        {
            return (T)Form.Controls.Find(name, true).Single();
        }

        public TabControl Tabs
        {
            get { return Find<TabControl>("tabControl"); }
        }

        public string[] Pages
        {
            get { return Tabs.TabPages.Cast<TabPage>().Select(page => page.Name).ToArray(); }
        }

        public string Page
        {
            get { return Tabs.SelectedTab == null ? null : Tabs.SelectedTab.Name; }
        }

        public void Click(string button)
        {
            Find<Button>(button).PerformClick();
            Application.DoEvents();
        }

        public void Check(string radioOrCheckBox)
        {
            Control control = Find<Control>(radioOrCheckBox);
            if (control is RadioButton)
                ((RadioButton)control).Checked = true;
            else
                ((CheckBox)control).Checked = true;
        }

        public void Type(string box, string text)
        {
            Find<Control>(box).Text = text;
        }

        /// <summary>Step 1 with the given action, then Next.</summary>
        public void ToStep2(string action)
        {
            Check(action);
            Click("btnNext");
        }

        /// <summary>The database server of Step 2 with SQL Server authentication sa/p.</summary>
        public void SqlServer(string server)
        {
            Type("cbAvailableServers", server);
            Check("radioSqlServerAuth");
            Type("txtSqlServerLogin", "sa");
            Type("txtSqlServerPassword", "p");
        }

        /// <summary>Runs the form's messages until the condition holds.</summary>
        public void Pump(Func<bool> until, int seconds, string what)
        {
            for (Stopwatch watch = Stopwatch.StartNew(); !until(); Thread.Sleep(20))
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException("no " + what + " after " + seconds + " s; dialogs: " + string.Join(" | ", Dialogs));
                Application.DoEvents();
            }
        }

        private void CloseDialogs(object sender, EventArgs e)
        {
            Form[] open;
            try
            {
                open = Application.OpenForms.Cast<Form>().ToArray();
            }
            catch (InvalidOperationException)
            {
                return; // a worker thread opened or closed one meanwhile
            }
            foreach (Form dialog in open.Where(f => f != Form && _closing.Add(f)))
            {
                Form shown = dialog;
                shown.BeginInvoke((Action)(() =>
                {
                    Control[] message = shown.Controls.Find("txtMessage", true);
                    lock (_dialogs)
                        _dialogs.Add(shown.Text + (message.Length == 0 ? "" : ": " + message[0].Text));
                    shown.DialogResult = DialogResult.OK;
                    shown.Close();
                }));
            }
        }

        public void Dispose()
        {
            _closer.Dispose();
            Form.Dispose();
            Trace.Dispose();
        }
    }
}
