using UnityEngine;

public class NetworkHandler : PrefabSingleton<NetworkHandler> {
    /// <summary>
    /// True while connected to a server or hosting one.
    /// </summary>
    public static bool Connected { get; private set; }

    /// <summary>
    /// Called by Unity when this client has connected to a server.
    /// </summary>
	void OnConnectedToServer() {
		// Connected is static, so every component reads the same state.
		Connected = true;
	}

    /// <summary>
    /// Called by Unity when the server has been initialised.
    /// </summary>
	void OnServerInitialized() {
		Connected = true;
	}

    /// <summary>
    /// Disconnection Function.
    /// </summary>
	void OnDisconnectedFromServer() {
		// Only a client disconnect clears the flag; stopping a hosted server does not reset it
		// here.
		Connected = false;
	}
	
    /// <summary>
    /// The connection function. You call in to connect to the specific server.
    /// </summary>
    /// <param name="ip">The IP address of the desired server to connect with.</param>
    /// <param name="port">The port number of the desired server to connect with.</param>
	public void Connect(string ip, int port) {
		Network.Connect(ip, port);
	}

    /// <summary>
    /// Starts hosting a server for up to 4 connections.
    /// </summary>
    /// <param name="port">The port number of the desired hosting setup.</param>
	public void Host(int port) {
		// The true argument turns on NAT punchthrough for this server.
		Network.InitializeServer(4, port, true);
	}

    /// <summary>
    /// Calls the test function of the LogDisplay on this GameObject.
    /// </summary>
	public void Post() {
		GetComponent<LogDisplay>().Test();
	}

}
