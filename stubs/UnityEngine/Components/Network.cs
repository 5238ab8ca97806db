// Engine stand-in: the engine's legacy peer-to-peer Network, named by the debug Connector and
// NetworkHandler. There are no peers here: connecting and hosting are logged and never connect.
namespace UnityEngine
{
    public struct NetworkPlayer
    {
    }

    public static class Network
    {
        public static NetworkPlayer[] connections => new NetworkPlayer[0];

        public static void Connect(string ip, int port)
        {
            Debug.Log("Network stand-in: no connection to " + ip + ":" + port);
        }

        public static void InitializeServer(int connections, int listenPort, bool useNat)
        {
            Debug.Log("Network stand-in: no server on port " + listenPort);
        }
    }
}
