/*
 * Controls a boss trap held up by supports: SetupTrap resets it and marks how many supports are
 * used, EnableTrap arms them and collapses the shield, DisableTrap disarms them. Broken supports
 * are reported back, and when none are left the breaking animation plays; its end is passed to the
 * LevelBossSamuraiManager found on LevelRoot. The shield trembles on boss steps while the trap is
 * disabled, and the trap is disabled when samurai boss gameplay starts.
 */
using UnityEngine;
using System.Collections.Generic;

public class PalafitteTrap:MonoBehaviour {

	public List<PalafitteSupport> supportList;
	public GameObject trapDamage;
	public List<GameObject> trapBrokenFxList;
	public GameObject trapShield;
	public GameObject trapLight;

	private LevelBossSamuraiManager levelBossSamuraiManager;
	private Animation anim;
	private Animation trapShieldAnim;
	private bool trapEnabled;
	private int supportCount;
	private int supportsLeft;

	/// <summary>
	/// Always walks five supports, so supportList needs at least five entries; those below the
	/// count are set up as used.
	/// </summary>
	public void SetupTrap(int _supportCount) {
		anim.Stop("Boss1Trap1_Breaking_EDIT");
		anim.Play("Boss1Trap1_Stay_EDIT");
		supportCount = _supportCount;
		supportsLeft = _supportCount;
		for (int i=0; i<5; i++) {
			supportList[i].OnSetupTrap(i < supportCount);	
		}	
		foreach (GameObject go in trapBrokenFxList) {
			go.GetComponent<ParticleSystem>().Stop();
		}
		trapDamage.SetActive(false);
	}
	
	public void EnableTrap() {
		// Only the used supports change; the rest keep their SetupTrap state.
		for (int i=0; i<supportCount; i++) {
			supportList[i].OnTrapEnabled(i < supportCount);	
		}
		foreach (GameObject go in trapBrokenFxList) {
			go.GetComponent<ParticleSystem>().Stop();
		}
		if (trapShieldAnim != null) {
			trapShieldAnim.Play("BossTrapShieldCollapse_EDIT");
		}
		trapEnabled = true;
	}
	
	public void DisableTrap() {
		Debug.Log("DisableTrap");
		for (int i=0; i<supportCount; i++) {
			supportList[i].OnTrapDisabled();	
		}
		foreach (GameObject go in trapBrokenFxList) {
			go.GetComponent<ParticleSystem>().Stop();
		}
		if (trapShieldAnim != null) {
			// Speed 0 holds the tremble clip still; OnBossStep plays it at speed 1.
			trapShieldAnim["BossTrapShieldTremble_EDIT"].speed = 0;
			trapShieldAnim.Play("BossTrapShieldTremble_EDIT");
		}
		trapEnabled = false;
	}
	
	public void OnSupportBroken(GameObject supportGo) {
		// Each broken support lowers the count of those left. The last one starts the breaking
		// animation and the others only cross-fade to the damaged pose.
		supportsLeft--;
		if (supportsLeft==0) {
			StartTrap();
		} else {
			anim.CrossFade("Boss1Trap1_Damaged_EDIT", 0.5f);
		}
	}

	public void OnBossStep() {
		if (trapEnabled == false && trapShieldAnim != null) {
			trapShieldAnim["BossTrapShieldTremble_EDIT"].speed = 1;
			trapShieldAnim.Play("BossTrapShieldTremble_EDIT");
		}
	}
	
	public void ShowTrapShield() {
		if (trapShield != null) {
			trapShield.SetActive(true);
			trapShieldAnim["BossTrapShieldTremble_EDIT"].speed = 0;
			trapShieldAnim.Play("BossTrapShieldTremble_EDIT");
		}
	}

	public void HideTrapShield() {
		if (trapShield != null) {
			trapShield.SetActive(false);
		}
	}
	
	public void ShowTrapLight() {
		if (trapLight != null) {
			trapLight.SetActive(true);
		}
	}
	
	public void HideTrapLight() {
		if (trapLight != null) {
			trapLight.SetActive(false);
		}
	}
	
	private void OnTrapAnimEnded() {
		levelBossSamuraiManager.OnTrapAnimEnded();
	}
	
	private void StartTrap() {
		anim.CrossFade("Boss1Trap1_Breaking_EDIT", 0.5f);
	}

	/// <summary>
	/// Without a shield object trapShieldAnim stays null, which the shield methods check.
	/// </summary>
	private void Awake() {
		anim = GetComponent<Animation>();
		if (trapShield != null) {
			trapShieldAnim = trapShield.GetComponent<Animation>();
		}
	}

	private void OnLevelStarted() {
		levelBossSamuraiManager = LevelRoot.Instance.gameObject.GetComponent<LevelBossSamuraiManager>();
		HideTrapShield();
	}

	private void OnStartSamuraiBossGameplay() {
		DisableTrap();
	}

}
