/// <summary>
/// The game's sound effects and music by name.
/// </summary>
public static class SoundHelper
{
    public static void DialogAppear()
    {
        Play("Sound/DialogAppear");
    }

    public static void Button()
    {
        Play("Sound/Button");
    }

    public static void Star1()
    {
        Play("Sound/Star1");
    }

    public static void CardComeIn()
    {
        Play("Sound/CardComeIn");
    }

    public static void CardStamp()
    {
        Play("Sound/CardStamp");
    }

    public static void HitGuy()
    {
        Play("Sound/HitGuy");
    }

    public static void GameOver()
    {
        Play("Sound/GameOver");
    }

    // The stage's song: it starts with the stage, gets louder while the crowd cheers.
    public static void StartStageSong()
    {
        Music(GameOptions.Instance.IsMusicOn, "stage song start", audio => audio.PlayStageSong());
    }

    public static void StopStageSong()
    {
        Music(true, "stage song stop", audio => audio.StopStageSong());
    }

    // The stage song's second part, followed by its third.
    public static void StageSongGoHigh()
    {
        Music(GameOptions.Instance.IsMusicOn, "stage song high", audio => audio.PlayStageSong2());
    }

    public static void StageSongGoNormal()
    {
        Music(GameOptions.Instance.IsMusicOn, "stage song normal", audio => audio.PlayStageSong());
    }

    public static void StartBackground()
    {
        Music(GameOptions.Instance.IsMusicOn, "background start", audio => audio.PlayBackgroundMusic());
    }

    public static void StopBackground()
    {
        Music(true, "background stop", audio => audio.StopBackgroundMusic());
    }

    public static void Spin()
    {
        Play("Sound/Spin");
    }

    public static void SpinFinish()
    {
        Play("Sound/SpinFinish");
    }

    public static void Clapping()
    {
        Play("Sound/Clapping");
    }

    public static void Firework()
    {
        Play("Sound/Firework");
    }

    public static void BoyWow()
    {
        Play("Sound/BoyWow");
    }

    public static void GirlWow()
    {
        Play("Sound/GirlWow");
    }

    // Sounds and music play through the AudioManager a scene holds; without one they are only logged.
    private static AudioManager GetAudio()
    {
        return UnityEngine.Object.FindObjectOfType<AudioManager>() != null ? AudioManager.Instance : null;
    }

    private static void Play(string path)
    {
        if (!GameOptions.Instance.IsSoundOn)
        {
            return;
        }
        UnityEngine.Debug.Log("+++ Sound: " + path);
        AudioManager audio = GetAudio();
        if (audio != null)
        {
            audio.PlaySound(path);
        }
    }

    // Music starts only while the music option is on; it always stops.
    private static void Music(bool allowed, string what, System.Action<AudioManager> play)
    {
        if (!allowed)
        {
            return;
        }
        UnityEngine.Debug.Log("+++ Music: " + what);
        AudioManager audio = GetAudio();
        if (audio != null)
        {
            play(audio);
        }
    }
}
