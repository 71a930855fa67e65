/*
 * Plays the game end to end through Match, which seeds Random, builds the scene and replays typed
 * commands such as click, move, wait and axis. The tests then read results through
 * FindObjectsOfType and the game's getters. Each test rebuilds the scene, so expected values
 * depend on the seed and on fixed screen points. Match turns off parallel runs because the scene
 * is static state.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class GameTests
{
	[Fact]
	public void StartGameFromTheMenuSetsUpTheMatch()
	{
		Match.Start(1);
		// The cast works because FindObjectsOfType builds an array of the requested type, and the
		// expected name order relies on scene order.
		Player[] players = (Player[])Object.FindObjectsOfType(typeof(Player));
		Assert.Equal(new string[] { "HumanPlayer", "AiPlayer1" }, players.Select(p => p.name));
		Assert.Equal(6, Match.World.Neurons.Count);
		foreach (Player player in players)
		{
			// One neuron gives a pool of 25 charges, and each player starts with that pool full.
			Assert.Equal(1, player.GetNeuronsOwned());
			Assert.Equal(25, player.GetChargesReady());
			Assert.Equal(25, player.GetMaxCharges());
		}
		// difficulty 0: a base delay of 8 s, plus or minus 25%
		Assert.Equal(6f, Match.Ai.m_minActionDelay, 3);
		Assert.Equal(10f, Match.Ai.m_maxActionDelay, 3);
	}

	[Fact]
	public void QuitGameStopsTheStart()
	{
		Program.BuildScene(false);
		Assert.Equal("", Match.Play("click 266 231\nshow"));
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void AClaimedNeuronGrowsSynapsesWhoseAxonsSpreadThenConnect()
	{
		// Seed 3 fixes the random layout before the scene is built, so the counts below hold for
		// this seed.
		Random.seed = 3;
		Program.BuildScene(false);
		// START GAME is clicked with no wait, so the checks see the new synapses before their
		// axons connect.
		Match.Play("click 534 231");
		Neuron neuron = Match.NeuronOf(Match.Human);
		Assert.Equal(3, Match.Human.GetSynapsesOwned());
		Assert.Empty(neuron.GetConnections());
		Assert.All(Match.World.Axons.Cast<Axon>(), axon => Assert.Equal(Axon.AxonState.SPREAD, axon.GetState()));

		Match.Play("wait 0.6");
		for (int i = 0; i < 3; i++)
		{
			Synapse synapse = Match.SynapseOf(Match.Human, i);
			Assert.Contains(synapse, neuron.GetConnections().Cast<Synapse>());
			// Links are checked both ways; a Neuron fits the Synapse cast because Match passes
			// neurons where it takes a Synapse.
			Assert.Contains(neuron, synapse.GetConnections().Cast<Synapse>());
		}
	}

	[Fact]
	public void HoveringANodeShowsARoutePreview()
	{
		Match.Start(4);
		Player human = Match.Human;
		Synapse synapse = Match.SynapseOf(human, 0);
		// Aim centres the camera on the synapse, so its fixed point 400 300 hovers it.
		Match.Play("move " + Match.Aim(synapse));
		Assert.Equal(new object[] { Match.NeuronOf(human), synapse }, human.GetPreviewPath().ToArray());
		Assert.Single(human.GetComponentsInChildren<LineRenderer>());

		Match.Play("move 1 1");
		Assert.False(human.HasPreviewPath());
		Assert.Empty(human.GetComponentsInChildren<LineRenderer>());
	}

	[Fact]
	public void ARouteEndsAtAnyonesNodeButPassesOnlyThroughOwnNodes()
	{
		Match.Start(5);
		Player human = Match.Human;
		Synapse middle = Match.SynapseOf(human, 0);
		// Growing middle and waiting 0.6 s lets its axons connect, which gives end, the fourth
		// human synapse, a route through middle.
		middle.Grow();
		Match.Play("wait 0.6");
		Synapse end = Match.SynapseOf(human, 3);
		PathFinder pathFinder = (PathFinder)human.GetComponent(typeof(PathFinder));
		Assert.True(pathFinder.FindBestPathTo(end, human));
		Assert.Equal(new object[] { Match.NeuronOf(human), middle, end }, pathFinder.GetPath().ToArray());
		Assert.Equal(20f, pathFinder.GetPathDistance(), 3);

		// Once the AI owns middle, middle can still end a route but cannot carry one, so end
		// becomes unreachable.
		middle.ChangeOwner(Match.Ai);
		Assert.True(pathFinder.FindBestPathTo(middle, human));
		Assert.False(pathFinder.FindBestPathTo(end, human));
		Assert.Equal(PathFinder.SearchState.NoPath, pathFinder.m_state);
	}

	[Fact]
	public void AClickSendsAChargeThatActsOnTheRoutesEnd()
	{
		Match.Start(6);
		Player human = Match.Human;
		Synapse synapse = Match.SynapseOf(human, 0);
		Match.Play("click " + Match.Aim(synapse));
		Assert.Equal(24, human.GetChargesReady());
		Assert.Equal(human, ((Charge)Object.FindObjectOfType(typeof(Charge))).GetOwner());

		Match.Play("wait 0.7");
		Assert.Equal(25, human.GetChargesReady());
		Assert.Null(Object.FindObjectOfType(typeof(Charge)));
		// it reached a node at full health, which grew
		Assert.True(human.GetSynapsesOwned() > 3);
	}

	[Fact]
	public void AWaypointDragSendsOneChargeAlongTheJoinedRoute()
	{
		Match.Start(7);
		Player human = Match.Human;
		Synapse waypoint = Match.SynapseOf(human, 0);
		Synapse target = Match.SynapseOf(human, 1);
		Match.Aim(Match.NeuronOf(human));
		Match.Play("move " + Match.Point(waypoint) + "\npress 0\nmove " + Match.Point(target) + "\nrelease 0");
		Assert.Equal(24, human.GetChargesReady());
		Assert.Single(Object.FindObjectsOfType(typeof(Charge)));

		// neuron, waypoint, neuron, target: 30 units at 20 a second, where the direct route takes 0.5 s
		Match.Play("wait 1.2");
		// At 1.2 s the 1.5 s trip is unfinished, so the charge is still out, although a charge on
		// the direct route would be back.
		Assert.Equal(24, human.GetChargesReady());
		Match.Play("wait 1");
		Assert.Equal(25, human.GetChargesReady());
		Assert.Single(waypoint.GetConnections());
		Assert.True(target.GetConnections().Count > 1);
	}

	[Fact]
	public void ChargesCaptureANodeWhichGrowsForItsNewOwner()
	{
		Match.Start(8);
		Player human = Match.Human;
		Neuron neutral = Match.NeuronOf(null);
		Match.NeuronOf(human).ConnectTo(neutral);
		Match.Send(neutral, 16);
		Assert.Equal(human, neutral.GetOwner());
		Assert.Equal(2, human.GetNeuronsOwned());
		// Two neurons give 2 × 25 = 50 charges, and the pool is full after the capture.
		Assert.Equal(50, human.GetMaxCharges());
		Assert.Equal(50, human.GetChargesReady());
		Assert.True(neutral.GetConnections().Count > 1);
	}

	[Fact]
	public void ACaptureMovesCountsAndChargesBetweenOwners()
	{
		Match.Start(9);
		Player human = Match.Human;
		AiPlayer ai = Match.Ai;
		Neuron second = Match.NeuronOf(null);
		second.ChangeOwner(ai);
		Assert.Equal(50, ai.GetMaxCharges());

		// Sixteen human hits take the AI's second neuron, which drops the AI back to one neuron
		// and 25 charges and raises the human to 50. The AI still holds a neuron, so it stays
		// enabled.
		for (int i = 0; i < 16; i++)
		{
			second.AttackSynapse(human);
		}
		Assert.Equal(1, ai.GetNeuronsOwned());
		Assert.Equal(25, ai.GetMaxCharges());
		Assert.Equal(50, human.GetMaxCharges());
		Assert.False(ai.m_isDisabled);

		Synapse synapse = Match.SynapseOf(ai, 0);
		int aiSynapses = ai.GetSynapsesOwned();
		for (int i = 0; i < 16; i++)
		{
			synapse.AttackSynapse(human);
		}
		Assert.Equal(aiSynapses - 1, ai.GetSynapsesOwned());
		Assert.Equal(4, human.GetSynapsesOwned());
	}

	[Fact]
	public void ADamagedNodeIsRepairedAndRegenerates()
	{
		Match.Start(10);
		Synapse synapse = Match.SynapseOf(Match.Human, 0);
		synapse.AttackSynapse(Match.Ai);
		synapse.AttackSynapse(Match.Ai);
		Assert.False(synapse.RepairSynapse());
		Assert.True(synapse.RepairSynapse());

		synapse.AttackSynapse(Match.Ai);
		// After one more hit, health is 15 at 0.9 s and back to 16, the number of hits a capture
		// needs, by 1.2 s.
		Match.Play("wait 0.9");
		Assert.Equal(15, synapse.GetHealth());
		Match.Play("wait 0.3");
		Assert.Equal(16, synapse.GetHealth());
	}

	[Fact]
	public void LosingTheLastNeuronEliminatesAPlayerAndEndsTheMatch()
	{
		Match.Start(11);
		Player human = Match.Human;
		AiPlayer ai = Match.Ai;
		Neuron aiNeuron = Match.NeuronOf(ai);
		Match.NeuronOf(human).ConnectTo(aiNeuron);
		Match.Send(aiNeuron, 16);
		Assert.Equal(human, aiNeuron.GetOwner());
		Assert.True(ai.m_isDisabled);

		// its synapses defect in a cascade, then the match ends
		Match.Play("wait 1.2");
		Assert.Equal(0, ai.GetSynapsesOwned());
		Assert.All(Match.World.Synapses.Cast<Synapse>(), synapse => Assert.Equal(human, synapse.GetOwner()));
		Assert.Contains("You are the winner!", Match.Play("wait 2\nshow"));

		string menu = Match.Play("click 534 331\nwait 0.1\nshow");
		Assert.Contains("START GAME", menu);
		Assert.Empty(Object.FindObjectsOfType(typeof(Player)));
		Assert.Empty(Object.FindObjectsOfType(typeof(Synapse)));
	}

	[Fact]
	public void EscapeEndsTheMatchAsADefeat()
	{
		Match.Start(12);
		Assert.Contains("You have been defeated!", Match.Play("key Escape\nwait 2.1\nshow"));
	}

	[Fact]
	public void AnAiPlayerSendsChargesAtItsTargets()
	{
		// A slider x of 583.9 picks a difficulty other than the default 332; within 6 s the AI is
		// expected to grow past its three synapses.
		Match.Start(13, "583.9");
		Match.Play("wait 6");
		Assert.True(Match.Ai.GetSynapsesOwned() > 3);
	}

	[Fact]
	public void TheCameraBlendsPansAndZoomsWithinItsLimits()
	{
		Program.BuildScene(false);
		Camera camera = (Camera)Object.FindObjectOfType(typeof(Camera));
		// the menu blends out to the whole world
		Match.Play("wait 1");
		Assert.Equal(100f, camera.orthographicSize, 3);

		// Holding KeyX for 1 s pans about 100 units; precision 0 compares the rounded x.
		Match.Play("axis KeyX 1\nwait 1\naxis KeyX 0");
		Assert.Equal(100f, camera.transform.position.x, 0);
		// Wheel up at the widest size of 100 stays there, and wheel down stops at the nearest size
		// of 5.
		Match.Play("axis MouseWheel 1\nwait 0.1");
		Assert.Equal(100f, camera.orthographicSize, 3);
		Match.Play("axis MouseWheel -1\nwait 0.1\naxis MouseWheel 0");
		Assert.Equal(5f, camera.orthographicSize, 3);

		// a blend of no time, asked for in the frame that runs it, lands on its target
		((CameraControl)camera.GetComponent(typeof(CameraControl))).BlendTo(new Vector3(1f, 2f, -10f), 0f, 0f);
		Engine.RunFrame(0f);
		Assert.Equal(2f, camera.transform.position.y, 3);
		Assert.Equal(5f, camera.orthographicSize, 3);
	}

	[Fact]
	public void LinksNeverCross()
	{
		Match.Start(14);
		Vector3 neuron = Match.NeuronOf(Match.Human).transform.position;
		Vector3 synapse = Match.SynapseOf(Match.Human, 0).transform.position;
		Vector3 middle = (neuron + synapse) * 0.5f;
		// across is the link direction turned a quarter turn, at a tenth of its length. So middle
		// ± across cuts the link at its midpoint, while middle + across to middle + 2·across stays
		// on one side of it.
		Vector3 across = new Vector3(neuron.y - synapse.y, synapse.x - neuron.x, 0f) * 0.1f;
		Assert.False(Axon.IsConnectionSafe(middle - across, middle + across));
		Assert.True(Axon.IsConnectionSafe(middle + across, middle + across * 2f));
	}
}
