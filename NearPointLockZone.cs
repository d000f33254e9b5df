/*
 * Sets isLocked while a collider on the "chassie" layer is inside this object's trigger box, and
 * clears it when one leaves.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class NearPointLockZone : MonoBehaviour {
	[HideInInspector]
	public bool	isLocked;

	void OnTriggerEnter(Collider other) {
		if(other.collider.gameObject.layer == LayerMask.NameToLayer("chassie")) isLocked = true;
	}

	void OnTriggerExit(Collider other) {
		if(other.collider.gameObject.layer == LayerMask.NameToLayer("chassie")) isLocked = false;
	}
}
