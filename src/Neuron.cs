using UnityEngine;

// A neuron is a synapse that is worth charges to its owner; losing the last one eliminates a player.
public class Neuron : Synapse {

	// clearance kept around a new neuron when a match spawns them
	public static float s_validationRadius = 20f;

}
