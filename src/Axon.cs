using UnityEngine;
using System.Collections;

// A link between two nodes: it spreads from the first toward the second, then connects them.
public class Axon : MonoBehaviour {

	public enum AxonState {
		SPREAD,
		CONNECTED
	}

	protected AxonState m_state = AxonState.SPREAD;
	protected Synapse[] m_connections = new Synapse[2];
	protected LineRenderer m_line;
	protected float m_spreadStartTime = 0f;
	protected float m_spreadTime = 0.5f;

	public Synapse[] GetConnections() {
		return m_connections;
	}

	public AxonState GetState() {
		return m_state;
	}

	void Awake() {
		m_line = (LineRenderer)GetComponent(typeof(LineRenderer));
	}

	public void SetConnections(Synapse a, Synapse b) {
		m_connections[0] = a;
		m_connections[1] = b;
		m_state = AxonState.SPREAD;
		m_spreadStartTime = Time.time;
		m_line.SetVertexCount(2);
	}

	void Update() {
		if (m_state != AxonState.SPREAD) {
			return;
		}

		// the line runs from the first node toward the second, its ends held off each node
		Synapse a = m_connections[0];
		Synapse b = m_connections[1];
		Vector3 dir = (b.transform.position - a.transform.position).normalized;
		Vector3 start = a.transform.position + dir * a.GetAxonDistance();
		Vector3 end = b.transform.position - dir * b.GetAxonDistance();
		float spreadPerc = Mathf.Clamp((Time.time - m_spreadStartTime) / m_spreadTime, 0f, 1f);
		m_line.SetPosition(0, start);
		m_line.SetPosition(1, start + (end - start) * spreadPerc);

		// only once it has reached the other node do routes and charges use the link
		if (spreadPerc >= 1f) {
			a.ConnectTo(b);
			a.ConnectToAxon(this);
			b.ConnectToAxon(this);
			m_state = AxonState.CONNECTED;
			UpdateFX();
		}
	}

	public void UpdateFX() {
		m_line.SetColors(OwnerColor(m_connections[0]), OwnerColor(m_connections[1]));
	}

	protected static Color OwnerColor(Synapse node) {
		return node.GetOwner() ? node.GetOwner().m_color : Color.white;
	}

	// false when the segment from-to crosses an axon that shares no end with it, so links never cross
	public static bool IsConnectionSafe(Vector3 from, Vector3 to) {
		WorldManager worldManager = (WorldManager)FindObjectOfType(typeof(WorldManager));
		foreach (Axon axon in worldManager.Axons) {
			Vector3 a = axon.m_connections[0].transform.position;
			Vector3 b = axon.m_connections[1].transform.position;
			if (IsSamePoint(a, from) || IsSamePoint(a, to) || IsSamePoint(b, from) || IsSamePoint(b, to)) {
				continue;
			}
			if (Side(from, to, a) * Side(from, to, b) < 0f && Side(a, b, from) * Side(a, b, to) < 0f) {
				return false;
			}
		}
		return true;
	}

	protected static bool IsSamePoint(Vector3 a, Vector3 b) {
		return Vector3.Distance(a, b) < 0.01f;
	}

	// which side of the line p-q the point r lies on: positive left, negative right
	protected static float Side(Vector3 p, Vector3 q, Vector3 r) {
		return (q.x - p.x) * (r.y - p.y) - (q.y - p.y) * (r.x - p.x);
	}

}
