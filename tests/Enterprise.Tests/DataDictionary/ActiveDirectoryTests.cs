/*
 * Each fact calls Run, which fails early when no server is set and otherwise executes a static
 * method in the fixture's application domain through DoCallBack. The Host fixture is built once
 * per test class; on Dispose it unloads the domain before deleting the config file that domain was
 * created with.
 */
using System;
using System.IO;
using System.Linq;
using welvitec.ECOPlatform.Core.ActiveDirectory;
using welvitec.ECOPlatform.Core.ActiveDirectory.Notify;
using Xunit;

namespace Enterprise.Tests.DataDictionary
{
    /// <summary>
    /// J13: Active Directory reads of welvitec.ECOPlatform.Core against the AD stand-in (slapd with
    /// stubs/OpenLdap, started by .ci/run; WELVITEC_LDAP_SERVER names its host:port). The tests run
    /// in an application domain whose config file holds the host's app settings
    /// ActiveDirectory.Server/User/Password (Mono reads a process's config file only once).
    /// </summary>
    public class ActiveDirectoryTests : IClassFixture<ActiveDirectoryTests.Host>
    {
        private static readonly string[] Domains = { "example.test" };
        private readonly Host _host;

        public ActiveDirectoryTests(Host host)
        {
            _host = host;
        }

        public sealed class Host : IDisposable
        {
            private readonly string _config = Path.GetTempFileName();

            public Host()
            {
                string server = Environment.GetEnvironmentVariable("WELVITEC_LDAP_SERVER");
                File.WriteAllText(_config, "<configuration><appSettings>" +
                                           "<add key=\"ActiveDirectory.Server\" value=\"" + server + "\"/>" +
                                           "<add key=\"ActiveDirectory.User\" value=\"cn=admin,dc=example,dc=test\"/>" +
                                           "<add key=\"ActiveDirectory.Password\" value=\"secret\"/>" +
                                           "</appSettings></configuration>");
                // ApplicationBase is the current base directory, so the new domain loads the same
                // assemblies and only the config file differs.
                Domain = AppDomain.CreateDomain("ActiveDirectory", null,
                    new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = _config });
                Server = server;
            }

            public AppDomain Domain { get; private set; }

            public string Server { get; private set; }

            public void Dispose()
            {
                AppDomain.Unload(Domain);
                File.Delete(_config);
            }
        }

        private void Run(CrossAppDomainDelegate test)
        {
            // The Host is still built when the variable is missing, with an empty server value in
            // the config, so this check gives every fact a clear failure message.
            Assert.False(string.IsNullOrEmpty(_host.Server), "WELVITEC_LDAP_SERVER is not set: start the AD stand-in as README says");
            _host.Domain.DoCallBack(test);
        }

        [Fact]
        public void J13_FetchesUsersWithTheAskedAttributes()
        {
            Run(FetchesUsersWithTheAskedAttributes);
        }

        /// <summary>
        /// Static so the delegate carries no test instance into the other domain.
        /// </summary>
        private static void FetchesUsersWithTheAskedAttributes()
        {
            // The domain list holds a duplicate in another case and an empty entry; the fetcher is
            // expected to keep just the one domain in Domains.
            var fetcher = new ActiveDirectoryFetcher(ObjectClass.User, new[] { "example.test", "", "EXAMPLE.TEST" }, false);

            // Sorted by distinguished name so the assertions do not depend on the order in which
            // entries come back.
            ActiveDirectoryItem[] users = fetcher.FetchItems(new[] { "mail", "givenName", "proxyAddresses" }, null).OrderBy(u => u.DistinguishedName).ToArray();

            Assert.Equal(Domains, fetcher.Domains);
            Assert.Equal(new[] { "cn=Anna Berg,ou=People,dc=example,dc=test", "cn=Bob Stone,ou=People,dc=example,dc=test", "cn=Carl Diaz,ou=People,dc=example,dc=test" },
                         users.Select(u => u.DistinguishedName));
            // An attribute not asked for, sn, reads as null; a multi-valued attribute such as
            // proxyAddresses comes back as an object array in stored order.
            Assert.Equal(new object[] { "anna.berg@example.test", "Anna", null }, new[] { users[0]["mail"], users[0]["givenName"], users[0]["sn"] });
            Assert.Equal(new object[] { "SMTP:anna.berg@example.test", "smtp:anna@example.test", "X500:/o=Example/ou=Site/cn=Recipients/cn=aberg" },
                         (object[])users[0]["proxyAddresses"]);
            // distinguishedName is readable as an attribute although it was not in the requested
            // list.
            Assert.Equal(users[1].DistinguishedName, users[1]["distinguishedName"]);
        }

        [Fact]
        public void J13_FiltersByCustomFilterAndSystemObjects()
        {
            Run(FiltersByCustomFilterAndSystemObjects);
        }

        private static void FiltersByCustomFilterAndSystemObjects()
        {
            // CustomFilter narrows the search under the ou=People base to a single user.
            var fetcher = new ActiveDirectoryFetcher(ObjectClass.User, Domains, false) { CustomFilter = "mail=bob.stone@example.test" };
            Assert.Equal("Bob", fetcher.FetchItems(new[] { "givenName" }, "ou=People").Single()["givenName"]);

            // With IncludeSystemObjects the search returns four entries, one more than the three
            // ordinary users.
            fetcher = new ActiveDirectoryFetcher(ObjectClass.User, Domains, false) { IncludeSystemObjects = true };
            Assert.Equal(4, fetcher.FetchItems(new[] { "cn" }, string.Empty).Count());
        }

        [Fact]
        public void J13_LoadsTheUsersChangedSinceATime()
        {
            Run(LoadsTheUsersChangedSinceATime);
        }

        private static void LoadsTheUsersChangedSinceATime()
        {
            var notify = new ActiveDirectoryNotify(new[] { "mail" }, false);

            // LoadContacts returns entries changed after the given UTC time, each tagged Add or
            // Update; a later cutoff yields nothing.
            ChangedItem[] changed = notify.LoadContacts(new DateTime(2023, 1, 1, 0, 0, 0, DateTimeKind.Utc), Domains).OrderBy(c => c.Item.DistinguishedName).ToArray();

            Assert.Equal(new[] { "cn=Administrator:Update", "cn=Anna Berg:Add", "cn=Bob Stone:Update" },
                         changed.Select(c => c.Item.DistinguishedName.Split(',')[0] + ":" + c.ActionType));
            Assert.Equal("bob.stone@example.test", changed[2].Item["mail"]);
            Assert.Empty(notify.LoadContacts(new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc), Domains));
        }
    }
}
