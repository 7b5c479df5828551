using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Enterprise.Tests.IMame
{
    /// <summary>
    /// What the page sent back: status, Content-Type and the body's bytes.
    /// </summary>
    [Serializable]
    public class Reply
    {
        public int Status;
        public string ContentType;
        public byte[] Body;

        public string Text => Encoding.UTF8.GetString(Body);
    }

    /// <summary>
    /// Runs inside the site's application domain (made by ApplicationHost from the site folder,
    /// this assembly in its bin/), so requests go through Mono's System.Web as a host sends them.
    /// </summary>
    public class PageHost : MarshalByRefObject
    {
        public Reply Get(string query)
        {
            Request request = new Request(query);
            HttpRuntime.ProcessRequest(request);
            request.Done.WaitOne(TimeSpan.FromMinutes(2));
            return request.Reply;
        }

        /// <summary>
        /// Moves an icon's last use back by the given minutes.
        /// </summary>
        public void Age(string key, double minutes)
        {
            Hashtable access = (Hashtable)State()["Access"];
            access[key] = ((DateTime)access[key]).AddMinutes(-minutes);
        }

        public bool Cached(string key) => State()["Icons"] is Hashtable icons && icons.Contains(key);

        public void EndSession() => new global::iMAME.Global().Session_End(this, EventArgs.Empty);

        public void EndApplication() => new global::iMAME.Global().Application_End(this, EventArgs.Empty);

        public AppDomain Domain => AppDomain.CurrentDomain;

        public override object InitializeLifetimeService() => null;

        private static HttpApplicationState State() => new global::iMAME.Global().Application;

        private class Request : SimpleWorkerRequest
        {
            private readonly MemoryStream body = new MemoryStream();
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public readonly Reply Reply = new Reply();

            public Request(string query) : base("iMAME.aspx", query, TextWriter.Null) { }

            public override void SendStatus(int statusCode, string statusDescription) => Reply.Status = statusCode;

            public override void SendKnownResponseHeader(int index, string value)
            {
                if (index == HeaderContentType)
                    Reply.ContentType = value;
            }

            public override void SendResponseFromMemory(byte[] data, int length) => body.Write(data, 0, length);

            public override void EndOfRequest()
            {
                Reply.Body = body.ToArray();
                Done.Set();
            }
        }
    }
}
