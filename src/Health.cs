using UnityEngine;

/// <summary>
/// Lives, shields and the hits left in the current life of the player camera or an enemy. Hits arrive as the
/// OnHit message; the killing hit sets Dead, keeps DeadHitData and sends Die to this object.
/// </summary>
public class Health : MonoBehaviour {

	public enum HitBy { SHURIKEN, KUNAI, KUNAI_STORM, BOMB, INNOCENT_HIT, ENEMY_WEAPON_SHURIKEN, ENEMY_WEAPON_KUNAI, SAMURAI_BOSS }

	public class HitData {
		public Vector3 pos;
		public Vector3 dir;
		public int hitDamageValue;
		public HitBy hitBy;
		public Inventory.SHURIKEN_ID shurikenId;
	}

	public int lifes = 1;
	public int hitsForLossLife = 1;
	public bool isEnabled = true;

	public int Lifes { get; set; }
	public int Shields { get; set; }
	public int HitsCount { get; set; }
	public bool Dead { get; set; }
	public HitData DeadHitData { get; private set; }

	/// <summary>
	/// Setting it refills the current life, so a boss spawned for a new step starts full.
	/// </summary>
	public int HitsForLossLife {
		get { return hitsForLossLife; }
		set { hitsForLossLife = value; HitsCount = value; }
	}

	void Awake() {
		Reset();
	}

	public void Reset() {
		Lifes = lifes;
		HitsCount = hitsForLossLife;
		Dead = false;
		DeadHitData = null;
	}

	public void OnBonusEnergy() {
		Lifes++;
	}

	/// <summary>
	/// Emptying the current life spends a shield first, then a life, and refills the hits; the last life ends
	/// at zero hits.
	/// </summary>
	void OnHit(HitData hitData) {
		if(!isEnabled || Dead)
			return;

		HitsCount -= hitData.hitDamageValue;
		if(HitsCount > 0)
			return;

		if(Shields > 0)
			Shields--;
		else
			Lifes--;

		if(Lifes > 0) {
			HitsCount = hitsForLossLife;
			return;
		}

		HitsCount = 0;
		Dead = true;
		DeadHitData = hitData;
		SendMessage("Die", SendMessageOptions.DontRequireReceiver);
	}
}
