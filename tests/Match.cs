using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Plays the start's typed commands on the scene that the start builds.
static class Match
{
	public static string Play(string commands)
	{
		StringWriter output = new StringWriter();
		Program.Run(new StringReader(commands), output);
		return output.ToString();
	}

	// START GAME from the menu with one AI player, at the difficulty under the slider's x
	public static void Start(int seed, string difficultyX = "332")
	{
		Random.seed = seed;
		Program.BuildScene(false);
		Play("click 333 321\nclick " + difficultyX + " 291\nclick 534 231\nwait 1.5");
	}

	public static WorldManager World { get { return (WorldManager)Object.FindObjectOfType(typeof(WorldManager)); } }
	public static Player Human { get { return World.HumanPlayer; } }
	public static AiPlayer Ai { get { return (AiPlayer)Object.FindObjectOfType(typeof(AiPlayer)); } }

	public static Neuron NeuronOf(Player player)
	{
		foreach (Neuron neuron in World.Neurons)
		{
			if (neuron.GetOwner() == player)
			{
				return neuron;
			}
		}
		return null;
	}

	public static Synapse SynapseOf(Player player, int index)
	{
		foreach (Synapse synapse in World.Synapses)
		{
			if (synapse.GetOwner() == player && index-- == 0)
			{
				return synapse;
			}
		}
		return null;
	}

	// the node's screen point, in the pixels that move and click take
	public static string Point(Synapse node)
	{
		Vector3 point = ((Camera)Object.FindObjectOfType(typeof(Camera))).WorldToScreenPoint(node.transform.position);
		return point.x + " " + point.y;
	}

	// centres the camera on the node and returns its screen point
	public static string Aim(Synapse node)
	{
		((Camera)Object.FindObjectOfType(typeof(Camera))).transform.position = node.transform.position + new Vector3(0f, 0f, -10f);
		return "400 300";
	}

	// n clicks on the node, then time for the charges to arrive from the player's neuron
	public static void Send(Synapse node, int n)
	{
		string point = Aim(node);
		for (int i = 0; i < n; i++)
		{
			Play("click " + point);
		}
		Play("wait " + (Vector3.Distance(NeuronOf(Human).transform.position, node.transform.position) / 20f + 0.5f));
	}
}
