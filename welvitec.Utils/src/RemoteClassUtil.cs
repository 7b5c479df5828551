/*
 * Wraps .NET remoting setup for both ends of a connection. On the server, MarshalRemoteClass
 * registers one HTTP server channel per port and publishes objects on it. On the client,
 * SetConnection stores a URL that RegisterRemoteClass later registers types at, creating a single
 * HTTP client channel on first use, so SetConnection must come first. All state is static, and
 * every public method holds one lock. The client chain adds a sink after the binary formatter that
 * copies each reply into memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Formatters;

namespace welvitec.Utils
{
    /// <summary>
    /// Publishes a MarshalByRefObject over .NET remoting and registers its client side.
    /// </summary>
    public static class RemoteClassUtil
    {
        public enum SinkProviderType
        {
            Binary,
            BinaryIncludeXmlExceptions,
            http,
            IpcChannel
        }

        /// <summary>
        /// Held for the whole body of each public method, so a port check and the registration that
        /// follows cannot interleave with another call.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Ports that already have a server channel. A second call for the same port skips straight
        /// to publishing, since a second channel with the same name would be rejected.
        /// </summary>
        private static readonly HashSet<int> _serverPorts = new HashSet<int>();
        private static readonly HashSet<Type> _registeredTypes = new HashSet<Type>();
        private static bool _clientChannelRegistered;
        /// <summary>
        /// Null until SetConnection runs, and RegisterRemoteClass throws while it is null. Types
        /// registered earlier keep the old URL after a later SetConnection, because
        /// _registeredTypes skips them.
        /// </summary>
        private static string _url;

        /// <summary>
        /// Publishes obj as a singleton at uri on an HTTP server channel of the port; the channel is
        /// registered once per port and answers binary and SOAP clients.
        /// </summary>
        public static void MarshalRemoteClass(int port, string uri, MarshalByRefObject obj, SinkProviderType type)
        {
            lock (_lock)
            {
                if (!_serverPorts.Contains(port))
                {
                    // Putting the port in the name gives each channel a distinct name: port 8080
                    // gives "http-server-8080".
                    IDictionary properties = new Hashtable();
                    properties["name"] = "http-server-" + port;
                    properties["port"] = port;
                    BinaryServerFormatterSinkProvider binary = new BinaryServerFormatterSinkProvider();
                    // Full instead of the default Low, which rejects some argument types such as
                    // object references sent to the server.
                    binary.TypeFilterLevel = TypeFilterLevel.Full;
                    SoapServerFormatterSinkProvider soap = new SoapServerFormatterSinkProvider();
                    soap.TypeFilterLevel = TypeFilterLevel.Full;
                    // Chaining SOAP after binary lets one channel serve both formats, because the
                    // binary sink passes requests it cannot read on to the SOAP sink.
                    binary.Next = soap;
                    ChannelServices.RegisterChannel(new HttpServerChannel(properties, binary), false);
                    // Recorded only after RegisterChannel returns, so if it throws, the next call
                    // for this port tries again.
                    _serverPorts.Add(port);
                }
                RemotingServices.Marshal(obj, uri);
            }
        }

        /// <summary>
        /// Stores the URL that RegisterRemoteClass registers types at.
        /// </summary>
        public static void SetConnection(string protocol, string host, int port, string uri)
        {
            lock (_lock)
            {
                _url = string.Format("{0}://{1}:{2}/{3}", protocol, host, port, uri);
            }
        }

        /// <summary>
        /// Registers type as a well-known client type at the stored URL, once; later calls for the
        /// same type do nothing. Every kind is served by the process's one HTTP client channel.
        /// </summary>
        public static void RegisterRemoteClass(Type type, SinkProviderType kind)
        {
            lock (_lock)
            {
                if (_url == null)
                    throw new InvalidOperationException("SetConnection must be called before RegisterRemoteClass.");
                if (!_url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                    throw new NotSupportedException("Only the http protocol is supported: " + _url);

                if (!_clientChannelRegistered)
                {
                    IDictionary properties = new Hashtable();
                    properties["name"] = "http-client";
                    BinaryClientFormatterSinkProvider binary = new BinaryClientFormatterSinkProvider();
                    // Placed after the binary formatter, so the buffering sink receives the raw
                    // response stream before it is deserialized.
                    binary.Next = new BufferingClientSinkProvider();
                    ChannelServices.RegisterChannel(new HttpClientChannel(properties, binary), false);
                    _clientChannelRegistered = true;
                }

                if (_registeredTypes.Add(type))
                    RemotingConfiguration.RegisterWellKnownClientType(type, _url);
            }
        }

        /// <summary>
        /// Reads each reply into memory and closes the network stream, so that the connection is
        /// released after every call (Mono's HTTP client channel keeps it otherwise).
        /// </summary>
        private class BufferingClientSinkProvider : IClientChannelSinkProvider
        {
            public IClientChannelSinkProvider Next { get; set; }

            public IClientChannelSink CreateSink(IChannelSender channel, string url, object remoteChannelData)
            {
                // Builds the rest of the chain first so the new sink can wrap it; the channel sets
                // Next when it appends its transport.
                IClientChannelSink next = Next == null ? null : Next.CreateSink(channel, url, remoteChannelData);
                return new BufferingClientSink(next);
            }
        }

        private class BufferingClientSink : IClientChannelSink
        {
            private readonly IClientChannelSink _next;

            public BufferingClientSink(IClientChannelSink next)
            {
                _next = next;
            }

            public IClientChannelSink NextChannelSink
            {
                get { return _next; }
            }

            public IDictionary Properties
            {
                get { return null; }
            }

            public void ProcessMessage(IMessage msg, ITransportHeaders requestHeaders, Stream requestStream,
                out ITransportHeaders responseHeaders, out Stream responseStream)
            {
                Stream networkStream;
                // The next sink returns the live network stream; Buffer copies and disposes it
                // before the formatter reads the copy, freeing the connection when this call
                // returns.
                _next.ProcessMessage(msg, requestHeaders, requestStream, out responseHeaders, out networkStream);
                responseStream = Buffer(networkStream);
            }

            public void AsyncProcessRequest(IClientChannelSinkStack sinkStack, IMessage msg, ITransportHeaders headers, Stream stream)
            {
                _next.AsyncProcessRequest(sinkStack, msg, headers, stream);
            }

            public void AsyncProcessResponse(IClientResponseChannelSinkStack sinkStack, object state, ITransportHeaders headers, Stream stream)
            {
                sinkStack.AsyncProcessResponse(headers, Buffer(stream));
            }

            public Stream GetRequestStream(IMessage msg, ITransportHeaders headers)
            {
                return _next.GetRequestStream(msg, headers);
            }

            private static Stream Buffer(Stream stream)
            {
                if (stream == null)
                    return null;
                MemoryStream buffer = new MemoryStream();
                // using disposes the network stream even if CopyTo throws. Position is then reset,
                // so a 512-byte reply is read from offset 0 rather than from its end at 512.
                using (stream)
                    stream.CopyTo(buffer);
                buffer.Position = 0;
                return buffer;
            }
        }
    }
}
