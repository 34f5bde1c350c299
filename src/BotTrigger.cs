/*
 * Sets the parent Bot's dangerLock while a BotTarget flagged isPlayer is inside this trigger, and
 * clears it on exit.
 */
using UnityEngine;

public class BotTrigger : MonoBehaviour
{
    Bot bot;

    private void Awake()
    {
        // Needs a Bot on the parent transform.
        bot = transform.parent.GetComponent<Bot>();
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (!colliderIsPlayer(collider)) return;
        bot.dangerLock = true;
    }

    private void OnTriggerExit(Collider collider)
    {
        if (!colliderIsPlayer(collider)) return;
        bot.dangerLock = false;
    }

    public static bool colliderIsPlayer(Collider collider)
    {
        BotTarget target = BotTarget.isTarget(collider);
        if (target == null)
            return false;
        if (!target.isPlayer)
            return false;
        return true;
    }
}
