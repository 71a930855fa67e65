/*
 * Finds the shortest route between nodes by summed straight-line distance, for the Player on the
 * same GameObject, starting either from one given node or from every neuron a player owns. Each
 * search replaces m_path, m_pathDistance and m_state; Charge copies m_path when it is launched.
 * Only nodes owned by m_player are expanded, so a route passes only through that player's nodes
 * and only its last node may belong to anyone.
 */
using UnityEngine;
using System.Collections;

// Finds the shortest route through a player's own nodes; only the destination may be anyone's.
public class PathFinder : MonoBehaviour {

	public enum SearchState {
		Success,
		NoPath
	}

	public SearchState m_state = SearchState.NoPath;

	protected Player m_player;
	protected WorldManager m_worldManager;
	protected ArrayList m_path = new ArrayList();
	protected float m_pathDistance = 0f;

	public ArrayList GetPath() {
		return m_path;
	}

	public float GetPathDistance() {
		return m_pathDistance;
	}

	void Awake() {
		m_player = (Player)GetComponent(typeof(Player));
		m_worldManager = (WorldManager)FindObjectOfType(typeof(WorldManager));
	}

	public void SetDestination(Synapse start, Synapse dest) {
		ArrayList starts = new ArrayList();
		starts.Add(start);
		Search(starts, dest);
	}

	// the shortest route to dest from any neuron that player owns
	public bool FindBestPathTo(Synapse dest, Player player) {
		// The player argument only chooses the starts; expansion still follows m_player. If that
		// player owns no neuron, the open list starts empty and the search ends with NoPath.
		ArrayList starts = new ArrayList();
		foreach (Neuron neuron in m_worldManager.Neurons) {
			if (neuron.GetOwner() == player) {
				starts.Add(neuron);
			}
		}
		Search(starts, dest);
		return m_state == SearchState.Success;
	}

	/// <summary>
	/// The list is kept as given and its legs are summed: nodes at (0,0), (3,4) and (3,10) give 5 +
	/// 6 = 11.
	/// </summary>
	public void SetPath(ArrayList path) {
		m_path = path;
		m_pathDistance = 0f;
		for (int i = 1; i < path.Count; i++) {
			m_pathDistance += Vector3.Distance(((Synapse)path[i - 1]).transform.position, ((Synapse)path[i]).transform.position);
		}
	}

	// Dijkstra from the start nodes; only this player's nodes are passed through
	protected void Search(ArrayList starts, Synapse dest) {
		Hashtable distances = new Hashtable();
		Hashtable previous = new Hashtable();
		ArrayList open = new ArrayList();
		foreach (Synapse start in starts) {
			distances[start] = 0f;
			open.Add(start);
		}

		m_path = new ArrayList();
		m_pathDistance = 0f;
		m_state = SearchState.NoPath;
		// The nearest open node is found by a linear scan. dest counts as reached only when it is
		// taken from open, not when first seen, so its distance is final. A start that is also
		// dest gives a one-node path of length 0.
		while (open.Count > 0) {
			// take the nearest open node
			Synapse node = (Synapse)open[0];
			foreach (Synapse candidate in open) {
				if ((float)distances[candidate] < (float)distances[node]) {
					node = candidate;
				}
			}
			open.Remove(node);

			if (node == dest) {
				// A start has no entry in previous, and the Hashtable gives null for it, so the
				// backward walk stops there.
				for (Synapse step = node; step != null; step = (Synapse)previous[step]) {
					m_path.Insert(0, step);
				}
				m_pathDistance = (float)distances[node];
				m_state = SearchState.Success;
				return;
			}
			// dest is tested before this check, so dest may have any owner, but any other node not
			// owned by m_player is a dead end.
			if (node.GetOwner() != m_player) {
				continue;
			}

			foreach (Synapse next in node.GetConnections()) {
				float distance = (float)distances[node] + Vector3.Distance(node.transform.position, next.transform.position);
				// A node seen for the first time joins open. A shorter way to a known node
				// overwrites its distance and predecessor, and a way that is no shorter is
				// skipped.
				if (!distances.ContainsKey(next)) {
					open.Add(next);
				} else if (distance >= (float)distances[next]) {
					continue;
				}
				distances[next] = distance;
				previous[next] = node;
			}
		}
	}

}
