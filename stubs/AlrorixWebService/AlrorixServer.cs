// Host stand-in of the Alrorix upload web service (see README, "Replacements and stand-ins"):
// takes clientFileUpload CSV files over SOAP 1.1 on loopback, answers one member bean per row and
// keeps the members in memory, so later delete, purge and fix rows act on earlier uploads.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace AlrorixWebService
{
    /// <summary>One kept member: its fields by column name, and its groups.</summary>
    public class Member
    {
        public Member(IDictionary<string, string> fields, IList<string> groups)
        {
            Fields = new ReadOnlyDictionary<string, string>(new Dictionary<string, string>(fields));
            Groups = new ReadOnlyCollection<string>(groups.ToList());
        }

        public IReadOnlyDictionary<string, string> Fields { get; private set; }
        public IReadOnlyList<string> Groups { get; private set; }

        public string Field(string name)
        {
            string value;
            return Fields.TryGetValue(name, out value) ? value : "";
        }
    }

    public class AlrorixServer
    {
        private const string Ns = "urn:alrorix:webservices3";
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string GroupColumn = "Member of Group ";

        private readonly Dictionary<string, Member> _members = new Dictionary<string, Member>();
        private HttpListener _listener;
        private Thread _thread;

        public int Port = 18100;
        /// <summary>When login, password or organisation are set, uploads must give the same values.</summary>
        public string Login, Password, OrgName;
        /// <summary>AlroRixFields.txt: the field columns of the GET export.</summary>
        public string FieldsFile;
        /// <summary>Where each request and row result is written; null for none.</summary>
        public TextWriter Log;

        /// <summary>The kept members by External Id, as they stand now.</summary>
        public IReadOnlyDictionary<string, Member> Members
        {
            get
            {
                lock (_members)
                    return new ReadOnlyDictionary<string, Member>(new Dictionary<string, Member>(_members));
            }
        }

        public void Start()
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true, Name = "AlrorixWebService" };
            _thread.Start();
        }

        public void Stop()
        {
            _listener.Close();
            _thread.Join();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return; // closed by Stop
                }
                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    Write("error: " + ex.Message);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private void Answer(HttpListenerContext context)
        {
            byte[] body;
            if (context.Request.HttpMethod == "GET")
            {
                context.Response.ContentType = "text/csv";
                body = Encoding.UTF8.GetBytes(Export());
            }
            else
            {
                XmlDocument request = new XmlDocument();
                request.Load(context.Request.InputStream);
                context.Response.ContentType = "text/xml; charset=utf-8";
                XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
                ns.AddNamespace("a", Ns);
                ns.AddNamespace("soap", SoapNs);
                XmlNode upload = request.SelectSingleNode("/soap:Envelope/soap:Body/a:clientFileUpload", ns);
                if (upload == null)
                {
                    context.Response.StatusCode = 500;
                    body = Envelope(w =>
                    {
                        w.WriteStartElement("Fault", SoapNs);
                        w.WriteElementString("faultcode", "", "soap:Client");
                        w.WriteElementString("faultstring", "", "Unknown operation");
                        w.WriteEndElement();
                    });
                }
                else
                    body = Envelope(w => Upload(upload, ns, w));
            }
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        private static byte[] Envelope(Action<XmlWriter> content)
        {
            MemoryStream stream = new MemoryStream();
            using (XmlWriter w = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                w.WriteStartElement("soap", "Envelope", SoapNs);
                w.WriteStartElement("Body", SoapNs);
                content(w);
                w.WriteEndElement();
                w.WriteEndElement();
            }
            return stream.ToArray();
        }

        private void Upload(XmlNode upload, XmlNamespaceManager ns, XmlWriter w)
        {
            w.WriteStartElement("clientFileUploadResponse", Ns);
            w.WriteStartElement("return", Ns);
            if (!Authorized(upload, ns))
            {
                Write("clientFileUpload: invalid login");
                w.WriteElementString("status", Ns, "FAILURE");
                w.WriteElementString("statusMessage", Ns, "Invalid login");
            }
            else
            {
                w.WriteElementString("status", Ns, "SUCCESS");
                w.WriteElementString("statusMessage", Ns, "");
                foreach (XmlNode file in upload.SelectNodes("a:uploadFileBeans", ns))
                {
                    XmlNode data = file.SelectSingleNode("a:file", ns);
                    string csv = Encoding.UTF8.GetString(Convert.FromBase64String(data == null ? "" : data.InnerText));
                    w.WriteStartElement("responseArr", Ns);
                    w.WriteElementString("status", Ns, "SUCCESS");
                    w.WriteElementString("statusMessage", Ns, "");
                    lock (_members)
                        Rows(csv, w);
                    w.WriteEndElement();
                }
            }
            w.WriteEndElement();
            w.WriteEndElement();
        }

        private bool Authorized(XmlNode upload, XmlNamespaceManager ns)
        {
            Func<string, string> given = name =>
            {
                XmlNode node = upload.SelectSingleNode("a:authorizeBean/a:" + name, ns);
                return node == null ? "" : node.InnerText;
            };
            return (Login == null || Login == given("loginId"))
                && (Password == null || Password == given("password"))
                && (OrgName == null || OrgName == given("orgName"));
        }

        private void Rows(string csv, XmlWriter w)
        {
            List<string[]> lines = Split(csv);
            if (lines.Count == 0)
                return;
            string[] header = lines[0];
            foreach (string[] values in lines.Skip(1))
            {
                Dictionary<string, string> fields = new Dictionary<string, string>();
                List<string> groups = new List<string>();
                string action = "";
                for (int i = 0; i < header.Length; i++)
                {
                    string value = i < values.Length ? values[i] : "";
                    if (header[i] == "Action")
                        action = value;
                    else if (header[i].StartsWith(GroupColumn, StringComparison.OrdinalIgnoreCase))
                    {
                        if (value.Length > 0)
                            groups.Add(value);
                    }
                    else if (header[i] != "END")
                        fields[header[i]] = value;
                }
                string externalId = Value(fields, "External Id");
                string error = Apply(action, externalId, fields, groups);

                Member kept;
                _members.TryGetValue(externalId, out kept);
                string memberId = Value(fields, "Member Id");
                w.WriteStartElement("memberInfoBeans", Ns);
                w.WriteElementString("status", Ns, error == null ? "SUCCESS" : "ERROR");
                w.WriteElementString("statusMessage", Ns, error ?? "");
                w.WriteElementString("memberId", Ns, memberId.Length > 0 ? memberId : externalId);
                w.WriteElementString("firstName", Ns, fields.ContainsKey("First Name") || kept == null ? Value(fields, "First Name") : kept.Field("First Name"));
                w.WriteElementString("lastName", Ns, fields.ContainsKey("Last Name") || kept == null ? Value(fields, "Last Name") : kept.Field("Last Name"));
                w.WriteElementString("externalMemberId", Ns, externalId);
                w.WriteElementString("actionCode", Ns, action);
                w.WriteEndElement();
                Write(string.Format("{0} {1}: {2}", action, externalId, error ?? "SUCCESS"));
            }
        }

        /// <summary>Applies one row; the error text, or null on success.</summary>
        private string Apply(string action, string externalId, Dictionary<string, string> fields, List<string> groups)
        {
            Member kept;
            bool exists = _members.TryGetValue(externalId, out kept);
            switch (action)
            {
                case "B":
                    _members[externalId] = new Member(fields, exists ? kept.Groups.ToList() : new List<string>());
                    return null;
                case "C":
                    if (!exists)
                        return "Member not found";
                    _members[externalId] = new Member(kept.Fields.ToDictionary(f => f.Key, f => f.Value), groups);
                    return null;
                case "A":
                    if (exists)
                        return "Member already exists";
                    _members[externalId] = new Member(fields, groups);
                    return null;
                case "D":
                    return _members.Remove(externalId) ? null : "Member not found";
                default:
                    return "Unknown action '" + action + "'";
            }
        }

        /// <summary>The members as the Alrorix CSV export: one row per member and group.</summary>
        private string Export()
        {
            List<string> fields = FieldsFile == null ? new List<string>()
                : File.ReadAllLines(FieldsFile).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("- ")).ToList();
            StringBuilder csv = new StringBuilder();
            csv.Append(Join(new[] { "External Id" }.Concat(fields).Concat(new[] { "Member Of Group", "END" })));
            foreach (KeyValuePair<string, Member> member in Members)
            {
                IEnumerable<string> groups = member.Value.Groups.Count > 0 ? member.Value.Groups : new[] { "" };
                foreach (string group in groups)
                    csv.Append(Join(new[] { member.Key }.Concat(fields.Select(member.Value.Field)).Concat(new[] { group, "" })));
            }
            return csv.ToString();
        }

        private static string Join(IEnumerable<string> values)
        {
            return string.Join(",", values.Select(v => "\"" + v.Replace("\"", "\"\"") + "\"")) + "\r\n";
        }

        /// <summary>The rows of a CSV file; a quoted value may hold commas, line breaks and doubled quotes.</summary>
        private static List<string[]> Split(string csv)
        {
            List<string[]> rows = new List<string[]>();
            List<string> values = new List<string>();
            StringBuilder value = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i <= csv.Length; i++)
            {
                char c = i < csv.Length ? csv[i] : '\n';
                if (quoted && c == '"' && i + 1 < csv.Length && csv[i + 1] == '"')
                    value.Append(csv[++i]);
                else if (c == '"')
                    quoted = !quoted;
                else if (quoted || (c != ',' && c != '\r' && c != '\n'))
                    value.Append(c);
                else if (c != '\r')
                {
                    values.Add(value.ToString());
                    value.Clear();
                    if (c == '\n')
                    {
                        if (values.Count > 1 || values[0].Length > 0)
                            rows.Add(values.ToArray());
                        values.Clear();
                    }
                }
            }
            return rows;
        }

        private static string Value(Dictionary<string, string> fields, string name)
        {
            string value;
            return fields.TryGetValue(name, out value) ? value : "";
        }

        private void Write(string line)
        {
            TextWriter log = Log;
            if (log != null)
                lock (log)
                    log.WriteLine(line);
        }
    }
}
