/*
 * Spawns a shuriken held at a left or right launch point, then later sends it toward a target.
 * PrepareShuriken must run first, because LaunchShuriken acts on the object that PrepareShuriken
 * stores.
 */
using UnityEngine;

public class EnemyShurikenLauncher : MonoBehaviour {
    public ShurikenDatabase.ShurikenType equippedShuriken;
    public Transform launchStartLeft;
    public Transform launchStartRight;

    protected GameObject shurikenGo = null;

    public void PrepareShuriken(bool left)
    {
        shurikenGo = ShurikenDatabase.Instance.SpawnShuriken(equippedShuriken
							   , left?launchStartLeft.position:launchStartRight.position
							   , Quaternion.identity
							   , Vector3.one);
        Shuriken shuriken = shurikenGo.GetComponent<Shuriken>();
        shuriken.shurikenType = equippedShuriken;
        // Freezing the body and disabling the collider keep the held shuriken fixed on its parent
        // and out of collisions until launch.
        shuriken.rigidbody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
        shuriken.collider.enabled = false;
        // Parenting to the launch point makes the shuriken follow it; the local values below then
        // place it exactly on that point.
        shuriken.transform.parent = left?launchStartLeft:launchStartRight;
        shuriken.transform.localScale = Vector3.one;
        shuriken.transform.localRotation = Quaternion.identity;
        shuriken.transform.localPosition = Vector3.zero;
    }

    public void LaunchShuriken(Vector3 targetPos)
    {
        // Passes a unit direction from the shuriken's current world position to the target.
        shurikenGo.SendMessage("Launched", (targetPos - shurikenGo.transform.position).normalized);
    }
}
