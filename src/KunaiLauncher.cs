/*
 * Throws kunai on a drag gesture. After a recharge delay it spawns a kunai from KunaiDatabase,
 * freezes it and parents it to launchStart. On EndDrag it launches that kunai plus two more turned
 * 10 degrees to either side. The aim is bent toward the best target in priority order: enemy
 * bombs, enemy shurikens, then enemies and unbroken breakables when tollerance is positive. Update
 * either prepares the next kunai or eases the held one toward its enabled or lowered position.
 */
using UnityEngine;
using System.Collections.Generic;

//this is the kunai launcher
public class KunaiLauncher : MonoBehaviour
{	
	public	KunaiDatabase.KunaiType		equippedKunai;
	/// <summary>
	/// Negative means unlimited: EndDrag stops only at 0 and decrements only positive values.
	/// </summary>
	public	int							ammo					= -1;

	public	float						rechargeTime			= 0.25f;
		
	public	Transform					launchStart;
	/// <summary>
	/// Angle limit in degrees for aim help toward enemies and breakables; zero or below turns that
	/// stage off.
	/// </summary>
	public	float						tollerance				= -1;
       
	private	GameObject					kunaiGo;
	private	bool						recharging;
	private	float						rechargingStartTime;
		
	private	float						lastLaunchTime;

    private GameManager gameManager;
	private	Vector3						launchDisabledPos;
	private	Vector3						launchEnabledPos;
	private	Vector3						launchPosTo;
    private bool weaponEnabled = true;
	//-------------------------------------------
	
	private void PrepareKunai()
	{
		// The pooled object is marked as a kunai of the equipped type rather than a shuriken. Its
		// physics is frozen and its collider disabled so it rides on launchStart until Launched.
		kunaiGo					= KunaiDatabase.Instance.SpawnKunai(this.equippedKunai, launchStart.position, launchStart.rotation, Vector3.one);
		Shuriken shuriken		= kunaiGo.GetComponent<Shuriken> ();
        shuriken.shurikenType   = ShurikenDatabase.ShurikenType.NONE;
		shuriken.kunaiType      = this.equippedKunai;
		shuriken.IsKunai		= true;

		kunaiGo.rigidbody.constraints	= RigidbodyConstraints.FreezeAll;
		kunaiGo.collider.enabled		= false;
		kunaiGo.transform.parent		= launchStart;
	}
			
	void Awake()
	{
		gameManager			= GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
		
		recharging			= false;
		rechargingStartTime	= -1.0f;
		
		// A held kunai sinks 1.5 units below launchStart while weapons are disabled.
		launchDisabledPos	= -Vector3.up * 1.5f;
		launchEnabledPos	= Vector3.zero;
		launchPosTo			= this.launchEnabledPos;
	}
	
	void OnLevelStarted()
	{
        recharging			= true;
		rechargingStartTime	= TimeManager.GetTime;
	}
	
	void Update()
	{
		// While recharging, a kunai is prepared once rechargeTime has passed; the default 0.25 s
		// gives one 0.25 s after the start. Otherwise the held kunai closes delta × 8 of its
		// remaining distance each frame, about 13% per frame at 60 fps.
		if(recharging == true && weaponEnabled)
		{
			float timeF				= TimeManager.GetTime;
			if(timeF - rechargingStartTime >= rechargeTime)
			{			
				this.PrepareKunai();
		  					
				recharging	= false;
			} 
		}
		else 
		{
			if(this.kunaiGo != null && recharging == false)				
				this.kunaiGo.transform.localPosition	= Vector3.Lerp(this.kunaiGo.transform.localPosition, this.launchPosTo, TimeManager.GetDeltaTime * 8.0f);
		}		
	}
    
    void OnEnable()
    {
        // Re-enabling the component restarts the recharge, so the next kunai appears rechargeTime
        // later.
        recharging			=  true;
		rechargingStartTime	= TimeManager.GetTime;
    }
    
	void OnDisable()
    {
        // Only a kunai actually held on the launcher is told to unequip.
        if(this.kunaiGo != null && recharging == false)					
            this.kunaiGo.SendMessage("UnEquip", SendMessageOptions.DontRequireReceiver);
    }
    
    public void OnDisableWeapons()
	{
        this.launchPosTo	= this.launchDisabledPos;
        weaponEnabled       = false;
	}
	
	public void OnReEnableWeapons()
	{
        // An early return on repeat calls keeps the recharge timer from restarting needlessly.
        // When it does restart, the full rechargeTime runs from re-enabling.
        if(weaponEnabled)
            return;
        
        this.launchPosTo	= this.launchEnabledPos;
        weaponEnabled       = true;

        if(recharging == true)
		{
			//reset timer
            rechargingStartTime		= TimeManager.GetTime;
		}
	}
	
	void EndDrag (GameManager.EndDragData endDragData)
	{
		// A drag is ignored while the component is disabled, while recharging, when ammo is 0 or
		// outside the Playing state.
		if(this.enabled == false)
			return;
		//--------------
		
		if(recharging == true)
			return;
		//---------------
		if(ammo == 0)
			return;

        if(gameManager.GameState != GameManager.GameStates.Playing)
            return;

		RaycastHit hitC			= endDragData.raycastHit;
		
		// Moving the kunai under the level root stops it following the launcher after release.
		kunaiGo.transform.parent = LevelRoot.Instance.transform;
		//---------------
		Vector3 dir				= (hitC.point - launchStart.position);
		dir.Normalize();
		
		//magnet to enemy bomb
		Vector3 tmpDir			= Vector3.zero;
		List<GameObject> enemies  = this.gameManager.EnemyBombLaunched;
		// A value of -1 means no candidate yet, and the loop keeps the target at the smallest
		// angle from the aim.
		float minAngle			= -1;
		foreach(GameObject enemyGo2 in enemies)
		{
			Vector3 dir2		= (enemyGo2.transform.position - launchStart.position);
			
			float angle			= Vector3.Angle(dir, dir2);
			if(minAngle < 0.0f || minAngle > angle)
			{
				minAngle		= angle;
				tmpDir			= dir2;
			}
		}
		
		// A bomb up to 15 degrees off pulls the aim 80% toward it; an exact 0 degree match is left
		// as is.
		if(minAngle > 0.0f && minAngle <= 15.0f)
		{
			dir					= Vector3.Lerp(dir, tmpDir.normalized, 0.8f);
		}
		else 
		{
			//magnet to enemy shuriken
			enemies				= this.gameManager.EnemyShurikenLaunched;
			minAngle			= -1;
			foreach(GameObject enemyGo in enemies)
			{
				Vector3 dir2		= (enemyGo.transform.position - launchStart.position);
				
				float angle			= Vector3.Angle(dir, dir2);
				if(minAngle < 0.0f || minAngle > angle)
				{
					minAngle		= angle;
					tmpDir			= dir2;
				}
			}
			
			// Enemy shurikens use a tighter 10 degree window with a stronger 90% pull.
			if(minAngle > 0.0f && minAngle <= 10.0f)
			{
				dir					= Vector3.Lerp(dir, tmpDir.normalized, 0.9f);
			}		
			else 
			{
				if(this.tollerance > 0)
				{
					// Outside bonus-windows missions, the aim's vertical part is moved halfway
					// toward a hostile target's height before the angle test.
					bool isNotBonusWindowsLevel = WorldConfiguration.CurrentMission.missionType != WorldConfiguration.Mission.MissionType.BONUS_WINDOWS;
					
					Vector3 dirTol			= new Vector3(0,0,0);
					GameObject[] enemyGos	= GameObject.FindGameObjectsWithTag("enemy");
					minAngle				= -1;
					Entity entity;
					float mulValue = 1;
					foreach(GameObject enemyGo in enemyGos)
					{
						if(enemyGo.activeInHierarchy)
						{
							entity		= enemyGo.GetComponent<EnemyCapsuleInfo>().enemyGo.GetComponent<Entity>();
							mulValue			= 1;
							if(entity.Innocent)
							{
								// Innocent angles are tripled, so an innocent 4 degrees off scores
								// 12 and loses to a hostile 10 degrees off.
								mulValue		= 3;
							}
							
							Vector3 dir2		= dir;
							Vector3 dir3		= (enemyGo.transform.TransformPoint(new Vector3(0, 1, 0)) - launchStart.position);
							
							if(isNotBonusWindowsLevel && !entity.Innocent)
							{
								dir2 = new Vector3(dir.x, dir.y + (dir3.normalized.y - dir.y)*0.5f, dir.z);
							}
							
							float angle				= Vector3.Angle(dir2, dir3) * mulValue;
							if(minAngle < 0.0f || minAngle > angle)
							{
								minAngle			= angle;
								
								// The chosen point is one unit up in the enemy's local space plus
								// 0.2 × its SpeedVector, leading a moving enemy.
								dir3				= enemyGo.transform.TransformPoint(new Vector3(0, 1, 0)) + entity.SpeedVector * 0.2f - launchStart.position;
								dirTol				= dir3;
							}
						}						
					}
										
					if(minAngle > 0.0f && minAngle <= tollerance)
					{
						dir					= Vector3.Lerp(dir, dirTol.normalized, 0.8f);
					}		
                    else 
                    {
                        dirTol				= new Vector3(0,0,0);
                        GameObject[] fxBreakableObjectGos	= GameObject.FindGameObjectsWithTag("breakableSurface");
						minAngle				= -1;
						foreach(GameObject fxBreakableObjectGo in fxBreakableObjectGos)
						{
							if(fxBreakableObjectGo.activeInHierarchy && fxBreakableObjectGo.GetComponent<Breackable>().IsBroken() == false)
							{
								// Lanterns are aimed 0.5 units below their origin, other
								// breakables 0.7 above.
								Vector3 localTargetOffset	= fxBreakableObjectGo.name.StartsWith("Lantern") ? 	new Vector3(0, -0.5f, 0) :
																								    			new Vector3(0, +0.7f, 0);
								
								Vector3 dir2		= fxBreakableObjectGo.transform.TransformPoint(localTargetOffset) - launchStart.position;
								
								float angle				= Vector3.Angle(dir, dir2);
								if(minAngle < 0.0f || minAngle > angle)
								{
									minAngle			= angle;
									dirTol				= dir2;
								}
							}						
						}
										
						if(minAngle > 0.0f && minAngle <= tollerance)
						{
							dir					= Vector3.Lerp(dir, dirTol.normalized, 0.9f);
						}		
                    }
				}
			}
		}

		// One throw releases three kunai but adds one to KunaiLaunchedCount.
		kunaiGo.SendMessage("Launched", dir);
		this.gameManager.KunaiLaunchedCount++;
		
		this.PrepareKunai();
		// Each PrepareKunai spawns a fresh held kunai, which is launched at once, turned 10
		// degrees about world up.
		kunaiGo.SendMessage("Launched", Quaternion.AngleAxis(10.0f, Vector3.up) * dir);
		
		this.PrepareKunai();
		kunaiGo.SendMessage("Launched", Quaternion.AngleAxis(-10.0f, Vector3.up) * dir);
		
		this.gameManager.NotifyKunaiLaunch( TimeManager.GetTime );

		// With no recharge time the next kunai is ready immediately; otherwise Update prepares it
		// after the delay.
		if(rechargeTime > 0)
		{
			//reset recharging timer
			recharging				= true;
			lastLaunchTime			= TimeManager.GetTime;
		    rechargingStartTime		= lastLaunchTime;	
		}
		else 
		{
			//don't wait recharge, prepare next kunai
			this.PrepareKunai();
		}
		
		if(ammo > 0)
		{
			ammo--;
			
			// Spending the last of a limited ammo count broadcasts OnEquipShuriken through the
			// level.
			if(ammo == 0)
			{
				LevelRoot.Instance.BroadcastMessage("OnEquipShuriken");
			}
		}
	}
}
