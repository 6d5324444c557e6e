/*
 * Lifecycle states of an event-source connection, and the callback signatures it raises for state
 * changes, retries, messages, general events and errors. Each callback receives the EventSource,
 * so one handler can serve several sources.
 */
using UnityEngine;

using BestHTTP.Extensions;

namespace BestHTTP.ServerSentEvents
{
    public enum States
    {
        Initial,
        Connecting,
        Open,
        Retrying,
        Closing,
        Closed
    }

    public delegate void OnStateChangedDelegate(EventSource eventSource, States oldState, States newState);
    public delegate bool OnRetryDelegate(EventSource eventSource);
    public delegate void OnMessageDelegate(EventSource eventSource, Message message);
    public delegate void OnGeneralEventDelegate(EventSource eventSource);
    public delegate void OnEventDelegate(EventSource eventSource, Message message);
    public delegate void OnErrorDelegate(EventSource eventSource, string error);
}
