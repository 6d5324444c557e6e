/*
 * Callback signatures and the interface for a hub on a realtime connection. A hub sends client
 * messages, tracks which message ids it sent, and receives method calls and server messages.
 */
using System;

using BestHTTP.Extensions;
using BestHTTP.SignalR;
using BestHTTP.SignalR.Messages;

namespace BestHTTP.SignalR.Hubs
{
    public delegate void OnMethodFailedDelegate(Hub hub, ClientMessage originalMessage, FailureMessage error);

    /// <summary>
    /// params lets this delegate be invoked with the method's arguments listed one by one.
    /// </summary>
    public delegate void OnMethodCallDelegate(Hub hub, string method, params object[] args);

    public delegate void OnMethodCallCallbackDelegate(Hub hub, MethodCallMessage methodCall);

    public interface IHub
    {
        Connection Connection { get; set; }

        bool Call(ClientMessage msg);
        bool HasSentMessageId(UInt64 id);
        void Close();

		void OnMethod(MethodCallMessage msg);

        void OnMessage(IServerMessage msg);
    }
}
