using UnityEngine;

/// <summary>
/// The player's input: W/S and A/D as a Vector2, and the mouse's movement.
/// </summary>
public class Inputs
{
    public static Vector2 WASD => new Vector2(Axis(KeyCode.D, KeyCode.A), Axis(KeyCode.W, KeyCode.S));
    public static Vector2 Mouse => new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));

    static float Axis(KeyCode positive, KeyCode negative)
    {
        return (Input.GetKey(positive) ? 1f : 0f) - (Input.GetKey(negative) ? 1f : 0f);
    }
}
