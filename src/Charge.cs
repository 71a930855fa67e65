using UnityEngine;
using System.Collections;

// A charge follows its owner's route node to node and acts on the route's last node.
public class Charge : MonoBehaviour {

	protected Player m_owner;
	protected ArrayList m_path;
	protected int m_nextNode = 0;
	protected float m_speed = 20f;

	public Player GetOwner() {
		return m_owner;
	}

	// the route is the one that the owner's PathFinder holds now; it ends at the node to act on
	public void PrepareCharge(Player owner, Synapse node) {
		m_owner = owner;
		PathFinder pathFinder = (PathFinder)owner.GetComponent(typeof(PathFinder));
		m_path = new ArrayList(pathFinder.GetPath());
		transform.position = ((Synapse)m_path[0]).transform.position;
		m_nextNode = 1;
	}

	void Update() {
		// move at a steady speed toward the next node on the route
		if (m_nextNode < m_path.Count) {
			Vector3 target = ((Synapse)m_path[m_nextNode]).transform.position;
			Vector3 offset = target - transform.position;
			float step = m_speed * Time.deltaTime;
			if (offset.magnitude > step) {
				transform.position += offset.normalized * step;
				return;
			}
			transform.position = target;
			m_nextNode++;
			if (m_nextNode < m_path.Count) {
				return;
			}
		}

		// arrived: repair and grow our own node, attack anyone else's
		Synapse node = (Synapse)m_path[m_path.Count - 1];
		if (node.GetOwner() == m_owner) {
			if (node.RepairSynapse()) {
				node.Grow();
			}
		} else if (node.AttackSynapse(m_owner)) {
			// a captured node grows for its new owner
			node.Grow();
		}
		DestroyCharge();
	}

	public void DestroyCharge() {
		m_owner.RecycleCharge();
		Destroy(gameObject);
	}

}
