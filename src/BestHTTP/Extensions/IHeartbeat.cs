/*
 * Contract for objects that receive a regular heartbeat update carrying a TimeSpan difference.
 */
using System;

namespace BestHTTP.Extensions
{
    public interface IHeartbeat
    {
        void OnHeartbeatUpdate(TimeSpan dif);
    }
}
