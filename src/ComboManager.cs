/*
 * Counts a combo value up to comboMax, where zero or less means there is no cap, and tracks the
 * highest value reached. Both values reset when a level starts, while ResetCombo clears only the
 * current value.
 */
using UnityEngine;

public class ComboManager : MonoBehaviour {
	public int comboMax = 50;
	
	public int ComboValue { get{return comboValue;} }
	public int MaxComboReached { get{return maxComboReached;} }
	
	private int comboValue;
	private int maxComboReached;
	
	public void IncreaseCombo() {
		comboValue++;
		if(comboValue > comboMax && comboMax > 0) {
			comboValue = comboMax;
		}
		if(maxComboReached < comboValue) {
			maxComboReached = comboValue;
		}
	}
	
	public void ResetCombo() {
		comboValue = 0;
	}
	
	void Awake() {
		comboValue = 0;
	}
	
	void OnLevelStarted() {
		comboValue = 0;
		maxComboReached = 0;
	}
}
