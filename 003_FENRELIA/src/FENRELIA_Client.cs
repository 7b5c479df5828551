using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;

namespace FENRELIA
{
    /// <summary>
    /// Sends requests to the FENRELIA service: one TCP connection per request to host:BinPort of the
    /// first connection that answers, then the next ones. The request and the answer are written
    /// with BinaryFormatter; the service closes the connection after answering.
    /// </summary>
    public class FENRELIA_Client
    {
        private readonly FENRELIA_ConnectionParams[] _connections;
        private readonly int _timeoutMs;

        public FENRELIA_Client(FENRELIA_ConnectionParams[] connections, int timeoutMs = 30000)
        {
            if (connections == null)
                throw new ArgumentNullException("connections");
            _connections = connections;
            _timeoutMs = timeoutMs;
        }

        /// <summary>
        /// Throws FENRELIA_ServiceException: NOT_RESPONDING when no connection answers, TIMEDOUT when
        /// no answer comes in time, and the service's error when it reports one.
        /// </summary>
        public FENRELIA_Response Send(FENRELIA_Request request)
        {
            foreach (FENRELIA_ConnectionParams connection in _connections)
            {
                TcpClient client = new TcpClient();
                try
                {
                    try
                    {
                        client.Connect(connection.Host, connection.BinPort);
                    }
                    catch (SocketException)
                    {
                        continue;
                    }
                    client.SendTimeout = _timeoutMs;
                    client.ReceiveTimeout = _timeoutMs;
                    FENRELIA_Response response;
                    try
                    {
                        NetworkStream stream = client.GetStream();
                        BinaryFormatter formatter = new BinaryFormatter();
                        formatter.Serialize(stream, request);
                        response = (FENRELIA_Response)formatter.Deserialize(stream);
                    }
                    catch (IOException e)
                    {
                        throw new FENRELIA_ServiceException(FENRELIA_ServiceErrors.FENRELIA_SERVICE_TIMEDOUT,
                            "No answer from " + connection + " to " + request.GetPrintable() + ": " + e.Message);
                    }
                    if (response.Error != null)
                        throw new FENRELIA_ServiceException(response.Error.Value, response.ErrorText);
                    return response;
                }
                finally
                {
                    client.Close();
                }
            }
            throw new FENRELIA_ServiceException(FENRELIA_ServiceErrors.FENRELIA_SERVICE_NOT_RESPONDING,
                "No FENRELIA service answers at " + string.Join(", ", Array.ConvertAll(_connections, c => c.ToString())));
        }
    }

    public class FENRELIA_ServiceException : Exception
    {
        public FENRELIA_ServiceException(FENRELIA_ServiceErrors error, string message)
            : base(message)
        {
            Error = error;
        }

        public FENRELIA_ServiceErrors Error { get; private set; }
    }
}
