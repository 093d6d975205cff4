using UnityEngine;

/// <summary>
/// A minigame target (tag launchObj). Launched from where it rests, it flies on a gravity arc by the game clock,
/// so slow motion slows it, and rests again once it falls back to its launch height. A shuriken breaks it.
/// </summary>
public class ObjectLaunched : MonoBehaviour {

	public enum ObjectType { NORMAL, MALUS, TIME_BONUS, LIFE_BONUS }

	public ObjectType objectType;
	public int score = 1;
	public Vector3 launchVel = new Vector3(0.0f, 9.0f, 0.0f);
	// Seconds a shot takes to reach it: how far ahead GetFuturePos looks at normal speed.
	public float aimTime = 0.3f;
	public bool launched;

	bool broken;
	Vector3 startPos;
	Vector3 vel;

	void Awake() {
		startPos = transform.position;
	}

	public bool IsBroken() {
		return broken;
	}

	/// <summary>
	/// Where it will be when a shot thrown now arrives; coeff is the slow-motion factor of the game clock.
	/// </summary>
	public Vector3 GetFuturePos(float coeff) {
		float t = aimTime * coeff;
		return transform.position + vel * t + Physics.gravity * (0.5f * t * t);
	}

	public void Launch() {
		transform.position = startPos;
		vel = launchVel;
		broken = false;
		launched = true;
	}

	void Update() {
		if(!launched)
			return;

		float dt = TimeManager.GetDeltaTime;
		vel += Physics.gravity * dt;
		transform.position += vel * dt;

		if(vel.y < 0.0f && transform.position.y <= startPos.y) {
			launched = false;
			transform.position = startPos;
			if(!broken)
				MinigameLaunchManager.Instance.OnObjectLost(this);
		}
	}

	void OnShurikenCollision(GameObject shuriken) {
		if(!launched || broken)
			return;

		broken = true;
		shuriken.GetComponent<Shuriken>().hitTarget = true;
		MinigameLaunchManager.Instance.OnObjectHit(this);
	}
}
