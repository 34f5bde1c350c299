using UnityEngine;

/// <summary>
/// Moves the player's body along the camera's heading from W A S D; Left Shift sprints.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public static PlayerController instance;
    public float walkSpeed = 3f;
    public float sprintSpeed = 5f;
    public LayerMask maskGround;

    [Header("Debug")]
    public bool isGrounded;
    public bool canSprint;

    private Rigidbody rb;
    private RaycastHit hit;

    private void Awake()
    {
        instance = this;
        rb = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        isGrounded = Physics.Raycast(transform.position + 0.1f * Vector3.up, -Vector3.up, out hit, 0.2f, maskGround);
        canSprint = Input.GetKey(KeyCode.LeftShift) && Player.instance.global_canSprint;
        if (StatsMain.instance.gameState != GameStates.Playing) return;

        // The move keeps the body's fall and ignores the camera's pitch.
        Vector3 forward = PlayerCamera.instance.transform.forward;
        forward = new Vector3(forward.x, 0, forward.z).normalized;
        Vector3 right = new Vector3(forward.z, 0, -forward.x);
        Vector3 move = (canSprint ? sprintSpeed : walkSpeed) * Player.instance.global_speed_Mult * (Inputs.WASD.y * forward + Inputs.WASD.x * right);
        rb.linearVelocity = new Vector3(move.x, rb.linearVelocity.y, move.z);
    }
}
