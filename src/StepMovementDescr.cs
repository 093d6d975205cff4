/*
 * Holds per-object settings: a speed that defaults to 5, plus the noStop and unequipWeapons flags.
 */
using UnityEngine;

public class StepMovementDescr : MonoBehaviour {
	public float vel = 5.0f;
	public bool noStop;
	public bool unequipWeapons;
}
