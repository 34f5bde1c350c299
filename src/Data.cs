/// <summary>
/// Settings of the game.
/// </summary>
public static class Data
{
    public static float globalVolume = 1f;
    public static float globalSensetivity = 1f;
}
