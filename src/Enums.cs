public enum BotState
{
    Idle,
    Walk,
    Warn,
    Danger,
    na
}

public enum GameStates
{
    Playing,
    Pause,
    Cutscene
}

public enum WalkSound
{
    na,
    Walk,
    Run
}

public enum EntityAnim
{
    Idle,
    Walk
}
