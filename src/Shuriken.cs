/*
 * Drives one thrown shuriken or kunai from launch until it is handed back to its database.
 * Launched sets up physics, trails and optional seeking. Update steers seekers, raycasts between
 * frames to catch skipped contacts, counts down the lifetime, fades the weapon and applies
 * sinusoidal motion. Contacts from OnCollisionEnter and from that raycast both go through
 * AnalyzeCollision, which branches on the target's tag or layer to play impacts, damage the player
 * or an enemy, and set hit. UnspawnMe resets state and calls UnSpawn on the matching database;
 * OnEnable readies the object for its next flight.
 */
using UnityEngine;

public class Shuriken : MonoBehaviour {
	
	public Inventory.SHURIKEN_ID 			shurikenId;
	public ShurikenDatabase.ShurikenType	shurikenType;
	public KunaiDatabase.KunaiType			kunaiType;
	
	public float		vel = 1.0f;
	public float		rotSpeed = 50.0f;
	
	
	public bool		IsEnemyShuriken;
	public bool		destroyOnFirstHit;
	public int		damage;
	public bool		isSeeker;
	
	public bool		sinusoidal;
	public float	sinusoidalFreq = 3.5f;
	public float	sinusoidalAmpl = 0.35f;
	
	Vector3		startPos;
	Vector3		orthoDir;
	
	public Vector3	Direction
	{
		get { return dir; }
	}
	
	public bool		IsKunai
	{
		get { return isKunai; }
		set { isKunai = value; }
	}
	
	
	public float		ShotStartTime
	{
		get { return shotStartTime; }
	}
	
	public bool		Hit
	{
		get { return hit; }
	}
		
	public float		lifeTime = 5.0f;
	public float		rechargeTime = 0.15f;
	
	public GameObject	shurikenGfx;
	
	public string		sndSoftSurfaceImpact = "WoodImpact";
	public string		sndHardSurfaceImpact = "MetalImpact";
	public string		sndMobileSurfaceImpact = "WoodImpact";
	public string		sndShurikenImpact = "MetalImpact";
	
	public string		sndLaunch = "ShurikenStab";
	
	public GameObject	hitOtherShurikenFx;
	public GameObject	hitHardSurfaceFx;
	public GameObject	hitSoftSurfaceFx;
	public GameObject	hitMobileSurfaceFx;
	public GameObject	trailRenderer;
	public GameObject	shurikenFx;
	
	public Material		blendMaterial;
	
	public GameObject	weaponTrail;
	public bool			hitTarget;
	[System.NonSerialized]
	public bool			deflected;
	
	Material	defaultMaterial;
	MeshRenderer	meshRenderer;
	
	bool	isKunai;
	
	GameObject weaponTrailRef;
	
	GameObject trailRendererRef;
	
	GameManager gameManager;
	GameObject	camRef;
	bool		hit;
	
	float		shotStartTime = -1.0f;
	float		shotlifeTime = -1.0f;
	float		blendOutTime = -1.0f;
	
	Material	material;
	
	void Awake()
	{
		gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
		camRef = GameObject.FindGameObjectWithTag("MainCamera");
		
		// defaultMaterial is captured here so OnEnable and UnspawnMe can restore it after the fade
		// swaps in blendMaterial.
		meshRenderer = GetComponentInChildren<MeshRenderer>();
		if(meshRenderer != null)
		{
			defaultMaterial = meshRenderer.material;
		}
		
		if(trailRenderer != null)
		{
			// This trail reference is destroyed after a second and cleared by AnalyzeCollision,
			// UnspawnMe or DestroyShuriken; Launched then builds a fresh one when it finds the
			// reference null.
			trailRendererRef = Instantiate(trailRenderer, new Vector3(), Quaternion.identity) as GameObject;
			trailRendererRef.GetComponent<ShurikenTrailRendererController>().Shuriken = gameObject;
		}
		
		onAir = false;
		
		// Layers a los que los shurikens no estan permitidos de colisionar
		shurikenLayerMask = ~((1 << LayerMask.NameToLayer("trigger")) | (1 << LayerMask.NameToLayer("shuriken")) | (1 << LayerMask.NameToLayer("kunai")) | (1 << LayerMask.NameToLayer("player")));
	}
	
	/// <summary>
	/// UnspawnMe clears this and OnEnable sets it again; while it is false, collisions and Update
	/// do nothing, so an unspawned weapon cannot act again.
	/// </summary>
	private bool	isActive = true;
	
	void AnalyzeCollision(GameObject go, Collision collision)
	{
		if (!isActive)
			return;
		
		// This is set when an enemy is struck but must take no damage (a kunai on an innocent, or
		// a teleporting entity). It keeps hit false so the weapon stays live and can still damage
		// something else.
		bool	noDamageEntityHit = false;

		// A player weapon counts as missed on its first contact with anything other than an enemy,
		// another shuriken, an enemy bomb or a launch object.
		if (!IsEnemyShuriken && !hit && !go.CompareTag("enemy") && !go.CompareTag("shuriken") && LayerMask.LayerToName(go.layer) != "enemyBomb" && !go.CompareTag("launchObj"))
			gameManager.NotifyShurikenMissed(this);
		
		if (shurikenFx != null)
			shurikenFx.GetComponent<ParticleSystem>().Stop();
		
		// Trails are released only at the first contact; the !hit checks skip this on later
		// bounces.
		if (trailRendererRef != null && !hit) 
		{
			trailRendererRef.GetComponent<ShurikenTrailRendererController>().Hit();
			Destroy(trailRendererRef, 1.0f);
			trailRendererRef = null;
		}

		if (weaponTrailRef != null && !hit)
		{
			weaponTrailRef.GetComponent<WeaponTrailController>().StopWeaponTrail();
			weaponTrailRef = null;
		}
		
		if (go.CompareTag("softSurface"))
		{
			// A null collision means the call came from the Update raycast, and only in that case
			// is the soft surface messaged here.
			if (collision == null)
				go.SendMessage("OnShurikenCollision", gameObject, SendMessageOptions.DontRequireReceiver);

			// Making the body kinematic and disabling its collider leaves the weapon stuck in the
			// soft surface.
			rigidbody.isKinematic = true;
			rigidbody.collider.enabled = false;
			AudioManager.Instance.Play3DSound(gameObject, sndSoftSurfaceImpact);

			if (!hit && hitSoftSurfaceFx != null)
			{
				// The effect appears at the first contact point, or at the weapon's own position
				// on the raycast path, where there is no Collision.
				ParticleSystem		hitFx = Instantiate(hitSoftSurfaceFx.renderer.particleSystem, collision == null ? transform.position : collision.contacts[0].point, Quaternion.identity) as ParticleSystem;
				hitFx.Play();
				Destroy(hitFx.gameObject, 4.0f);
			}
		}
		else if (go.CompareTag("hardSurface"))
		{
			// Hard surfaces do not stop the weapon; switching gravity on lets it drop away after
			// the bounce.
			rigidbody.useGravity = true;
			AudioManager.Instance.Play3DSound(gameObject, sndHardSurfaceImpact);
			
			if (!hit && hitHardSurfaceFx != null)
			{
				ParticleSystem		hitFx = Instantiate(hitHardSurfaceFx.renderer.particleSystem, collision == null ? transform.position : collision.contacts[0].point, Quaternion.identity) as ParticleSystem;
				hitFx.Play();
				Destroy(hitFx.gameObject, 4.0f);
			}
		}
		else if (go.CompareTag("mobileSurface"))
		{
			go.SendMessage("OnShurikenCollision", gameObject, SendMessageOptions.DontRequireReceiver);

			rigidbody.isKinematic = true;
			// Parenting to the moving object makes the stuck weapon ride along with it.
			transform.parent = go.transform;
			rigidbody.collider.enabled = false;
			AudioManager.Instance.Play3DSound(gameObject, sndMobileSurfaceImpact);
			
			if (!hit && hitMobileSurfaceFx != null)
			{
				ParticleSystem		hitFx = Instantiate(hitMobileSurfaceFx.renderer.particleSystem, collision == null ? transform.position : collision.contacts[0].point, Quaternion.identity) as ParticleSystem;
				hitFx.Play();
				Destroy(hitFx.gameObject, 4.0f);
			}
		}
		else if (go.CompareTag("shuriken") && !IsEnemyShuriken)	// Del enemigo tienen TAG de player
		{
			// The other shuriken is told of the contact, this one destroys itself at its own
			// position, and the manager records an enemy weapon hit.
			AudioManager.Instance.Play3DSound(gameObject, sndShurikenImpact);
			go.SendMessage("OnShurikenCollision", gameObject, SendMessageOptions.DontRequireReceiver);
			DestroyShuriken(transform.position);
			gameManager.OnEnemyWeaponHit();
		}
		
		if (IsEnemyShuriken)	// Own player hit
		{
			
			
			// Only contact with the MainCamera-tagged object damages the player, with the weapon's
			// damage unchanged; any other contact by an enemy weapon just falls through and sets
			// hit.
			if (go.CompareTag("MainCamera") && !hit)
			{
				Health.HitData		data = new Health.HitData();
				
				data.pos = transform.position;
				data.dir = dir;
				data.hitDamageValue = damage;
				data.hitBy = isKunai ? Health.HitBy.ENEMY_WEAPON_KUNAI : Health.HitBy.ENEMY_WEAPON_SHURIKEN;
				
				// We only need to handle the camera, the player object itself is attached to the camera
				go.SendMessage("OnHit", data, SendMessageOptions.DontRequireReceiver);
				
				UnspawnMe();
			}
		}
		else if (go.CompareTag("enemy") && !hit)
		{
			EnemyCapsuleInfo	capsuleInfo = go.GetComponent<EnemyCapsuleInfo>();
			Entity				entity = capsuleInfo.enemyGo.GetComponent<Entity>();
			
			if (isKunai && entity.Innocent)
			{
				noDamageEntityHit = true;
			}
			if (entity.Teleporting)
			{
				noDamageEntityHit = true;
			}
			
			if (!noDamageEntityHit)
			{
				Health.HitData		data = new Health.HitData();
				
				data.pos = transform.position;
				data.dir = dir;
				data.hitDamageValue = damage;
				
				// Against either boss category, a hit made while no special weapon is active deals
				// a flat 2, so a damage-5 shuriken does 2.
				if (entity.Category == EntityManager.EntityCategory.NINJA_BOSS ||
					entity.Category == EntityManager.EntityCategory.KUNOICI_BOSS)
				{
					if (gameManager.SpecialWeapon == Inventory.SCROLL_CATEGORY.NONE)
					{
						data.hitDamageValue = 2;
					}
				}
				
				data.hitBy = isKunai ? Health.HitBy.KUNAI : Health.HitBy.SHURIKEN;
				
				// shurikenId is filled only for shurikens; kunai hits leave the HitData default.
				if (!isKunai)
					data.shurikenId = this.shurikenId;
				
				capsuleInfo.enemyGo.SendMessage("OnHit", data, SendMessageOptions.DontRequireReceiver);
				
				gameManager.NotifyEnemyHit(gameObject, this);
				
				UnspawnMe();
			}
			
		}
		else if (LayerMask.LayerToName(go.layer) == "enemyBomb" && !hit)
		{
			// The bomb is messaged but this weapon keeps its physics state; hit is still set
			// below.
			go.SendMessage("OnShurikenCollision", gameObject, SendMessageOptions.DontRequireReceiver);
			gameManager.OnEnemyWeaponHit();
		}
		else if (go.CompareTag("launchObj")) 
		{
			// Ignoramos la colisión
			Physics.IgnoreCollision(collider, go.collider);
			go.SendMessage("OnShurikenCollision", gameObject, SendMessageOptions.DontRequireReceiver);

			// It rebounds
			rigidbody.velocity = prevVel;
			// Restoring the velocity and position saved in the previous Update undoes this
			// contact's physics response.
			rigidbody.position = prevPos;
		}
		
		
		// Every contact except a no-damage enemy hit sets hit, which for the rest of the flight
		// turns off seeking, the raycast, sinusoidal motion and the missed-shot report at fade
		// end.
		if (!noDamageEntityHit)
		{
			hit = true;
			
			if (destroyOnFirstHit)
			{
				DestroyShuriken(transform.position);
			}
		}
	}
	
	
	
	void OnCollisionEnter(Collision collision)
	{	
		GameObject go = collision.gameObject;
		
		AnalyzeCollision(go, collision);
	}
	
	
	public void EnableOtherShurikenCollision()
	{
		// This undoes the layer ignores set in OnEnable; these are global layer-pair settings, so
		// they affect every object on this layer.
		Physics.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("enemyShuriken"), false);
		Physics.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("enemyBomb"), false);
	}
	
	
	/// <summary>
	/// Built in Awake to exclude the trigger, shuriken, kunai and player layers from the
	/// between-frame raycast.
	/// </summary>
	LayerMask shurikenLayerMask;
	Entity	entityToSeek;
	
	void Update()
	{
		if (!isActive)
			return;
		
		// Seeking bends velocity toward a point one unit above the target's origin while keeping
		// its speed; with a delta of 1/60 s the blend is 0.15 of the way per frame.
		if (!hit && !rigidbody.isKinematic &&
			isSeeker && entityToSeek != null)
		{
			if (entityToSeek.Teleporting)
			{
				// A teleporting target is dropped for good, and the weapon then flies on its
				// current velocity.
				entityToSeek = null;
			}
			else
			{
				Vector3		toEnemy = (entityToSeek.transform.TransformPoint(new Vector3(0, 1, 0))) - transform.position;
				Vector3		toEnemyNorm = toEnemy.normalized;
				
				rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, toEnemyNorm*rigidbody.velocity.magnitude, TimeManager.GetDeltaTime*9.0f);
				transform.LookAt(transform.position + rigidbody.velocity.normalized);
			}
		}
		
		// With launchStep 2 (non-seeking), the doubled velocity is reapplied once on the first
		// Update, and the step drops to 1.
		if (launchStep > 1 && !hit && !rigidbody.isKinematic)
		{
			rigidbody.velocity = wantedVel * launchStep;
			--launchStep;
		}
		
		
		
		// The sweep from last frame's position to this one catches surfaces a fast weapon could
		// pass between physics steps. It runs for player weapons in flight and not fading, and
		// collisionAnalyzed limits it to one hit per launch.
		if (!hit && !rigidbody.isKinematic && !IsEnemyShuriken && blendOutTime <= 0 && !collisionAnalyzed && onAir)
		{
			RaycastHit	rayHit;
			Vector3		diff = transform.position - prevPos;
			
			if (Physics.Raycast(prevPos, diff.normalized, out rayHit, diff.magnitude, shurikenLayerMask) == true)
			{
				// Snapping to the ray hit point puts the weapon where it met the surface before
				// the collision is analyzed.
				transform.position = rayHit.point;
				if (!this.hit) AnalyzeCollision(rayHit.collider.gameObject, null);
				collisionAnalyzed = true;
			}
			
			prevPos = transform.position;
		}
		
		if (shotlifeTime > 0)
		{
			shotlifeTime -= TimeManager.GetDeltaTime;
			
			// When the lifetime runs out, the fade starts by recording its start time and swapping
			// in the blend material.
			if (shotlifeTime <= 0 && blendOutTime <= 0) // Has elapsed it's lifetime
			{
				blendOutTime = TimeManager.GetTime;
				if (blendMaterial != null && meshRenderer != null)
					meshRenderer.material = blendMaterial;
			}
		}
		
		if (blendOutTime > 0)
		{
			float		elapsed = TimeManager.GetTime - blendOutTime;
			// Alpha drops by 1 per second of fade, so 0.4 s in gives 0.6; once it goes below zero
			// the weapon is unspawned, and a player weapon that never hit counts as a miss.
			float		alpha = 1.0f - elapsed;
			
			if (alpha < 0.0f) 
			{
				if (!IsEnemyShuriken && !hit)
					gameManager.NotifyShurikenMissed(this);
				
				UnspawnMe();
			}
			else
			{
				// Alpha is written to blendMaterial itself rather than a renderer copy, which is
				// why UnspawnMe and OnDestroy reset it to 1.
				if (blendMaterial != null)
					blendMaterial.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, alpha));
			}
		}
		
		if (shurikenGfx != null && !rigidbody.isKinematic)
		{
			// Gira con la misma velocidad en cualquier dispositivo
			if (rigidbody.velocity.magnitude > 0.1f)
				shurikenGfx.transform.Rotate(Vector3.up, rotSpeed * TimeManager.GetDeltaTime, Space.Self);
		}
		
		if (sinusoidal && !hit && onAir)
		{
			// The position is projected onto the launch line, then offset along orthoDir by a sine
			// of flight time. The offset is scaled by distance to the camera, so 2 units away
			// halves it and full amplitude is reached at 4.
			Vector3		inLinePos = startPos + dir*Vector3.Dot(transform.position - startPos, dir);
			float		distToCam = (inLinePos - camRef.transform.position).magnitude;
			float		ampl = Mathf.Clamp01(distToCam*0.25f);
			
			transform.position = inLinePos + orthoDir*Mathf.Sin((TimeManager.GetTime - shotStartTime) * sinusoidalFreq) * sinusoidalAmpl * ampl;
		}
		
		
		// The saved velocity is what a launch-object contact restores.
		prevVel = rigidbody.velocity;
	}
	
	
	void	OnEnable()
	{
		isActive = true;
		hit = false;
		// Starting prevPos at the current position keeps the first sweep from spanning the jump
		// from wherever the object last was.
		prevPos = transform.position;
		
		if (shurikenGfx != null) 
			shurikenGfx.transform.localRotation = Quaternion.identity;
		
		if (weaponTrail != null)
		{
			// A new weapon trail is created on each enable and parented at the local origin;
			// UnspawnMe and AnalyzeCollision stop it and drop the reference.
			weaponTrailRef = Instantiate(weaponTrail, new Vector3(), Quaternion.identity) as GameObject;
			weaponTrailRef.transform.parent = transform;
			weaponTrailRef.transform.localPosition = new Vector3();	// Position at 0
			weaponTrailRef.transform.localRotation = new Quaternion();	// Rotation at 0
		}
		
		onAir = false;
		blendOutTime = -1;
		shotlifeTime = -1;
		
		if (meshRenderer != null) 
			meshRenderer.material = defaultMaterial;
		
		hitTarget = false;
		deflected = false;
		
		// Shurikens de la misión de ballestas en principio se ignoran entre ellos
		if (shurikenType == ShurikenDatabase.ShurikenType.SHURIKEN_DRAGON ||
			kunaiType == KunaiDatabase.KunaiType.KUNAI_BASE1)
		{
			Physics.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("enemyShuriken"), true);
			Physics.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("enemyBomb"), true);
		}
	}
	
	
	void	OnDisable()
	{
		// A still-active seek target is told that seeking has ended, pairing with NotifySeek in
		// Launched.
		if (isSeeker && entityToSeek != null && entityToSeek.IsActive)
			entityToSeek.gameObject.SendMessage("NotifyEndSeek");
	}
	
	
	
	void	UnspawnMe()
	{
		isActive = false;
		
		if (!rigidbody.isKinematic)
		{
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
		}
		
		if (shurikenFx != null)
			shurikenFx.GetComponent<ParticleSystem>().Clear();

		if(weaponTrailRef != null)
		{
			// Lo paramos para que cuando desaparezca el siguiente shuriken no haya trazas extrañas
			weaponTrailRef.GetComponent<WeaponTrailController>().StopWeaponTrail();
			weaponTrailRef = null;
		}
		
		onAir = false;
		
		if (blendMaterial != null)
			blendMaterial.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 1.0f));
		if (meshRenderer != null) 
			meshRenderer.material = defaultMaterial;
		
		// Enemy weapons report the end of their flight, matching NotifyEnemyShurikenLaunch in
		// Launched.
		if (IsEnemyShuriken)
			gameManager.NotifyEnemyShurikenElapsed(gameObject);
		
		if (trailRendererRef != null) 
		{
			trailRendererRef.GetComponent<ShurikenTrailRendererController>().OnUnSpawn();
			Destroy(trailRendererRef, 1.0f);	// Para evitar que la estela "flote" en el aire
			trailRendererRef = null;
		}
		
		blendOutTime = -1;
		shotlifeTime = -1;
		
		// isKunai picks which database takes the object back, keyed by kunaiType or shurikenType.
		if (isKunai)
		{
			KunaiDatabase.Instance.UnSpawn(gameObject, kunaiType);
		}
		else
		{
			ShurikenDatabase.Instance.UnSpawn(gameObject, shurikenType);
		}
	}
	
	
	void	UnEquip()
	{
		// The weapon is moved under the level root before it is handed back.
		transform.parent = LevelRoot.Instance.transform;
		
		UnspawnMe();
	}
	
	
	/// <summary>
	/// Unlike a plain unspawn, this plays the other-shuriken impact effect at pos and signals the
	/// trail with Hit instead of OnUnSpawn.
	/// </summary>
	void	DestroyShuriken(Vector3	pos)
	{
		if (shurikenFx != null)
			shurikenFx.GetComponent<ParticleSystem>().Clear();
		
		if (trailRendererRef != null) 
		{
			trailRendererRef.GetComponent<ShurikenTrailRendererController>().Hit();
			Destroy(trailRendererRef, 1.0f);	// Para evitar que la estela "flote" en el aire
			trailRendererRef = null;
		}
		
		if (hitOtherShurikenFx != null)
		{
			ParticleSystem		hitFx = Instantiate(hitOtherShurikenFx.renderer.particleSystem, pos, Quaternion.identity) as ParticleSystem;
			hitFx.Play();
			Destroy(hitFx.gameObject, 3.0f);
		}
		
		UnspawnMe();
	}
	
	
	void OnDestroy()
	{
		if (blendMaterial != null)
			blendMaterial.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 1.0f));
	}
	
	
	Vector3	dir;
	bool	onAir;
	
	Vector3		prevPos;
	Vector3		prevVel;
	
	bool	collisionAnalyzed;
	
	int		launchStep;
	Vector3	wantedVel;
	
	void Launched(Vector3	_dir)
	{
		onAir = true;
		startPos = transform.position;
		// Speed scales with the length of _dir; orthoDir is the sideways axis for sinusoidal
		// motion and becomes zero for a straight vertical throw.
		orthoDir = Vector3.Cross(_dir, Vector3.up);
		
		if (isSeeker)
		{
			entityToSeek = null;
			// The chosen target is told it is being sought; OnDisable later sends NotifyEndSeek.
			entityToSeek = EntityManager.GetEntityToSeek(_dir, transform.position, gameObject);
			if (entityToSeek != null) entityToSeek.SendMessage("NotifySeek", gameObject);
		}
		
		// Reparenting under the level root and resetting scale frees the weapon from whatever held
		// it before the throw.
		transform.parent = LevelRoot.Instance.transform;
		transform.localScale = Vector3.one;
		transform.LookAt(transform.position + _dir, Vector3.up);
		
		if (shurikenGfx != null)
			shurikenGfx.transform.localRotation = Quaternion.identity;
		
		rigidbody.constraints = RigidbodyConstraints.None;
		rigidbody.collider.enabled = true;
		rigidbody.useGravity = false;
		rigidbody.isKinematic = false;
		
		
		wantedVel = _dir * vel;
		// A seeking launch starts at vel and any other launch at twice vel, so vel 20 gives 40.
		launchStep = entityToSeek != null ? 1 : 2;
		rigidbody.velocity = wantedVel * launchStep;

		
		rigidbody.angularVelocity = Vector3.zero;
		prevVel = rigidbody.velocity;
		dir = _dir;
		
		shotStartTime = TimeManager.GetTime;
		shotlifeTime = lifeTime;
		
		if (IsEnemyShuriken)
			gameManager.NotifyEnemyShurikenLaunch(gameObject);
		
		if (trailRenderer != null)
		{
			// The trail made in Awake serves the first launch.
			if (trailRendererRef == null)
				trailRendererRef = Instantiate(trailRenderer, new Vector3(), Quaternion.identity) as GameObject;
			trailRendererRef.GetComponent<ShurikenTrailRendererController>().Shuriken = gameObject;
			trailRendererRef.GetComponent<ShurikenTrailRendererController>().OnLaunch();
		}
		
		if (weaponTrailRef != null)
		{
			weaponTrailRef.GetComponent<WeaponTrailController>().StartWeaponTrail();
		}
		
		// Resetting prevPos and collisionAnalyzed starts a new sweep from the launch point.
		prevPos = transform.position;
		collisionAnalyzed = false;
		
		if (shurikenFx != null)
			shurikenFx.GetComponent<ParticleSystem>().Play();
		
		AudioManager.Instance.Play3DSound(gameObject, sndLaunch);
	}
	
	
	void	OnShurikenCollision(GameObject go)
	{
		// Another weapon reporting contact destroys this one at that weapon's position.
		DestroyShuriken(go.transform.position);
	}
}
