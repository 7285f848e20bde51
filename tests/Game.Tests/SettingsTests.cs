/*
 * Checks the settings page: the sound and music switches and their saved prefs, the language
 * dialog and what missing texts fall back to, uploading and loading a record across data folders,
 * and the Escape key. BootSettings loads the Settings scene directly, while OpenSettings boots the
 * game and goes there through the home page's button. Both return the data folder, so a test can
 * quit, boot again on the same data and see what was kept.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameHost;

public class SettingsTests
{
    private static string Sprite(string name)
    {
        // A switch's state is read from the name of the sprite it shows, onSprite or offSprite.
        return GameObject.Find(name).GetComponent<Image>().sprite.name;
    }

    private static string BootSettings(string data = null)
    {
        data = GameHost.Boot("Settings", data);
        Host.RunFrames(30);
        return data;
    }

    // Launches the game and opens the settings page with the home page's settings button.
    private static string OpenSettings(string data = null)
    {
        data = GameHost.Boot(dataFolder: data);
        Host.RunFrames(120);
        Assert.Null(Host.Send("HomeControllerNew", "OnSettingsClicked", null));
        Host.RunFrames(30);
        return data;
    }

    [Fact]
    public void TheHomeSettingsButtonOpensTheSettingsPageWithTheSwitchesInTheirSavedStates()
    {
        GameOptions.Instance.IsSoundOn = false;
        GameOptions.Instance.IsMusicOn = true;
        OpenSettings();
        Assert.Equal("Settings", Host.ActiveSceneName);
        Assert.Equal("offSprite", Sprite("soundSwitch"));
        Assert.Equal("onSprite", Sprite("musicSwitch"));
    }

    [Fact]
    public void ASwitchFlipsItsOptionTheSoundObeysAndTheChoiceOutlivesARestart()
    {
        GameOptions.Instance.IsSoundOn = true;
        GameOptions.Instance.IsMusicOn = false;
        // Sound starts on and music off. The first music click starts bgmAudioSource and the
        // second stops it. A sound click switches sound off, which silences the DialogAppear sound
        // the language button plays.
        string data = OpenSettings();
        var music = GameObject.Find("bgmAudioSource").GetComponent<AudioSource>();
        Assert.Null(Host.Click("musicSwitch"));
        Assert.True(music.isPlaying);
        Host.Click("musicSwitch");
        Assert.False(music.isPlaying);
        Host.Click("soundSwitch");
        Assert.Equal("offSprite", Sprite("soundSwitch"));
        Assert.DoesNotContain("+++ Sound: Sound/DialogAppear", Logged(() => Host.Send("SettingsController", "OnLangClicked", null)));
        Host.Quit();

        // After the restart both prefs read 0, not the default 1, so both switches stayed off.
        // Turning them back on brings back the dialog sound and the music.
        OpenSettings(data);
        Assert.Equal(0, PlayerPrefs.GetInt("game_option_sound_on", 1));
        Assert.Equal(0, PlayerPrefs.GetInt("game_option_music_on", 1));
        Host.Click("soundSwitch");
        Assert.Contains("+++ Sound: Sound/DialogAppear", Logged(() => Host.Send("SettingsController", "OnLangClicked", null)));
        Host.Click("musicSwitch");
        Assert.True(GameObject.Find("bgmAudioSource").GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void ChoosingALanguageInTheDialogChangesTheTextsOnScreenAndIsKept()
    {
        string data = BootSettings();
        Assert.Equal("Sound", Text("sound"));
        Assert.Null(Host.Send("SettingsController", "OnLangClicked", null));
        Host.RunFrames(40);
        // Choosing fr closes the dialog and redraws the texts already on screen, and the choice is
        // still in place after a quit and a boot on the same data.
        Assert.Null(Host.Send("LangDialog", "OnLangSelected", "fr"));
        Host.RunFrames(2);
        Assert.Null(GameObject.Find("LangDialog"));
        Assert.Equal("Son", Text("sound"));
        Assert.Equal("Français", Text("langText"));
        Host.Quit();

        BootSettings(data);
        Assert.Equal("Paramètres", Text("settings"));
    }

    [Fact]
    public void AnUploadedRecordSignedInFromAnotherDataFolderRestoresItsProgress()
    {
        // The first boot signs in and uploads 20 passed levels and 500 coins; AddCoins(500 -
        // coins) sets the total to exactly 500.
        BootSettings();
        Assert.Null(Host.Send("loginObj", "OnLoginClick", null));
        Host.RunFrames(2);
        Assert.Equal("Player", Text("userName"));
        GameRecord.MaxPassedLevel = 20;
        GameRecord.AddCoins(500 - (int)GameRecord.CoinsVolume);
        Host.Send("SettingsController", "OnSaveDataClicked", null);
        Host.RunFrames(2);

        // This boot uses a new data folder, so it starts signed out. Signing in and loading raises
        // 5 passed and 50 coins to the record's 20 and 500, with current level 21.
        BootSettings();
        Assert.False(DataSyncMonitor.Instance.IsFBConnected());
        GameRecord.MaxPassedLevel = 5;
        GameRecord.AddCoins(50 - (int)GameRecord.CoinsVolume);
        Host.Send("loginObj", "OnLoginClick", null);
        Host.RunFrames(2);
        Host.Send("SettingsController", "OnLoadDataClicked", null);
        Host.RunFrames(2);
        Assert.Equal(20, GameRecord.MaxPassedLevel);
        Assert.Equal(21, GameRecord.CurrentLevel);
        Assert.Equal(500, GameRecord.CoinsVolume);
        Assert.Equal(500, PlayerPrefs.GetInt("coins_volume"));
    }

    [Fact]
    public void BackGoesHome()
    {
        BootSettings();
        Host.PressKey(KeyCode.Escape);
        Host.RunFrames(5);
        Assert.Equal(UserStrategy.GetHomeSceneName(), Host.ActiveSceneName);
    }

    [Fact]
    public void AKeyTheChosenTableLacksFallsBackToEnglishThenToTheKeyItself()
    {
        BootSettings();
        // In es, level has its own text but pass_all_levels falls back to English. A key in no
        // table comes back as itself, and the unknown language xx reads English.
        string english = LocalizedText.Text("pass_all_levels");
        LanguageManager.Instance.SelectLang("es");
        Assert.Equal("Nivel", LocalizedText.Text("level"));
        Assert.NotEqual("pass_all_levels", english);
        Assert.Equal(english, LocalizedText.Text("pass_all_levels"));
        Assert.Equal("no_such_key", LocalizedText.Text("no_such_key"));
        LanguageManager.Instance.SelectLang("xx");
        Assert.Equal("Level", LocalizedText.Text("level"));
    }

    [Fact]
    public void ALoadedRecordOnlyRaisesProgressAndKeepsCoinsItDoesNotHold()
    {
        // A record with fewer passed levels (12 under 30) changes nothing. One with more (85)
        // raises passed and current levels and their pref. The coins stay at 700 either way, even
        // with 5000 in the record.
        BootSettings();
        GameRecord.MaxPassedLevel = 30;
        GameRecord.CurrentLevel = 31;
        GameRecord.AddCoins(700 - (int)GameRecord.CoinsVolume);
        GameRecord.RestoreRecordData("{\"passed_level\":12,\"coins\":5000}");
        Assert.Equal(30, GameRecord.MaxPassedLevel);
        Assert.Equal(700, GameRecord.CoinsVolume);

        GameRecord.RestoreRecordData("{\"passed_level\":85,\"coins\":0}");
        Assert.Equal(85, GameRecord.MaxPassedLevel);
        Assert.Equal(85, GameRecord.CurrentLevel);
        Assert.Equal(700, GameRecord.CoinsVolume);
        Assert.Equal(85, PlayerPrefs.GetInt("new_max_passed_level"));
    }
}
