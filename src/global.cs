using UnityEngine;
using UnityEngine.AI;

public static class global
{
    public static AudioClip GetSound(string path)
    {
        return Resources.Load<AudioClip>(path);
    }

    /// <summary>
    /// The length of the agent's path: the distances between its corners added up.
    /// </summary>
    public static float NavMeshPathLength(NavMeshAgent nav)
    {
        Vector3[] corners = nav.path.corners;
        float length = 0f;
        for (int i = 1; i < corners.Length; i++)
        {
            length += Vector3.Distance(corners[i - 1], corners[i]);
        }
        return length;
    }
}
