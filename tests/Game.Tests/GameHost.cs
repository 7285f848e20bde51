using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the game through the engine stand-in's host, each time from a fresh data folder, as the start does.
/// </summary>
public static class GameHost
{
    private static string Resources
    {
        get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
    }

    public static string NewDataFolder()
    {
        return Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    }

    // A new launch of the app: the platform bridge is made anew, as in a new process.
    public static string Boot(string scene = "Splash", string dataFolder = null, string notify = null)
    {
        dataFolder = dataFolder ?? NewDataFolder();
        typeof(Evledex4Unity).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        var extras = AndroidSdk.UnityPlayer.currentActivity.intent.extras;
        extras.Remove("notify_type");
        if (notify != null)
        {
            extras["notify_type"] = notify;
            // A video-like notification carries its level, as the start gives it.
            extras["display_level"] = notify.Substring(notify.IndexOf(':') + 1);
        }
        // Reg's flags start as in a new process.
        foreach (var field in typeof(Reg).GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            if (!field.IsInitOnly && !field.IsLiteral && (field.FieldType == typeof(bool) || field.FieldType == typeof(int)))
            {
                field.SetValue(null, field.FieldType == typeof(bool) ? (object)false : 0);
            }
        }
        Reg.rareStickmanItem = null;
        SceneNavigator.mIsChallenge = false;
        Host.Boot(Resources, dataFolder, scene);
        // The platform bridge starts with the app (Splash does it first).
        Evledex4Unity.Instance.CloseBanner();
        return dataFolder;
    }

    // The home page of a returning player (no first play, welcome-back gift or stage guide), before its first frame;
    // from Splash, the launch that leads there.
    public static string BootReturningHome(string dataFolder = null, string scene = "HomeNew")
    {
        dataFolder = Boot(scene, dataFolder);
        CPlayerPrefs.SetFirstTimePlay(false);
        CPlayerPrefs.SetBool("welcome_back_first_time", false);
        CPlayerPrefs.SetStageGuideShow(true);
        return dataFolder;
    }

    // What a Text on the screen shows.
    public static string Text(string name)
    {
        return GameObject.Find(name).GetComponent<Text>().text;
    }

    public static bool Shown(string name)
    {
        return GameObject.Find(name) != null;
    }

    // What the game logs while it runs the action.
    public static List<string> Logged(Action action)
    {
        var logs = new List<string>();
        var log = Host.Log;
        Host.Log = logs.Add;
        try { action(); } finally { Host.Log = log; }
        return logs;
    }
}
