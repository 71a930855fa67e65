using UnityEngine;
using System.Collections;

public class AiPlayer : Player
{
	/// <summary>
	/// Pairs a synapse with a score. In both lists, lower scores mean more attractive, and 1000000
	/// marks an entry as excluded.
	/// </summary>
	public struct TargetScore
	{
		public Synapse target;
		public float score;
	}

	public bool m_showPlayerInfo = false;
	public bool m_showGoals = false;
	public bool m_showTargets = false;
	
	protected bool m_isPlaying = false;
	/// <summary>
	/// m_goalSet is kept sorted by ascending score, so index 0 is the current best goal.
	/// m_targetSet holds one entry for every goal ever added, in unsorted order.
	/// </summary>
	protected ArrayList m_goalSet = new ArrayList();
	protected ArrayList m_targetSet = new ArrayList();
	protected bool m_preparingAction = false;
	protected float m_actionReadyTime;
	protected Player m_mostDangerousEnemy = null;
	protected Player m_mostProximateEnemy = null;

	public float m_minActionDelay = 2.0f;
	public float m_maxActionDelay = 6.0f;
	
	public float m_neuronScalar = 1.0f;
	public float m_neutralNeuronScalar = 1.0f;
	public float m_dangerousEnemyScalar = 1.0f;
	public float m_proximateEnemyScalar = 1.0f;

	public float m_enemyTargetWeight = 1.0f;
	public float m_friendlyTargetWeight = 1.0f;

	/* Public Member Functions */
	public AiPlayer() : base()
	{
	}

	public void ActivateAi()
	{
		m_isPlaying = true;
	}

	public void DeactivateAi()
	{
		m_isPlaying = false;
	}

	void OnGUI()
	{
		Camera camera = (Camera)FindObjectOfType(typeof(Camera));
		
		if (m_showPlayerInfo)
		{
			GUI.color = m_color;
			Rect playerRect = new Rect(Screen.width - 10 - 200, 10.0f, 200.0f, 20.0f);
			GUI.Label(playerRect, name);
			
			if (m_mostDangerousEnemy)
			{
				GUI.color = m_mostDangerousEnemy.m_color;
				Rect enemyRect = new Rect(Screen.width - 10 - 200, 30.0f, 200.0f, 20.0f);
				GUI.Label(enemyRect, "DANGER: " + m_mostDangerousEnemy.name);
			}
			
			if (m_mostProximateEnemy)
			{
				GUI.color = m_mostProximateEnemy.m_color;
				Rect enemyRect = new Rect(Screen.width - 10 - 200, 50.0f, 200.0f, 20.0f);
				GUI.Label(enemyRect, "NEARBY: " + m_mostProximateEnemy.name);
			}
		}
		
		if (m_showGoals)
		{
			// Goal Values
			for (int i = 0; i < m_goalSet.Count; ++i)
			{
				TargetScore targetScore = (TargetScore)m_goalSet[i];
				// Entries at the 1000000 exclusion score are hidden from these debug displays.
				if (targetScore.score < 1000000.0f)
				{
					// Goals are colored from green for the best rank to red for the worst.
					float t = (float)i / (float)m_goalSet.Count;
					Color displayColor = new Color(t, 1.0f - t, 0.0f, 1.0f);
					GUI.color = displayColor;
					Vector3 screenPos = camera.WorldToScreenPoint(targetScore.target.transform.position + new Vector3(0.0f, 2.0f, 0.0f));
					Rect displayRect = new Rect(screenPos.x - 64.0f, Screen.height - screenPos.y - 20.0f, 128.0f, 20.0f);
					GUI.Box(displayRect, "GOAL: " + targetScore.score.ToString());
				}
			}
		}
		
		if (m_showTargets)
		{
			// Target Values
			for (int i = 0; i < m_targetSet.Count; ++i)
			{
				TargetScore targetScore = (TargetScore)m_targetSet[i];
				if (targetScore.score < 1000000.0f)
				{
					float intensity = Mathf.Clamp(targetScore.score / 100.0f, 0.0f, 1.0f);
					Color displayColor = new Color(1.0f - intensity, 1.0f - intensity, 1.0f - intensity, 1.0f);
					GUI.color = displayColor;
					Vector3 screenPos = camera.WorldToScreenPoint(targetScore.target.transform.position + new Vector3(0.0f, 2.0f, 0.0f));
					Rect displayRect = new Rect(screenPos.x - 64.0f, Screen.height - screenPos.y, 128.0f, 20.0f);
					GUI.Box(displayRect, "TARG: " + targetScore.score.ToString());
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if (m_isDisabled || !m_isPlaying)
		{
			return;
		}
		
		if (m_preparingAction)
		{
			if (Time.time >= m_actionReadyTime)
			{
				// We're ready to go!
				m_preparingAction = false;
				
				// Find the target score we're thinking of spawning a charge at
				int goalIndex = 0;
				
				// Score all the targets so we know which one to spawn towards if it is valid
				ScoreTargets(((TargetScore)m_goalSet[goalIndex]).target);
				
				// Easy-ish way to do a sort
				int targetIndex = -1; // index in the targetset we should target
				int maxSearches = 0;
				int totalSearches = 0;
				int maxAllowedSearches = 20;
				// Each outer pass walks one rank deeper in ascending score, so pass k selects the
				// k-th lowest distinct score. If its path fails, the next pass tries the following
				// rank, for at most 20 ranks.
				while (targetIndex < 0 && totalSearches < maxAllowedSearches)
				{
					++maxSearches;
					++totalSearches;
					
					float lastScore = -1.0f; // score we just inspected in the target set (who's score should be greater than or equal to the current score)
					for (int i = 0; i < maxSearches; ++i)
					{
						// Check all scores, find the lowest one that is greater than our previously inspected one
						int nextBestIndex = -1;
						float nextBestScore = 1000000.0f;
						for (int j = 0; j < m_targetSet.Count; ++j)
						{
							TargetScore targetScore = (TargetScore)m_targetSet[j];
							float score = targetScore.score;
							// A strict greater-than against lastScore skips ties, so targets
							// sharing an equal score are reachable only through the first one
							// found.
							if (score < nextBestScore && score > lastScore)
							{
								nextBestIndex = j;
								nextBestScore = score;
							}
						}

						if (nextBestIndex >= 0)
						{
							// Change our target to the next best and record this as the most recent inspected
							targetIndex = nextBestIndex;
							lastScore = nextBestScore;
						}
						else
						{
							// Uh-oh... we ran out!
							break;
						}
					}

					// Last sanity check for validity
					if (targetIndex >= 0)
					{
						// A charge is spawned only when the path finder reports a route from this
						// player to the target.
						if (m_pathFinder.FindBestPathTo(((TargetScore)m_targetSet[targetIndex]).target, this))
						{
							// we found a good target and path to get there... woot!
							TargetScore targetScore = (TargetScore)m_targetSet[targetIndex];
							targetScore.target.SpawnCharge(this);
							break;
						}
						else
						{
							// An invalid target... undo our search for it
							targetIndex = -1;
						}
					}
				}
				
				// Did we not find a target??
				if (targetIndex < 0)
				{
					Debug.Log(name + " couldn't find a reachable target for goal " + ((TargetScore)m_goalSet[goalIndex]).target.name);
				}
			}
		}
		else if (GetChargesReady() > 0)
		{
			// Task
			m_preparingAction = true;
			// Once charges are ready, a random delay between the min and max settings passes
			// before the next action is taken.
			m_actionReadyTime = Time.time + Random.Range(m_minActionDelay, m_maxActionDelay);
		}
	}

	void ScoreTargets(Synapse goal)
	{
		if (m_isDisabled || !m_isPlaying)
		{
			return;
		}

		// Rescore existing targets
		for (int i = 0; i < m_targetSet.Count; ++i)
		{
			bool isValid = true;
			TargetScore targetScore = (TargetScore)m_targetSet[i];
			if (targetScore.target.GetOwner() == this)
			{
				// If it's a neuron we control, then don't bother
				if (targetScore.target is Neuron)
				{
					isValid = false;
					targetScore.score = 1000000.0f;
				}
				// A friendly synapse with four or more connections is excluded. A friendly synapse
				// below that limit stays valid.
				if (targetScore.target.GetConnections().Count >= 4)
				{
					isValid = false;
					targetScore.score = 1000000.0f;
				}
			}
			else if (targetScore.target == goal)
			{
				// If it's the goal we're targetting, then it's valid
				targetScore.score = 0.0f;
			}
			else
			{
				// Check to see if we have a connection to it.. if so, then it's valid, if not, then we need to attempt to find one or find a target closer
				bool foundConnection = false;
				foreach (Synapse synapse in targetScore.target.GetConnections())
				{
					if (synapse.GetOwner() == this)
					{
						foundConnection = true;
						break;
					}
				}
				if (!foundConnection)
				{
					isValid = false;
					targetScore.score = 1000000.0f;
				}
			}
			
			// Still valid? If so, then update score with dist
			if (isValid)
			{
				targetScore.score = Vector3.Distance(targetScore.target.transform.position, goal.transform.position);
				// Weight target based on ownership status... adjust these weights to play with the AI's behavior
				if (targetScore.target.GetOwner() == this)
				{
					// Dividing by a weight makes a larger weight more attractive. Clamping at 0.01
					// avoids division by zero or by a negative weight.
					targetScore.score = targetScore.score / Mathf.Max(m_friendlyTargetWeight, 0.01f);
				}
				else
				{
					targetScore.score = targetScore.score / Mathf.Max(m_enemyTargetWeight, 0.01f);
				}
			}
			m_targetSet[i] = targetScore;
		}
	}

	public void UpdateGoalScore(Synapse goal)
	{
		if (m_isDisabled || !m_isPlaying)
		{
			return;
		}

		// Find our most dangerous enemy (because we love bragging rights)
		float mostDangerousAmount = 1.0f;
		Player[] players = (Player[])FindObjectsOfType(typeof(Player));
		foreach (Player player in players)
		{
			if (player == this)
			{
				continue;
			}
			
			float maxCharges = player.GetMaxCharges();
			if (maxCharges >= mostDangerousAmount)
			{
				m_mostDangerousEnemy = player;
				mostDangerousAmount = maxCharges;
			}
		}
		
		// Find our most physically proximate enemy
		float leastDistance = 1000000.0f;
		foreach (Neuron neuron in m_worldManager.Neurons)
		{
			if (neuron.GetOwner() == this)
			{
				continue;
			}
			
			float dist = neuron.FindBestDistanceTo(this);
			if (dist < leastDistance)
			{
				leastDistance = dist;
				// Neutral neurons are not skipped by the owner check, so this can record null as
				// the most proximate enemy.
				m_mostProximateEnemy = neuron.GetOwner();
			}
		}

		// Find the TargetScore this synapse is assigned to... if it's not there, it needs a new one
		TargetScore targetScore;
		int targetIndex = m_goalSet.Count;
		for (int i = 0; i < m_goalSet.Count; ++i)
		{
			TargetScore ts = (TargetScore)m_goalSet[i];
			if (ts.target == goal)
			{
				targetIndex = i;
				break;
			}
		}

		// A goal seen for the first time also gets a matching entry in m_targetSet, which keeps
		// the two sets covering the same objects.
		if (targetIndex == m_goalSet.Count)
		{
			// Create one
			targetScore.target = goal;
			targetScore.score = 1000000.0f;
			
			// Create a paired Target Score for this same object as well
			TargetScore ts;
			ts.target = goal;
			ts.score = 1000000.0f;
			m_targetSet.Add(ts);
		}
		else
		{
			// Grab the pre-existing target score
			targetScore = (TargetScore)m_goalSet[targetIndex];
			// The existing entry is removed so it can be reinserted at its new sorted position
			// below.
			m_goalSet.RemoveAt(targetIndex);
		}
		
		// Score the thing!
		Player owner = targetScore.target.GetOwner();
		if (owner == this)
		{
			// Don't be stupid...
			targetScore.score = 1000000.0f;
		}
		else
		{
			targetScore.score = targetScore.target.FindBestDistanceTo(this);
			
			// A score boost for neurons
			if (targetScore.target is Neuron)
			{
				targetScore.score = targetScore.score * m_neuronScalar;
			}
			
			// A neutral owner equals a null m_mostProximateEnemy, so both checks below are kept in
			// the enemy branch.
			if (owner == null)
			{
				// Low-priority for neutral
				targetScore.score = targetScore.score * m_neutralNeuronScalar;
			}
			else
			{
				// Medium-priority for enemies
				if (owner == m_mostDangerousEnemy)
				{
					targetScore.score = targetScore.score * m_dangerousEnemyScalar;
				}
				
				// High-priority for enemies in proximity
				if (owner == m_mostProximateEnemy)
				{
					targetScore.score = targetScore.score * m_proximateEnemyScalar;
				}
			}
		}
		
		// This is slow, but since we don't need to generate goal paths too frequently it'll be okay for now
		bool inserted = false;
		for (int i = 0; i < m_goalSet.Count; ++i)
		{
			// The entry is inserted before the first score that is equal or greater, so among
			// equal scores the newest comes first.
			if (((TargetScore)m_goalSet[i]).score >= targetScore.score)
			{
				m_goalSet.Insert(i, targetScore);
				inserted = true;
				break;
			}
		}
		if (!inserted)
		{
			m_goalSet.Add(targetScore);
		}
	}
}
