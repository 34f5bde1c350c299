using UnityEngine;

/// <summary>
/// The scene's StatsMain, serving both names, with the level's reverb.
/// </summary>
public class Stats : StatsMain
{
    public static new Stats instance;
    public GameObject reverb;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }
}
