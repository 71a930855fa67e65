using UnityEngine;
using System.Collections;

public partial class Synapse : MonoBehaviour {

	public void ChangeOwner(Player newOwner) {
		// a pending cascade is settled by this change
		m_cascadeNewOwner = null;

		Player oldOwner = m_owner;
		bool isNeuron = this is Neuron;
		int charges = m_worldManager.m_chargesPerPlayer;
		if (oldOwner) {
			if (isNeuron) {
				oldOwner.DecrementNeuronsOwned();
				oldOwner.SetMaxCharges(oldOwner.GetMaxCharges() - charges);
			} else {
				oldOwner.DecrementSynapsesOwned();
			}
		}
		if (newOwner) {
			if (isNeuron) {
				// each neuron held is worth m_chargesPerPlayer charges, readied at once
				newOwner.IncrementNeuronsOwned();
				newOwner.SetMaxCharges(newOwner.GetMaxCharges() + charges);
				for (int i = 0; i < charges; i++) {
					newOwner.RecycleCharge();
				}
			} else {
				newOwner.IncrementSynapsesOwned();
			}
		}

		m_owner = newOwner;
		UpdateFX();
		Object.Instantiate(m_captureFxPrefab, transform.position, Quaternion.identity);

		// every AI rescores this node as a goal
		Player[] players = (Player[])FindObjectsOfType(typeof(Player));
		foreach (Player player in players) {
			if (player is AiPlayer) {
				((AiPlayer)player).UpdateGoalScore(this);
			}
		}

		// losing the last neuron eliminates the old owner
		if (isNeuron && oldOwner && oldOwner.GetNeuronsOwned() == 0) {
			oldOwner.Eliminate(newOwner, (Neuron)this);
		}
	}

}
