/*
 * Fires kunai-storm pulses: every 0.35 s it shakes the main camera and sends OnHit to each active,
 * non-innocent enemy spawned at least 0.5 s earlier. Regular enemies take 50 damage per pulse. A
 * ninja or kunoichi boss is hit once per StartKunaiStorm call, for a third of
 * LevelBossManager.HitsForLossLife. StartKunaiStorm resets the pulse timer and the boss flag.
 */
using UnityEngine;

public class KunaiStorm : MonoBehaviour 
{
	private bool							bossDamaged					= false;
    private CameraStepMovementController	cameraStepMovementController;
	private float							killTime					= -1;

    void Start()
    {
        GameObject cameraGo						= GameObject.FindGameObjectWithTag("MainCamera");
		 
        cameraStepMovementController			= cameraGo.GetComponent<CameraStepMovementController>();
    }

    void Update()
    {
        float time		= TimeManager.GetTime;
        // killTime holds the last pulse time. Because it starts at -1, the first Update already
        // pulses; after StartKunaiStorm the next pulse comes 0.35 s later.
        if(time - killTime > 0.35f)
        {
            CameraStepMovementController.ShakeData sd	= new CameraStepMovementController.ShakeData(time, 0.3f, 0.2f, true);
            cameraStepMovementController.StartShake(sd);
            
            GameObject[] enemyGos	= GameObject.FindGameObjectsWithTag("enemy");
            Entity entity;
			
			foreach(GameObject enemyGo in enemyGos)
            {
				if(enemyGo.activeInHierarchy)
				{
                    // Damage goes to the Entity on the object referenced by the capsule, not to
                    // the tagged object itself.
                    entity	 = enemyGo.GetComponent<EnemyCapsuleInfo>().enemyGo.GetComponent<Entity>();
					
					if(entity.IsActive == false) 					continue;	
					if(entity.Innocent == true) 						continue;		
					if(time - entity.SpawnTime < 0.5f) 				continue;
                
					if(entity.Category == EntityManager.EntityCategory.NINJA_BOSS || 
                       entity.Category == EntityManager.EntityCategory.KUNOICI_BOSS)
					{
                        if(!bossDamaged)
					    {
                            bossDamaged = true;
							Health.HitData hitData	= new Health.HitData();
							// Boss damage is truncated: with HitsForLossLife 10, 10 × 0.33 = 3.3
							// gives 3.
							hitData.hitDamageValue	= (int)(LevelBossManager.Instance.HitsForLossLife*0.33f);
							hitData.pos				= entity.gameObject.transform.position + Vector3.up * 1.85f ;
							hitData.hitBy			= Health.HitBy.KUNAI_STORM;	    
						    
							entity.SendMessage("OnHit", hitData, SendMessageOptions.DontRequireReceiver);
						}
					}
					else 
					{
						Health.HitData hitData	= new Health.HitData();
						hitData.hitDamageValue	= 50;
						hitData.pos				= entity.gameObject.transform.position + Vector3.up * 1.85f ;
						hitData.hitBy			= Health.HitBy.KUNAI_STORM;
					
						entity.SendMessage("OnHit", hitData, SendMessageOptions.DontRequireReceiver);
					}
				}
				
            }
            
            killTime = time;
        }

    }
	
	public void StartKunaiStorm(float _duration)
    {
		this.killTime = TimeManager.GetTime;
		this.bossDamaged = false;
    }

}
