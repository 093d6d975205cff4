/*
 * Any collider carrying EnemyCapsuleInfo makes its enemy receive OnTrapDamageEnter.
 */
using UnityEngine;

public class TrapDamageTrigger:MonoBehaviour {
	
	private void OnTriggerEnter(Collider other) {
		EnemyCapsuleInfo info = other.gameObject.GetComponent<EnemyCapsuleInfo>();
		if (info!=null) {
			info.enemyGo.SendMessage("OnTrapDamageEnter", SendMessageOptions.RequireReceiver);			
		}
	}
}
