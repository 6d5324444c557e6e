/*
 * Contract for protocol handlers that report whether they are closed and do their ongoing work in
 * HandleEvents.
 */
namespace BestHTTP
{
    public interface IProtocol
    {
        bool IsClosed { get; }

        /// <summary>
        /// Implement it to handle the workings of the protocol (Send/Receiving data, updating states, etc)
        /// </summary>
        void HandleEvents();
    }
}
