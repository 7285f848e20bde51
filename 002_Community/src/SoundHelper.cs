/// <summary>
/// The game's sound effects and music by name.
/// </summary>
public static class SoundHelper
{
    public static void DialogAppear()
    {
        Play("Sound/DialogAppear");
    }

    private static void Play(string path)
    {
        UnityEngine.Debug.Log("+++ Sound: " + path);
    }
}
