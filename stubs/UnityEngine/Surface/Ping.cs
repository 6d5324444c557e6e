// Stand-in for UnityEngine.Ping: nothing leaves this machine; a loopback address answers at once, any other never answers.
namespace UnityEngine
{
    public sealed class Ping
    {
        public Ping(string address)
        {
            ip = address;
            bool loopback = address != null && (address.StartsWith("127.") || address == "::1" || address == "localhost");
            if (loopback) { isDone = true; time = 0; }
            else Debug.Log("[network] ping " + address + " not sent (off this machine)");
        }
        public bool isDone { get; private set; }
        public int time { get; private set; } = -1;
        public string ip { get; private set; }
        public void DestroyPing() { }
    }
}
