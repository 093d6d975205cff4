/*
 * Keeps a shadow object, created from a prefab as a child, under its entity every frame. Awake
 * picks the controller that matches the entity's category. Update reads that controller's waypoint
 * path to project the shadow onto the current segment, can drop it to the ground with a downward
 * raycast, and then fades and enlarges it as the entity rises above it.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityShadow : MonoBehaviour
{
	public GameObject shadowPrefab;
	public bool waypointBased = true;
	public bool rayBased;
	public LayerMask shadowLayerMask;
	
	private GameObject shadow;
	private EnemyController enemyController;
	private GeishaController geishaController;
	private SamuraiBossController samuraiBossController;
	private NinjaBossController ninjaBossController;
	private List<GameObject> WayPointList;
	private int currenWayPoint;
	private int prevWayPoint;
	/// <summary>
	/// Base shadow scale; Awake raises it to 0.25 for the samurai boss.
	/// </summary>
	private float scale = 0.2f;
	private GameObject entityColliderGo;
	
	private void Awake()
	{
		if (shadowPrefab!=null)
		{
			shadow = Instantiate(shadowPrefab) as GameObject;
			shadow.transform.parent = transform;
		}
		
		entityColliderGo = null;
		// Uses the same category-to-controller mapping as the wave spawner; the controller's
		// enemyCollider supplies the position to follow.
		if (this.GetComponent<Entity>().Category == EntityManager.EntityCategory.GEISHA)
		{
			geishaController = this.GetComponent<GeishaController>();
			entityColliderGo = geishaController.enemyCollider.gameObject;
		} else if (this.GetComponent<Entity>().Category == EntityManager.EntityCategory.OLDMAN)
		{
			geishaController = this.GetComponent<GeishaController>();
			entityColliderGo = geishaController.enemyCollider.gameObject;
		} else if (this.GetComponent<Entity>().Category == EntityManager.EntityCategory.BOY)
		{
			geishaController = this.GetComponent<GeishaController>();
			entityColliderGo = geishaController.enemyCollider.gameObject;
		} else if (this.GetComponent<Entity>().Category == EntityManager.EntityCategory.SAMURAI_BOSS)
		{
			samuraiBossController = this.GetComponent<SamuraiBossController>();
			scale = 0.25f;
			
			entityColliderGo = samuraiBossController.enemyCollider.gameObject;
		} else if (this.GetComponent<Entity>().Category == EntityManager.EntityCategory.NINJA_BOSS || 
                   this.GetComponent<Entity>().Category == EntityManager.EntityCategory.KUNOICI_BOSS)
		{
			ninjaBossController = this.GetComponent<NinjaBossController>();
			entityColliderGo = ninjaBossController.enemyCollider.gameObject;
		} else 
		{
			enemyController = this.GetComponent<EnemyController>();
			entityColliderGo = enemyController.enemyCollider.gameObject;
		}
	}
	
	void Update() 
	{
		if (shadow==null)
			return;
		
		const float Offset = 0.05f;
		// The collider's position is preferred over the root transform.
		Vector3 position = entityColliderGo!=null ? entityColliderGo.transform.position : this.GetComponent<Entity>().transform.position;
		
		bool forceUnactive = false;
		
		bool useRay = rayBased;
		
		// prevWayPoint is the current index minus one, except that the generic enemy controller
		// may report its own previous point.
		if (waypointBased)
		{
			if (geishaController!=null)
			{
				WayPointList = geishaController.WayPointList;
				currenWayPoint = geishaController.CurrenWayPoint;
				prevWayPoint = currenWayPoint - 1;
			} else if (samuraiBossController!=null)
			{
				WayPointList = samuraiBossController.WayPointList;
				currenWayPoint = samuraiBossController.CurrenWayPoint;
				prevWayPoint = currenWayPoint - 1;
			} else if (ninjaBossController!=null)
			{
				WayPointList = ninjaBossController.WayPointList;
				currenWayPoint = ninjaBossController.CurrenWayPoint;
				prevWayPoint = currenWayPoint - 1;
				// forceUnactive hides the shadow while the controller's state equals the teleport
				// state.
				forceUnactive = ninjaBossController.State==NinjaBossController.Teleport;
			} else 
			{
				WayPointList = enemyController.WayPointList;
				currenWayPoint = enemyController.CurrenWayPoint;
				//When using Jump MV it will take the PrevWayPoint as it may be not the last point.
				prevWayPoint = enemyController.PrevWayPoint>=0?enemyController.PrevWayPoint:currenWayPoint - 1;
				forceUnactive = enemyController.State==NinjaBossController.Teleport;
			}
			
			// Use waypoints to locate the shadow.
			Vector3 end = WayPointList[currenWayPoint].transform.position;
			// At the first waypoint the shadow stays at the collider position. Otherwise the root
			// position is projected onto the line through the previous and current waypoints.
			// Example: a previous point at (0,0,0), a current point at (4,0,0) and an entity at
			// (1,2,3) give (1,0,0).
			if (currenWayPoint > 0)
			{
				Vector3 wayPointVector = end - WayPointList[prevWayPoint].transform.position;
				Vector3 positionVector = transform.position - WayPointList[prevWayPoint].transform.position;
				position = WayPointList[prevWayPoint].transform.position + Vector3.Dot(positionVector, wayPointVector.normalized) * wayPointVector.normalized;
				// When the segment's ends differ in height by more than 0.25, a raycast is used,
				// because the projected point lies on the slope line rather than at a ground hit.
				useRay = Mathf.Abs(WayPointList[prevWayPoint].transform.position.y - end.y) > 0.25f;
				if (WayPointList[prevWayPoint].GetComponent<EnemyWayPointDescr>().jump) {
					//when jumping link, we will take the minor y of the prev point and the last point.
					float smallYPosition = Mathf.Min(end.y,WayPointList[prevWayPoint].transform.position.y);
					position.y = smallYPosition;
					useRay = true; // When using jump wp, as Y move, the shade has to move with ray too.
				}
				
				position += Vector3.up * Offset;
			}
		}
		
		// Casts down from one unit above the point, up to 50 units, against shadowLayerMask. A
		// miss keeps the current y, and the 0.05 lift is added in either case.
		if (useRay) 
		{
			RaycastHit hit;
			if (Physics.Raycast(position + Vector3.up, Vector3.down, out hit, 50f, shadowLayerMask)) {
				// set the y position
				position.y = hit.point.y;
			}
			position += Vector3.up * Offset;
		}
		
		// With both modes off, the shadow follows the collider with a fixed scale; if the shadow
		// is visible, that scale is replaced below.
		if (!rayBased && !waypointBased)
		{
			shadow.transform.localScale = scale * Vector3.one;
			position += Vector3.up * Offset;
		}
		
		shadow.transform.position = position;
		
		// Special case for TI's death: Fade the shadow when going up.
		float transp = Mathf.Clamp01(1f - ((entityColliderGo != null ? entityColliderGo.transform.position.y : transform.position.y) - position.y) * 0.15f);
		// A shadow above world y 1, or a teleport state, is fully hidden.
		if (shadow.transform.position.y > 1f || forceUnactive)
		{
			transp = 0f;
		}
		
		// Hidden at zero alpha. Otherwise the scale grows as alpha falls, from 1x at full alpha
		// toward 3x. Example: an alpha of 0.4 gives 2.2 times the base scale.
		shadow.renderer.enabled = transp > float.Epsilon;
		if (shadow.renderer.enabled)
		{
			shadow.renderer.material.SetColor("_Color", new Color(1f, 1f, 1f, transp));
			shadow.transform.localScale = scale * Vector3.one * (3f - transp * 2f);
		}
	}
}
