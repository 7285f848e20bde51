/*
 * Reads one challenge entry from JSON into fields, including its ordered list of level ids. It
 * answers the level count, the level id at a 1-based order and the chapter count.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class ChallengeConfig {
    public int order;
    public int id;
    private string name;
    public string nameKey;
    public string namePrefix;
    public int levelCountPerChapter;
    public List<int> levels;
    public int maxReviveCountPerChapter;
    public int failCountShowBack;

    public ChallengeConfig(JSONNode jsonNode) {
        id = jsonNode["id"].AsInt;
        order = jsonNode["order"].AsInt;
        levels = new List<int>();
        name = jsonNode["name"].Value;
        nameKey = jsonNode["name_key"].Value;
        namePrefix = jsonNode["name_prefix"].Value;
        levelCountPerChapter = jsonNode["level_count_per_chapter"].AsInt;
        maxReviveCountPerChapter = jsonNode["max_revive_count_per_chapter"].AsInt;
        failCountShowBack = jsonNode["fail_count_show_back"].AsInt;
        foreach (JSONNode child in jsonNode["levels"].AsArray) {
            levels.Add(child.AsInt);
        }
    }

    public string DisplayName {
        get {
            // A non-empty localization key takes precedence over the raw name.
            if (!string.IsNullOrEmpty(nameKey)) {
                return LocalizedText.Text(nameKey);
            }

            return name;
        }
    }

    public int GetLevelCount() {
        return levels.Count;
    }

    public int GetLevelId(int order) {
        // Orders past the end fall back to the first level id, or to 1 when the list is empty.
        if (order > levels.Count) {
            return levels.Count > 0 ? levels[0] : 1;
        }

        return levels[order - 1];
    }

    public int GetChapterCount() {
        // Integer division, e.g. 23 levels at 5 per chapter gives 4, dropping the partial chapter.
        return levels.Count / levelCountPerChapter;
    }
}
