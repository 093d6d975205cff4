/*
 * On a shuriken hit, stops all animations and cross-fades into the configured clip over 0.35
 * seconds.
 */
using UnityEngine;

public class CollisionWithShurikenAnimationHandler : MonoBehaviour {
	public Animation anim;
	public string animName;
	
	private void OnShurikenCollision() {
		anim.Stop();
		anim.CrossFade(animName, 0.35f);
	}
}
