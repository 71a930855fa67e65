/*
 * Models a contested network node. It tracks an owner, health that drops per attack and
 * regenerates after a quiet spell, and links to other nodes both as a two-way connection list and
 * as axons. Mouse callbacks read the camera's target player to build or clear that player's
 * preview path, and spawn charges along it on a click or when a waypoint drag ends over another
 * node. Grow starts axons toward nearby nodes and neurons, then tries to place new nodes around
 * itself, which Update scales up over time. Ownership passes either when AttackSynapse empties
 * health or when a scheduled cascade time arrives in Update.
 */
using UnityEngine;
using System.Collections;

public partial class Synapse : MonoBehaviour {

	/// <summary>
	/// One entry of the distance cache that CacheDistances builds and FindBestDistanceTo scans.
	/// </summary>
	public struct CachedNeuronDistance {
		public Neuron neuron;
		public float distance;
	}

	// references
	public Charge m_chargePrefab;
	public Synapse m_synapsePrefab;
	public Axon m_axonPrefab;
	public GameObject m_captureFxPrefab;

	protected Player m_owner;
	protected WorldManager m_worldManager;
	protected bool m_showDebug = false;

	// health
	protected int m_maxHealth = 16;
	/// <summary>
	/// Regen example: a node hit down to 10 at t=5 starts healing at t=6 and gains one point per
	/// 0.125 s, reaching 16 after six ticks if frames come often enough.
	/// </summary>
	protected int m_health = 16;
	protected float m_regenDelay = 1.0f;
	protected float m_regenInterval = 0.125f;
	protected float m_lastDamageTime = 0f;
	protected float m_lastRegenTime = 0f;

	// growth
	protected bool m_isGrowing = false;
	protected float m_growthStartTime = 0f;

	// mouse
	protected bool m_hasMouse = false;

	// cascade
	protected Player m_cascadeNewOwner = null;
	protected float m_cascadeChangeTime = 0f;

	/// <summary>
	/// Shared by all instances and used only to give each grown node a unique name.
	/// </summary>
	public static int	s_nextSynapseId = 1;

	protected ArrayList m_neuronDistances = new ArrayList();
	/// <summary>
	/// Kept symmetric: ConnectTo adds each node to the other's list.
	/// </summary>
	protected ArrayList m_connections = new ArrayList();
	/// <summary>
	/// Filled through ConnectToAxon, then searched by FindAxonTo and refreshed by UpdateFX.
	/// </summary>
	protected ArrayList m_axons = new ArrayList();

	// networking
	protected float	m_connectionLength = 16f;
	protected float	m_axonDistance = 0.8f;
	protected float	m_growthTime = 0.75f;
	/// <summary>
	/// Exponent for the growth scale. At a quarter of the growth time the scale is 0.25^0.25, about
	/// 0.71 of full, so nodes appear fast and then settle.
	/// </summary>
	protected float	m_growthCurve = 0.25f;
	protected Vector3 m_targetScale = Vector3.one;
	protected float	m_growthDistance = 10f;
	protected int		m_numToGrow = 3;
	/// <summary>
	/// 360 / 18 gives 20 candidate directions per growth attempt.
	/// </summary>
	protected float	m_angleInterval = 18f;
	protected float	m_validationRadius = 6f;

	public float GetAxonDistance() {
		return m_axonDistance;
	}

	public ArrayList GetConnections() {
		return m_connections;
	}

	public int GetHealth() {
		return m_health;
	}

	public int GetMaxHealth() {
		return m_maxHealth;
	}

	public Player GetOwner() {
		return m_owner;
	}

	void Awake() {
		m_worldManager = (WorldManager)FindObjectOfType(typeof(WorldManager));
	}

	void OnDrawGizmos() {
		if (!enabled) {
			return;
		}
		if (m_owner) {
			// At 8 of 16 health, perc is 0.5, so the sphere has radius 0.4 and the owner colour is
			// at 0.75 strength.
			float perc = (float)m_health / (float)m_maxHealth;
			Gizmos.color = m_owner.m_color * (0.5f + 0.5f * perc);
			Gizmos.DrawWireSphere(transform.position, m_axonDistance * perc);
		}
		Color alphaWire = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		Gizmos.color = alphaWire;
		for (int i = 0; i < m_connections.Count; i++) {
			if (!(Synapse)m_connections[i]) {
				Debug.LogError(name + " is retaining a null connection");
			}
			Gizmos.DrawLine(transform.position, ((Synapse)m_connections[i]).transform.position);
		}
	}
	
	void OnGUI() {
		if (!enabled) {
			return;
		}
		if (m_hasMouse && m_showDebug) {
			// draw some debug stuff
			Camera cam = (Camera)FindObjectOfType(typeof(Camera));
			
			// draw a name tag above it
			GUI.Box(new Rect(cam.WorldToScreenPoint(transform.position + new Vector3(0, 2, 0)).x - 64, Screen.height - cam.WorldToScreenPoint(transform.position + new Vector3(0, 2, 0)).y - 40, 128, 20), name);
		}
	}

	// if the mouse was clicked over this
	void OnMouseUp() {
		if (!enabled) {
			return;
		}
		// A held right button means the camera is being dragged, so the release is not a click.
		if (UnityEngine.Input.GetMouseButton(1)) {
			// camera is dragging, ignore this
			return;
		}

		CameraControl cameraControl = (CameraControl)FindObjectOfType(typeof(CameraControl));
		Player owner = cameraControl.m_targetPlayer;

		if (owner.HasPreviewPath() && owner.GetPreviewPathLength() > 0f) {
			// spawn a charge that will follow this path
			SpawnCharge(owner);

			// After a waypoint drag, the path is rebuilt from its last node while charges remain,
			// so the next charge can leave from there.
			if (owner.m_waypoint) {
				if (owner.GetChargesReady() > 0) {
					// duplicate preview path from last node
					ArrayList path = owner.GetPreviewPath();
					Synapse lastNode = (Synapse)path[path.Count - 1];
					owner.DestroyPreviewPath();
					owner.CreatePreviewPath(lastNode);
				} else {
					owner.DestroyPreviewPath();
				}
			}
			owner.m_waypoint = null;
		}
	}

	// if the mouse went over this
	void OnMouseEnter() {
		if (!enabled) {
			return;
		}

		CameraControl cameraControl = (CameraControl)FindObjectOfType(typeof(CameraControl));
		Player owner = cameraControl.m_targetPlayer;
		if (owner.GetChargesReady() > 0) {
			owner.CreatePreviewPath(this);
		}
		m_hasMouse = true;
	}

	// if the mouse went off this
	void OnMouseExit() {
		if (!enabled) {
			return;
		}

		CameraControl cameraControl = (CameraControl)FindObjectOfType(typeof(CameraControl));
		Player owner = cameraControl.m_targetPlayer;
		// Leaving with the left button held and no waypoint set makes this node the waypoint. The
		// preview is cleared either way.
		if (!owner.m_waypoint) {
			if (UnityEngine.Input.GetMouseButton(0)) {
				owner.m_waypoint = this;
			}
		}
		owner.DestroyPreviewPath();
		m_hasMouse = false;
	}

	// if the mouse was over this
	void OnMouseOver() {
		if (!enabled) {
			return;
		}

		CameraControl cameraControl = (CameraControl)FindObjectOfType(typeof(CameraControl));
		Player owner = cameraControl.m_targetPlayer;
		// The left button was released over a node other than the waypoint, so the drag ends and a
		// charge is sent.
		if (owner.m_waypoint && owner.m_waypoint != this && !UnityEngine.Input.GetMouseButton(0)) {
			if (owner.HasPreviewPath()) {
				owner.m_waypoint = null;
				SpawnCharge(owner);
			}
		}
	}
	
	void Update() {
		// perform cascade change
		if (m_cascadeNewOwner && Time.time >= m_cascadeChangeTime) {
			ChangeOwner(m_cascadeNewOwner);
		}

		// grow
		if (m_isGrowing) {
			// The growth fraction runs from 0 to 1 over m_growthTime and feeds the curve.
			float growthPerc = Mathf.Clamp((Time.time - m_growthStartTime) / m_growthTime, 0f, 1f);
			transform.localScale = m_targetScale * Mathf.Pow(growthPerc, m_growthCurve);
			if (growthPerc >= 1f) {
				m_isGrowing = false;
			}
		}

		// perform regen
		if (Time.time - m_lastDamageTime >= m_regenDelay &&
		    Time.time - m_lastRegenTime >= m_regenInterval &&
		    m_health < m_maxHealth) {
			m_lastRegenTime = Time.time;

			// repair
			m_health += 1;

			// update effects
			UpdateFX();
		}
	}

	/// <summary>
	/// Returns true only when this hit captured the node. Health is refilled before the owner
	/// changes.
	/// </summary>
	public bool AttackSynapse(Player attacker) {
		// take 1 point off health
		m_health--;
		m_lastDamageTime = Time.time;

		// Example: a node at 1 health drops to 0, is reset to 16 and goes to the attacker.
		if (m_health <= 0) {
			// switch ownership
			m_health = m_maxHealth;
			ChangeOwner(attacker);
			return true;
		}

		// update effects
		UpdateFX();
		
		return false;
	}

	public void CacheDistances() {
		// cache distances to all neurons from this synapse
		m_neuronDistances = new ArrayList();
		foreach (Neuron neuron in m_worldManager.Neurons) {
			CachedNeuronDistance cache;
			cache.neuron = neuron;
			cache.distance = Vector3.Distance(transform.position, neuron.transform.position);
			m_neuronDistances.Add(cache);
		}
	}

	public void ConnectTo(Synapse other) {
		if (!other) {
			Debug.LogError("Trying to connect to a null synapse!");
			return;
		}
		// Checking both sides stops an existing link from being added twice.
		if (m_connections.Contains(other) || other.m_connections.Contains(this)) {
			return;
		}
		m_connections.Add(other);
		other.m_connections.Add(this);

		// recheck what this is already hovering over
		m_worldManager.HumanPlayer.UpdateHover();
	}

	public void ConnectToAxon(Axon axon) {
		m_axons.Add(axon);
	}

	public Axon FindAxonTo(Synapse other) {
		foreach (Axon axon in m_axons) {
			Synapse[] conns = axon.GetConnections();
			if ((conns[0] == this && conns[1] == other) || 
			    (conns[0] == other && conns[1] == this)) {
				return axon;
			}
		}
		return null;
	}

	// returns the smallest distance from any neuron that this synapse owns
	public float FindBestDistanceTo(Player player) {
		// This sentinel is returned when no cached neuron belongs to the player, including when
		// CacheDistances has not run.
		float smallest = 1000000f;
		for (int i = 0; i < m_neuronDistances.Count; i++) {
			CachedNeuronDistance cache = (CachedNeuronDistance)m_neuronDistances[i];
			if (cache.neuron.GetOwner() == player) {
				smallest = Mathf.Min(smallest, cache.distance);
			}
		}
		if (smallest == 1000000f) {
			Debug.LogWarning("No distance info for " + name + " to " + player.name);
		}
		return smallest;
	}

	// grow!
	public void Grow() {
		// First pass: start axons to unconnected nodes of other owners that are in range and pass
		// IsConnectionSafe.
		foreach (Synapse synapse in m_worldManager.Synapses) {
			if (synapse == this) {
				continue;
			}
			if (m_connections.Contains(synapse)) {
				continue;
			}
			if (Vector3.Distance(transform.position, synapse.transform.position) > m_connectionLength) {
				continue;
			}
			if (synapse.m_owner == m_owner) {
				continue;
			}
			if (!Axon.IsConnectionSafe(transform.position, synapse.transform.position)) {
				continue;
			}
			StartAxonTo(synapse);
		}
		// Second pass: the same for neurons, whatever their owner.
		foreach (Neuron neuron in m_worldManager.Neurons) {
			if (neuron == this) {
				continue;
			}
			if (m_connections.Contains(neuron)) {
				continue;
			}
			if (Vector3.Distance(transform.position, neuron.transform.position) > m_connectionLength) {
				continue;
			}
			if (!Axon.IsConnectionSafe(transform.position, neuron.transform.position)) {
				continue;
			}
			StartAxonTo(neuron);
		}

		// try new node growth
		for (int i = 0; i < m_numToGrow; i++) {
			// try each angle starting at some random point
			bool grown = false;
			int numIntervals = (int)(360f / m_angleInterval);
			// The int Random.Range excludes its maximum, so the start index is 0 to 18. Index 5
			// starts at 90 degrees, and the loop then steps through all 20 directions.
			float curAngle = Random.Range(0, numIntervals - 1) * m_angleInterval;
			for (int j = 0; j < numIntervals; j++, curAngle += m_angleInterval) {
				Quaternion randomRotation = Quaternion.AngleAxis(curAngle, Vector3.forward);
				// Rotating (0, 10, 0) about Z puts candidate nodes on a circle of radius
				// m_growthDistance in the XY plane.
				Vector3 dir = randomRotation * new Vector3(0f, m_growthDistance, 0f);
				Vector3 newSynapsePos = transform.position + dir;

				if (!m_worldManager.IsAreaValid(newSynapsePos, m_validationRadius)) {
					// area's not valid, try again
					continue;
				}
				if (!Axon.IsConnectionSafe(transform.position, newSynapsePos)) {
					// area's not valid, try again
					continue;
				}

				// spawn a new synapse
				Synapse newSynapse = (Synapse)Object.Instantiate(m_synapsePrefab, newSynapsePos, Quaternion.identity);
				newSynapse.name = "Synapse" + (s_nextSynapseId++).ToString();
				// The node starts at zero scale and remembers the prefab scale as its target, so
				// Update can grow it in.
				newSynapse.m_isGrowing = true;
				newSynapse.m_growthStartTime = Time.time;
				newSynapse.m_targetScale = newSynapse.transform.localScale;
				newSynapse.transform.localScale = Vector3.zero;
				// Caching right away means FindBestDistanceTo works on the new node at once.
				newSynapse.CacheDistances();

				// start the new node with its creator's owner
				newSynapse.ChangeOwner(m_owner);
				// The node is added after the scan over Synapses above has finished.
				m_worldManager.Synapses.Add(newSynapse);

				StartAxonTo(newSynapse);

				grown = true;
				break;
			}
			// If no direction fits, further attempts would fail the same way, so growth stops.
			if (!grown) {
				// no point repeating
				break;
			}
		}

		// recheck what this is already hovering over
		m_worldManager.HumanPlayer.UpdateHover();
	}

	public bool RepairSynapse() {
		// Adds one point, capped at max health. Returns true once the node is full.
		m_health = Mathf.Min(m_health + 1, m_maxHealth);
		UpdateFX();
		return m_health == m_maxHealth;
	}

	public void ScheduleCascade(Player newOwner, float timeTillChange) {
		m_cascadeNewOwner = newOwner;
		// Update applies the change on the first frame at or after this time.
		m_cascadeChangeTime = Time.time + timeTillChange;
	}

	public void SpawnCharge(Player instigator) {
		// A charge is spawned only when one is ready, and spawning uses one up.
		if (instigator.GetChargesReady() > 0) {
			// spawn a charge and send it off
			Charge newCharge = (Charge)Object.Instantiate(m_chargePrefab, Vector3.zero, Quaternion.identity);
			newCharge.PrepareCharge(instigator, this);
			instigator.ConsumeCharge();
		}
	}

	public void StartAxonTo(Synapse other) {
		if (!other) {
			Debug.LogError("Trying to grow an axon to a null synapse!");
			return;
		}
		if (m_connections.Contains(other) || other.m_connections.Contains(this)) {
			return;
		}

		// Another growing axon in the SPREAD state that already joins this pair, in either
		// direction, also cancels the new one.
		foreach (Axon axon in m_worldManager.Axons) {
			if (axon.GetState() != Axon.AxonState.SPREAD) {
				continue;
			}
			Synapse[] conns = axon.GetConnections();
			if ((conns[0] == this && conns[1] == other) || 
			    (conns[0] == other && conns[1] == this)) {
				return;
			}
		}

		// The axon is placed halfway between the two nodes.
		Axon newAxon = (Axon)Object.Instantiate(m_axonPrefab, transform.position + (other.transform.position - transform.position) * 0.5f, Quaternion.identity);
		newAxon.SetConnections(this, other);
		m_worldManager.Axons.Add(newAxon);
	}

	public virtual void UpdateFX() {
		// Each particle colour keeps its alpha and is blended from the grey of the owner colour
		// toward the full colour by health fraction. At 8 of 16 health the blend is halfway.
		// Unowned nodes use white.
		GameObject fx = transform.Find("PulseFX").gameObject;
		ParticleAnimator pulse = (ParticleAnimator)fx.GetComponent(typeof(ParticleAnimator));
		Color[] colors = pulse.colorAnimation;
		Color color = m_owner ? m_owner.m_color : Color.white;
		for (int i = 0; i < colors.Length; i++) {
			Color aboveLum = new Color(color.r, color.g, color.b, colors[i].a);
			Color belowLum = new Color(aboveLum.grayscale, aboveLum.grayscale, aboveLum.grayscale, aboveLum.a);
			colors[i] = Color.Lerp(belowLum, aboveLum, (float)m_health / (float)m_maxHealth);
		}
		pulse.colorAnimation = colors;
		
		// update light FX
		Light light = (Light)fx.GetComponent(typeof(Light));
		if (light) {
			light.color = color;
		}

		// Axons are refreshed so they follow this node's new colour.
		foreach (Axon axon in m_axons) {
			axon.UpdateFX();
		}
	}

	/// <summary>
	/// Clearing the flag and calling OnMouseEnter again rebuilds the preview path for the current
	/// links.
	/// </summary>
	public void UpdateHover() {
		if (m_hasMouse) {
			// toggle the mouse over thing
			m_hasMouse = false;
			OnMouseEnter();
		}
	}

}
