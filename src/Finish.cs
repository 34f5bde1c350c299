/*
 * Fires Player.de_Finish when a Player-tagged collider enters this trigger.
 */
using UnityEngine;

public class Finish : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            Player.de_Finish?.Invoke();
        }
    }
}
