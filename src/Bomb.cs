using UnityEngine;

/// <summary>
/// Pooled bomb. Launched, it flies on a gravity arc that reaches its target after flightTime and explodes there:
/// an enemy bomb (layer enemyBomb) hits the camera, a player bomb hits every enemy within radius. A shuriken
/// shoots it down without harm. It goes back to BombDatabase by UnspawnMe.
/// </summary>
public class Bomb : MonoBehaviour {

	public BombDatabase.BombType bombType;
	public float flightTime = 1.0f;
	public int damage = 10;
	public float radius = 3.0f;
	public GameObject explosionFx;

	GameManager gameManager;
	GameObject camRef;
	float launchTime = -1.0f;

	bool IsEnemyBomb {
		get { return gameObject.layer == LayerMask.NameToLayer("enemyBomb"); }
	}

	void Awake() {
		gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
		camRef = GameObject.FindGameObjectWithTag("MainCamera");
	}

	void OnEnable() {
		launchTime = -1.0f;
	}

	void BombLaunched(Vector3 target) {
		transform.parent = LevelRoot.Instance.transform;

		rigidbody.constraints = RigidbodyConstraints.None;
		rigidbody.collider.enabled = true;
		rigidbody.useGravity = true;
		rigidbody.isKinematic = false;
		// Start velocity of the arc from here to target in flightTime under gravity.
		rigidbody.velocity = (target - transform.position) / flightTime - Physics.gravity * (0.5f * flightTime);
		launchTime = TimeManager.GetTime;

		if(IsEnemyBomb)
			gameManager.NotifyEnemyBombLaunch(gameObject);
	}

	void Update() {
		if(launchTime >= 0.0f && TimeManager.GetTime - launchTime >= flightTime)
			Explode();
	}

	void Explode() {
		Health.HitData data = new Health.HitData();
		data.pos = transform.position;
		data.dir = rigidbody.velocity.normalized;
		data.hitDamageValue = damage;
		data.hitBy = Health.HitBy.BOMB;

		if(IsEnemyBomb) {
			camRef.SendMessage("OnHit", data, SendMessageOptions.DontRequireReceiver);
		} else {
			int enemyKilled = 0;
			foreach(GameObject go in GameObject.FindGameObjectsWithTag("enemy")) {
				Health health = go.GetComponent<EnemyCapsuleInfo>().enemyGo.GetComponent<Health>();
				// Dead enemies are skipped, so a kill counts once however many capsules an enemy has.
				if(!health.Dead && (go.transform.position - transform.position).magnitude <= radius) {
					health.SendMessage("OnHit", data, SendMessageOptions.DontRequireReceiver);
					if(health.Dead)
						enemyKilled++;
				}
			}
			gameManager.NotifyBombEnd(enemyKilled);
		}

		Burst();
	}

	void Burst() {
		if(explosionFx != null)
			Destroy(Instantiate(explosionFx, transform.position, Quaternion.identity), 4.0f);
		UnspawnMe();
	}

	void UnspawnMe() {
		launchTime = -1.0f;
		if(!rigidbody.isKinematic) {
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
		}

		if(IsEnemyBomb)
			gameManager.NotifyEnemyBombElapsed(gameObject);

		BombDatabase.Instance.UnSpawn(gameObject, bombType);
	}

	void UnEquip() {
		UnspawnMe();
	}

	/// <summary>
	/// Shot down in flight: it bursts where it is and hits nothing.
	/// </summary>
	void OnShurikenCollision(GameObject shuriken) {
		Burst();
	}
}
