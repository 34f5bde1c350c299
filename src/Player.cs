/*
 * The player's BotTarget, reachable through a static instance, with static de_Death and de_Finish
 * events that it also listens to. While the game is Playing, Update runs footsteps, the lidar,
 * cursor lock, emitter throwing and a debug death key. Holding the left mouse button refreshes
 * shareDelay, which is what lets bots treat the player as a warn target. Death raises de_Death,
 * whose handlers here switch off the lidar and run a killcam that hands the camera to physics and
 * fades out. de_Finish runs a fade into the end panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
public class Player : BotTarget
{
    // global
    public static Player instance;
    public static Action de_Death;
    public static Action de_Finish;
    public GameObject col;
    public GameObject mesh;
    public GameObject emmiter_prf;
    [HideInInspector] public PlayerController Controller;
    [HideInInspector] public Camera Cam;
    [HideInInspector] public Camera CamUI;
    [HideInInspector] public Camera CamHand;
    [HideInInspector] public GameObject playerUI;
    [HideInInspector] public Animator animator;
    public EntityAnim anim = EntityAnim.Idle;
    [HideInInspector] public AudioSource as_footsteps;
    public TMPro.TMP_Text t_emmiter;

    // global part
    public float global_speed_Mult = 1f;
    public bool global_canSprint = true;
    public bool global_canJump = true;
    public float global_fov_Mult = 1f;
    public float global_audio_Mult = 1f;

    // debug
    [Header("Debug")]
    public bool godMod;
    public Transform sharedPlayer;

    // sounds
    public WalkSound walkSound;
    public Dictionary<WalkSound, AudioClipData> footStepsSounds;

    // checkpoint
    public int emmiters = 0;
    private float animSpeedPause = 1f;

    private bool isLidar;

    protected virtual void OnEnable()
    {
        instance = this;
        StatsMain.de_Pause += LidarDisable;
        StatsMain.de_Pause += Pause;
        StatsMain.de_Resume += Resume;
        Player.de_Death += DeathAction;
        Player.de_Death += LidarDisable;
        Player.de_Finish += Finish;
    }

    protected virtual void OnDisable()
    {
        instance = null;
        StatsMain.de_Pause -= LidarDisable;
        StatsMain.de_Pause -= Pause;
        StatsMain.de_Resume -= Resume;
        Player.de_Death -= DeathAction;
        Player.de_Death -= LidarDisable;
        Player.de_Finish -= Finish;
    }

    /// <summary>
    /// Marks this target as the player so BotTrigger.colliderIsPlayer accepts it; footsteps start
    /// paused and lidar off.
    /// </summary>
    protected virtual void Awake()
    {
        instance = this;
        isPlayer = true;
        Controller = GetComponent<PlayerController>();
        animator = GetComponent<Animator>();
        lidar_psEm = lidar_ps.emission;

        as_footsteps = GetComponent<AudioSource>();
        if (as_footsteps.isPlaying)
        {
            as_footsteps.Pause();
        }
        LidarDisable();
    }

    protected virtual void Start()
    {
        // Needs PlayerCamera.instance, which PlayerCamera sets in its Awake.
        Cam = PlayerCamera.instance.cam;
        CamUI = PlayerCamera.instance.camUI;
        CamHand = PlayerCamera.instance.camHands;
        footStepsSounds = new Dictionary<WalkSound, AudioClipData>()
        {
            [WalkSound.Walk] = new AudioClipData(global.GetSound("Entity/Sounds/Walk"), 0.7f),
            [WalkSound.Run] = new AudioClipData(global.GetSound("Entity/Sounds/Run"), 1.0f),
        };
    }

    protected virtual void Update()
    {
        if (StatsMain.instance.gameState == GameStates.Playing)
        {
            HandleSounds();
            HandleAnimations();

            // lidar
            if (Input.GetMouseButton(0))
            {
                if (!isLidar)
                {
                    LidarEnable();
                }
                // Refreshed every frame the button is held; a bot's checkWarn only accepts targets
                // whose shareDelay is above zero.
                shareDelay = _shareDelay;
            }
            else if (isLidar)
            {
                LidarDisable();
            }

            // cursorlock
            if (!StatsMain.instance.isLockCursor)
            {
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
            }
            else
            {
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
            }

            // emmiter
            if (Input.GetMouseButtonDown(1) && 0<emmiters)
            {
                emmiters -= 1;
                GameObject emmiter = Instantiate(emmiter_prf);
                // Spawned half a unit below the camera and thrown at 5 units/s along the camera's
                // forward plus 1 along its up.
                emmiter.transform.position = PlayerCamera.instance.transform.position - 0.5f*Vector3.up;
                emmiter.GetComponent<Rigidbody>().linearVelocity = 5f * PlayerCamera.instance.transform.forward + PlayerCamera.instance.transform.up;
            }
            t_emmiter.text = emmiters == 0 ? "" : $"{emmiters}";

            // debug
            if (Input.GetKeyDown(KeyCode.R))
            {
                // Raises de_Death directly, without calling Death.
                de_Death?.Invoke();
            }
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // reset global stats
        global_speed_Mult = 1f;
        global_canSprint = true;
        global_fov_Mult = 1f;
        global_audio_Mult = 1f;

        switch (StatsMain.instance.gameState)
        {
            case GameStates.Playing:

                break;
        }
    }

    protected virtual void LateUpdate()
    {

    }

    private void LidarEnable()
    {
        isLidar = true;
        lidar_psEm.enabled = true;
        lidar_sound.enabled = true;
    }

    private void LidarDisable()
    {
        isLidar = false;
        lidar_psEm.enabled = false;
        lidar_sound.enabled = false;
    }

    public virtual void HandleAnimations()
    {
        
    }
    public virtual void HandleSounds()
    {
        // Switches the clip only when the wanted sound differs from the current one, so the source
        // is not restarted every frame.
        bool TryChangeSound(WalkSound target)
        {
            if (walkSound != target)
            {
                walkSound = target;
                SoundManager.ChangeSound(as_footsteps, footStepsSounds[target]);
                return true;
            }
            return false;
        }

        if (0f < Inputs.WASD.magnitude && Controller.isGrounded)
        {
            if (PlayerController.instance.canSprint)
            {
                TryChangeSound(WalkSound.Run);
            }
            else
            {
                TryChangeSound(WalkSound.Walk);
            }
        }
        else if (walkSound != WalkSound.na)
        {
            // With no movement or no ground, footsteps pause and walkSound becomes na, so the next
            // step switches a clip in again.
            walkSound = WalkSound.na;
            as_footsteps.Pause();
        }
    }

    /// <summary>
    /// Only the animator is frozen here; the lidar is switched off by a separate de_Pause handler
    /// and Update turns it back on while the button is held.
    /// </summary>
    protected virtual void Pause()
    {
        if (animator != null)
        {
            animSpeedPause = animator.speed;
            animator.speed = 0f;
        }
    }

    protected virtual void Resume()
    {
        if (animator != null)
        {
            animator.speed = animSpeedPause;
        }
    }
        
    private void Finish()
    {
        StartCoroutine(IFinish());
    }

    private IEnumerator IFinish()
    {
        Image image = StatsMain.instance.end_P.GetComponent<Image>();
        image.gameObject.SetActive(true);
        Stats.instance.gameState = GameStates.Cutscene;
        Stats.instance.reverb.SetActive(false);

        // optional anim
        float speed = 1f;
        if (animator) speed = animator.speed;

        // animate
        float start = 0;
        float end = 1f;
        // Multiplying by 0.8 scales every channel, alpha included, so the image starts at (0.8,
        // 0.8, 0.8, 0) and only alpha then rises.
        image.color = 0.8f * new Color(1f, 1f, 1f, 0f);
        while (start < end)
        {
            start += Time.deltaTime;
            Color color = image.color;
            // Over one second, alpha rises while volume and animator speed fall; a quarter of the
            // way in, alpha is 0.25 and volume is 0.75 of globalVolume.
            color.a = start/end;
            image.color = color;

            AudioListener.volume = Data.globalVolume * (1f-start/end);
            if (animator) animator.speed = speed * (1f - start/end);
            yield return null;
        }

        // finished
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        AudioListener.volume = Data.globalVolume;
        // Volume is put back, but the listener is paused, so the game stays silent.
        AudioListener.pause = true;
        yield break;
    }

    public override void Death()
    {
        base.Death();

        Player.de_Death?.Invoke();
    }
    private void DeathAction()
    {
        StartCoroutine(IDeathAction());
    }

    private IEnumerator IDeathAction()
    {
        Debug.Log("Death");
        // Leaving Playing stops the Update work here and in PlayerCamera, which then no longer
        // follows the head.
        Stats.instance.gameState = GameStates.Cutscene;
        SoundManager.PlaySound(global.GetSound("Entity/Sounds/Death"), PlayerCamera.instance.transform.position, 1f, 0.8f, PlayerCamera.instance.transform);

        // optional anim
        float speed = 1;
        if (animator) speed = animator.speed;

        // anim
        float start = 0;
        float end = 0.5f;
        while (start < end)
        {
            start += Time.deltaTime;
            if (animator) animator.speed = speed * (1f - start/end);
            yield return null;
        }

        // killcam
        Debug.Log("killcam");
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        StatsMain.instance.end_P.SetActive(true);
        Rigidbody rb;
        // The camera gets a collider and rigidbody so physics moves it; its spin is (-3, 0.5, 0.5)
        // turned into the camera's own frame.
        if (!PlayerCamera.instance.gameObject.TryGetComponent<BoxCollider>(out _))
            PlayerCamera.instance.gameObject.AddComponent<BoxCollider>();
        if (!PlayerCamera.instance.gameObject.TryGetComponent<Rigidbody>(out rb))
            rb = PlayerCamera.instance.gameObject.AddComponent<Rigidbody>();

        rb.angularDamping = 1f;
        rb.angularVelocity = PlayerCamera.instance.transform.rotation*new Vector3(-3f, 0.5f, 0.5f);
        Destroy(GetComponent<Rigidbody>());
        Destroy(transform.Find("body").Find("collider").GetComponent<Collider>());
        if (animator != null)
        {
            animator.speed = 0;
            animator.StopPlayback();
        }
        if (as_footsteps != null) as_footsteps.Stop();

        // anim
        start = 0;
        end = 0.5f;
        while (start < end)
        {
            start += Time.deltaTime;
            yield return null;
        }

        // fade out
        start = 0;
        end = 1f;
        while (start < end)
        {
            start += Time.deltaTime;
            // The overlay is fully black from the first frame; only the volume ramps down, over
            // one second.
            StatsMain.instance.i_darkOverlay.color = new Color(0, 0, 0, 1);
            StatsMain.instance.i_darkOverlay.gameObject.SetActive(true);
            AudioListener.volume = Data.globalVolume * (1f-start/end);
            yield return null;
        }
    }
}
