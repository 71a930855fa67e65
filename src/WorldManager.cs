/*
 * Runs one match from menu to teardown. The menu in OnGUI reads the AI count and difficulty, and
 * StartGame uses them to spawn the human and AI players, scatter neurons, have each player claim
 * one, then activate the AIs and seed their goal scores. EndGame only schedules the end. Two
 * seconds later Update removes charges, disables synapses and neurons and stops every AI, which
 * switches OnGUI to the game-over panel. Its End Game button destroys every spawned object and
 * returns to the start menu. The Synapses, Neurons and Axons lists are shared registries that
 * AiPlayer also reads.
 */
using UnityEngine;
using System.Collections;

public class WorldManager : MonoBehaviour
{
	public struct WorldLimit
	{
		public Vector3 position;
		public float radius;
	}

	/// <summary>
	/// Cleared at the top of each StartGame. The End Game button destroys the game object of every
	/// entry, and AiPlayer walks Neurons to find its nearest enemy.
	/// </summary>
	public ArrayList Synapses;
	public ArrayList Neurons;
	public ArrayList Axons;

	public Player HumanPlayer;
	
	/// <summary>
	/// Index 0 colors the human and index i + 1 colors AI i, so the eight entries cover the default
	/// slider maximum of 7 AIs plus the human.
	/// </summary>
	public Color[] m_playerColors =
	{
		new Color(0.5f, 1.0f, 0.5f, 1.0f),
		new Color(1.0f, 0.33f, 0.33f, 1.0f),
		new Color(0.33f, 0.33f, 1.0f, 1.0f),
		new Color(1.0f, 1.0f, 0.33f, 1.0f),
		new Color(0.33f, 1.0f, 1.0f, 1.0f),
		new Color(1.0f, 0.33f, 1.0f, 1.0f),
		new Color(1.0f, 0.66f, 0.33f, 1.0f),
		new Color(0.33f, 0.66f, 1.0f, 1.0f)
	};

	public Player m_humanPlayerPrefab;
	public AiPlayer m_aiPlayerPrefab;
	public Neuron m_neuronPrefab;

	public float m_worldExtentsX = 128.0f;
	public float m_worldExtentsY = 128.0f;
	/// <summary>
	/// Parallel arrays indexed with the same i by IsAreaValid and the gizmo, so there must be at
	/// least as many radii as positions.
	/// </summary>
	public Vector3[] m_worldLimitPositions;
	public float[] m_worldLimitRadii;

	public int m_chargesPerPlayer = 25;
	public int m_neuronsPerPlayer = 3;

	public float m_guiMinAiPlayers = 1.0f;
	public float m_guiMaxAiPlayers = 7.0f;
	public float m_minActionDelay = 1.0f;
	public float m_maxActionDelay = 8.0f;
	public float m_actionDelayVariation = 0.25f;
	
	/// <summary>
	/// m_endgameRequested is set by EndGame and consumed by Update once m_endgameTime passes.
	/// m_isEndgame then keeps the game-over panel up until End Game is pressed.
	/// </summary>
	protected bool m_gameIsActive = false;
	protected bool m_endgameRequested = false;
	protected float m_endgameTime;
	protected bool m_isEndgame = false;
	protected bool m_playerWins = false;

	protected float m_guiNumAiPlayers = 3.0f;
	protected float m_difficulty = 0.5f;
	protected float m_baseActionDelay = 4.0f;

	public WorldManager()
	{
		Synapses = new ArrayList();
		Neurons = new ArrayList();
		Axons = new ArrayList();
	}

	// Use this for initialization
	void Start()
	{
		CameraControl cameraControl = (CameraControl)FindObjectOfType(typeof(CameraControl));
		cameraControl.BlendTo(new Vector3(0.0f, 0.0f, cameraControl.transform.position.z), 1.0f, 1.0f);
	}

	// Update is called once per frame
	void Update()
	{
		// Clearing the request below makes this teardown run only once per ended game.
		if (m_endgameRequested && Time.time > m_endgameTime)
		{
			m_isEndgame = true;
			m_endgameRequested = false;

			Object[] arr = FindObjectsOfType(typeof(Charge));
			foreach (Charge charge in arr)
			{
				Destroy(charge.gameObject);
			}

			// Disabling the components stops their per-frame updates while leaving them on screen
			// for the game-over view.
			foreach (Synapse synapse in Synapses)
			{
				synapse.enabled = false;
			}

			foreach (Neuron neuron in Neurons)
			{
				neuron.enabled = false;
			}

			// Deactivated AIs return early from Update and UpdateGoalScore, so they stop acting
			// even if charges remain.
			Player[] players = (Player[])FindObjectsOfType(typeof(Player));
			foreach (Player player in players)
			{
				if (player is AiPlayer)
				{
					((AiPlayer)player).DeactivateAi();
				}
			}

			m_gameIsActive = false;
		}
		else if (m_isEndgame)
		{
			// The blend is re-issued every frame while the game-over panel is up.
			CameraControl cameraControl = (CameraControl)FindObjectOfType(typeof(CameraControl));
			cameraControl.BlendTo(new Vector3(0.0f, 0.0f, cameraControl.transform.position.z), 1.0f, 1.0f);
		}
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.white;
		Vector3 min = Vector3.zero;
		// DrawWireCube takes a center and a full size, so this draws a box centered on the origin
		// spanning ±extents, the same range StartGame picks neuron positions from.
		Vector3 max = new Vector3(m_worldExtentsX * 2.0f, m_worldExtentsY * 2.0f, 0.0f);
		Gizmos.DrawWireCube(min, max);

		if (m_worldLimitPositions != null && m_worldLimitRadii != null)
		{
			Gizmos.color = Color.green;
			for (int i = 0; i < m_worldLimitPositions.Length; ++i)
			{
				Gizmos.DrawWireSphere(m_worldLimitPositions[i], m_worldLimitRadii[i]);
			}
		}
	}

	void OnGUI()
	{
		Rect workInProgressLabelRect = new Rect(10.0f, Screen.height - 20.0f, 400.0f, 20.0f);
		GUI.Label(workInProgressLabelRect, "WORK IN PROGRESS");

		// Don't clutter the gui
		if (m_gameIsActive)
		{
			// Easy endgame
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				// A null winner makes m_playerWins false whenever a human player exists, so
				// quitting early counts as a defeat.
				EndGame(null);
			}
			return;
		}

		// Set up some constants
		int guiWidth = 400;
		int guiHeight = 225;
		int guiPadding = 16;
		int guiRowHeight = 30;
		int guiLabelWidth = 100;
		// With the defaults this is 400 - (100 + 48) = 252, leaving room for the label, the slider
		// and three paddings.
		int guiControlWidth = guiWidth - (guiLabelWidth + guiPadding * 3);
		int guiButtonWidth = 100;
		int guiButtonHeight = guiRowHeight;
		
		if (m_isEndgame)
		{
			Rect groupRect = new Rect(Screen.width / 2 - guiWidth / 2, Screen.height / 2 - guiHeight / 2, guiWidth, guiHeight);
			GUI.BeginGroup(groupRect, "");
			
			// The game-over box is only half the group height because it holds just two labels and
			// one button.
			Rect boxRect = new Rect(0.0f, 0.0f, guiWidth, guiHeight / 2);
			GUI.Box(boxRect, "");
			
			Rect titleLabelRect = new Rect(guiPadding, guiPadding, guiWidth - guiPadding * 2, guiRowHeight);
			GUI.Label(titleLabelRect, "Game Over");
			Rect subtitleLabelRect = new Rect(guiPadding, guiPadding + guiRowHeight, guiWidth - guiPadding * 2, guiRowHeight);
			GUI.Label(subtitleLabelRect, (!m_playerWins ? "You have been defeated!" : "You are the winner!"));
			
			Rect button1Rect = new Rect(guiWidth - (guiPadding + guiButtonWidth), (guiHeight / 2) - (guiPadding + guiButtonHeight), guiButtonWidth, guiButtonHeight);
			if (GUI.Button(button1Rect, "End Game"))
			{
				// Clearing this sends the next GUI pass to the start menu. The lists still hold
				// destroyed entries until StartGame clears them.
				m_isEndgame = false;

				foreach (Synapse synapse in Synapses)
				{
					Destroy(synapse.gameObject);
				}
				foreach (Neuron neuron in Neurons)
				{
					Destroy(neuron.gameObject);
				}
				foreach (Axon axon in Axons)
				{
					Destroy(axon.gameObject);
				}
				Player[] players = (Player[])FindObjectsOfType(typeof(Player));
				foreach (Player player in players)
				{
					Destroy(player.gameObject);
				}

				CameraControl cameraControl = (CameraControl)FindObjectOfType(typeof(CameraControl));
				cameraControl.m_targetPlayer = null;
				HumanPlayer = null;
			}

			GUI.EndGroup();
		}
		else
		{
			Rect groupRect = new Rect(Screen.width / 2 - guiWidth / 2, Screen.height / 2 - guiHeight / 2, guiWidth, guiHeight);
			GUI.BeginGroup(groupRect, "");
			
			Rect boxRect = new Rect(0.0f, 0.0f, guiWidth, guiHeight);
			GUI.Box(boxRect, "");
			
			Rect titleLabelRect = new Rect(guiPadding, guiPadding, guiWidth - guiPadding * 2, guiRowHeight);
			GUI.Label(titleLabelRect, "CORTEX ver. 2.13.2010");
			Rect subtitleLabelRect = new Rect(guiPadding, guiPadding + 12, guiWidth - guiPadding * 2, guiRowHeight);
			GUI.Label(subtitleLabelRect, "By Sam Carter - http://www.studio.example");

			Rect aiPlayersLabelRect = new Rect(guiPadding, guiPadding + guiRowHeight * 2, guiLabelWidth, guiRowHeight);
			GUI.Label(aiPlayersLabelRect, "AI Players:\t" + ((int)m_guiNumAiPlayers).ToString());
			Rect aiPlayersControlRect = new Rect(guiPadding * 2 + guiLabelWidth, guiPadding + guiRowHeight * 2, guiControlWidth, guiRowHeight);
			// Rounding snaps the slider to whole player counts, and the label and StartGame cast
			// it to int.
			m_guiNumAiPlayers = Mathf.Round(GUI.HorizontalSlider(aiPlayersControlRect, m_guiNumAiPlayers, m_guiMinAiPlayers, m_guiMaxAiPlayers));

			Rect difficultyLabelRect = new Rect(guiPadding, guiPadding + guiRowHeight * 3, guiLabelWidth, guiRowHeight);
			GUI.Label(difficultyLabelRect, "Difficulty:\t" + ((int)(m_difficulty * 100.0f)).ToString() + "%");
			Rect difficultyControlRect = new Rect(guiPadding * 2 + guiLabelWidth, guiPadding + guiRowHeight * 3, guiControlWidth, guiRowHeight);
			m_difficulty = GUI.HorizontalSlider(difficultyControlRect, m_difficulty, 0.0f, 1.0f);

			Rect button1Rect = new Rect(guiPadding, guiPadding + guiRowHeight * 5, guiButtonWidth, guiButtonHeight);
			if (GUI.Button(button1Rect, "Quit Game"))
			{
				Application.Quit();
			}

			Rect button2Rect = new Rect(guiWidth - (guiPadding + guiButtonWidth), guiPadding + guiRowHeight * 5, guiButtonWidth, guiButtonHeight);
			if (GUI.Button(button2Rect, "START GAME"))
			{
				// force a range that's larger at low difficulties and smaller at high difficulties, centered on the base action value
				m_baseActionDelay = m_minActionDelay + (1.0f - m_difficulty) * (m_maxActionDelay - m_minActionDelay);
				StartGame();
			}

			GUI.EndGroup();
		}
	}
	
	/* Public Member Functions */
	public void EndGame(Player winner)
	{
		if (!m_endgameRequested)
		{
			// Later calls are ignored, so repeated end requests cannot push the two-second timer
			// back.
			m_endgameRequested = true;
			m_endgameTime = Time.time + 2.0f;

			m_playerWins = (winner == HumanPlayer);

			CameraControl cameraControl = (CameraControl)FindObjectOfType(typeof(CameraControl));
			cameraControl.BlendTo(new Vector3(0.0f, 0.0f, cameraControl.transform.position.z), 1.0f, 1.0f);
		}
	}

	/// <summary>
	/// Rejects the spot if any collider overlaps the sphere. Otherwise it accepts only a center
	/// lying strictly inside at least one limit sphere. The radius is not applied to the limits,
	/// and an empty limits array rejects every point.
	/// </summary>
	public bool IsAreaValid(Vector3 point, float radius)
	{
		// see if we need to check for collisions
		if (Physics.CheckSphere(point, radius))
		{
			return false;
		}

		// see if not at least one world limit is satisfied
		bool isWithinRange = false;
		for (int i = 0; i < m_worldLimitPositions.Length; ++i)
		{
			if (Vector3.Distance(point, m_worldLimitPositions[i]) < m_worldLimitRadii[i])
			{
				isWithinRange = true;
				break;
			}
		}

		return isWithinRange;
	}

	/* Private Member Functions */
	void StartGame()
	{
		Synapses.Clear();
		Neurons.Clear();
		Axons.Clear();

		// The human is at index 0 and AI i is at index i + 1, so the array size is the AI count
		// plus one.
		Player[] players = new Player[(int)m_guiNumAiPlayers + 1];

		// Spawn the player at the center of the world
		HumanPlayer = (Player)Instantiate(m_humanPlayerPrefab, Vector3.zero, Quaternion.identity);
		HumanPlayer.name = "HumanPlayer";
		HumanPlayer.m_color = m_playerColors[0];
		players[0] = HumanPlayer;

		// Spawn each AI player at the center of the world
		for (int i = 0; i < (int)m_guiNumAiPlayers; ++i)
		{
			AiPlayer aiPlayer = (AiPlayer)Instantiate(m_aiPlayerPrefab, Vector3.zero, Quaternion.identity);
			aiPlayer.name = "AiPlayer" + (i + 1).ToString();
			aiPlayer.m_color = m_playerColors[i + 1];
			// For example, difficulty 0.5 with the default delays gives a base of 1 + 0.5 * 7 =
			// 4.5. With variation 0.25 each AI then waits between 3.375 and 5.625 seconds before
			// acting.
			aiPlayer.m_minActionDelay = m_baseActionDelay - (m_baseActionDelay * m_actionDelayVariation);
			aiPlayer.m_maxActionDelay = m_baseActionDelay + (m_baseActionDelay * m_actionDelayVariation);
			players[i + 1] = aiPlayer;
		}

		// Point the camera at the player
		CameraControl cameraControl = (CameraControl)FindObjectOfType(typeof(CameraControl));
		cameraControl.m_targetPlayer = HumanPlayer;

		// Spawn nodes per team
		int neuronsToSpawn = players.Length * m_neuronsPerPlayer;
		// Counting from 1 names the neurons Neuron1 onward. For example, 3 AIs give 4 players * 3
		// = 12 neurons.
		for (int i = 1; i <= neuronsToSpawn; ++i)
		{
			// look for a location that is valid for spawning
			Vector3 position = Vector3.zero;
			int tries = 0;
			do
			{
				position = new Vector3(Random.Range(-m_worldExtentsX, m_worldExtentsX), Random.Range(-m_worldExtentsY, m_worldExtentsY), 0.0f);
				++tries;
			} while (!IsAreaValid(position, Neuron.s_validationRadius) && tries < 100);

			// make sure we were able to find a spawn spot
			if (tries >= 100)
			{
				Debug.Log("Couldn't find a valid spawn location for Neuron" + i.ToString());
				break;
			}

			// Spawn the neuron and store it
			Neuron neuron = (Neuron)Instantiate(m_neuronPrefab, position, Quaternion.identity);
			neuron.name = "Neuron" + i.ToString();
			Neurons.Add(neuron);
		}

		// Cache distances
		foreach (Neuron neuron in Neurons)
		{
			// Runs only after every neuron exists so each cache sees the full set, and before
			// claiming so players can use the cached distances.
			neuron.CacheDistances();
		}
		
		// Give each team a neuron
		foreach (Player player in players)
		{
			player.ClaimNeuron();
		}

		// Start all AI players
		foreach (Player player in players)
		{
			// Activation must come before goal scoring, because UpdateGoalScore returns
			// immediately for an AI that is not playing.
			if (player is AiPlayer)
			{
				((AiPlayer)player).ActivateAi();
			}
		}

		// Score all goals with all ai players
		foreach (Player player in players)
		{
			if (player is AiPlayer)
			{
				// Each AI scores every synapse and neuron as a goal. For a goal it has not seen
				// before, UpdateGoalScore also adds a paired target entry that ScoreTargets later
				// rescores.
				foreach (Synapse synapse in Synapses)
				{
					((AiPlayer)player).UpdateGoalScore(synapse);
				}
				foreach (Neuron neuron in Neurons)
				{
					((AiPlayer)player).UpdateGoalScore(neuron);
				}
			}
		}

		// Let the games begin!
		m_gameIsActive = true;
	}
}
