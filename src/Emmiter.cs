/*
 * A throwable BotTarget that refreshes its shareDelay every physics tick. The player can pick it
 * up once pickUpCD has counted down during play. When destroyed, it leaves its particles behind
 * for 2 seconds.
 */
using UnityEngine;

public class Emmiter : BotTarget
{
    [Header("Debug")]
    [SerializeField] private float pickUpCD = 1f;
    [SerializeField] private Transform ps;

    Rigidbody rb;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }
    private void Update()
    {
        // Keeps the particle transform unrotated in world space however the body spins.
        ps.rotation = Quaternion.identity;

        if (Stats.instance.gameState == GameStates.Playing)
        {
            pickUpCD -= Time.deltaTime;
        }
    }

    protected override void FixedUpdate()
    {
        shareDelay = _shareDelay;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            if (pickUpCD <= 0)
            {
                Player.instance.emmiters += 1;
                SoundManager.PlaySound(global.GetSound("Entity/Sounds/EmiterPickUp"), transform.position, 0.6f, 0.8f);
                DestroyEmmiter();
            }
        }
    }

    private void DestroyEmmiter()
    {
        ParticleSystem.EmissionModule psEmission = GetComponentInChildren<ParticleSystem>().emission;
        psEmission.enabled = false;
        // Moving the particle system to a temporary object lets live particles fade instead of
        // vanishing with the emitter.
        GameObject go = new GameObject();
        GetComponentInChildren<ParticleSystem>().transform.parent = go.transform;
        Destroy(go, 2f);
        Destroy(gameObject);
    }

    public override void Death()
    {
        DestroyEmmiter();
    }
}
