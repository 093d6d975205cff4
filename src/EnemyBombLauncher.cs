/*
 * Spawns a quarter-scale bomb parented to the left or right launch point and holds it there, then
 * sends it a BombLaunched message with a target position.
 */
using UnityEngine;

public class EnemyBombLauncher : MonoBehaviour {
		
		
		public BombDatabase.BombType equippedBomb;

    public Transform launchStartLeft;
    public Transform launchStartRight;
		
		protected GameObject bombGo;

		
		public void PrepareBomb( bool left ) 
		{
				bombGo = BombDatabase.Instance.SpawnBomb( equippedBomb,
						left ? launchStartLeft.position : launchStartRight.position,
												Quaternion.identity, Vector3.one * 0.25f);
				
				Bomb bomb = bombGo.GetComponent< Bomb >();
				bomb.bombType = equippedBomb;
				// Frozen physics and a disabled collider keep the held bomb still and inert until
				// launch.
				bomb.rigidbody.constraints = RigidbodyConstraints.FreezeAll;
				bomb.collider.enabled = false;
				bomb.transform.parent = left ? launchStartLeft : launchStartRight;
				}
		
		
		
		public void LaunchBomb(Vector3 targetPos) 
		{
				// Acts on the bomb from the most recent PrepareBomb; without one, bombGo is null.
				bombGo.SendMessage( "BombLaunched", targetPos );
				}
		
		
		}
