using UnityEngine;

/// <summary>
/// What a bot can notice and kill: it signals while shareDelay is positive, and the stronger
/// triggerPower draws a bot first.
/// </summary>
public class BotTarget : MonoBehaviour
{
    [Header("Target")]
    public float triggerPower = 1f;
    public float _shareDelay = 1f;
    public float shareDelay;
    [HideInInspector] public bool isPlayer;
    public ParticleSystem lidar_ps;
    public ParticleSystem.EmissionModule lidar_psEm;
    public AudioSource lidar_sound;

    /// <summary>
    /// The target that the collider belongs to, on its own object or a parent; null for others.
    /// </summary>
    public static BotTarget isTarget(Collider collider)
    {
        return collider.GetComponentInParent<BotTarget>();
    }

    /// <summary>
    /// shareDelay runs down to zero, so a target stops signalling once nothing refills it.
    /// </summary>
    protected virtual void FixedUpdate()
    {
        shareDelay = Mathf.Clamp(shareDelay - Time.fixedDeltaTime, 0, _shareDelay);
    }

    public virtual void Death()
    {

    }
}
