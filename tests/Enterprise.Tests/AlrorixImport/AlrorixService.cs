using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Threading;
using System.Xml;
using AgentEmailStorage;
using Enterprise.Tests.Alrorix;
using Enterprise.Tests.Exchange;
using ExchangeStandIn;
using Microsoft.Win32;
using welvitec.Utils;
using Xunit;
using Remote = AlrorixImportRemoting.AlrorixImportRemoting;

namespace Enterprise.Tests.AlrorixImport
{
    /// <summary>
    /// The remoting tests and the service tests share port 3308 and "alrorixremoting", and run
    /// alone, since the service writes the process's one Logger file.
    /// </summary>
    [CollectionDefinition("remoting", DisableParallelization = true)]
    public class RemotingCollection
    {
    }

    /// <summary>
    /// The AlrorixImport service started once per test process, as mono-service starts it, over an
    /// agent folder (LastPath) with the shipped reference files, an Exchange mailbox made of files
    /// ("agent") and Storage keys for two TBLs: "sales" (MCL Sales) and "support" (MCL Support),
    /// both uploading to the Alrorix stand-in on port 18101.
    /// </summary>
    public static class AlrorixService
    {
        public const int Port = 18101;
        public static readonly string AgentFolder = Path.Combine(Path.GetTempPath(), "alrorix-" + Guid.NewGuid().ToString("N"));
        public static readonly string Url = "http://127.0.0.1:" + Port + "/WebServices3";
        private static readonly string[] RegistryValues = { "LastPath", "ExAlias", "ExServer" };

        private static Host _service;
        private static Remote _facade;

        private class Host : global::AlrorixImport.AlrorixImport
        {
            public void Start()
            {
                OnStart(new string[0]);
            }
        }

        /// <summary>
        /// Called by RemoteServer before it publishes its own facade, so that OnStart creates its
        /// facade before any client registration (afterwards "new" yields a proxy). The service's
        /// facade is then taken off the URI until a test connects to it.
        /// </summary>
        internal static void Start()
        {
            Directory.CreateDirectory(Path.Combine(AgentFolder, "Reference"));
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reference")))
                File.Copy(file, Path.Combine(AgentFolder, "Reference", Path.GetFileName(file)));
            ExchangeStore exchange = new ExchangeStore();
            ExchangeDir = exchange.Dir;
            // The test runner unloads the tests' AppDomain before the process exits.
            EventHandler cleanUp = (sender, e) =>
            {
                if (Directory.Exists(AgentFolder))
                {
                    exchange.Dispose();
                    Directory.Delete(AgentFolder, true);
                }
            };
            AppDomain.CurrentDomain.DomainUnload += cleanUp;
            AppDomain.CurrentDomain.ProcessExit += cleanUp;

            RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\welvitec\welvitecAgent");
            object[] previous = Array.ConvertAll(RegistryValues, name => key.GetValue(name));
            try
            {
                key.SetValue("LastPath", AgentFolder);
                key.SetValue("ExAlias", "agent");
                key.SetValue("ExServer", "localhost");
                Storage.SaveXml("mapping", Xml("<mapping><fieldsmapping>"
                    + "<add ia='FirstName' alrorix='First Name'/><add ia='LastName' alrorix='Last Name'/>"
                    + "<add ia='MobilePhone' alrorix='Mobile Phone'/><add ia='SMTP' alrorix='E-mail Address'/>"
                    + "<add ia='Country' alrorix='Country'/></fieldsmapping><fieldsrename/><fieldsnonvisible/></mapping>"));
                SaveTbl("sales", "Sales", "1111111", "08:30:00", "P");
                SaveTbl("support", "Support", "1111111", "08:30:00", "P");
                Storage.SaveXml("tasks", Xml("<tasks><task name='sales'/><task name='support'/></tasks>"));
                _service = new Host();
                _service.Start();
            }
            finally
            {
                for (int i = 0; i < RegistryValues.Length; i++)
                {
                    if (previous[i] == null)
                        key.DeleteValue(RegistryValues[i], false);
                    else
                        key.SetValue(RegistryValues[i], previous[i]);
                }
                key.Close();
                Store.Directory = null;
            }
            _facade = (Remote)Field(_service, "remoting");
            RemotingServices.Disconnect(_facade);
        }

        public static EmailStorage Storage
        {
            get { return EmailStorage.GetInstance(); }
        }

        /// <summary>The Exchange stand-in's directory that the service's mailbox lives in.</summary>
        public static string ExchangeDir { get; private set; }

        public static string Log
        {
            get
            {
                string day = DateTime.Today.DayOfWeek.ToString().Substring(0, 3);
                return File.ReadAllText(Path.Combine(AgentFolder, "Logs", day, "service_alrorix.log"));
            }
        }

        /// <summary>Puts the service's facade at the URI and returns a client proxy to it, as 017 connects.</summary>
        public static Remote Connect()
        {
            RemotingServices.Disconnect(RemoteServer.Instance);
            RemotingServices.Marshal(_facade, "alrorixremoting");
            return RemoteServer.Connect(RemoteClassUtil.SinkProviderType.Binary);
        }

        /// <summary>Gives the URI back to RemoteServer's facade.</summary>
        public static void Release()
        {
            RemotingServices.Disconnect(_facade);
            RemotingServices.Marshal(RemoteServer.Instance, "alrorixremoting");
        }

        /// <summary>Writes a TBL's Storage key as the wizard does (uploads go to the stand-in on Port).</summary>
        public static void SaveTbl(string key, string mcl, string days, string time, string password)
        {
            Storage.SaveXml(key, Xml(string.Format(
                "<tbl tbl_name='{0} list' original_name='{0}' original_name_id='0' original_id='{1}' login='L' password='{2}' orgName='O' url='{3}' days='{4}' time='{5}'/>",
                mcl, key, password, Url, days, time)));
        }

        public static XmlDocument Xml(string root)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<?xml version=\"1.0\"?>" + root);
            return doc;
        }

        /// <summary>When the service will next upload the task of a TBL key (MinValue: not scheduled).</summary>
        public static DateTime NextRun(string key)
        {
            foreach (object task in (IEnumerable)Field(_service, "tasks"))
            {
                if ((string)Field(task, "id") == key)
                    return (DateTime)Field(task, "next");
            }
            throw new ArgumentException("no task " + key);
        }

        /// <summary>The service's minute timer, shortened by S4 to reach a due task quickly.</summary>
        public static System.Timers.Timer Timer
        {
            get { return (System.Timers.Timer)Field(_service, "timer"); }
        }

        private static object Field(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                    return field.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().FullName, name);
        }

        public static void Wait(Func<bool> condition, string what)
        {
            for (int i = 0; i < 150 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition(), "timed out waiting for " + what);
        }
    }
}
