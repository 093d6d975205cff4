/*
 * Holds per-spawn state for a pooled character: whether it is active, its spawn time, which object
 * is seeking it, and whether it is teleporting. OnEnable resets this state each time the object is
 * enabled, and UnSpawn returns the object to the EntityManager pool for its Category.
 */
using UnityEngine;

public class Entity : MonoBehaviour
{
    public EntityManager.EntityCategory Category;
    public bool Innocent = false;
    private bool isActive;
    private Vector3 speedVector;
    private float spawnTime = -1;

    [HideInInspector]
    private bool teleporting = false;
    [HideInInspector]
    private GameObject seeker = null;
    public GameObject Seeker
    {
        get { return seeker; }
        set { seeker = value; }
    }

    public bool IsActive
    {
        get { return isActive; }
        set { isActive = value; }
    }

    public Vector3 SpeedVector
    {
        get { return speedVector; }
        set { speedVector = value; }
    }

    public float SpawnTime
    {
        get { return spawnTime; }
    }

    public bool Teleporting
    {
        get { return teleporting; }
    }


    public void UnSpawn()
    {
        seeker = null;
        EntityManager.Instance.UnSpawn(gameObject, Category);
    }

    /// <summary>
    /// Message receivers; EntityManager.GetEntityToSeek skips an entity whose seeker is some other
    /// object.
    /// </summary>
    private void NotifySeek(GameObject go)
    {
        seeker = go;
    }

    private void NotifyEndSeek()
    {
        seeker = null;
    }

    public void NotifyStartTeleport()
    {
        teleporting = true;
    }

    public void NotifyEndTeleport()
    {
        teleporting = false;
    }

    void Awake()
    {
        speedVector = Vector3.zero;
        teleporting = false;
    }

    /// <summary>
    /// Spawn time comes from TimeManager, the same clock the wave code uses.
    /// </summary>
    private void OnEnable()
    {
        isActive = true;
        seeker = null;
        teleporting = false;
        spawnTime = TimeManager.GetTime;
    }

    /// <summary>
    /// When IsActive turns false here, EntityWave.IsCompleted marks the matching spawned entry as
    /// unspawned.
    /// </summary>
    private void OnDisable()
    {
        isActive = false;
    }

}
