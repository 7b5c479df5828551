/*
 * Serves a private copy of the iMAME site in its own ASP.NET application domain and checks its
 * replies to query strings. Site copies the site folder and the test assembly into a fresh
 * temporary folder, points web.config's iACWFolder at a data folder beside it, and creates the
 * host. Tests then write PDL and icon files there, send requests through PageHost.Get, and read or
 * age the application's icon cache through the same host. xUnit builds one Site for the whole
 * class, so files and cached icons outlive each test, and each icon test uses names of its own.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Hosting;
using System.Xml.Linq;
using Xunit;

namespace Enterprise.Tests.IMame
{
    /// <summary>
    /// A copy of 008_iMAME/site (with its bin/) whose web.config points iACWFolder at a data folder
    /// of its own, served in-process by Mono's System.Web.
    /// </summary>
    public class Site : IDisposable
    {
        /// <summary>
        /// Temporary root holding both site/ and data/, and removed as a whole in Dispose.
        /// </summary>
        private readonly string work;
        public readonly string Data;
        public readonly PageHost Host;

        public Site()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder until the solution file is found. If none is
            // found, GetDirectoryName ends at null and Path.Combine throws.
            while (!File.Exists(Path.Combine(root, "Enterprise.sln")))
                root = Path.GetDirectoryName(root);
            // The "N" format gives 32 hex digits without hyphens, so every fixture gets a folder
            // of its own.
            work = Path.Combine(Path.GetTempPath(), "imame-" + Guid.NewGuid().ToString("N"));
            string site = Path.Combine(work, "site");
            Data = Path.Combine(work, "data");
            Directory.CreateDirectory(Path.Combine(Data, "pdl"));
            Directory.CreateDirectory(Path.Combine(Data, "icons"));
            string source = Path.Combine(root, "008_iMAME", "site");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // Strips the source prefix and its separator to keep the relative path, so
                // source/bin/a.dll becomes site/bin/a.dll.
                string target = Path.Combine(site, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            // The new domain loads PageHost from the site's bin/, which must already exist from
            // the copy above.
            File.Copy(Assembly.GetExecutingAssembly().Location, Path.Combine(site, "bin", "Enterprise.Tests.dll"));
            string config = Path.Combine(site, "web.config");
            XDocument web = XDocument.Load(config);
            // Single throws unless exactly one add element has the key iACWFolder, and that
            // element's value becomes the absolute data path.
            web.Descendants("add").Single(a => (string)a.Attribute("key") == "iACWFolder").SetAttributeValue("value", Data);
            web.Save(config);
            // Creates the domain rooted at the site folder under virtual path "/" and returns a
            // proxy to the PageHost made inside it.
            Host = (PageHost)ApplicationHost.CreateApplicationHost(typeof(PageHost), "/", site);
        }

        public string Pdl(string pin)
        {
            // The pin goes into both the attribute and the file name unescaped. The same text is
            // returned so a test can compare it with the reply.
            string text = "<?xml version=\"1.0\"?>\n<pdl pin=\"" + pin + "\"><list name=\"sales\" /></pdl>";
            File.WriteAllText(Path.Combine(Data, "pdl", pin + ".xml"), text);
            return text;
        }

        public byte[] Icon(string name)
        {
            // Writes the same bytes on each call to icons/<name>.png and returns them for
            // comparison with a reply's Body.
            byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC");
            File.WriteAllBytes(Path.Combine(Data, "icons", name + ".png"), png);
            return png;
        }

        /// <summary>
        /// File.Delete does not throw for a missing file. Removing an icon after it was served
        /// shows that later replies come from the cache.
        /// </summary>
        public void Remove(string icon) => File.Delete(Path.Combine(Data, "icons", icon + ".png"));

        public void Dispose()
        {
            // The site's domain goes first: deleting its files under a live domain makes ASP.NET
            // unload it on a thread of its own, and an abort there ends the test process.
            AppDomain.Unload(Host.Domain);
            Directory.Delete(work, true);
        }
    }

    public class IMameTests : IClassFixture<Site>
    {
        private readonly Site site;

        public IMameTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void W1_DiagnosticsRunsTheThreeSteps()
        {
            Reply reply = site.Host.Get("");
            Assert.Equal(200, reply.Status);
            Assert.Contains("Your logon identity: Anonymous<br>", reply.Text);
            Assert.Contains("1. Attempting to instantiate FileTransfer object...<br/>&nbsp;&nbsp;&nbsp;&nbsp;Successfully instantiated FileTransfer object", reply.Text);
            Assert.Contains("2. Checking GetIcon method...<br/>&nbsp;&nbsp;&nbsp;&nbsp;GetIcon succeeded", reply.Text);
            Assert.Contains("3. Checking GetPDL method...<br/>&nbsp;&nbsp;&nbsp;&nbsp;GetPDL succeeded", reply.Text);
        }

        [Fact]
        public void W2_TesthealthAnswersHello()
        {
            Assert.Equal("Hello", site.Host.Get("cmd=TestHealth").Text);
        }

        [Fact]
        public void W3_GetpdlSendsTheLowerCasedPinsDocumentAsXml()
        {
            // The file is written under the lower-case pin but requested as AB12, so the match
            // depends on the page lower-casing the pin.
            string pdl = site.Pdl("ab12");
            Reply reply = site.Host.Get("cmd=getpdl&pin=AB12");
            Assert.Equal("text/xml", reply.ContentType);
            Assert.Equal(pdl, reply.Text);
        }

        [Fact]
        public void W4_GeticonSendsThePngAndServesItAgainFromTheCache()
        {
            byte[] png = site.Icon("sales_small");
            // The mixed-case listname and icontype still find sales_small.png. After the file is
            // deleted, the lower-case request must be served from the cache.
            Reply reply = site.Host.Get("cmd=geticon&listname=Sales&icontype=SMALL");
            Assert.Equal("image/png", reply.ContentType);
            Assert.Equal(png, reply.Body);
            site.Remove("sales_small");
            Assert.Equal(png, site.Host.Get("cmd=geticon&listname=sales&icontype=small").Body);
        }

        [Fact]
        public void W5_UnknownCommandIsNamedHtmlEncoded()
        {
            // %26 decodes to &, which the reply shows as &amp;.
            Assert.Equal("'a&amp;b' is an unknown command", site.Host.Get("cmd=a%26b").Text);
        }

        [Fact]
        public void IconCacheWindowIsTenMinutesFromLastUse()
        {
            byte[] png = site.Icon("window_small");
            site.Host.Get("cmd=geticon&listname=window&icontype=small");
            site.Remove("window_small");
            site.Host.Age("window:small", 9);
            Assert.Equal(png, site.Host.Get("cmd=geticon&listname=window&icontype=small").Body);
            // Worked case: 9 minutes and then 9 more make 18 minutes since first use, yet the icon
            // is still served, because each served request resets its last use.
            site.Host.Age("window:small", 9);
            Assert.Equal(png, site.Host.Get("cmd=geticon&listname=window&icontype=small").Body);
            // 11 minutes passes the ten-minute window, and with the file gone the agent's error is
            // written.
            site.Host.Age("window:small", 11);
            Assert.Equal("Agent returned Error: no icon window:small<BR>", site.Host.Get("cmd=geticon&listname=window&icontype=small").Text);
        }

        [Fact]
        public void W6_SessionEndDropsStaleIconsAndApplicationEndDropsAll()
        {
            site.Icon("stale_small");
            site.Icon("fresh_small");
            site.Host.Get("cmd=geticon&listname=stale&icontype=small");
            site.Host.Get("cmd=geticon&listname=fresh&icontype=small");
            // Only stale passes ten minutes, so EndSession drops it and keeps fresh, and then
            // EndApplication clears the rest.
            site.Host.Age("stale:small", 11);
            site.Host.EndSession();
            Assert.False(site.Host.Cached("stale:small"));
            Assert.True(site.Host.Cached("fresh:small"));
            site.Host.EndApplication();
            Assert.False(site.Host.Cached("fresh:small"));
        }

        [Fact]
        public void ErrorStatusesAndMissingArgumentsAreWrittenInsteadOfData()
        {
            // Each failure is written as the reply text in place of PDL or icon data.
            Assert.Equal("Agent returned Error: no PDL for PIN 9999<BR>", site.Host.Get("cmd=getpdl&pin=9999").Text);
            Assert.Equal("Agent returned Error: no icon none:small<BR>", site.Host.Get("cmd=geticon&listname=none&icontype=small").Text);
            Assert.Equal("Missing PIN value<br>", site.Host.Get("cmd=getpdl").Text);
            Assert.Equal("Missing ListName value<br>", site.Host.Get("cmd=geticon").Text);
            // An empty listname gets its own message, separate from a missing one.
            Assert.Equal("No ListName supplied<br>", site.Host.Get("cmd=geticon&listname=").Text);
            Assert.Equal("Missing IconType<br>", site.Host.Get("cmd=geticon&listname=sales").Text);
        }

        [Fact]
        public void TestNamesReturnTheAgentStatusAndAreNotCached()
        {
            // No files were written for TEST or test. The listname test also needs no icontype,
            // and its key test:test is absent from the cache afterwards.
            Assert.Equal("OK", site.Host.Get("cmd=getpdl&pin=TEST").Text);
            Assert.Equal("OK", site.Host.Get("cmd=geticon&listname=test").Text);
            Assert.False(site.Host.Cached("test:test"));
        }
    }
}
