/*
 * Callback signatures a realtime connection raises on closing, connecting, errors, non-hub data,
 * state changes, and while preparing each outgoing HTTP request of a given request type.
 */
using System.Security.Cryptography;

using LitJson;

using BestHTTP.Extensions;
using BestHTTP.SignalR.Authentication;
using BestHTTP.SignalR.Hubs;
using BestHTTP.SignalR.Transports;

namespace BestHTTP.SignalR
{
    public delegate void OnClosedDelegate(Connection connection);
    public delegate void OnConnectedDelegate(Connection connection);
    /// <summary>
    /// A delegate named OnErrorDelegate also exists in BestHTTP.ServerSentEvents, so code that
    /// imports both namespaces must qualify the name.
    /// </summary>
    public delegate void OnErrorDelegate(Connection connection, string error);
    public delegate void OnNonHubMessageDelegate(Connection connection, object data);
    public delegate void OnStateChanged(Connection connection, ConnectionStates oldState, ConnectionStates newState);
    public delegate void OnPrepareRequestDelegate(Connection connection, BestHTTP.HTTPRequest req, RequestTypes type);
}
