using UnityEngine;

/// <summary>
/// Shows a simple GUI to connect to a host or to host a session.
/// </summary>
public class Connector : MonoBehaviour {
	NetworkHandler m_Handler;

    [SerializeField]
    string m_ConnectionIP = "127.0.0.1";
    [SerializeField]
    int m_PortNumber = 8632;

    public Connector()
    {
    }

	void Awake() {
		// Needs a GameObject named Network that has a NetworkHandler, or this throws.
		m_Handler = GameObject.Find("Network").GetComponent<NetworkHandler>();
	}

	void OnGUI() {
		// Inputs show only while disconnected; a port that fails to parse becomes 0 because
		// TryParse writes 0 on failure.
		if (!NetworkHandler.Connected) {
			m_ConnectionIP = GUILayout.TextField(m_ConnectionIP);
			int.TryParse(GUILayout.TextField(m_PortNumber.ToString()), out m_PortNumber);
			if (GUILayout.Button("Connect"))
				m_Handler.Connect(m_ConnectionIP, m_PortNumber);
			if (GUILayout.Button("Host"))
				m_Handler.Host(m_PortNumber);
		} else {
			GUILayout.Label("Connections: " + Network.connections.Length.ToString());
		}
	}
}
