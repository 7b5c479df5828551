using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using AlrorixImport.net.alrorix.qa;
using AlrorixWebService;
using Enterprise.Tests.AlrorixImport;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTree;
using Microsoft.Win32;
using welvitec;
using welvitec.Logging;
using Xunit;
using frmMain = global::Alrorix.frmMain;
using Remote = AlrorixImportRemoting.AlrorixImportRemoting;

namespace Enterprise.Tests.MappingTool
{
    /// <summary>
    /// The mapping tool (017) as the agent calls it, in this process, over the agent folder, the
    /// mailbox and the AlrorixImport service of the service tests (remote calls reach that service on
    /// 3308), with an Alrorix stand-in of its own. Each test's TBLs, tasks and mapping changes are
    /// taken back, and the process's one log is handed back to the service.
    /// </summary>
    [Collection("remoting")]
    public abstract class MappingToolFixture : IDisposable
    {
        protected const string Anna = "anna.berg@example.test", Bob = "bob.stone@example.test", Dora = "5550100123", Fay = "2002";
        private const int AlrorixPort = 18161;
        protected static readonly string Url = "http://127.0.0.1:" + AlrorixPort + "/WebServices3";
        protected readonly Remote Service;
        protected readonly AlrorixServer Alrorix;
        private readonly XmlDocument _mapping;
        private readonly List<string> _tbls = new List<string>();
        private readonly object _lastPath;

        protected MappingToolFixture()
        {
            // Mono's file dialog opens on the desktop folder and refuses to work when it is missing.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            Service = AlrorixService.Connect();
            Alrorix = new AlrorixServer { Port = AlrorixPort, Login = "L", Password = "P", OrgName = "O", FieldsFile = Path.Combine(Reference, "AlroRixFields.txt") };
            Alrorix.Start();
            _mapping = AlrorixService.Storage.LoadXml("mapping");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\welvitec\welvitecAgent"))
            {
                _lastPath = key.GetValue("LastPath");
                key.SetValue("LastPath", AlrorixService.AgentFolder);
            }
        }

        public void Dispose()
        {
            foreach (string tbl in _tbls)
            {
                Service.DeleteExport(tbl);
                AlrorixService.Storage.DeleteXml(tbl);
            }
            AlrorixService.Storage.SaveXml("mapping", _mapping);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\welvitec\welvitecAgent"))
            {
                if (_lastPath == null)
                    key.DeleteValue("LastPath", false);
                else
                    key.SetValue("LastPath", _lastPath);
            }
            // The tool logs to its own file; the service's log path is set again as its start set it.
            Logger.SetLogParams(AlrorixService.AgentFolder + @"\Logs\<DayOfWeek>\service_alrorix.log");
            Alrorix.Stop();
            AlrorixService.Release();
        }

        protected static string Reference
        {
            get { return Path.Combine(AlrorixService.AgentFolder, "Reference"); }
        }

        /// <summary>Saves a TBL of the MCL as the wizard does, uploading to this test's stand-in; taken back at the end.</summary>
        protected string SaveTbl(string mcl, string days = "1111111")
        {
            string key = Guid.NewGuid().ToString();
            AlrorixService.Storage.SaveXml(key, AlrorixService.Xml(string.Format(
                "<tbl tbl_name='{0} list' original_name='{0}' original_name_id='0' original_id='{1}' login='L' password='P' orgName='O' url='{2}' days='{3}' time='08:30:00'/>",
                mcl, key, Url, days)));
            Taken(key);
            return key;
        }

        protected void Taken(string tbl)
        {
            _tbls.Add(tbl);
        }

        protected static string[] Tasks()
        {
            return AlrorixService.Storage.LoadXml("tasks").ChildNodes[1].ChildNodes.Cast<XmlNode>().Select(n => n.Attributes["name"].Value).ToArray();
        }

        /// <summary>The TBL's editor, as the agent opens it; the script acts on it and closes it.</summary>
        protected static TelephoneBroadcastList Edit(string tbl, FormScript script)
        {
            return script.Run(() => new TelephoneBroadcastListManager().modifyTBL(new TelephoneBroadcastList { id = tbl, name = "agent's name" }));
        }

        /// <summary>
        /// The editor has shown its contacts' status, as a user sees it loaded (closing it at once
        /// trips Mono's MDI layout, which then throws from ShowDialog).
        /// </summary>
        protected static bool Loaded(fMDIForm editor)
        {
            return editor.fMain != null && FormScript.Field<Control>(editor.fMain, "usbStatus").Text != "Loading...";
        }

        /// <summary>Puts the editor on the screen, as a user sizes its window (Xvfb has no window manager to maximize it).</summary>
        protected static frmMain Fit(fMDIForm editor)
        {
            editor.WindowState = FormWindowState.Normal;
            editor.Bounds = Screen.PrimaryScreen.WorkingArea;
            Application.DoEvents();
            editor.fMain.mapping.ReDrawTree();
            return editor.fMain;
        }

        /// <summary>Clicks a toolbar button of the editor once the window it serves is active.</summary>
        protected static void Toolbar(fMDIForm editor, Form window, string button)
        {
            window.Activate();
            Application.DoEvents();
            FormScript.Click(editor.pnControl, button);
        }

        protected static UltraGrid Contacts(frmMain main)
        {
            return FormScript.Field<UltraGrid>(main, "ugEPS");
        }

        /// <summary>The header element of a shown column of the contacts grid.</summary>
        protected static UIElement Header(frmMain main, string column)
        {
            UIElement root = Contacts(main).DisplayLayout.UIElement;
            for (int i = 0; i < root.ChildElements.Count; i++)
            {
                Infragistics.Win.UltraWinGrid.ColumnHeader header = root.ChildElements[i].GetContext(typeof(Infragistics.Win.UltraWinGrid.ColumnHeader)) as Infragistics.Win.UltraWinGrid.ColumnHeader;
                if (root.ChildElements[i] is HeaderUIElement && header.Column.Key == column)
                    return root.ChildElements[i];
            }
            throw new ArgumentException("no header " + column);
        }

        protected static IEnumerable<UIElement> Children(UIElement element)
        {
            for (int i = 0; i < element.ChildElements.Count; i++)
                yield return element.ChildElements[i];
        }

        protected static Point Center(Rectangle rect)
        {
            return new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
        }

        /// <summary>A target field of the tree, in either view.</summary>
        protected static UltraTreeNode Node(frmMain main, string field)
        {
            foreach (UltraTreeNode node in main.mapping.utAlroRix.Nodes)
            {
                if (node.Text == field)
                    return node;
                foreach (UltraTreeNode child in node.Nodes)
                    if (child.Text == field)
                        return child;
            }
            throw new ArgumentException("no field " + field);
        }

        /// <summary>Drags a column header onto a target field with the X server's mouse, as a user does.</summary>
        protected static void Drag(frmMain main, string column, string field)
        {
            Point from = Contacts(main).PointToScreen(Center(Header(main, column).Rect));
            Point to = main.mapping.utAlroRix.PointToScreen(Center(Node(main, field).UIElement.ChildElements[1].ChildElements[0].Rect));
            Process.Start(new ProcessStartInfo("xdotool", string.Format(
                "mousemove {0} {1} sleep 0.3 mousedown 1 sleep 0.3 mousemove {2} {3} sleep 0.3 mousemove {4} {5} sleep 0.5 mousemove {6} {5} sleep 0.5 mouseup 1",
                from.X, from.Y, from.X + 8, from.Y + 4, to.X, to.Y, to.X + 1)) { UseShellExecute = false }).Dispose();
        }

        /// <summary>
        /// Scrolls the target field tree to the remove glyph after a mapped field and clicks it there,
        /// where the tree finds it under the cursor.
        /// </summary>
        protected static void Cross(frmMain main, string field)
        {
            main.mapping.utAlroRix.Refresh();
            Rectangle cross = Node(main, field).UIElement.ChildElements[1].ChildElements[3].Rect;
            Point scroll = main.mapping.pnlTree.AutoScrollPosition;
            main.mapping.pnlTree.AutoScrollPosition = new Point(Math.Max(0, cross.Right + 4 - scroll.X - main.mapping.pnlTree.ClientSize.Width), -scroll.Y);
            Application.DoEvents();
            main.mapping.utAlroRix.Refresh();
            cross = Node(main, field).UIElement.ChildElements[1].ChildElements[3].Rect;
            Cursor.Position = main.mapping.utAlroRix.PointToScreen(Center(cross));
            main.mapping.utAlroRix_Click(main.mapping.utAlroRix, EventArgs.Empty);
        }

        /// <summary>Uploads members to the stand-in as another client would (B rows: External Id, names).</summary>
        protected void Upload(params string[] members)
        {
            string csv = "Action,External Id,First Name,Last Name,END\r\n" + string.Concat(members.Select(m => "B," + m + ",END\r\n"));
            UploadManagerMemberResponse response = new WebServices3 { Url = Url }.clientFileUpload(
                new AuthorizeBean { loginId = "L", password = "P", orgName = "O" },
                new[] { new UploadFileBean { file = Encoding.ASCII.GetBytes(csv), batchId = "1", fileName = "test.csv" } });
            if (response.status != "SUCCESS")
                throw new InvalidOperationException(response.statusMessage);
        }

        /// <summary>Writes an Alrorix export file: External Id, the fields, Member Of Group, END; rows as given.</summary>
        protected static string Export(params string[] rows)
        {
            string[] fields = File.ReadAllLines(Path.Combine(Reference, "AlroRixFields.txt")).Where(l => l.Trim().Length > 0 && !l.StartsWith("- ")).ToArray();
            string file = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(file, "External Id," + string.Join(",", fields) + ",Member Of Group,END\r\n" + string.Concat(rows.Select(r => r + "\r\n")));
            return file;
        }

        /// <summary>The rows of the EB contacts view by External Id.</summary>
        protected static Dictionary<string, System.Data.DataRow> Loaded(frmEB5 view)
        {
            System.Data.DataView rows = (System.Data.DataView)view.ugCSV.DataSource;
            return rows.Table.Rows.Cast<System.Data.DataRow>().ToDictionary(r => (string)r["External Id"]);
        }
    }
}
