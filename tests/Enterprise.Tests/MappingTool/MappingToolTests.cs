/*
 * Drives each mapping-tool job the way the agent calls it. A TelephoneBroadcastListManager call
 * runs inside FormScript.Run, and the script's steps act on each form as it opens, answer message
 * boxes by their text, and wait on When conditions. Assertions then read what the forms left
 * behind: the TBL and mapping XML in AlrorixService.Storage, the service's tasks and next run
 * times, and the members held by the fixture's Alrorix server. TBLs made here pass through SaveTbl
 * or Taken so the fixture deletes them. Temporary folders and files are removed in finally blocks.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Enterprise.Tests.AlrorixImport;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using welvitec;
using Xunit;
using frmMain = global::Alrorix.frmMain;
using frmRename = global::Alrorix.frmRename;

namespace Enterprise.Tests.MappingTool
{
    /// <summary>
    /// Jobs U1-U7 of the mapping tool through TelephoneBroadcastListManager, as the agent calls it,
    /// and the forms as the tool opens them. MCL Sales (3) holds Anna, Bob (also in Support), Dora,
    /// Emil (no id) and Fay; the service's own TBLs "sales" and "support" are scheduled.
    /// </summary>
    public class MappingToolTests : MappingToolFixture
    {
        /// <summary>
        /// Finds a field's text box by its label: the only box whose top sits three pixels above
        /// the label's top. A layout change that breaks this offset makes Single throw.
        /// </summary>
        private static void Type(Form form, string field, string text)
        {
            FormScript.Controls(form).OfType<TextBox>().Single(t => t.Bounds.Y == FormScript.Find<Label>(form, field).Bounds.Y - 3).Text = text;
        }

        /// <summary>
        /// Walks the whole wizard. A blank name is refused, then the TBL is named, given the
        /// server's URL and credentials, has its mapping opened and closed, and is finished. The
        /// stored TBL, its MCL lookup and its next scheduled run are then checked.
        /// </summary>
        [Fact]
        public void U1_TheWizardSavesTheNewTblListsItForItsMclAndSchedulesIt()
        {
            // A unique MCL id keeps this TBL apart from any other stored for an MCL, so the
            // lookups below can only find this one.
            string mclId = "u1-" + Guid.NewGuid().ToString("N");
            TelephoneBroadcastList created = new FormScript()
                .On<frmWizard1>(f =>
                {
                    // The first step proposes the MCL's name as the TBL name.
                    Assert.Equal("Support", FormScript.Controls(f).OfType<TextBox>().Single().Text);
                    // A single space counts as no name, which brings up the message answered
                    // below.
                    FormScript.Controls(f).OfType<TextBox>().Single().Text = " ";
                    FormScript.Click(f, "Next >");
                })
                .Message("Please enter the TBL name.", "OK")
                .On<frmWizard1>(f =>
                {
                    FormScript.Controls(f).OfType<TextBox>().Single().Text = "Support calls";
                    FormScript.Click(f, "Next >");
                })
                .On<frmWizard2>(f =>
                {
                    Type(f, "Service URL:", Url);
                    Type(f, "Organisation:", "O");
                    Type(f, "Login:", "L");
                    Type(f, "Password:", "P");
                    FormScript.Click(f, "Next >");
                })
                .On<frmWizard3>(f =>
                {
                    // Next is disabled here until the mapping editor has been opened and closed.
                    Assert.False(FormScript.Find<Button>(f, "Next >").Enabled);
                    FormScript.Click(f, "Edit mapping...");
                })
                .On<fMDIForm>(Loaded, f =>
                {
                    // The result window's title carries the name entered in the first step.
                    Assert.Equal("Mapping results - Support calls", f.fMain.fResult.Text);
                    f.Close();
                })
                .On<frmWizard3>(f => FormScript.Click(f, "Next >"))
                .On<frmWizard4>(f => FormScript.Click(f, "Next >"))
                .On<frmWizard5>(f => FormScript.Click(f, "Finish"))
                .Run(() => new TelephoneBroadcastListManager().createTBL("Support", mclId));
            // Handing the id to the fixture makes Dispose delete the TBL and its export.
            Taken(created.id);

            Assert.Equal("Support calls", created.name);
            XmlElement tbl = (XmlElement)AlrorixService.Storage.LoadXml(created.id).ChildNodes[1];
            // Attribute names and expected values pair up by position. A days value of seven ones
            // schedules every weekday.
            Assert.Equal(new[] { "Support calls", "Support", mclId, created.id, "L", "P", "O", Url, "1111111" },
                new[] { "tbl_name", "original_name", "original_name_id", "original_id", "login", "password", "orgName", "url", "days" }.Select(tbl.GetAttribute));
            TimeSpan time = TimeSpan.Parse(tbl.GetAttribute("time"));
            // The store maps the MCL id back to the new TBL's key.
            Assert.Equal(created.id, AlrorixService.Storage.FindGuidForMCL_ID(mclId));
            // Finish handed the TBL to the service's schedule.
            DateTime next = DateTime.Today + time;
            // The next run is today at the saved time, or tomorrow once that time has passed. For
            // example, at 10:00 a saved time of 08:30 gives tomorrow at 08:30.
            Assert.Equal(next < DateTime.Now ? next.AddDays(1) : next, AlrorixService.NextRun(created.id));
        }

        /// <summary>
        /// Leaving the second step empty shows the URL message. Back returns to the first step with
        /// its name kept, and Cancel there makes createTBL return null and store nothing.
        /// </summary>
        [Fact]
        public void U1_BackKeepsTheStepsValuesAndCancelSavesNothing()
        {
            string mclId = "u1-" + Guid.NewGuid().ToString("N");
            TelephoneBroadcastList created = new FormScript()
                .On<frmWizard1>(f =>
                {
                    FormScript.Controls(f).OfType<TextBox>().Single().Text = "Kept";
                    FormScript.Click(f, "Next >");
                })
                .On<frmWizard2>(f => FormScript.Click(f, "Next >"))
                .Message("Please enter the URL of the Alrorix service.", "OK")
                .On<frmWizard2>(f => FormScript.Click(f, "< Back"))
                .On<frmWizard1>(f =>
                {
                    Assert.Equal("Kept", FormScript.Controls(f).OfType<TextBox>().Single().Text);
                    FormScript.Click(f, "Cancel");
                })
                .Run(() => new TelephoneBroadcastListManager().createTBL("Support", mclId));

            // Cancel ends the wizard without a TBL, so nothing is returned or stored for the MCL.
            Assert.Null(created);
            Assert.Null(AlrorixService.Storage.FindGuidForMCL_ID(mclId));
        }

        /// <summary>
        /// With an empty Reference folder, the tool tells the agent to generate ListMCL.xml and
        /// createTBL returns null.
        /// </summary>
        [Fact]
        public void U1_WithoutTheReferenceFilesTheAgentIsToldToGenerateThem()
        {
            string agent = Path.Combine(Path.GetTempPath(), "agent-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(agent, "Reference"));
            try
            {
                // Points the tool at the empty folder; the fixture's Dispose restores the previous
                // LastPath.
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\welvitec\welvitecAgent"))
                    key.SetValue("LastPath", agent);
                TelephoneBroadcastList created = new FormScript()
                    .Message("Cannot find file '" + agent + @"\Reference\ListMCL.xml'. Please generate it by IAgent.", "OK")
                    .Run(() => new TelephoneBroadcastListManager().createTBL("Support", "7"));
                Assert.Null(created);
            }
            finally
            {
                // Removes the temporary agent folder even if the script fails.
                Directory.Delete(agent, true);
            }
        }

        /// <summary>Also U3a: the grid lists the MCL's members, each with all its lists in Groups.</summary>
        [Fact]
        public void U2_AnMclWithATblOpensItsEditor()
        {
            // Recording a TBL for this new MCL id makes createTBL open that TBL's editor instead
            // of the wizard, and return null.
            string mclId = "u2-" + Guid.NewGuid().ToString("N");
            string tbl = SaveTbl("Sales");
            AlrorixService.Storage.addTBL(tbl, mclId);
            DataTable contacts = null;
            string caption = null;

            TelephoneBroadcastList created = new FormScript()
                .On<fMDIForm>(Loaded, f =>
                {
                    caption = f.fMain.Text;
                    contacts = f.fMain.ds.Tables["SourceMCL2"];
                    f.Close();
                })
                .Run(() => new TelephoneBroadcastListManager().createTBL("Sales", mclId));

            Assert.Null(created);
            Assert.Equal("welvitecAgent EPS Contact Data - Sales list", caption);
            // Rows keep the MCL's order and include the contact without an id.
            Assert.Equal(new[] { "Berg, Anna", "Stone, Bob", "Fox, Dora", "Gray, Emil", "Hunt, Fay" }, contacts.Rows.Cast<DataRow>().Select(r => r["FileAs"]));
            // Bob's row names both of his lists, each prefixed MCL:.
            Assert.Equal("MCL:Sales,MCL:Support", contacts.Rows[1]["Groups"]);
            Assert.Equal("FileAs", contacts.Columns[0].ColumnName);
            Assert.Contains("BusinessPhone", contacts.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        }

        /// <summary>
        /// Edits the mapping the way a user does: maps BusinessPhone with a real mouse drag,
        /// removes the e-mail mapping with the cross, is refused removal of First Name, hides
        /// FileAs, renames SMTP and saves. The stored mapping must show each change.
        /// </summary>
        [Fact]
        public void U3_TheEditorMapsByDragRemovesByTheCrossHidesRenamesAndSaves()
        {
            string tbl = SaveTbl("Sales");
            // The seeded mapping has five mapped fields and five hidden columns. The final XML is
            // compared against this starting point.
            AlrorixService.Storage.SaveXml("mapping", AlrorixService.Xml("<mapping><fieldsmapping>"
                + "<add ia='FirstName' alrorix='First Name'/><add ia='LastName' alrorix='Last Name'/><add ia='MobilePhone' alrorix='Mobile Phone'/>"
                + "<add ia='SMTP' alrorix='E-mail Address'/><add ia='Country' alrorix='Country'/></fieldsmapping><fieldsrename/>"
                + "<fieldsnonvisible><add ia='Groups'/><add ia='PIN'/><add ia='RadioPhone'/><add ia='ODN'/><add ia='X500Proxies'/></fieldsnonvisible></mapping>"));
            frmMain main = null;
            TelephoneBroadcastList edited = Edit(tbl, new FormScript()
                .On<fMDIForm>(Loaded, f =>
                {
                    // Fit gives the window its working-area size, so the header and tree node have
                    // screen positions for the xdotool drag.
                    main = Fit(f);
                    // Drag starts xdotool and returns at once, so the next step waits until the
                    // drop appears in mappedFields.
                    Drag(main, "BusinessPhone", "Business Phone");
                })
                .When("the drop", () => main.mappedFields.ContainsKey("Business Phone"), () =>
                {
                    Assert.Equal("BusinessPhone", main.mappedFields["Business Phone"]);
                    Assert.True(Contacts(main).DisplayLayout.Bands[0].Columns["BusinessPhone"].Hidden);
                    // Mapping a phone hides its source column and adds the phone's calling code
                    // column to the result preview.
                    Assert.Contains("Business Phone Country Calling Code", ((DataView)main.fResult.ugResult.DataSource).Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                    // Removing the e-mail mapping shows SMTP again in the contacts grid.
                    Cross(main, "E-mail Address");
                    Assert.False(main.mappedFields.ContainsKey("E-mail Address"));
                    Assert.False(Contacts(main).DisplayLayout.Bands[0].Columns["SMTP"].Hidden);
                    // First Name is mandatory, so the cross brings up the message answered below,
                    // and the mapping stays.
                    Cross(main, "First Name");
                })
                .Message("First Name is mandatory.", "OK")
                .On<fMDIForm>(Loaded, f =>
                {
                    Assert.True(main.mappedFields.ContainsKey("First Name"));
                    // The check box of a header hides its column.
                    UIElement box = Children(Header(main, "FileAs")).OfType<CheckBoxUIElement>().Single();
                    // Press and release at the center of the header's check box, sent through the
                    // grid's own mouse handlers; this hides FileAs.
                    FormScript.Mouse(Contacts(main), "OnMouseDown", MouseButtons.Left, Center(box.Rect));
                    FormScript.Mouse(Contacts(main), "OnMouseUp", MouseButtons.Left, Center(box.Rect));
                    Assert.True(Contacts(main).DisplayLayout.Bands[0].Columns["FileAs"].Hidden);
                    // The header's menu renames its column.
                    FormScript.Mouse(Contacts(main), "OnMouseDown", MouseButtons.Right, Center(Header(main, "SMTP").Rect));
                    // The right-button press on the SMTP header comes first, so the menu's Rename
                    // Column acts on that header and opens frmRename.
                    FormScript.Field<ContextMenuStrip>(main, "cmsHide").Items.Cast<ToolStripItem>().Single(i => i.Text == "Rename Column").PerformClick();
                })
                .On<frmRename>(f =>
                {
                    // The rename form starts from the column key.
                    Assert.Equal("SMTP", FormScript.Controls(f).OfType<TextBox>().Single().Text);
                    FormScript.Controls(f).OfType<TextBox>().Single().Text = "E-mail";
                    FormScript.Click(f, "OK");
                })
                .On<fMDIForm>(Loaded, f =>
                {
                    Assert.Equal("E-mail", Contacts(main).DisplayLayout.Bands[0].Columns["SMTP"].Header.Caption);
                    // Saving clears isChanged, so Close asks nothing.
                    Toolbar(f, main.mapping, "Save mapping");
                    Assert.False(main.isChanged);
                    f.Close();
                }));

            Assert.Equal(tbl, edited.id);
            Assert.Equal("Sales list", edited.name);
            // In the saved XML the SMTP mapping is gone, BusinessPhone follows the existing
            // mappings, the rename is added, and FileAs heads the nonvisible list.
            Assert.Equal("<?xml version=\"1.0\"?><mapping><fieldsmapping>"
                + "<add ia=\"FirstName\" alrorix=\"First Name\" /><add ia=\"LastName\" alrorix=\"Last Name\" /><add ia=\"MobilePhone\" alrorix=\"Mobile Phone\" />"
                + "<add ia=\"Country\" alrorix=\"Country\" /><add ia=\"BusinessPhone\" alrorix=\"Business Phone\" /></fieldsmapping>"
                + "<fieldsrename><add ia=\"SMTP\" name=\"E-mail\" /></fieldsrename><fieldsnonvisible><add ia=\"FileAs\" /><add ia=\"Groups\" /><add ia=\"PIN\" /><add ia=\"RadioPhone\" /><add ia=\"ODN\" /><add ia=\"X500Proxies\" /></fieldsnonvisible></mapping>",
                AlrorixService.Storage.LoadXml("mapping").OuterXml);
        }

        [Fact]
        public void U4_DeleteTblEmptiesItsKeyAndTakesItOffTheSchedule()
        {
            string tbl = SaveTbl("Support");
            // AddExport puts the TBL on the service's task list, which is checked before the
            // deletion.
            Service.AddExport(tbl);
            Assert.Contains(tbl, Tasks());

            // The script lists no message, so deleteTBL must finish without asking and return
            // true.
            Assert.True(new FormScript().Run(() => new TelephoneBroadcastListManager().deleteTBL(tbl)));

            // The TBL's stored XML is gone and no task names it.
            Assert.Null(AlrorixService.Storage.LoadXml(tbl));
            Assert.DoesNotContain(tbl, Tasks());
        }

        [Fact]
        public void U5_TheResultToolbarUploadsDeletesReschedulesAndShowsTheLog()
        {
            string tbl = SaveTbl("Sales");
            Service.AddExport(tbl);
            // Only tomorrow's box will be checked, so the next run must fall tomorrow at 07:00.
            DayOfWeek tomorrow = DateTime.Today.AddDays(1).DayOfWeek;
            frmMain main = null;
            string log = null;
            Edit(tbl, new FormScript()
                .On<fMDIForm>(Loaded, f =>
                {
                    main = f.fMain;
                    // Run Now uploads the Sales MCL's members that have ids, which is four of the
                    // five contacts.
                    Toolbar(f, main.fResult, "Run Now");
                })
                .Message("4 of 4 contact(s) was (were) successfully uploaded.\n4 of 4 group update(s) succeeded.", "OK")
                .On<fMDIForm>(Loaded, f =>
                {
                    // Ordinal ordering puts the two numeric ids ahead of the e-mail ids.
                    Assert.Equal(new[] { Fay, Dora, Anna, Bob }, Alrorix.Members.Keys.OrderBy(k => k, StringComparer.Ordinal));
                    Toolbar(f, main.fResult, "Delete All");
                })
                .Message("Do you want to delete all members of 'Sales list' from Alrorix?", "Yes")
                .When("the deletion", () => main.fResult.usbStatus.Text == "Deleting 4 of 4" && Alrorix.Members.Count == 0,
                    () => Toolbar((fMDIForm)main.MdiParent, main.fResult, "Scheduler"))
                .On<frmProperties>(f =>
                {
                    // The day boxes are labeled with the first three letters of each DayOfWeek
                    // name; every box but tomorrow's is cleared.
                    foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
                        FormScript.Find<CheckBox>(f, day.ToString().Substring(0, 3)).Checked = day == tomorrow;
                    // Only the time of day counts, so this sets 07:00.
                    FormScript.Controls(f).OfType<DateTimePicker>().Single().Value = DateTime.Today.AddHours(7);
                    FormScript.Click(f, "OK");
                })
                .On<fMDIForm>(Loaded, f => Toolbar(f, main.fResult, "View Log"))
                .When("the log window", () => FormScript.Top() != null && FormScript.Top().Text.StartsWith("Log - "), () =>
                {
                    // Reads the log window's only text box, then closes the window.
                    log = FormScript.Controls(FormScript.Top()).OfType<TextBox>().Single().Text;
                    FormScript.Top().Close();
                })
                .On<fMDIForm>(Loaded, f => f.Close()));

            Assert.Contains("Finish LoadEBData to Alrorix for file TBL='Sales list' MCL='Sales' Total records=4 Errors=0", log);
            XmlElement saved = (XmlElement)AlrorixService.Storage.LoadXml(tbl).ChildNodes[1];
            // days has one digit per weekday starting from Sunday. For example, if tomorrow is
            // Wednesday (3), the expected value is 0001000.
            Assert.Equal(new string('0', (int)tomorrow) + "1" + new string('0', 6 - (int)tomorrow), saved.GetAttribute("days"));
            Assert.Equal("07:00:00", saved.GetAttribute("time"));
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(7), AlrorixService.NextRun(tbl));
        }

        [Fact]
        public void U6_TheEbContactsViewPurgesTheMembersInNoTblsMcl()
        {
            string tbl = SaveTbl("Sales");
            // Loads the TBL's members to the server through the service first; the out counters
            // are not checked.
            Service.LoadEBData(tbl, out int ce, out int cok, out int ced, out int cokd, out string errors);
            // Adds a member that no list of a scheduled TBL holds.
            Upload("gone@example.test,Gone,Member");
            string export = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N") + ".csv");
            // A GET of the server URL yields the export file that the view loads below.
            using (System.Net.WebClient web = new System.Net.WebClient())
                web.DownloadFile(Url, export);
            try
            {
                Edit(tbl, new FormScript()
                    .On<fMDIForm>(Loaded, f => Toolbar(f, f.fMain.fResult, "View EB Contacts"))
                    .On<frmEB5>(f => FormScript.Click(f, "Load CSV file"))
                    .File(export)
                    .On<frmEB5>(f =>
                    {
                        // Only the extra member is marked obsolete.
                        Assert.Equal(new[] { "gone@example.test" }, Loaded(f).Values.Where(r => (bool)r["Obsolete"]).Select(r => r["External Id"]));
                        FormScript.Click(f, "Purge");
                    })
                    .Message("1 of 1 contact(s) was (were) successfully deleted.", "OK")
                    .On<fMDIForm>(Loaded, f => f.Close()));
            }
            finally
            {
                File.Delete(export);
            }

            // After the purge, the four Sales members with ids remain on the server.
            Assert.Equal(new[] { Fay, Dora, Anna, Bob }, Alrorix.Members.Keys.OrderBy(k => k, StringComparer.Ordinal));
        }

        [Fact]
        public void U7_BadGroupsAreFixedWithTheEditedFutureGroups()
        {
            string tbl = SaveTbl("Sales");
            Service.LoadEBData(tbl, out int ce, out int cok, out int ced, out int cokd, out string errors);
            // Alrorix has Bob in Support only, while he is in both lists.
            string export = Export(Anna + ",Anna,Berg,,,,,Sales,", Bob + ",Bob,Stone,,,,,Support,");
            try
            {
                // Loading an export in which Bob's server groups differ from his lists opens
                // frmBadGroups before the view.
                Edit(tbl, new FormScript()
                    .On<fMDIForm>(Loaded, f => Toolbar(f, f.fMain.fResult, "View EB Contacts"))
                    .On<frmEB5>(f => FormScript.Click(f, "Load CSV file"))
                    .File(export)
                    .On<frmBadGroups>(f =>
                    {
                        UIElement root = f.ugCSV.DisplayLayout.UIElement;
                        // Picks the one shown Future Groups cell by its column key.
                        CellUIElement future = Children(root).OfType<CellUIElement>()
                            .Single(c => ((UltraGridCell)c.GetContext(typeof(UltraGridCell))).Column.Key == "Future Groups");
                        UltraGridCell cell = (UltraGridCell)future.GetContext(typeof(UltraGridCell));
                        // Future groups start as all of Bob's lists.
                        Assert.Equal("Sales,Support", cell.Text);
                        // Pressing in the cell shows the checked list of the groups.
                        FormScript.Mouse(f.ugCSV, "OnMouseDown", MouseButtons.Left, Center(future.Rect));
                        CheckedListBox groups = FormScript.Controls(f).OfType<CheckedListBox>().Single();
                        Assert.True(groups.Visible);
                        Assert.Equal(new object[] { "Sales", "Support" }, groups.Items.Cast<object>());
                        // Unchecking Support rewrites the cell text at once.
                        groups.SetItemChecked(1, false);
                        Assert.Equal("Sales", cell.Text);
                        FormScript.Click(f, "Fix");
                    })
                    .Message("1 of 1 contact(s) was (were) successfully fixed.", "OK")
                    .On<frmEB5>(f => FormScript.Click(f, "Cancel"))
                    .On<fMDIForm>(Loaded, f => f.Close()));
            }
            finally
            {
                File.Delete(export);
            }

            // Fix set Bob's groups on the server to the edited future groups.
            Assert.Equal(new[] { "Sales" }, Alrorix.Members[Bob].Groups);
        }
    }
}
