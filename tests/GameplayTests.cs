/*
 * Builds small scenes by hand after Fresh, or boots the full game with Play.Boot and Play.Mission,
 * then steps frames through Host. The probe components receive the same messages that game objects
 * get (Die, OnHit, OnEnable) and count or record them, so tests can watch SendMessage traffic
 * without touching the component under test. Hit feeds Health through the same OnHit message that
 * a hit in play sends. The minigame and bomb tests run on the real missions: world 2, mission 0
 * and world 0, mission 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Health, pools, bombs, the launch minigame and spawn triggers, driven through the engine stand-in.
public class GameplayTests
{
	/// <summary>
	/// Counts the Die messages its object receives. The test uses it to check that death is
	/// reported only once.
	/// </summary>
	class DieProbe : MonoBehaviour
	{
		public int deaths;
		void Die() { deaths++; }
	}

	/// <summary>
	/// Keeps every HitData sent to its object. Placed on the camera, it sees hits aimed at the
	/// player.
	/// </summary>
	class HitProbe : MonoBehaviour
	{
		public List<Health.HitData> hits = new List<Health.HitData>();
		void OnHit(Health.HitData data) { hits.Add(data); }
	}

	/// <summary>
	/// Counts activations, showing that a reused pooled object is enabled again.
	/// </summary>
	class EnableProbe : MonoBehaviour
	{
		public int enables;
		void OnEnable() { enables++; }
	}

	/// <summary>
	/// Resets the host and points it at a new temporary folder, so no saved data reaches the test
	/// from earlier runs.
	/// </summary>
	static void Fresh()
	{
		Host.Reset();
		Host.DataPath = Path.Combine(Path.GetTempPath(), "gameplay-tests-" + Guid.NewGuid().ToString("N"));
	}

	/// <summary>
	/// Sends OnHit with DontRequireReceiver, so an object without a handler raises no error. The
	/// data is returned so tests can compare it by reference with DeadHitData.
	/// </summary>
	static Health.HitData Hit(GameObject go, int damage)
	{
		Health.HitData data = new Health.HitData();
		data.hitDamageValue = damage;
		go.SendMessage("OnHit", data, SendMessageOptions.DontRequireReceiver);
		return data;
	}

	[Fact]
	public void HitsEmptyShieldsBeforeLivesAndTheLastLifeDies()
	{
		Fresh();
		GameObject go = new GameObject("enemy");
		Health health = go.AddComponent<Health>();
		DieProbe probe = go.AddComponent<DieProbe>();
		health.Lifes = 2;
		health.Shields = 1;
		health.HitsForLossLife = 4;

		// HitsCount counts down the hits left before losing protection. Here 4 - 3 = 1, and no
		// shield or life has gone yet.
		Hit(go, 3);
		Assert.Equal((1, 1, 2), (health.HitsCount, health.Shields, health.Lifes));
		Hit(go, 1);
		// The count reached 0, so the shield took the loss, and the count refilled to
		// HitsForLossLife (4).
		Assert.Equal((4, 0, 2), (health.HitsCount, health.Shields, health.Lifes));
		Hit(go, 4);
		// With no shield left, 4 damage costs a life (2 to 1) and refills the count to 4, without
		// killing.
		Assert.Equal((4, 1), (health.HitsCount, health.Lifes));
		Assert.False(health.Dead);
		Assert.Equal(0, probe.deaths);

		Health.HitData killer = Hit(go, 9);
		Assert.True(health.Dead);
		// The hit that kills is stored as the death's cause.
		Assert.Same(killer, health.DeadHitData);
		Assert.Equal(1, probe.deaths);
		Hit(go, 9);
		// Hits after death do not send Die again.
		Assert.Equal(1, probe.deaths);

		health.Reset();
		Assert.False(health.Dead);
		// Reset clears Dead but leaves HitsCount as it was.
		Assert.Equal(4, health.HitsCount);
		health.isEnabled = false;
		Hit(go, 1);
		// With isEnabled false, hits change nothing.
		Assert.Equal(4, health.HitsCount);
	}

	[Fact]
	public void PoolReusesUnspawnedObjectsAndSpawnRunsOnEnable()
	{
		Fresh();
		GameObject prefab = new GameObject("ninja");
		prefab.AddComponent<EnableProbe>();
		// Two objects are preallocated, named with the prefix plus an index.
		ObjectPool pool = new ObjectPool(prefab, 2, "NINJA_BLUE_", true);
		pool.PreAllocate();

		GameObject a = pool.Spawn(new Vector3(1, 2, 3), Quaternion.identity, Vector3.one);
		// The first spawn takes index 0, active and placed at the given position.
		Assert.Equal("NINJA_BLUE_0", a.name);
		Assert.True(a.activeSelf);
		Assert.Equal(new Vector3(1, 2, 3), a.transform.position);
		int enables = a.GetComponent<EnableProbe>().enables;

		pool.UnSpawn(a);
		Assert.False(a.activeSelf);
		Assert.Same(a, pool.Spawn(Vector3.zero, Quaternion.identity, Vector3.one));
		// Unspawn only deactivates. The next spawn returns the same object, and enabling it fires
		// OnEnable once more.
		Assert.Equal(enables + 1, a.GetComponent<EnableProbe>().enables);

		pool.Spawn(Vector3.zero, Quaternion.identity, Vector3.one);
		// Both preallocated objects are now in use, so the pool creates a third, named with index
		// 2.
		Assert.Equal("NINJA_BLUE_2", pool.Spawn(Vector3.zero, Quaternion.identity, Vector3.one).name);

		pool.Reset();
		Host.Step();
		// Reset destroys the pooled objects, and after a frame the destroyed object compares equal
		// to null through Unity's overloaded ==.
		Assert.True(a == null);
	}

	[Fact]
	public void CameraEnteringTheActivationTriggerStartsTheWave()
	{
		Fresh();
		new GameObject("time").AddComponent<TimeManager>();
		GameObject root = new GameObject("LevelRoot");
		root.AddComponent<LevelRoot>();
		GameObject managers = new GameObject("managers");
		managers.tag = "gameManagers";
		// Inactive while the entity list is set, so the list exists before the component's Awake
		// runs on activation.
		managers.SetActive(false);
		managers.AddComponent<EntityManager>().entity = new List<EntityManager.EntityInfo>();
		managers.SetActive(true);

		GameObject trigger = new GameObject("trigger");
		trigger.transform.parent = root.transform;
		trigger.transform.position = new Vector3(0, 0, 10);
		// A trigger collider 10 units ahead, which the camera's sphere collider enters once moved
		// there.
		trigger.AddComponent<BoxCollider>().isTrigger = true;
		GameObject waveGo = new GameObject("wave");
		waveGo.transform.parent = root.transform;
		EnemyWaveGenerator wave = waveGo.AddComponent<EnemyWaveGenerator>();
		wave.activationTrigger = trigger;
		EntityManager.EntitySpawnData spawn = new EntityManager.EntitySpawnData();
		// The first spawn waits 1000 s, so the wave stays queued for the whole test.
		spawn.timeToWait = 1000;
		spawn.waitEntityUnspawnData = new List<EntityManager.WaitEntityUnspawnData>();
		spawn.waitEnemyWaveCompleted = new List<EnemyWaveGenerator>();
		wave.entitySpawnData = new List<EntityManager.EntitySpawnData> { spawn };

		GameObject cam = new GameObject("camera");
		cam.tag = "MainCamera";
		cam.AddComponent<SphereCollider>();
		cam.AddComponent<CameraStepMovementController>();

		Host.Step();
		// A wave that has not started counts as completed.
		Assert.True(EntityManager.Instance.IsEntityWaveCompleted("wave"));
		// Putting the camera on the trigger activates the wave in the next frame.
		cam.transform.position = trigger.transform.position;
		Host.Step();
		// A queued wave waiting for its first spawn is not completed.
		Assert.False(EntityManager.Instance.IsEntityWaveCompleted("wave"));
	}

	[Fact]
	public void EnemyBombExplodesOnTheCameraAsABombHit()
	{
		Play.Boot();
		GameManager gameManager = Play.Mission(0, 1);
		GameObject cam = GameObject.FindGameObjectWithTag("MainCamera");
		HitProbe probe = cam.AddComponent<HitProbe>();

		// Spawned in camera space 2 units right and 10 ahead, then launched at a point 4 units in
		// front of the camera.
		GameObject bombGo = BombDatabase.Instance.SpawnBomb(BombDatabase.BombType.ENEMY_BOMB1, cam.transform.TransformPoint(new Vector3(2, 0, 10)), Quaternion.identity, Vector3.one * 0.25f);
		Bomb bomb = bombGo.GetComponent<Bomb>();
		bomb.bombType = BombDatabase.BombType.ENEMY_BOMB1;
		bombGo.SendMessage("BombLaunched", cam.transform.TransformPoint(new Vector3(0, 0, 4)));
		// The manager lists launched enemy bombs until they explode.
		Assert.Contains(bombGo, gameManager.EnemyBombLaunched);

		// At most 300 frames, stopping as soon as the bomb is deactivated.
		for (int i = 0; i < 300 && bombGo.activeSelf; i++)
			Host.Step();
		Assert.False(bombGo.activeSelf);
		// The explosion reaches the camera as a BOMB hit carrying the bomb's own damage, and the
		// bomb leaves the launched list.
		Assert.Contains(probe.hits, h => h.hitBy == Health.HitBy.BOMB && h.hitDamageValue == bomb.damage);
		Assert.Empty(gameManager.EnemyBombLaunched);
	}

	[Fact]
	public void MinigameErrorsEndItAndSaveMeClearsThem()
	{
		Play.Boot();
		GameManager gameManager = Play.Mission(2, 0);
		MinigameLaunchManager minigame = MinigameLaunchManager.Instance;
		// The first maxErrors error marks on the HUD: one lights up for each error.
		List<GameObject> marks = gameManager.hudPageController.minigameErrors.GetRange(0, minigame.maxErrors);

		// Nothing is shot, so every target falls back unbroken: one error each.
		for (int i = 0; i < 30 * 120 && gameManager.GameOverType != GameManager.GameOverTypes.EndMinigame; i++)
			Host.Step();
		Assert.Equal(GameManager.GameOverTypes.EndMinigame, gameManager.GameOverType);
		// With nothing shot, the result reports difficulty 1.
		Assert.Equal(1, gameManager.GetMinigameLaunchResult().difficulty);
		Assert.All(marks, m => Assert.True(m.activeSelf));

		// Save me returns the game to Playing and clears every error mark.
		gameManager.OnMinigameSaveMe();
		Assert.Equal(GameManager.GameStates.Playing, gameManager.GameState);
		Assert.All(marks, m => Assert.False(m.activeSelf));
	}
}
