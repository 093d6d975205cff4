/*
 * Inspector data attached to one waypoint object; EntityShadow reads its jump flag to choose the
 * shadow height.
 */
using UnityEngine;

public class EnemyWayPointDescr : MonoBehaviour
{
	public enum SpawnAnim {
		NONE,
		SPAWN1
	}

	public enum Weapon {
		DEFAULT,
		SHURIKEN,
        BOMB
	}

	public enum JumpAnim {
		JUMP1,
		JUMP2
	}

	public enum UnspawnAnim {
		NONE,
		UNSPAWN1
	}

	public SpawnAnim spawAnim;
	public GameObject spawnSmokeEffect;
	public float stopTime;
	public Weapon weapon;
	public bool jump;
	public JumpAnim jumpAnim;
	public bool teleport;
	public UnspawnAnim unspawAnim;
	public GameObject unspawnSmokeEffect;

	/// <summary>
	/// Hidden from the inspector, so these keep -1 until code assigns them.
	/// </summary>
	[HideInInspector]
	public float speed = -1;

	[HideInInspector]
	public float shootTime = -1;

	[HideInInspector]
	public float jumpCoeff = -1;

	[HideInInspector]
	public int waypointLoopId = -1;
}
