/*
 * Drives the migration wizard form through the WizardHost fixture. Each public test passes a
 * static method to Run, which executes it in the host's own application domain, where the form and
 * its statics live. Inside, tests use Wizard to move between tabs, act on named controls and read
 * the dialogs and trace lines the form produced. Where a background worker's end can't be reached
 * without a server, its private completion handler is called by reflection with an exception in
 * its event arguments. A few tests call the SQL, migration and configuration helpers directly
 * instead of going through the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.ExchangeProvider.Content;
using welvitec.ECOPlatform.Service.Core.Configuration;
using welvitec.ECOPlatform.Service.Core.Runtime;
using welvitec.PublicFolderMigrationWizard;
using Xunit;

namespace Enterprise.Tests.Wizard
{
    /// <summary>
    /// The wizard's jobs as a user runs them, in its own application domain (WizardHost), without
    /// SQL Server: nothing listens at 127.0.0.1:1433, so each connection fails after about 15 s.
    /// </summary>
    public class WizardTests : IClassFixture<WizardHost>
    {
        /// <summary>
        /// Used as the server name so that every database step reaches its error path.
        /// </summary>
        private const string NoServer = "127.0.0.1";
        /// <summary>
        /// The fixture owns the application domain and is shared by every test in the class.
        /// </summary>
        private readonly WizardHost _host;

        public WizardTests(WizardHost host)
        {
            _host = host;
        }

        /// <summary>
        /// The delegates handed in are static methods, so no instance of this class has to cross
        /// into the host's domain.
        /// </summary>
        private void Run(CrossAppDomainDelegate test)
        {
            _host.Run(test);
        }

        [Fact]
        public void J1_StartShowsStep1AndClosingReleasesTheGlobalSession()
        {
            Run(StartShowsStep1AndClosingReleasesTheGlobalSession);
        }

        private static void StartShowsStep1AndClosingReleasesTheGlobalSession()
        {
            using (var wizard = new Wizard())
            {
                // Create is the action chosen at start, which gives the three-page list.
                Assert.Equal(new[] { "tabStep1", "tabStep2", "tabStep6" }, wizard.Pages);
                Assert.Equal("tabStep1", wizard.Page);
                Assert.True(wizard.Find<Button>("btnNext").Enabled);
                Assert.False(wizard.Find<Button>("btnBack").Enabled);
                // Opening the form logs into Exchange, and the trace line names the server and the
                // user.
                Assert.NotEmpty(wizard.Trace.Containing("Logged into [localhost] Exchange server for [agent] user"));
                wizard.ToStep2("radioB_Create");
                Assert.True(wizard.Find<Button>("btnBack").Enabled);

                // Closing the form releases the global RDO session, as the trace then shows.
                wizard.Form.Close();

                Assert.NotEmpty(wizard.Trace.Containing("Global RDO Session was released successfully"));
            }
        }

        [Fact]
        public void J1_Step1ToStep2PinsTheDatabaseChoiceOfEachAction()
        {
            Run(Step1ToStep2PinsTheDatabaseChoiceOfEachAction);
        }

        private static void Step1ToStep2PinsTheDatabaseChoiceOfEachAction()
        {
            using (var wizard = new Wizard())
            {
                wizard.ToStep2("radioB_Create");
                Assert.Equal("tabStep2", wizard.Page);
                Assert.Equal(new[] { "tabStep1", "tabStep2", "tabStep6" }, wizard.Pages);
                // Create pins the database choice to New and disables Existing; Update does the
                // opposite below.
                Assert.True(wizard.Find<RadioButton>("radioNew").Checked);
                Assert.False(wizard.Find<RadioButton>("radioExisting").Enabled);
                Assert.True(wizard.Find<Button>("btnNext").Enabled);
                Assert.Equal("Cancel", wizard.Find<Button>("btnCancel").Text);

                wizard.Click("btnBack");
                Assert.Equal("tabStep1", wizard.Page);
                wizard.ToStep2("radioB_Update");
                Assert.True(wizard.Find<RadioButton>("radioExisting").Checked);
                Assert.False(wizard.Find<RadioButton>("radioNew").Enabled);

                wizard.Click("btnBack");
                wizard.ToStep2("radioB_Migration");
                Assert.Equal("tabStep2", wizard.Page);
                // Migration swaps the page list: steps 3 to 5 take the place of step 6.
                Assert.Equal(new[] { "tabStep1", "tabStep2", "tabStep3", "tabStep4", "tabStep5" }, wizard.Pages);
                Assert.True(wizard.Find<RadioButton>("radioExisting").Checked);
            }
        }

        [Fact]
        public void J6_ShowsTheConnectionStringOfStep2()
        {
            Run(ShowsTheConnectionStringOfStep2);
        }

        private static void ShowsTheConnectionStringOfStep2()
        {
            using (var wizard = new Wizard())
            {
                wizard.ToStep2("radioB_Create");
                wizard.SqlServer("srv");
                wizard.Check("cbConnectWithTcp");
                // With TCP checked, port 1500 shows up as "tcp:srv,1500" in the Data Source.
                wizard.Type("txtTcpPort", "1500");
                wizard.Type("txtDbName", "Db1");

                wizard.Click("btnShowConnectionString");

                // Exactly one dialog is shown, and it holds the string built from the step 2
                // fields.
                Assert.Equal(new[] { "Connection string: Data Source=tcp:srv,1500;Initial Catalog=Db1; User ID=sa;Password=p; " }, wizard.Dialogs);
            }
        }

        [Fact]
        public void J2_CreateAsksForANameThenEndsAtTheDatabaseError()
        {
            Run(CreateAsksForANameThenEndsAtTheDatabaseError);
        }

        private static void CreateAsksForANameThenEndsAtTheDatabaseError()
        {
            using (var wizard = new Wizard())
            {
                wizard.ToStep2("radioB_Create");
                wizard.SqlServer(NoServer);

                // Next without a database name stays on step 2 and warns once.
                wizard.Click("btnNext");
                Assert.Equal("tabStep2", wizard.Page);
                Assert.Single(wizard.Trace.Containing("Warning: Database name should be specified."));

                wizard.Type("txtDbName", "Db1");
                wizard.Click("btnNext");
                Assert.Equal("tabStep6", wizard.Page);
                TextBox result = wizard.Find<TextBox>("textBoxCreateUpdate");
                // Creation runs on a background worker; Pump waits, with 60 as its limit, until
                // the result box is filled.
                wizard.Pump(() => result.Text != "", 60, "result");

                Assert.StartsWith("Failed to create new database. Reason:", result.Text);
                Assert.Contains("SqlException", result.Text);
                // The two dialogs are the missing-name warning and the create error.
                Assert.Equal(2, wizard.Dialogs.Length);
                Assert.Equal("Warning", wizard.Dialogs[0]);
                Assert.StartsWith("Error: Failed to create new database. Reason:", wizard.Dialogs[1]);
                // Once the create has ended, the Cancel button reads Finish.
                Assert.Equal("Finish", wizard.Find<Button>("btnCancel").Text);
            }
        }

        [Fact]
        public void J2_ACreateWorkerThatThrowsIsReportedAsFailed()
        {
            Run(ACreateWorkerThatThrowsIsReportedAsFailed);
        }

        private static void ACreateWorkerThatThrowsIsReportedAsFailed()
        {
            using (var wizard = new Wizard())
            {
                wizard.ToStep2("radioB_Create");
                // A null result, an error and false for cancelled are what BackgroundWorker passes
                // when its work threw.
                typeof(WizardForm).GetMethod("step6BGW_RunWorkerCompleted", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(wizard.Form, new object[] { null, new RunWorkerCompletedEventArgs(null, new InvalidOperationException("server gone"), false) });

                string result = wizard.Find<TextBox>("textBoxCreateUpdate").Text;
                // The result must not report success and must carry the exception's message.
                Assert.DoesNotContain("successful", result);
                Assert.Contains("server gone", result);
            }
        }

        [Fact]
        public void J3_UpdateWithoutAChosenDatabaseAsksForOne()
        {
            Run(UpdateWithoutAChosenDatabaseAsksForOne);
        }

        private static void UpdateWithoutAChosenDatabaseAsksForOne()
        {
            using (var wizard = new Wizard())
            {
                wizard.ToStep2("radioB_Update");
                wizard.SqlServer(NoServer);

                wizard.Click("btnNext");
                TextBox result = wizard.Find<TextBox>("textBoxCreateUpdate");
                wizard.Pump(() => result.Text != "", 30, "result");

                Assert.Equal("tabStep6", wizard.Page);
                // With no database chosen, Update moves to step 6 and puts the prompt in the
                // result box.
                Assert.Equal("Please select database on specified server.", result.Text);
                Assert.Single(wizard.Trace.Containing("Warning: Please select database on specified server."));
            }
        }

        [Fact]
        public void J5_RefreshingTheServersReportsTheErrorAndLeavesAnEmptyList()
        {
            Run(RefreshingTheServersReportsTheErrorAndLeavesAnEmptyList);
        }

        private static void RefreshingTheServersReportsTheErrorAndLeavesAnEmptyList()
        {
            using (var wizard = new Wizard())
            {
                wizard.ToStep2("radioB_Migration");

                // Listing the servers fails in this environment, which gives an error dialog.
                wizard.Click("btnRefreshServers");

                Assert.StartsWith("Error: Can't get available SQL servers. Reason:", wizard.Dialogs.Single());
                // The list box is bound to an empty List<string>, not to null, so both the cast
                // and Empty hold.
                Assert.Empty((List<string>)wizard.Find<ComboBox>("cbAvailableServers").DataSource);
            }
        }

        [Fact]
        public void J4_MigrationReachesStep3AndStopsThereWithoutTheDataDictionary()
        {
            Run(MigrationReachesStep3AndStopsThereWithoutTheDataDictionary);
        }

        private static void MigrationReachesStep3AndStopsThereWithoutTheDataDictionary()
        {
            using (var wizard = new Wizard())
            {
                Assert.Equal(new[] { "Default", "Agent" }, ExchangeLogic.GetUserProfiles());

                wizard.ToStep2("radioB_Migration");
                wizard.SqlServer(NoServer);
                wizard.Click("btnNext");

                Assert.Equal("tabStep3", wizard.Page);
                // Listing the profiles fails with a warning, yet the user and server boxes still
                // get the configured values.
                Assert.StartsWith("Warning: Could not retrieve list of profiles. Reason:", wizard.Dialogs.Single());
                Assert.Equal("agent", wizard.Find<TextBox>("txtUserName").Text);
                Assert.Equal("localhost", wizard.Find<TextBox>("txtServerName").Text);

                wizard.Click("btnNext");

                Assert.Equal("tabStep3", wizard.Page);
                // Listing the public folders fails, so Next stays on step 3 and the last dialog is
                // that error.
                Assert.StartsWith("Error: Can't get available public folders from exchange server. Reason:", wizard.Dialogs.Last());
            }
        }

        [Fact]
        public void J4_AMigrationWorkerThatThrowsIsReportedAsFailed()
        {
            Run(AMigrationWorkerThatThrowsIsReportedAsFailed);
        }

        /// <summary>
        /// Step 5 can't be reached without the data dictionary, so the migration worker's
        /// completion is raised as the BackgroundWorker raises it after an exception.
        /// </summary>
        private static void AMigrationWorkerThatThrowsIsReportedAsFailed()
        {
            using (var wizard = new Wizard())
            {
                const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
                FieldInfo isMigrating = typeof(WizardForm).GetField("isMigrating", Private);
                // isMigrating is set so the handler takes its migrating path; the handler clears
                // it again.
                isMigrating.SetValue(wizard.Form, true);

                typeof(WizardForm).GetMethod("bw_RunWorkerCompleted", Private)
                    .Invoke(wizard.Form, new object[] { null, new RunWorkerCompletedEventArgs(null, new InvalidOperationException("folder gone"), false) });
                // The dialog appears later, so Pump waits up to 10 for it.
                wizard.Pump(() => wizard.Dialogs.Length > 0, 10, "dialog");

                Assert.Equal("Migration failed.", ((Label)typeof(WizardForm).GetField("lblResult", Private).GetValue(wizard.Form)).Text);
                Assert.False((bool)isMigrating.GetValue(wizard.Form));
                Assert.StartsWith("Error: Public folder migration failed. Reason:", wizard.Dialogs.Single());
                Assert.Contains("folder gone", wizard.Dialogs.Single());
            }
        }

        [Fact]
        public void J4_LegacyDNsResolveToTheMailOfTheirDirectoryUser()
        {
            Assert.False(string.IsNullOrEmpty(Environment.GetEnvironmentVariable("WELVITEC_LDAP_SERVER")), "WELVITEC_LDAP_SERVER is not set: start the AD stand-in as README says");
            Run(LegacyDNsResolveToTheMailOfTheirDirectoryUser);
        }

        private static void LegacyDNsResolveToTheMailOfTheirDirectoryUser()
        {
            const string Anna = "/O=EXAMPLE/OU=Site/cn=Recipients/cn=ABERG";

            // The second DN matches no directory user and is left out of the result.
            IDictionary<string, string> emails = new ActiveDirectoryEmailResolver(new[] { "example.test" })
                .GetInternalEmailslegacyExchangeDN(new List<string> { Anna, "/o=Example/ou=Site/cn=Recipients/cn=nobody" });

            Assert.Equal(new[] { new KeyValuePair<string, string>(Anna, "anna.berg@example.test") }, emails);
            // no search at all for an empty list: this domain does not exist
            Assert.Empty(new ActiveDirectoryEmailResolver(new[] { "nowhere.invalid" }).GetInternalEmailslegacyExchangeDN(new List<string>()));
        }

        [Fact]
        public void ConnectionStringsFollowTheAuthenticationAndTcpSettings()
        {
            Run(CheckConnectionStringsFollowTheAuthenticationAndTcpSettings);
        }

        private static void CheckConnectionStringsFollowTheAuthenticationAndTcpSettings()
        {
            // With integrated security, the user, password and port are left out, and TCP off
            // means no "tcp:" prefix.
            Assert.Equal(@"Data Source=srv\inst;Initial Catalog=Db; Integrated Security=True; ",
                         SqlServerLogic.ConstructConnectionString(@"srv\inst", "Db", true, false, "1500", "sa", "p"));
            // TCP on with an empty port gives "tcp:srv" with no comma, and a password containing
            // ";" is quoted.
            Assert.Equal("Data Source=tcp:srv;Initial Catalog=Db; User ID=sa;Password=\"p;w\"; ",
                         SqlServerLogic.ConstructConnectionString("srv", "Db", false, true, "", "sa", "p;w"));
        }

        [Fact]
        public void MigrationFailuresAreReportedInTheResult()
        {
            Run(CheckMigrationFailuresAreReportedInTheResult);
        }

        private static void CheckMigrationFailuresAreReportedInTheResult()
        {
            var folder = new ExchangeFolder(null, "Contacts", "00AA", "Contact", false, 0);
            var dnMap = new Dictionary<string, string> { { "/o=Example/cn=aberg", "anna.berg@example.test" } };

            // EF4 can't load the model under Mono, and no server answers anyway
            MigrationResult result = SqlServerLogic.Migrate(NoServer, "Db1", folder, new ExchangeContactItem[0], new List<string>(), null, dnMap);

            // Result holds the error text of the failed migration.
            Assert.False(string.IsNullOrEmpty(result.Result));
            // The DN map is still reported, each entry written as three spaces, then "[dn] =
            // [email]".
            Assert.Equal(new[] { "   [/o=Example/cn=aberg] = [anna.berg@example.test]" }, result.CorrectDNEmails);
            // Nothing was added.
            Assert.Equal(0, result.AddedCount);

            // the controller's own failure, before Migrate: no Exchange connection
            result = new MigrationController(null, folder, NoServer, "Db1", new[] { "example.test" }).StartMigration();

            // The missing Exchange connection surfaces as a NullReferenceException in the result
            // text.
            Assert.Contains("NullReferenceException", result.Result);
            // Every list stays empty because the failure came before Migrate.
            Assert.Empty(result.CorrectDNEmails.Concat(result.NotAddedUsers).Concat(result.IncorrectEmails).Concat(result.ContactWithExistingEmails));
        }

        [Fact]
        public void GlobalInitTakesTheSettingsOfTheConfigFile()
        {
            Run(CheckGlobalInitTakesTheSettingsOfTheConfigFile);
        }

        private static void CheckGlobalInitTakesTheSettingsOfTheConfigFile()
        {
            // Both objects are built in the host's domain, and their values are compared against
            // the settings of its config file.
            var exchange = new ExchangeProviderExternalData();
            var dictionary = new DataDictionaryExternalData();

            Assert.Equal(new[] { "example.test", "other.test" }, Config.Global.TrustedDomains);
            Assert.Equal(new object[] { ExchangeProviderType.RDO, ExchangeStoreType.MailboxStore, "agent", "localhost", "127.0.0.1:18121:18122:18123:18120" },
                         new object[] { exchange.DefaultProviderType, exchange.DefaultStoreType, exchange.RDOExchangeAlias, exchange.RDOExchangeServerName, exchange.FENRELIAConnectionParams.Single().ToString() });
            // The dictionary connection string is an Entity Framework string that begins with its
            // model metadata.
            Assert.StartsWith("metadata=res://welvitec.ECOPlatform.DataDictionary/DataModel.csdl|", dictionary.DatabaseConnectionString);
            // The trusted Active Directory domains are the same as the global trusted domains.
            Assert.Equal(Config.Global.TrustedDomains, dictionary.TrustedActiveDirectoryDomains);
            Assert.True(dictionary.ReferenceXmlFileReloadWaitInterval > 0);
        }
    }
}
