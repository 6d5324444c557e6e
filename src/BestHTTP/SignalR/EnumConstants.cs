/*
 * Enums for the realtime client: protocol versions, request kinds, received message kinds and
 * transport choices.
 */
namespace BestHTTP.SignalR
{
    /// <summary>
    /// Stored as a byte and numbered by position, from Protocol_2_0 at 0 to Protocol_2_2 at 2, so
    /// comparisons such as &gt;= Protocol_2_1 depend on this order.
    /// </summary>
    public enum ProtocolVersions : byte
    {
        Protocol_2_0,
        Protocol_2_1,
        Protocol_2_2
    }

    public enum RequestTypes
    {
        Negotiate,
        Connect,
        Start,
        Poll,
        Send,
        Reconnect,
        Abort,
        Ping,
    }

    /// <summary>
    /// Parsed message types the client can receive.
    /// </summary>
    public enum MessageTypes
    {
        KeepAlive,
        Data,
        Multiple,
        Result,
        Failure,
        MethodCall,
        Progress
    }

    public enum TransportTypes
    {
        WebSocket,
        ServerSentEvents,
        LongPoll
    }
}
