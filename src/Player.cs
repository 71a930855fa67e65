/*
 * Holds one player's state: charge counts, counts of owned neurons and synapses, and a preview
 * path that is built through the attached PathFinder and drawn as child line objects. ClaimNeuron
 * gives the player a starting neuron and points the camera at it when that camera targets this
 * player. Eliminate hands every owned synapse and neuron to the eliminator with a delay that grows
 * with distance, destroys this player's charges, disables the player and ends the game once no
 * other player is still active. A synapse waypoint lasts only while the left mouse button is held,
 * and it reroutes the preview path through itself.
 */
using System.Collections;
using UnityEngine;

public class Player : MonoBehaviour
{
	//=========================================================================
	// PUBLIC VARIABLES
	//=========================================================================
	public GameObject		m_previewPrefab;
	public bool				m_isDisabled	= false;
	public Synapse			m_waypoint		= null;
	public Color			m_color			= Color.green;

	//=========================================================================
	// PROTECTED VARIABLES
	//=========================================================================
    protected WorldManager	m_worldManager;
	protected int			m_maxCharges;
	/// <summary>
	/// ConsumeCharge lowers this count with no lower bound, while RecycleCharge raises it only up
	/// to m_maxCharges.
	/// </summary>
	protected int			m_chargesReady;
	protected int			m_synapsesOwned;
	protected int			m_neuronsOwned;
	/// <summary>
	/// Gates GetPreviewPath and GetPreviewPathLength, which read the PathFinder's stored path only
	/// while this is set.
	/// </summary>
	protected bool			m_hasPreviewPath;
	protected PathFinder	m_pathFinder;
	/// <summary>
	/// A defection starts after this delay plus the distance divided by m_cascadeSpeed; a synapse
	/// 320 units away flips after 0.75 + 320 / 160 = 2.75 seconds.
	/// </summary>
	protected float			m_cascadeDelay	= 0.75f;
	protected float			m_cascadeSpeed	= 160.0f;

	//=========================================================================
	// PUBLIC FUNCTIONS
	//=========================================================================
	public void ConsumeCharge()
	{
		m_chargesReady--;
	}

	public void DecrementNeuronsOwned()
	{
		m_neuronsOwned--;
	}

	public void DecrementSynapsesOwned()
	{
		m_synapsesOwned--;
	}

	public int GetChargesReady()
	{
		return m_chargesReady;
	}

	public int GetMaxCharges()
	{
		return m_maxCharges;
	}

	public int GetNeuronsOwned()
	{
		return m_neuronsOwned;
	}

	public ArrayList GetPreviewPath()
	{
		return (m_hasPreviewPath ? m_pathFinder.GetPath() : null);
	}

	public float GetPreviewPathLength()
	{
		return (m_hasPreviewPath ? m_pathFinder.GetPathDistance() : 0.0f);
	}

	public int GetSynapsesOwned()
	{
		return m_synapsesOwned;
	}

	public bool HasPreviewPath()
	{
		return m_hasPreviewPath;
	}

	public void IncrementNeuronsOwned()
	{
		m_neuronsOwned++;
	}

	public void IncrementSynapsesOwned()
	{
		m_synapsesOwned++;
	}

	public void RecycleCharge()
	{
		// With a maximum of 3 and 3 ready, the count stays at 3.
		m_chargesReady = Mathf.Min(m_chargesReady + 1, m_maxCharges);
	}

	public void SetMaxCharges(int c)
	{
		m_maxCharges = c;
	}

	//=========================================================================
	// UNITY FUNCTIONS
	//=========================================================================
	void Awake()
	{
		// Every path query below goes through this component, so it is looked up once when the
		// object wakes.
		m_pathFinder	= (PathFinder)GetComponent(typeof(PathFinder));
		if(!m_pathFinder)
		{
			Debug.LogError("'" + this.name + "' missing PathFinder component");
		}

		// Get references to managers
		m_worldManager	= (WorldManager)FindObjectOfType(typeof(WorldManager));
	}

	void OnDrawGizmos()
	{
		if(m_waypoint)
		{
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere(m_waypoint.transform.position, 5.0f);
		}
	}

	void OnGUI()
	{
		Rect labelRect = new Rect(10.0f, 10.0f, 100.0f, 20.0f);
		GUI.Label(labelRect, "Charges: " + GetChargesReady().ToString() + " / " + m_maxCharges.ToString());
	}

	/*
	 * Update()
	 */
	void Update()
	{
		// Clearing the waypoint on release means a waypoint is honoured only during a held
		// left-button drag.
		if(m_waypoint && !Input.GetMouseButton(0))
		{
			m_waypoint = null;
		}
	}

	//=========================================================================
	// PUBLIC FUNCTIONS
	//=========================================================================

	/*
	 * ClaimNeuron
	 */
	public void ClaimNeuron()
	{
		Neuron unclaimedNeuron = null;
		// The search starts at a random index, scans to the end of the list, then wraps from 0 up
		// to that start, and claims the first neuron that has no owner.
		int randomStart = Random.Range(0, m_worldManager.Neurons.Count - 1);
		
		// First attempt a random claim
		for(int i = randomStart; i < m_worldManager.Neurons.Count; i++)
		{
			if(((Neuron)m_worldManager.Neurons[i]).GetOwner() == null)
			{
				unclaimedNeuron = ((Neuron)m_worldManager.Neurons[i]);
				((Neuron)m_worldManager.Neurons[i]).ChangeOwner(this);
				break;
			}
		}

		if(!unclaimedNeuron)
		{
			for(int i = 0; i < randomStart; i++)
			{
				if(((Neuron)m_worldManager.Neurons[i]).GetOwner() == null)
				{
					unclaimedNeuron = ((Neuron)m_worldManager.Neurons[i]);
					((Neuron)m_worldManager.Neurons[i]).ChangeOwner(this);
					break;
				}
			}
		}

		if(!unclaimedNeuron)
		{
			Debug.Log(this.name + " couldn't find a Neuron to claim");
			// With every neuron owned, the player cannot take part, so its whole GameObject is
			// destroyed.
			Destroy(this.gameObject);
			return;
		}

		// Snap to neuron
		unclaimedNeuron.Grow();

		// Blend camera to selected neuron
		CameraControl cameraControl = (CameraControl)FindObjectOfType(typeof(CameraControl));
		if(cameraControl && cameraControl.m_targetPlayer == this)
		{
			// The z offset of -10 places the camera target in front of the neuron, and BlendTo
			// eases to zoom fraction 0.25 over one second.
			Vector3 blendTarget = unclaimedNeuron.transform.position + new Vector3(0.0f, 0.0f, -10.0f);
			cameraControl.BlendTo(blendTarget, 0.25f, 1.0f);
		}
	}

	/*
	 * CreatePreviewPath
	 */
	public void CreatePreviewPath(Synapse dest)
	{
		if(m_isDisabled)
		{
			return;
		}

		if(m_hasPreviewPath)
		{
			DestroyPreviewPath();
		}

		// Reset before searching so that a failed search leaves no preview.
		m_hasPreviewPath	= false;
		ArrayList path		= null;

		// Check if player is targeting a synapse instead of a neuron
		if(m_waypoint)
		{
			// If it's a neuron, find the waypoint to the destination and path through that
			if(m_waypoint is Neuron)
			{
				// With a neuron waypoint the preview covers only the leg from the waypoint to the
				// destination, not from the player to the waypoint.
				m_pathFinder.SetDestination(m_waypoint, dest);
				if(m_pathFinder.m_state == PathFinder.SearchState.Success)
				{
					path = m_pathFinder.GetPath();
					m_hasPreviewPath = true;
				}
			}
			else
			{
				// Get best path to waypoint
				if(m_pathFinder.FindBestPathTo(m_waypoint, this))
				{
					// Store whatever path we found to the waypoint
					path = m_pathFinder.GetPath();

					// Now try to find a path to the destination
					m_pathFinder.SetDestination(m_waypoint, dest);
					if(m_pathFinder.m_state == PathFinder.SearchState.Success)
					{
						// We have a path from our position -> waypoint -> destination, so we need to combine those paths
						ArrayList destinationPath = m_pathFinder.GetPath();
						// The second leg begins at the waypoint where the first leg ends, so its
						// first entry is dropped to avoid listing it twice. SetPath stores the
						// joined list, so GetPreviewPath returns it afterwards.
						destinationPath.RemoveAt(0);
						path.AddRange(destinationPath);
						m_pathFinder.SetPath(path);
						m_hasPreviewPath = true;
					}
					else
					{
						path = null;
						m_hasPreviewPath = false;
					}
				}
			}		
		}
		else
		{
			m_hasPreviewPath = m_pathFinder.FindBestPathTo(dest, this);
			if(m_hasPreviewPath)
			{
				path = m_pathFinder.GetPath();
			}
		}

		if(m_hasPreviewPath)
		{
			// One line segment is made for each pair of neighbouring nodes, so a path of n nodes
			// gives n - 1 child lines, each drawn 2 units behind the nodes in z.
			for(int i = 0; i < (path.Count - 1); i++)
			{
				GameObject	previewObject	= (GameObject)Instantiate(m_previewPrefab, this.transform.position, Quaternion.identity);
				previewObject.transform.parent = this.transform;
				LineRenderer lineRenderer = ((LineRenderer)previewObject.GetComponent(typeof(LineRenderer)));
				lineRenderer.SetVertexCount(2);
				lineRenderer.SetPosition(0, ((Synapse)path[i]).transform.position + new Vector3(0.0f, 0.0f, 2.0f));
				lineRenderer.SetPosition(1, ((Synapse)path[i + 1]).transform.position + new Vector3(0.0f, 0.0f, 2.0f));
			}
		}
	}

	/*
	 * DestroyPreviewPath
	 */
	public void DestroyPreviewPath()
	{
		if(!m_hasPreviewPath)
		{
			return;
		}

		// Preview lines are found as LineRenderer children, and a LineRenderer on the player's own
		// object is kept.
		LineRenderer[] lineRenderers = GetComponentsInChildren<LineRenderer>();
		foreach(LineRenderer renderer in lineRenderers)
		{
			if(renderer.gameObject != this.gameObject)
			{
				Destroy(renderer.gameObject);
			}
		}

		m_hasPreviewPath = false;
	}

	/*
	 * Eliminate
	 */
	public void Eliminate(Player eliminator, Neuron lastNeuron)
	{
		Debug.Log(this.name + " has been eliminated by " + eliminator.name);

		// All Synapses defect
		foreach(Synapse synapse in m_worldManager.Synapses)
		{
			if(synapse.GetOwner() == this)
			{
				float	dist		= Vector3.Distance(lastNeuron.transform.position, synapse.transform.position);
				float	cascadeTime	= (m_cascadeDelay + (dist / m_cascadeSpeed));
				synapse.ScheduleCascade(eliminator, cascadeTime);
			}
		}

		// All Neurons defect
		foreach(Neuron neuron in m_worldManager.Neurons)
		{
			if(neuron.GetOwner() == this)
			{
				float	dist		= Vector3.Distance(lastNeuron.transform.position, neuron.transform.position);
				float	cascadeTime = (m_cascadeDelay + (dist / m_cascadeSpeed));
				neuron.ScheduleCascade(eliminator, cascadeTime);
			}
		}
		
		// All Charges disappear
		Charge[] charges = (Charge[])FindObjectsOfType(typeof(Charge));
		foreach(Charge charge in charges)
		{
			if(charge.GetOwner() == this)
			{
				charge.DestroyCharge();
			}
		}

		// Set before the count below, so this player is never counted as active.
		m_isDisabled = true;

		// Destroy outgoing lines
		if(m_hasPreviewPath)
		{
			DestroyPreviewPath();
		}

		Player[]	players		= (Player[])FindObjectsOfType(typeof(Player));
		int			aliveCount	= 0;
		foreach(Player player in players)
		{
			// Count players that are not eliminator and are not disabled
			if((player != eliminator) && !player.m_isDisabled)
			{
				aliveCount++;
			}
		}

		if(aliveCount == 0)
		{
			m_worldManager.EndGame(eliminator);
		}
	}

	/*
	 * UpdateHover
	 */
	public void UpdateHover()
	{
		// Each synapse and neuron in the world refreshes its own hover state.
		foreach(Synapse synapse in m_worldManager.Synapses)
		{
			synapse.UpdateHover();
		}

		foreach(Neuron neuron in m_worldManager.Neurons)
		{
			neuron.UpdateHover();
		}
	}
}
