/*
 * Checks the mapping tool's rules by opening the editor of a freshly saved Sales TBL through the
 * fixture's Edit. A FormScript step runs once Loaded reports the contacts shown, reads the
 * editor's state into locals and closes the editor. Assertions run after Edit returns, because the
 * forms exist only while the script runs. The stored mapping in AlrorixService.Storage is shared
 * by every test: it is both the editor's input and where Save mapping writes back. The fixture's
 * Dispose restores the mapping and the agent folder path after each test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Enterprise.Tests.AlrorixImport;
using Infragistics.Win.UltraWinGrid;
using welvitec;
using Xunit;
using frmMain = global::Alrorix.frmMain;

namespace Enterprise.Tests.MappingTool
{
    /// <summary>
    /// The rules the mapping tool's jobs rest on: the saved mapping, the default mappings, the
    /// result preview's phone columns and the EB contacts' obsolete members. The mapping in the
    /// mailbox maps FirstName, LastName, MobilePhone, SMTP and Country (see AlrorixService).
    /// </summary>
    public class MappingRuleTests : MappingToolFixture
    {
        /// <summary>
        /// Band 0 of the contacts grid holds the MCL's columns; a column that is Hidden is one the
        /// user no longer sees. A column can be hidden because it is mapped or because the mapping
        /// lists it as nonvisible.
        /// </summary>
        private static bool Hidden(frmMain main, string column)
        {
            return Contacts(main).DisplayLayout.Bands[0].Columns[column].Hidden;
        }

        /// <summary>Mappings of columns the MCL lacks are dropped; mapped columns are not listed as hidden.</summary>
        [Fact]
        public void TheSavedMappingLoadsAndSavesBack()
        {
            // Seeds a mapping with a Fax entry pointing at Mobile Phone, an SMTP rename, and a
            // hidden list that names the mapped FirstName. The assertions show the Fax entry
            // dropped and FirstName left off the hidden list on save.
            AlrorixService.Storage.SaveXml("mapping", AlrorixService.Xml("<mapping><fieldsmapping>"
                + "<add ia=\"FirstName\" alrorix=\"First Name\" /><add ia=\"LastName\" alrorix=\"Last Name\" /><add ia=\"BusinessPhone\" alrorix=\"Business Phone\" />"
                + "<add ia=\"Fax\" alrorix=\"Mobile Phone\" /></fieldsmapping><fieldsrename><add ia=\"SMTP\" name=\"E-mail\" /></fieldsrename>"
                + "<fieldsnonvisible><add ia=\"Country\" /><add ia=\"FirstName\" /></fieldsnonvisible></mapping>"));
            // These are filled inside the callback, because the frmMain instance is only reachable
            // while the script holds the editor open.
            Dictionary<string, string> mapped = null;
            bool[] hidden = null;
            string caption = null;
            Edit(SaveTbl("Sales"), new FormScript().On<fMDIForm>(Loaded, f =>
            {
                frmMain main = f.fMain;
                // A copy, so that the save and close later in the same callback cannot change what
                // is asserted.
                mapped = new Dictionary<string, string>(main.mappedFields);
                // The results line up by position with the expected array. Country is hidden by
                // the mapping, and SMTP is only renamed. BusinessPhone and FirstName are hidden
                // because they are mapped. MobilePhone stays shown because its Fax mapping was
                // dropped, and PIN is listed nowhere.
                hidden = new[] { "Country", "SMTP", "BusinessPhone", "FirstName", "MobilePhone", "PIN" }.Select(c => Hidden(main, c)).ToArray();
                caption = Contacts(main).DisplayLayout.Bands[0].Columns["SMTP"].Header.Caption;
                // Saving before Close means no save question follows, which matches the script
                // listing no message.
                Toolbar(f, main.mapping, "Save mapping");
                f.Close();
            }));

            // Only the three mappings whose MCL column exists survive. Keys are Alrorix field
            // names and values are MCL column names.
            Assert.Equal(new Dictionary<string, string> { { "First Name", "FirstName" }, { "Last Name", "LastName" }, { "Business Phone", "BusinessPhone" } }, mapped);
            Assert.Equal(new[] { true, false, true, true, false, false }, hidden);
            Assert.Equal("E-mail", caption);
            // The written mapping keeps the surviving mappings and the rename. Its nonvisible list
            // keeps Country but drops FirstName, because a mapped column is hidden by its mapping,
            // not by that list.
            Assert.Equal("<?xml version=\"1.0\"?><mapping><fieldsmapping>"
                + "<add ia=\"FirstName\" alrorix=\"First Name\" /><add ia=\"LastName\" alrorix=\"Last Name\" /><add ia=\"BusinessPhone\" alrorix=\"Business Phone\" />"
                + "</fieldsmapping><fieldsrename><add ia=\"SMTP\" name=\"E-mail\" /></fieldsrename><fieldsnonvisible><add ia=\"Country\" /></fieldsnonvisible></mapping>",
                AlrorixService.Storage.LoadXml("mapping").OuterXml);
        }

        /// <summary>Clear keeps the names; Restore defaults maps the names, the mobile phone and the e-mail address. Closing asks to save.</summary>
        [Fact]
        public void ClearAndRestoreDefaultsSetTheDefaultMappings()
        {
            string[] cleared = null, restored = null;
            bool[] clearedHidden = null, restoredHidden = null;
            // The position of each name here matches the expected bool arrays below.
            string[] columns = { "MobilePhone", "SMTP", "Country", "FirstName" };
            Edit(SaveTbl("Sales"), new FormScript()
                .On<fMDIForm>(Loaded, f =>
                {
                    frmMain main = f.fMain;
                    // Toolbar activates the main window first, so the editor's toolbar acts for
                    // it.
                    Toolbar(f, main, "Clear mappings");
                    cleared = main.mappedFields.Keys.ToArray();
                    clearedHidden = columns.Select(c => Hidden(main, c)).ToArray();
                    // Restore defaults adds Mobile Phone and E-mail Address, so MobilePhone and
                    // SMTP become hidden, while Country is left shown and unmapped.
                    Toolbar(f, main, "Restore defaults");
                    restored = main.mappedFields.Keys.ToArray();
                    restoredHidden = columns.Select(c => Hidden(main, c)).ToArray();
                    f.Close();
                })
                .Message("You have changes. Do you want to save them?", "No"));

            // The keys are sorted because the dictionary's order is not part of the rule. Clearing
            // keeps only the two name mappings.
            Assert.Equal(new[] { "First Name", "Last Name" }, cleared.OrderBy(k => k));
            Assert.Equal(new[] { false, false, false, true }, clearedHidden);
            Assert.Equal(new[] { "E-mail Address", "First Name", "Last Name", "Mobile Phone" }, restored.OrderBy(k => k));
            Assert.Equal(new[] { true, true, false, true }, restoredHidden);
            // Answering No to the save question leaves the stored mapping as it was loaded, so it
            // still holds the Country entry that Restore defaults removed in the editor.
            Assert.Contains("<add ia=\"Country\" alrorix=\"Country\" />", AlrorixService.Storage.LoadXml("mapping").OuterXml);
        }

        /// <summary>A phone is split by the contact's country into calling code, extension and number; an unknown country is a warning.</summary>
        [Fact]
        public void TheResultPreviewSplitsPhonesByCountry()
        {
            DataTable result = null;
            string status = null;
            Edit(SaveTbl("Sales"), new FormScript().On<fMDIForm>(Loaded, f =>
            {
                // The result grid is bound to a DataView; its Table gives every built column and
                // row.
                result = ((DataView)f.fMain.fResult.ugResult.DataSource).Table;
                status = f.fMain.fResult.usbStatus.Text;
                f.Close();
            }));

            // Each mapped phone becomes three columns: calling code, extension and number. They
            // sit in mapping order among the other mapped fields, behind a leading warning column.
            Assert.Equal(new[] { "warning", "First Name", "Last Name", "Mobile Phone Country Calling Code", "Mobile Phone Ext", "Mobile Phone", "E-mail Address", "Country" },
                result.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // Returns calling code, extension, number and warning for a row. ToString turns DBNull
            // cells into empty strings, so missing parts compare as "".
            Func<int, string[]> phone = row => new[] { "Mobile Phone Country Calling Code", "Mobile Phone Ext", "Mobile Phone", "warning" }.Select(c => result.Rows[row][c].ToString()).ToArray();
            Assert.Equal(new[] { "44", "", "2079460000", "" }, phone(0));
            // Here the extension is split off from the number.
            Assert.Equal(new[] { "1", "12", "5550100199", "" }, phone(1));
            // A country the tool cannot look up still yields a calling code and the digits. The
            // warning column names the unknown country.
            Assert.Equal(new[] { "1", "", "5550100123", "Not found Country: 'US'! " }, phone(2));
            Assert.Equal(new[] { "", "", "", "" }, phone(3));
            // The status counts the eight result columns and five rows, one per contact of the
            // Sales MCL.
            Assert.Equal("Columns: 8 Rows: 5", status);
        }

        /// <summary>A contact in a list that ListMCL lacks is reported; the grid still lists it with its other lists.</summary>
        [Fact]
        public void AListMissingFromListMclIsReportedAndSkipped()
        {
            // A private copy of the reference files in a unique temporary folder, so the edited
            // SourceMCL.xml never touches the shared agent folder.
            string agent = Path.Combine(Path.GetTempPath(), "agent-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(agent, "Reference"));
            foreach (string file in Directory.GetFiles(Reference))
                File.Copy(file, Path.Combine(agent, "Reference", Path.GetFileName(file)));
            string source = Path.Combine(agent, "Reference", "SourceMCL.xml");
            // Puts the contact in lists 99, 3 and 7. The replace must match the file text exactly,
            // or the file is unchanged and the expected message never appears.
            File.WriteAllText(source, File.ReadAllText(source).Replace("MCLID='{3}' FileAs='Berg, Anna'", "MCLID='{99}{3}{7}' FileAs='Berg, Anna'"));
            object groups = null;
            try
            {
                // Points the tool at the copy; the fixture's Dispose puts the previous LastPath
                // back.
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\welvitec\welvitecAgent"))
                    key.SetValue("LastPath", agent);
                // List 99 is unknown to ListMCL, so the tool reports it once, and the script
                // dismisses it with OK.
                Edit(SaveTbl("Sales"), new FormScript()
                    .Message("drs.Length != 1: 0 MCLID='99'", "OK")
                    .On<fMDIForm>(Loaded, f =>
                    {
                        // The first row of SourceMCL2 is the edited contact. Its Groups show which
                        // of its lists were kept.
                        groups = f.fMain.ds.Tables["SourceMCL2"].Rows[0]["Groups"];
                        f.Close();
                    }));
            }
            finally
            {
                // Removes the copy even if the edit throws; the row's groups were already
                // captured.
                Directory.Delete(agent, true);
            }

            // The unknown list is left out, and the two known lists still appear, each prefixed
            // MCL:.
            Assert.Equal("MCL:Sales,MCL:Support", groups);
        }

        /// <summary>
        /// Members in no scheduled TBL's MCL are obsolete and checked for purging; rows of one member
        /// are joined with their groups; rows without an id or of the "English (US)" group are dropped.
        /// </summary>
        [Fact]
        public void TheEbExportMarksMembersInNoTblsMclObsolete()
        {
            // Each row has to line up with the header Export writes from the fields file, with
            // Member Of Group just before the empty END cell. The rows cover a member in two
            // lists, one in none, an English (US) row and a row without an id.
            string export = Export(
                Anna + ",Anna,Berg,,,,,Sales,",
                Bob + ",Bob,Stone,,,,,Sales,",
                "gone@example.test,Gone,Member,,,,,,",
                Bob + ",Bob,Stone,,,,,Support,",
                "carla.diaz@example.test,Carla,Diaz,,,,,Support,",
                "english@example.test,Eng,Lish,,,,,English (US),",
                ",No,Id,,,,,Sales,");
            Dictionary<string, DataRow> rows = null;
            int obsoleteShown = 0;
            try
            {
                // The steps run in order: open the EB contacts view from the result window, press
                // Load CSV file, answer the file dialog with the export, then read the view.
                Edit(SaveTbl("Sales"), new FormScript()
                    .On<fMDIForm>(Loaded, f => Toolbar(f, f.fMain.fResult, "View EB Contacts"))
                    .On<frmEB5>(f => FormScript.Click(f, "Load CSV file"))
                    .File(export)
                    .On<frmEB5>(f =>
                    {
                        // Read before the combo box filters the view. Loaded keys rows by External
                        // Id with ToDictionary, which throws on a duplicate key, so the second Bob
                        // row must already be joined into the first.
                        rows = Loaded(f);
                        // Choosing the second entry of the view's only combo box narrows the
                        // grid's DataView, and Count then counts just the rows shown.
                        FormScript.Controls(f).OfType<ComboBox>().Single().SelectedIndex = 1;
                        obsoleteShown = ((DataView)f.ugCSV.DataSource).Count;
                        // Cancel returns to the editor, which the final Loaded step closes.
                        FormScript.Click(f, "Cancel");
                    })
                    .On<fMDIForm>(Loaded, f => f.Close()));
            }
            finally
            {
                File.Delete(export);
            }

            // Four rows remain, in first-seen order: the two Bob rows are joined, and the empty-id
            // and English (US) rows are dropped.
            Assert.Equal(new[] { Anna, Bob, "gone@example.test", "carla.diaz@example.test" }, rows.Keys);
            // Only the member in no list of a scheduled TBL is obsolete, and Obsolete0 and
            // Obsolete agree for every row.
            Assert.Equal(new[] { false, false, true, false }, rows.Values.Select(r => (bool)r["Obsolete0"]));
            Assert.Equal(new[] { false, false, true, false }, rows.Values.Select(r => (bool)r["Obsolete"]));
            // The joined row lists Bob's groups in the order his rows came.
            Assert.Equal("Sales,Support", rows[Bob]["Member Of Group"]);
            Assert.Equal("Sales,Support", rows[Bob]["IA Groups"]);
            Assert.All(rows.Values, r => Assert.False((bool)r["Bad Groups"]));
            // With the obsolete filter chosen, the view shows just that one member.
            Assert.Equal(1, obsoleteShown);
        }
    }
}
