/*
 * Mouse-look camera that follows the player's head and drives the first-person hand animator.
 * Pause and resume hooks are held from Awake to OnDestroy, while death and finish hooks are held
 * only while the camera is enabled. Each of these hooks freezes or restores the hand animator's
 * speed. Start needs Player.instance and its body/head child.
 */
using UnityEngine;
public class PlayerCamera : MonoBehaviour
{
    public static PlayerCamera instance;
    public float _sens = 2;
    [SerializeField] private float _camSpeed = 50;
    [SerializeField] private Vector3 _offset = new Vector3(0, 0, 0);
    public float underWaterHeight = -2;
    #region Global Vars
    private Inputs Inputs;
    private Player player;
    public Camera cam;
    public Camera camUI;
    public Camera camHands;
    public Animator animatorInHandContainer;
    public Animator animatorHand;
    private Transform head;

    [Header("Debug")]
    public Vector2 rot = Vector2.zero;

    #endregion

    private float animSpeedPause = 1f; 

    private void OnEnable()
    {
        Player.de_Death += DeathAction;
        Player.de_Finish += FinishAction;
    }

    private void OnDisable()
    {
        Player.de_Death -= DeathAction;
        Player.de_Finish -= FinishAction;
    }

    private void Awake()
    {
        instance = this;
        StatsMain.de_Pause += Pause;
        StatsMain.de_Resume += Resume;
    }

    private void OnDestroy()
    {
        StatsMain.de_Pause -= Pause;
        StatsMain.de_Resume -= Resume;
    }

    private void Start()
    {
        // Pitch starts from the camera's own x angle, made signed by DeltaAngle so 350 becomes
        // -10; yaw starts from the player's y angle.
        rot = new Vector2(Mathf.DeltaAngle(0, transform.eulerAngles.x), Player.instance.transform.eulerAngles.y);
        player = Player.instance;
        head = Player.instance.transform.Find("body").Find("head");
    }
    private void Update()
    {
        switch (StatsMain.instance.gameState)
        {
            case GameStates.Playing:
                HandleAnimations();
                if (!StatsMain.instance.isLockCursor)
                {
                    rot += Data.globalSensetivity * _sens * new Vector2(-Inputs.Mouse.y, Inputs.Mouse.x);
                    // Pitch stays within -80 to 85 degrees; yaw is wrapped only once it passes
                    // ±360, so it can drift anywhere between those bounds.
                    rot.x = Mathf.Clamp(rot.x, -80f, 85f);
                    if (360 < rot.y) rot.y -= 360;
                    if (rot.y < -360) rot.y += 360;
                    transform.localRotation = Quaternion.Euler(rot.x, rot.y, 0);
                }

                // The step grows with the square root of the gap: with _camSpeed 50, a 0.04 gap
                // and a 0.02 frame, t is 50 × 0.2 × 0.02 = 0.2. Lerp clamps t at 1, so at that
                // frame time a gap of 1 or more snaps straight to the head.
                transform.position = Vector3.Lerp(transform.position, head.position + _offset,
                    _camSpeed * Mathf.Pow(Vector3.Distance(transform.position, head.position + _offset), 0.5f) * Time.deltaTime);
                break;
        }
    }

    public void HandleAnimations()
    {
        // The Walk bool changes only when player.anim changes, and this method keeps player.anim
        // up to date; sprinting plays the hand animation at 1.5 speed.
        if (0 < Inputs.WASD.magnitude && player.Controller.isGrounded)
        {
            if (player.anim != EntityAnim.Walk)
            {
                player.anim = EntityAnim.Walk;
                animatorInHandContainer.SetBool("Walk", true);
            }

            if (PlayerController.instance.canSprint)
            {
                animatorInHandContainer.speed = 1.5f;
            } else
            {
                animatorInHandContainer.speed = 1.0f;
            }
        } else
        {
            if (player.anim != EntityAnim.Idle)
            {
                player.anim = EntityAnim.Idle;
                animatorInHandContainer.SetBool("Walk", false);
            }
            animatorInHandContainer.speed = 1.0f;
        }
    }

    private void Pause()
    {
        if (animatorInHandContainer != null)
        {
            animSpeedPause = animatorInHandContainer.speed;
            animatorInHandContainer.speed = 0f;
        }
    }

    private void Resume()
    {
        if (animatorInHandContainer != null)
        {
            animatorInHandContainer.speed = animSpeedPause;
        }
    }

    public void DeathAction()
    {
        if (animatorInHandContainer != null)
        {
            animatorInHandContainer.speed = 0;
        }
    }
    public void FinishAction()
    {
        if (animatorInHandContainer != null)
        {
            animatorInHandContainer.speed = 0;
        }
    }
}
