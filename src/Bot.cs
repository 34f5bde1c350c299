/*
 * Drives a NavMesh enemy through four states: Idle, Walk, Warn and Danger. Each physics tick while
 * the game is Playing and the NavMesh is within 1 unit, States picks a target state and
 * Destinations steers the agent. States reads the dangerLock flag that BotTrigger sets and a
 * sphere scan for BotTarget colliders. ChangeState applies a state by setting destination, speed
 * and stateLockT, then animation speed from that agent speed. stateLockT is the shared timer that
 * holds Walk and Idle on their course and delays leaving Warn or Danger. Pause and Resume, hooked
 * to StatsMain events, freeze and restore the body, agent, animator, danger sound and lidar.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

[SelectionBase]
public class Bot : MonoBehaviour
{
    // global
    public Rigidbody rb;
    public Animator animator;

    [Header("Bot")]
    public NavMeshAgent nav;
    public float warnRadius = 20;
    public float _stateLockTWarn = 2f;
    /// <summary>
    /// Seconds Danger is held; it is reapplied on every tick that dangerLock is set, so Danger
    /// lasts this long after the lock clears.
    /// </summary>
    public float _stateLockTDanger = 2f;
    /// <summary>
    /// Any BotTarget within this distance of the bot has Death called, in both CheckWarn and
    /// CheckKill.
    /// </summary>
    public float killRadius = 1.5f;
    public Transform head;
    public AudioSource s_danger;
    public ParticleSystem lidar_ps;
    public ParticleSystem.EmissionModule lidar_psEm;
    public AudioSource lidar_sound;
    public LayerMask maskGround;
    public LayerMask maskPlayer;

    public BotState stateTarget;
    [Header("Debug")]
    public BotState state = BotState.Idle;
    public Coroutine workUpdate;
    /// <summary>
    /// Countdown in seconds, lowered in States; while above zero, Walk and Idle keep their
    /// destination and Warn or Danger cannot yet give way to Walk.
    /// </summary>
    public float stateLockT;
    public Vector3 walkTarget;
    /// <summary>
    /// Highest-triggerPower BotTarget that passed checkWarn; Warn chases it, and it is dropped only
    /// once stateLockT is zero.
    /// </summary>
    public BotTarget warnTarget;
    public bool dangerLock;

    protected bool pausedKinematic;
    protected Vector3 pausedPos;
    protected Vector3 pausedVel;
    protected Vector3 pausedAngVel;
    
    /// <summary>
    /// OverlapSphereNonAlloc fills at most these 10 slots; further overlaps in the same scan are
    /// not reported.
    /// </summary>
    public Collider[] cols = new Collider[10]; // AllocNonAlloc
    private RaycastHit hit;
    public int collidersCount;
    public float navCD;
    public float _navCD;
    
    // pause
    private float animSpeedPause = 1f;
    private Vector3 pausedNavVel;
    private NavMeshPath pausedNavPath;

    protected virtual void OnEnable()
    {
        StatsMain.de_Pause += Pause;
        StatsMain.de_Resume += Resume;
    }

    protected virtual void OnDisable()
    {
        StatsMain.de_Pause -= Pause;
        StatsMain.de_Resume -= Resume;
    }

    /// <summary>
    /// Fills rb and animator from this object when left unset, then gives each bone under the
    /// animator a capsule collider.
    /// </summary>
    private void Awake()
    {
        if (rb == null)
        {
            TryGetComponent<Rigidbody>(out rb);
        }
        if (animator == null)
        {
            TryGetComponent<Animator>(out animator);
        }
        lidar_psEm = lidar_ps.emission;
        AddSkeleton();

        // Collects every descendant of the animator's transform (not the root itself),
        // depth-first, and passes each to AddColliderToBone.
        void AddSkeleton()
        {
            Transform root = animator.transform;

            List<Transform> allBones = new List<Transform>();
            GetAllChildrenRecursive(root, allBones);

            foreach (var bone in allBones)
            {
                AddColliderToBone(bone);
            }
        }

        void AddColliderToBone(Transform bone)
        {
            // Leaf bones have nothing to size a capsule from, and bones that already have a
            // collider are left as they are.
            if (bone.childCount == 0 || bone.GetComponent<Collider>() != null)
                return;
            Transform child = bone.GetChild(0); // первый ребёнок
            // The first child's local position gives the capsule's axis and length. Example: a
            // child at (0, 0.4, 0) gives center (0, 0.2, 0), height 0.48, radius 0.1 and direction
            // 1.
            Vector3 bonePos = bone.InverseTransformPoint(child.position);
            Vector3 direction = bonePos.normalized;
            float boneLength = bonePos.magnitude;

            var capsule = bone.gameObject.AddComponent<CapsuleCollider>();
            capsule.center = 0.5f*bonePos;
            capsule.height = 1.2f*boneLength;
            capsule.radius = 0.25f*boneLength;
            capsule.direction = GetPrimaryDirectionIndex(direction); // 0=X, 1=Y, 2=Z
        }

        // Returns the axis with the largest absolute component; ties fall to the later axis, so
        // (1, 1, 0) gives 1 and (0, 1, 1) gives 2.
        int GetPrimaryDirectionIndex(Vector3 dir)
        {
            dir = dir.normalized;
            float absX = Mathf.Abs(dir.x);
            float absY = Mathf.Abs(dir.y);
            float absZ = Mathf.Abs(dir.z);
            if (absX > absY && absX > absZ) return 0;
            else if (absY > absZ) return 1;
            else return 2;
        }

        void GetAllChildrenRecursive(Transform parent, List<Transform> list)
        {
            foreach (Transform child in parent)
            {
                list.Add(child);
                GetAllChildrenRecursive(child, list);
            }
        }
    }

    bool IsNavMeshAvailable(Vector3 position, float radius)
    {
        return NavMesh.SamplePosition(position, out _, radius, NavMesh.AllAreas);
    }

    private void Start()
    {
        ChangeState(BotState.Walk);
    }

    private void Update()
    {

    }

    private void FixedUpdate()
    {
        if (Stats.instance.gameState == GameStates.Playing)
        {
            // When no NavMesh is within 1 unit the whole tick is skipped, so state and destination
            // stay frozen while the bot is off the mesh.
            if (!IsNavMeshAvailable(transform.position, 1f)) return;
            States();
            Destinations();
        }
    }

    private void States()
    {
        // Counts the lock down to zero and no lower: 0.05 with a 0.02 step gives 0.03, then 0.01,
        // then 0.
        stateLockT = Mathf.Clamp(stateLockT - Time.fixedDeltaTime, 0, stateLockT);
        // Once the lock has run out, a warn target that has left warnRadius, has no shareDelay
        // left or is masked by dangerLock is dropped.
        if (stateLockT == 0 && warnTarget != null)
        {
            if (!checkWarn(warnTarget))
            {
                warnTarget = null;
            }
        }

        stateTarget = BotState.na;

        // State Logic 
        if (dangerLock)
        {
            // Danger skips CheckWarn and returns early; because the lock is refilled every tick,
            // after dangerLock clears the bot keeps chasing the player until _stateLockTDanger
            // runs out and Walk is allowed again.
            CheckKill();
            stateTarget = BotState.Danger;
            if (state != stateTarget) ChangeState(BotState.Danger);
            state = stateTarget;
            stateLockT = _stateLockTDanger;
            return;
        }
        CheckWarn();

        if (stateTarget == BotState.na) stateTarget = BotState.Walk;

        if (stateTarget == BotState.Warn || stateTarget == BotState.Danger)
        {
            // Entering Warn goes through ChangeState, so the speed and animation follow.
            if (state != stateTarget) ChangeState(stateTarget);
            state = stateTarget;
        }
        else
        {
            // Walk is reapplied only when the lock is zero, so a current path or a Warn or Danger
            // hold finishes first; ChangeState then sets a fresh lock.
            if (stateLockT == 0)
                ChangeState(stateTarget);
        }
    }

    void CheckWarn()
    {
        collidersCount = Physics.OverlapSphereNonAlloc(transform.position, warnRadius, cols, maskPlayer);
        for (int i = 0; i < collidersCount; i++)
        {
            BotTarget target = BotTarget.isTarget(cols[i]);
            if (target == null) continue;
            Debug.Log($"{target.gameObject.name}");

            // warn search 
            if (checkWarn(target))
            {
                // A passing target replaces the current one when its triggerPower is equal or
                // higher, so on a tie the later collider in the scan wins.
                if (warnTarget != null)
                {
                    if (warnTarget.triggerPower <= target.triggerPower)
                    {
                        warnTarget = target;
                    }
                } else
                {
                    warnTarget = target;
                }
            }

            // Runs inside the loop, so any set warnTarget, even one kept from an earlier tick,
            // asks for Warn; the warn lock starts only when the bot is not already in Warn.
            if (warnTarget != null)
            {
                stateTarget = BotState.Warn;
                if (state != stateTarget)
                {
                    stateLockT = _stateLockTWarn;
                }
            }

            // safe kill
            if (Vector3.Distance(target.transform.position, transform.position) <= killRadius)
            {
                target.Death();
            }
        }

        // With nothing in range and the lock over, the target is forgotten.
        if (collidersCount == 0 && stateLockT == 0)
        {
            warnTarget = null;
        }
    }

    void CheckKill()
    {
        collidersCount = Physics.OverlapSphereNonAlloc(transform.position, warnRadius, cols, maskPlayer);
        for (int i = 0; i < collidersCount; i++)
        {
            BotTarget target = BotTarget.isTarget(cols[i]);
            if (target == null) continue;
            if (Vector3.Distance(target.transform.position, transform.position) <= killRadius)
            {
                target.Death();
                Debug.Log("kill");
            }
        }
        if (collidersCount == 0 && stateLockT == 0)
        {
            warnTarget = null;
        }
    }

    private void Destinations()
    {
        // Walk and Idle steer only when the lock has run out; Warn and Danger re-aim at their
        // target every physics tick.
        switch(state)
        {
            case BotState.Idle:
            case BotState.Walk:
                if (stateLockT == 0)
                    UpdateDestination();
                break;
            case BotState.Warn:
                Debug.Log("warn target: " + warnTarget.gameObject.name);
                nav.SetDestination(warnTarget.transform.position);
                break;
            case BotState.Danger:
                nav.SetDestination(Player.instance.transform.position);
                break;
        }
    }

    bool checkWarn(BotTarget target)
    {
        // Warn needs all three: within warnRadius, shareDelay above zero, and no dangerLock.
        return Vector3.Distance(target.transform.position, transform.position) <= warnRadius && 0 < target.shareDelay && !dangerLock;
    }

    /// <summary>
    /// Sets the destination before the animation because UpdateAnim reads nav.speed, which the
    /// destination step has just set.
    /// </summary>
    public void ChangeState(BotState newState)
    {
        state = newState;
        UpdateDestination();
        UpdateAnim();
        if (state != BotState.Danger)
        {
            // Stops looping the danger sound in any other state; the current play is left to end
            // on its own.
            s_danger.loop = false;
        }
    }

    private void UpdateAnim()
    {
        if (state == BotState.Idle)
        {
            animator.SetBool("Walk", false);
            setSpeed();
        }
        else
        {
            animator.SetBool("Walk", true);
            setSpeed();
        }

        void setSpeed()
        {
            // Animation speed is twice the agent speed: Idle 0 freezes it, Walk 0.5 gives 1, Warn
            // 1 gives 2, Danger 2 gives 4.
            animator.speed = 2f * nav.speed;
        }
    }

    private void UpdateDestination()
    {
        switch (state)
        {
            case BotState.Idle:
                ChangeDestinationIdle();
                break;
            case BotState.Walk:
                ChangeDestinationWalk();
                break;
            case BotState.Warn:
                ChangeDestinationWarn();
                break;
            case BotState.Danger:
                ChangeDestinationDanger();
                break;
        }
    }

    AudioSource PlayDangerSound()
    {
        s_danger.loop = true;
        s_danger.Play();
        return s_danger;
    }

    /// <summary>
    /// Stands still for 1 second; States retries Walk once the lock runs out.
    /// </summary>
    void ChangeDestinationIdle()
    {
        nav.speed = 0f;
        nav.SetDestination(transform.position);
        stateLockT = 1f;
    }

    void ChangeDestinationWalk()
    {
        nav.speed = 0.5f;

        Vector3? target = destination();
        if (target.HasValue)
        {
            nav.SetDestination(target.Value);
            // Locks Walk for 0.8 times what global.NavMeshPathLength returns, divided by the
            // speed; a value of 10 gives 0.8 × 10 / 0.5 = 16 seconds.
            stateLockT = 0.8f * global.NavMeshPathLength(nav) / nav.speed;
        }
        else
        {
            // With no usable point this switches to Idle from inside the Walk change; the outer
            // ChangeState then runs UpdateAnim with state already Idle.
            ChangeState(BotState.Idle);
        }
    }
    void ChangeDestinationWarn()
    {
        nav.speed = 1f;
        nav.SetDestination(warnTarget.transform.position);
        stateLockT = _stateLockTWarn;
    }
    void ChangeDestinationDanger()
    {
        nav.speed = 2.0f;
        nav.SetDestination(Player.instance.transform.position);
        stateLockT = _stateLockTDanger;
        // The looping danger sound starts each time Danger is applied.
        PlayDangerSound();
    }

    /// <summary>
    /// Tries up to five maze destinations and returns the first that has ground within 10 units
    /// below a point 3 units up; null if none does.
    /// </summary>
    Vector3? destination()
    {
        for (int i = 0; i < 5; i++)
        {
            Vector3? point = Maze.instance.GetDestination(transform.position);
            if (point.HasValue)
            {
                if (Physics.Raycast(new Vector3(point?.x ?? 0 - Maze.instance.maze.GetLength(0), 3f, point?.z ?? 0 - Maze.instance.maze.GetLength(1)), -Vector3.up, out hit, 10f, maskGround))
                    return hit.point;
            }
        }
        return null;
    }

    private void LidarEnable()
    {
        lidar_psEm.enabled = true;
        lidar_sound.enabled = true;
    }

    private void LidarDisable()
    {
        lidar_psEm.enabled = false;
        lidar_sound.enabled = false;
    }

    /// <summary>
    /// Saves the rigidbody velocities and kinematic flag, the position, the animator speed and the
    /// agent path and velocity, then freezes each; Resume restores the same groups.
    /// </summary>
    private void Pause()
    {
        if (rb != null)
        {
            pausedVel = rb.linearVelocity;
            pausedAngVel = rb.angularVelocity;
            pausedKinematic = rb.isKinematic;
            rb.isKinematic = true;
        }
        pausedPos = transform.position;
        
        if (animator != null)
        {
            animSpeedPause = animator.speed;
            animator.speed = 0;
        }
        if (nav != null)
        {
            pausedNavPath = nav.path;
            pausedNavVel = nav.velocity;
            nav.enabled = false;
        }
        if (s_danger != null)
        {
            s_danger.Pause();
        }
        LidarDisable();
    }

    private void Resume()
    {
        if (rb != null)
        {
            rb.isKinematic = pausedKinematic;
            if (!rb.isKinematic)
            {
                rb.linearVelocity = pausedVel;
                rb.angularVelocity = pausedAngVel;
            }
        }
        transform.position = pausedPos;

        if (animator != null)
        {
            animator.speed = animSpeedPause;
        }
        // The agent is re-enabled before its path and velocity are restored, and only when its
        // object is active in the hierarchy.
        if (nav != null && nav.gameObject.activeInHierarchy)
        {
            nav.enabled = true;
            nav.SetPath(pausedNavPath);
            nav.velocity = pausedNavVel;
        }
        if (s_danger != null)
        {
            s_danger.UnPause();
        }
        LidarEnable();
    }

    /// <summary>
    /// Warn has no case here, so its sphere keeps whatever Gizmos color is current.
    /// </summary>
    private void OnDrawGizmos()
    {
        switch (state)
        {
            case BotState.Idle:
                Gizmos.color = Color.grey;
                break;
            case BotState.Walk:
                Gizmos.color = Color.white;
                break;
            case BotState.Danger:
                Gizmos.color = Color.red;
                break;
        }
        Gizmos.DrawWireSphere(transform.position, warnRadius);

        Gizmos.color = Color.black;
        Gizmos.DrawWireSphere(transform.position, killRadius);
    }
}
