/*
 * Links this object to an associated enemy GameObject.
 */
using UnityEngine;

public class EnemyCapsuleInfo : MonoBehaviour {
		public GameObject enemyGo;
		}
