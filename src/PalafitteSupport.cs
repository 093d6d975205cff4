/*
 * Handles one breakable support of a trap. While the trap is armed, a shuriken that hits the
 * support breaks it, tells the owning trap, asks the shuriken to destroy itself, plays the broken
 * effects and hides the support. Trap setup, enable and disable calls reset its visibility, arm or
 * disarm it, and start or stop the hit-feedback particles.
 */
using System.Collections.Generic;
using UnityEngine;

public class PalafitteSupport : MonoBehaviour
{
    public PalafitteTrap trap;
    public GameObject supportHitFeedbackGo;
    public List<GameObject> supportBrokenFxList;
    private bool trapEnabled;

    void Awake()
    {
        trapEnabled = false;
    }

    public void OnSetupTrap(bool isActive)
    {
        // Setup shows or hides the mesh and collider together and stops all effects, so a broken
        // support comes back when it is set up as active.
        GetComponent<MeshRenderer>().enabled = isActive;
        collider.enabled = isActive;
        foreach (GameObject fx in supportBrokenFxList) fx.GetComponent<ParticleSystem>().Stop();
        supportHitFeedbackGo.GetComponent<ParticleSystem>().Stop();
    }

    public void OnTrapEnabled(bool isActive)
    {
        trapEnabled = isActive;
        if (isActive)
        {
            supportHitFeedbackGo.GetComponent<ParticleSystem>().Play();
        }
        else
        {
            supportHitFeedbackGo.GetComponent<ParticleSystem>().Stop();
        }
        foreach (GameObject fx in supportBrokenFxList) fx.GetComponent<ParticleSystem>().Stop(); // Hide broken FXs
    }

    public void OnTrapDisabled()
    {
        trapEnabled = false;
        supportHitFeedbackGo.GetComponent<ParticleSystem>().Stop();
    }

    void OnCollisionEnter(Collision collision)
    {
        // Hits while disarmed are ignored, and only objects tagged shuriken count.
        if (!trapEnabled) return;
        if (collision.gameObject.CompareTag("shuriken"))
        {
            OnShurikenCollision(collision.gameObject);
        }
    }

    void OnShurikenCollision(GameObject go)
    {
        if (!trapEnabled) return;
        // The trap is told first; the mesh and collider are turned off afterwards, so the support
        // cannot be hit again.
        trap.OnSupportBroken(this.gameObject);
        // The shuriken's position is passed as the argument, and DontRequireReceiver avoids an
        // error if the shuriken has no DestroyShuriken method.
        go.SendMessage("DestroyShuriken", go.transform.position, SendMessageOptions.DontRequireReceiver);
        foreach (GameObject fx in supportBrokenFxList)
        {
            fx.GetComponent<ParticleSystem>().Play();
        }
        GetComponent<MeshRenderer>().enabled = false;
        collider.enabled = false;
    }
} // class PalafitteSupport
