// The start: builds the scene that Unity would load, then runs frames of 1/30 s from typed commands.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// The scene lives in Engine's static state, so BuildScene must run before Run. Each frame that a
/// command runs advances Time by c_frameTime, so 30 frames make one second.
/// </summary>
public static class Program
{
	const float c_frameTime = 1f / 30f;

	// arguments: an optional seed for Random, and --ai-debug
	public static void Main(string[] args)
	{
		// Vector3.ToString formats with the current culture, so the invariant culture makes
		// printed and parsed numbers use '.' on any machine.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		bool aiDebug = false;
		foreach (string arg in args)
		{
			if (arg == "--ai-debug")
			{
				aiDebug = true;
			}
			else
			{
				// Any argument other than --ai-debug is taken as the seed, and a later one
				// replaces an earlier one. A non-integer throws out of Main before the scene is
				// built.
				Random.seed = int.Parse(arg);
			}
		}
		BuildScene(aiDebug);
		Run(Console.In, Console.Out);
	}

	// the camera and the WorldManager, with the prefabs that the game instantiates
	public static void BuildScene(bool aiDebug)
	{
		// Reset clears the scene, clock and input, so a second call starts from nothing. Only the
		// camera and WorldManager are passed to AddToScene below, and the prefabs are not.
		Engine.Reset();
		GameObject previewPrefab = new GameObject("Preview");
		previewPrefab.AddComponent<LineRenderer>();
		GameObject axonObject = new GameObject("Axon");
		axonObject.AddComponent<LineRenderer>();
		Axon axonPrefab = axonObject.AddComponent<Axon>();
		Charge chargePrefab = new GameObject("Charge").AddComponent<Charge>();
		GameObject captureFxPrefab = new GameObject("CaptureFX");

		Synapse synapsePrefab = NodePrefab<Synapse>("Synapse");
		Neuron neuronPrefab = NodePrefab<Neuron>("Neuron");
		// Neuron derives from Synapse, so both node prefabs fit in one array and get the same
		// references, including the synapse prefab itself.
		foreach (Synapse node in new Synapse[] { synapsePrefab, neuronPrefab })
		{
			node.m_chargePrefab = chargePrefab;
			node.m_synapsePrefab = synapsePrefab;
			node.m_axonPrefab = axonPrefab;
			node.m_captureFxPrefab = captureFxPrefab;
		}

		AiPlayer aiPrefab = PlayerPrefab<AiPlayer>("AiPlayer", previewPrefab);
		aiPrefab.m_showPlayerInfo = aiDebug;
		aiPrefab.m_showGoals = aiDebug;
		aiPrefab.m_showTargets = aiDebug;

		GameObject cameraObject = new GameObject("Main Camera");
		// Only x and y matter for the camera's screen mapping, so world (0,0) appears at the
		// screen centre, pixel 400 300.
		cameraObject.transform.position = new Vector3(0f, 0f, -10f);
		cameraObject.AddComponent<Camera>();
		cameraObject.AddComponent<CameraControl>();
		Engine.AddToScene(cameraObject);

		WorldManager worldManager = new GameObject("WorldManager").AddComponent<WorldManager>();
		worldManager.m_humanPlayerPrefab = PlayerPrefab<Player>("Player", previewPrefab);
		worldManager.m_aiPlayerPrefab = aiPrefab;
		worldManager.m_neuronPrefab = neuronPrefab;
		// The world is limited to a single circle of radius 128 around the origin.
		worldManager.m_worldLimitPositions = new Vector3[] { Vector3.zero };
		worldManager.m_worldLimitRadii = new float[] { 128f };
		Engine.AddToScene(worldManager.gameObject);
	}

	/// <summary>
	/// PathFinder's Awake and Charge both look up the Player and the PathFinder on the same
	/// GameObject, so both components go on one prefab.
	/// </summary>
	static T PlayerPrefab<T>(string name, GameObject previewPrefab) where T : Player
	{
		GameObject prefab = new GameObject(name);
		T player = prefab.AddComponent<T>();
		prefab.AddComponent<PathFinder>();
		player.m_previewPrefab = previewPrefab;
		return player;
	}

	static T NodePrefab<T>(string name) where T : Synapse
	{
		GameObject prefab = new GameObject(name);
		T node = prefab.AddComponent<T>();
		// This radius-1 collider is what mouse picking and Physics.CheckSphere measure against.
		prefab.AddComponent<SphereCollider>().radius = 1f;
		GameObject pulse = new GameObject("PulseFX");
		pulse.transform.parent = prefab.transform;
		// The pulse's alpha goes from 0 up to 1 and back down to 0.
		pulse.AddComponent<ParticleAnimator>().colorAnimation = new Color[] { new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f) };
		pulse.AddComponent<Light>();
		return node;
	}

	// one command a line, until the input ends or Quit Game is pressed
	public static void Run(TextReader input, TextWriter output)
	{
		// One frame runs before any input, so Start and a first OnGUI have run and show has
		// controls to list.
		Engine.RunFrame(c_frameTime);
		string line;
		// The loop stops at the end of input or once Application.Quit has set QuitRequested.
		while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
		{
			string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			// A bad number, a missing argument (an out-of-range index on words), an unknown key
			// name or an unknown command is reported for that line and reading goes on. Any other
			// exception ends the run.
			try
			{
				if (words.Length > 0)
				{
					Command(words, output);
				}
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException)
			{
				output.WriteLine("can't read: " + line);
			}
			// Flushing after every line lets a program driving this one see each reply before it
			// sends the next command.
			output.Flush();
		}
	}

	static void Command(string[] words, TextWriter output)
	{
		switch (words[0])
		{
			case "wait":
				// Seconds are rounded to whole frames: "wait 1" runs 30 frames, "wait 0.04" runs
				// 1, and "wait 0.01" runs none.
				for (int i = (int)Math.Round(Number(words[1]) / c_frameTime); i > 0 && !Engine.QuitRequested; i--)
				{
					Engine.RunFrame(c_frameTime);
				}
				break;
			case "move":
				// Pixels have their origin at the bottom-left, as show prints them. The frame that
				// follows delivers the hover messages.
				Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0f);
				Engine.RunFrame(c_frameTime);
				break;
			case "press":
			case "release":
				// A frame runs so the change of button state is seen as a press or a release edge
				// within that frame.
				Input.SetMouseButton(int.Parse(words[1]), words[0] == "press");
				Engine.RunFrame(c_frameTime);
				break;
			case "click":
				// A click takes three frames. The last one sees the left-button release that
				// GUI.Button and OnMouseUp react to.
				Command(new string[] { "move", words[1], words[2] }, output);
				Command(new string[] { "press", "0" }, output);
				Command(new string[] { "release", "0" }, output);
				break;
			case "key":
				// key and axis run no frame. The key counts as down during the next frame that
				// another command runs, and the axis keeps its value until it is set again.
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
				break;
			case "axis":
				Input.SetAxis(words[1], Number(words[2]));
				break;
			case "show":
				Show(output);
				break;
			default:
				throw new FormatException();
		}
	}

	static float Number(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	// the last frame's GUI, with centres in the pixels that move and click take, then the world
	static void Show(TextWriter output)
	{
		// GUI rects have their origin at the top-left, so the centre's y is flipped: a rect (10,
		// 20, 100, 40) prints "60 560".
		foreach (GuiControl control in Engine.Controls)
		{
			output.WriteLine(control.kind + " \"" + control.text + "\" at " + Pixels(control.rect.x + control.rect.width / 2f, Screen.height - control.rect.y - control.rect.height / 2f));
		}
		Camera camera = (Camera)Object.FindObjectOfType(typeof(Camera));
		output.WriteLine("Camera at " + camera.transform.position + ", size " + camera.orthographicSize.ToString("0.0", CultureInfo.InvariantCulture));
		foreach (Player player in (Player[])Object.FindObjectsOfType(typeof(Player)))
		{
			output.WriteLine(player.name + ": charges " + player.GetChargesReady() + " / " + player.GetMaxCharges() + ", neurons " + player.GetNeuronsOwned() + ", synapses " + player.GetSynapsesOwned());
		}
		foreach (Synapse node in (Synapse[])Object.FindObjectsOfType(typeof(Synapse)))
		{
			Vector3 screen = camera.WorldToScreenPoint(node.transform.position);
			// GetOwner() is tested as a bool through Unity's Object conversion, so a node with no
			// owner prints "none".
			output.WriteLine(node.name + ": owner " + (node.GetOwner() ? node.GetOwner().name : "none") + ", health " + node.GetHealth() + " / " + node.GetMaxHealth() + ", connections " + node.GetConnections().Count + ", at " + Pixels(screen.x, screen.y));
		}
	}

	static string Pixels(float x, float y)
	{
		// Math.Round rounds halves to even, so 2.5 prints as 2 and 3.5 as 4.
		return Math.Round(x).ToString(CultureInfo.InvariantCulture) + " " + Math.Round(y).ToString(CultureInfo.InvariantCulture);
	}
}
