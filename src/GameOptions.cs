/*
 * A lazily created singleton holds the sound, music and notification switches. Sound and music
 * start from PlayerPrefs and default to on, and their setters write back only when the value
 * changes. The notification flag is read from and written to PlatformUtils instead.
 */
using UnityEngine;

public class GameOptions {
    private static GameOptions instance;

    private bool isSoundOn;
    private bool isMusicOn;
    private bool isNotificationOn;

    private GameOptions() {
        isSoundOn = PlayerPrefs.GetInt("game_option_sound_on", 1) == 1;
        isMusicOn = PlayerPrefs.GetInt("game_option_music_on", 1) == 1;
        isNotificationOn = PlatformUtils.IsNotificationOn();
    }

    public static GameOptions Instance {
        get {
            if (instance == null) {
                instance = new GameOptions();
            }

            return instance;
        }
    }

    public bool IsSoundOn {
        get { return isSoundOn; }
        set {
            if (isSoundOn != value) {
                isSoundOn = value;
                PlayerPrefs.SetInt("game_option_sound_on", isSoundOn ? 1 : 0);
            }
        }
    }

    public void ToggleSound() {
        IsSoundOn = !isSoundOn;
    }

    public bool IsMusicOn {
        get { return isMusicOn; }
        set {
            if (isMusicOn != value) {
                isMusicOn = value;
                PlayerPrefs.SetInt("game_option_music_on", isMusicOn ? 1 : 0);
            }
        }
    }

    public void ToggleMusic() {
        IsMusicOn = !isMusicOn;
        // Unlike ToggleSound, this also starts or stops the background music to match the new
        // value.
        if (IsMusicOn) {
            SoundHelper.StartBackground();
            return;
        }

        SoundHelper.StopBackground();
    }

    public bool IsNotificationOn {
        get { return isNotificationOn; }
        set {
            if (isNotificationOn != value) {
                isNotificationOn = value;
                PlatformUtils.SetIsNotificationOn(isNotificationOn);
            }
        }
    }
}
