using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's state and its end screens; Escape pauses and resumes the game.
/// </summary>
public class StatsMain : MonoBehaviour
{
    public static StatsMain instance;
    public static Action de_Pause;
    public static Action de_Resume;

    public GameStates gameState = GameStates.Playing;
    public bool isLockCursor;
    public GameObject end_P;
    public Image i_darkOverlay;

    protected virtual void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        if (!Input.GetKeyDown(KeyCode.Escape)) return;
        if (gameState == GameStates.Playing)
        {
            gameState = GameStates.Pause;
            de_Pause?.Invoke();
        }
        else if (gameState == GameStates.Pause)
        {
            gameState = GameStates.Playing;
            de_Resume?.Invoke();
        }
    }
}
