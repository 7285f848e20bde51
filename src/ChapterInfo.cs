/*
 * Describes one chapter of the main level sequence: its JSON id, name, star threshold and level
 * ids, plus the global number of its first level passed in by the caller. Star counts, unlock
 * state and the best passed level come from GameRecord, so the properties read live data on every
 * call.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChapterInfo {

    public int id;
    private string name;
    public int unlockNextChapterStarNum;
    public List<int> levels;
    public int startLevel;

    public ChapterInfo(JSONNode jsonNode, int start) {
        id = jsonNode["id"].AsInt;
        name = jsonNode["name"].Value;
        unlockNextChapterStarNum = jsonNode["unlock_next_condition"].AsInt;
        startLevel = start;
        levels = new List<int>();
        foreach (JSONNode child in jsonNode["levels"].AsArray) {
            levels.Add(child.AsInt);
        }
    }

    public string Name {
        // Id 1 shows the tutorial text; later ids are shown one lower, e.g. id 3 becomes the
        // chapter text followed by 2.
        get { return (id == 1 ? LocalizedText.Text("tutorial") : LocalizedText.Text("chapter") + " " + (id - 1)); }
    }

    public int Star {
        get { return GameRecord.StarInfo.GetChapterStar(id); }
    }

    public bool IsTutorial {
        get { return "Tutorial".Equals(name); }
    }

    public int LevelCount {
        get { return levels.Count; }
    }

    public int StartLevelId {
        get { return levels[0]; }
    }

    public int UnlockNextChapterStarNum {
        get { return unlockNextChapterStarNum; }
    }

    public string GetStarInfoText() {
        // Three stars per level, e.g. 17 stars over 10 levels gives "17/30".
        return $"{Star}/{LevelCount * 3}";
    }

    public bool IsPassed {
        // Passed when it is the tutorial, lies below the highest unlocked chapter, or its last
        // global level is at or below the best passed level; e.g. start 11 with 10 levels has last
        // level 20.
        get { return IsTutorial || id < GameRecord.StarInfo.maxUnlockedChapter
                                || startLevel + LevelCount - 1 <= GameRecord.MaxPassedLevel; }
    }

    public bool IsLocked {
        get {
            // Locked only when every unlock route fails: it is neither the tutorial nor id 1, it
            // is above the highest unlocked chapter, the chapter holding level startLevel - 1 is
            // not passed, and the PlayerPrefs flag "Chapter" plus id is 0.
            return !IsTutorial && id > GameRecord.StarInfo.maxUnlockedChapter
                               && id > 1
                               && !GameRecord.GetChapterByLevel(startLevel - 1).IsPassed
                               && PlayerPrefs.GetInt("Chapter" + id, 0) == 0;
        }
    }

    public int GetLastLevel() {
        return startLevel + LevelCount - 1;
    }

    public int GetPassLevelOfThisChapter() {
        var passedLevelCount = 0;
        var starInfos = GameRecord.StarInfo;
        // Counts levels in the global range from startLevel to GetLastLevel that have at least one
        // star.
        for (var i = startLevel; i <= GetLastLevel(); i++) {
            var star = starInfos.GetLevelStar(i);
            if (star > 0) {
                passedLevelCount++;
            }
        }

        return passedLevelCount;
    }
}
