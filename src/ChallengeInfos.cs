/*
 * Holds the challenge list and the player's place in it. The constructor parses each JSON entry
 * into a ChallengeConfig, sorts the list by order, loads saved progress from a cache file and
 * publishes itself as Instance. StartChallenge must run before the level, chapter and revive
 * methods, because most of them read currentChallenge directly. After that, currentLevelOrder is a
 * 1-based position in the challenge, currentLevelId is the level id at that position, and
 * continueCount counts the revives used in the current chapter. Win records progress, saves it and
 * advances; Restart and StartChallenge rewind to the first level of the chapter the player has not
 * finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

public class ChallengeInfos {
    /// <summary>
    /// LoadProgress and SaveProgress both use this name, so changing it leaves existing saved
    /// progress unread.
    /// </summary>
    public const string progressFileName = "/ch_progress.dat";
    /// <summary>
    /// Assigned at the end of the constructor, so it points to the most recently built instance.
    /// </summary>
    public static ChallengeInfos Instance;

    private ChallengeProgress progress;

    public List<ChallengeConfig> challenges = new List<ChallengeConfig>();
    public ChallengeConfig currentChallenge;

    public int currentLevelOrder;
    public int currentLevelId;
    /// <summary>
    /// Revives used in the current chapter; StartChallenge, Restart, and Win on a chapter's last
    /// level set it back to 0.
    /// </summary>
    public int continueCount;

    public ChallengeInfos(JSONNode challengeNode) {
        challenges.Clear();
        foreach (JSONNode jsonNode in challengeNode.AsArray) {
            challenges.Add(new ChallengeConfig(jsonNode));
        }

        // List position follows the configured order rather than the JSON order; List.Sort is
        // unstable, so equal orders keep no fixed relative order.
        challenges.Sort((x, y) => x.order.CompareTo(y.order));
        // Progress is loaded before Instance is published.
        LoadProgress();
        Instance = this;
    }

    private void VerifyChallenges() {
        // Groups configs by id and logs each id that appears more than once; GetChallengeConfig
        // uses Find, which returns only the first of such duplicates.
        var q = from x in challenges
            group x by x.id into g
            let count = g.Count()
            where count > 1
            select g;
        var result = q.ToList();
        foreach (var item in result) {
            Debug.LogError("challengeId = " + item.Key + " has duplicated config");
        }
    }

    private void LoadProgress() {
        // A null result or any exception falls back to empty progress, so an unreadable save reads
        // as no passed levels instead of throwing.
        try {
            progress = CacheUtil<ChallengeProgress>.Load(progressFileName);
            if (progress == null) {
                progress = new ChallengeProgress();
            }
        }
        catch (Exception) {
            progress = new ChallengeProgress();
        }
    }

    public void SaveProgress() {
        // Write failures are reported as an event and swallowed; the in-memory progress stays
        // unchanged.
        try {
            CacheUtil<ChallengeProgress>.Save(progress, progressFileName);
        }
        catch (Exception e) {
            PlatformUtils.ReportEvent("save_failed", progressFileName, e.Message);
        }
    }

    public ChallengeConfig GetCurrentChallengeConfig() {
        return currentChallenge;
    }

    public int GetCurrentChapter() {
        if (currentChallenge != null) {
            // Rounds up to a 1-based chapter, e.g. order 7 with 5 per chapter gives 7/5 = 1,
            // remainder 2, so chapter 2; order 10 gives exactly 2.
            int challengeChapter = currentLevelOrder / currentChallenge.levelCountPerChapter;
            if (currentLevelOrder % currentChallenge.levelCountPerChapter > 0) {
                challengeChapter++;
            }

            return challengeChapter;
        }

        return 1;
    }

    public int GetCurrentLevelInChapter() {
        if (currentChallenge != null) {
            // A remainder of 0 means the chapter's last slot, e.g. order 10 with 5 per chapter
            // gives level 5, not 0.
            int levelInChapter = currentLevelOrder % currentChallenge.levelCountPerChapter;
            if (levelInChapter == 0) {
                levelInChapter = currentChallenge.levelCountPerChapter;
            }

            return levelInChapter;
        }

        return 1;
    }

    public string GetCurrentChallengeNamePrefix() {
        if (currentChallenge != null) {
            return currentChallenge.namePrefix;
        }

        return "?";
    }

    public string GetCurrentChallengeName() {
        if (currentChallenge != null) {
            return currentChallenge.DisplayName;
        }

        return "X";
    }

    public int GetCurrentChapterId() {
        if (currentChallenge != null) {
            return currentChallenge.id;
        }

        return 0;
    }

    private static string GetAssetName(string challengeName) {
        // Lowercases the name and joins words with underscores, e.g. "Dark Forest" becomes
        // "dark_forest".
        var split = challengeName.ToLower().Split(' ');
        return string.Join("_", split);
    }

    public static Sprite GetChallengeSprite(string challengeName) {
        return Resources.Load<Sprite>("Images/" + GetAssetName(challengeName));
    }

    public static Sprite GetChallengeItemBgSprite(string challengeName) {
        return Resources.Load<Sprite>("Images/Challenge/ic_" + GetAssetName(challengeName) + "_item_bg");
    }

    public static Sprite GetChallengeItemLineSprite(string challengeName) {
        return Resources.Load<Sprite>("Images/Challenge/ic_" + GetAssetName(challengeName) + "_line");
    }

    public static Sprite GetChallengeItemPlayBgSprite(string challengeName) {
        return Resources.Load<Sprite>("Images/Challenge/ic_" + GetAssetName(challengeName) + "_play_bg");
    }

    public bool IsCurrentLevelChapterStart() {
        // True on each chapter's first level, e.g. orders 1, 6 and 11 with 5 levels per chapter.
        return currentLevelOrder % currentChallenge.levelCountPerChapter == 1;
    }

    public bool IsCurrentLevelChapterLast() {
        // True on orders 5, 10, 15 and so on with 5 levels per chapter.
        return currentLevelOrder % currentChallenge.levelCountPerChapter == 0;
    }

    public bool IsCurrentChallengeLast() {
        return currentLevelOrder == currentChallenge.GetLevelCount();
    }

    public void Win() {
        // Stores the won level as the current passed level, overwriting even a higher value, and
        // raises the best if needed; saving happens before the all-passed check, which reads the
        // updated best values.
        progress.SetPassedLevel(currentChallenge.id, currentLevelOrder);
        SaveProgress();
        if (IsPassAllChallengeLevel()) {
            PlatformUtils.SetPassAllChallengeLevel();
        }

        // Revives are counted per chapter, so finishing a chapter's last level clears them.
        if (IsCurrentLevelChapterLast()) {
            continueCount = 0;
        }

        MoveToNextLevel();
    }

    public void MoveToNextLevel() {
        currentLevelOrder++;
        // After the last level the position wraps to 1 and the challenge starts over.
        if (currentLevelOrder > currentChallenge.GetLevelCount()) {
            currentLevelOrder = 1;
        }

        currentLevelId = currentChallenge.GetLevelId(currentLevelOrder);
    }

    public bool IsShowContinue() {
        // No revive is offered on a chapter's first level or once the chapter's revive limit is
        // used up.
        return continueCount < currentChallenge.maxReviveCountPerChapter &&
               !IsCurrentLevelChapterStart();
    }

    public int GetLeftContinueCount() {
        return currentChallenge.maxReviveCountPerChapter - continueCount;
    }

    public void RecordContinueCount() {
        continueCount++;
    }

    public void Restart() {
        int currentPassedLevel = progress.GetCurrentPassedLevel(currentChallenge.id);
        if (currentPassedLevel >= currentChallenge.GetLevelCount()) {
            currentLevelOrder = 1;
        } else {
            // Rewinds to the first level of the unfinished chapter, e.g. passed 7 at 5 per chapter
            // gives 7 - 2 + 1 = 6; passed 10 gives 11, the next chapter.
            currentLevelOrder = currentPassedLevel - (currentPassedLevel % currentChallenge.levelCountPerChapter) + 1;
        }

        currentLevelId = currentChallenge.GetLevelId(currentLevelOrder);
        continueCount = 0;
    }

    public List<ChallengeConfig> Challenges {
        get { return challenges; }
    }

    public void StartChallenge(int challengeId) {
        // Only a switch to a different challenge stores its id in PlayerPrefs; starting the same
        // one again skips the write.
        if (currentChallenge == null
            || currentChallenge.id != challengeId) {
            currentChallenge = GetChallengeConfig(challengeId);

            PlayerPrefs.SetInt("last_challenge_id", challengeId);
            PlayerPrefs.Save();
        }

        int currentPassedLevel = progress.GetCurrentPassedLevel(challengeId);
        // A fully passed challenge restarts from level 1; otherwise the same chapter rewind as
        // Restart applies.
        if (currentPassedLevel >= currentChallenge.GetLevelCount()) {
            currentLevelOrder = 1;
        } else {
            currentLevelOrder = currentPassedLevel - (currentPassedLevel % currentChallenge.levelCountPerChapter) + 1;
        }

        currentLevelId = currentChallenge.GetLevelId(currentLevelOrder);
        continueCount = 0;
    }

    public ChallengeConfig GetChallengeConfig(int challengeId) {
        return challenges.Find(x => x.id == challengeId);
    }

    public int GetPlayingChapter(int challengeId) {
        int passedLevel = progress.GetCurrentPassedLevel(challengeId);
        var config = GetChallengeConfig(challengeId);
        // Without a config, a chapter size of 5 is assumed.
        int size = config == null ? 5 : config.levelCountPerChapter;
        int playingLevel = passedLevel + 1;
        // Targets the next level to play, except when everything is passed; e.g. 7 passed at 5 per
        // chapter gives level 8, chapter 2, and 20 of 20 passed gives level 20, chapter 4.
        if (config != null && passedLevel == config.GetLevelCount()) {
            playingLevel = passedLevel;
        }

        return (playingLevel - 1) / size + 1;
    }

    public bool IsEverChallengeFinished(int challengeId) {
        int passed = progress.GetMaxPassedLevel(challengeId);
        var config = GetChallengeConfig(challengeId);

        // Uses the best passed level, so a challenge stays finished even after a replay lowers the
        // current passed level.
        return config.GetLevelCount() <= passed;
    }

    public int GetMaxPassedLevel(int challengeId) {
        return progress.GetMaxPassedLevel(challengeId);
    }

    public void RestoreMaxPassedLevel(int challengeId, int level) {
        // Goes through SetPassedLevel, so it also overwrites the current passed level; nothing is
        // saved until SaveProgress runs.
        progress.SetPassedLevel(challengeId, level);
    }

    public bool IsPassAllChallengeLevel() {
        bool allPassed = true;
        foreach (var config in challenges) {
            // Stops at the first challenge whose best passed level is below its level count; an
            // empty challenge list counts as all passed.
            if (!progress.IsPassedCurrentChallenge(config.id, config.levels.Count)) {
                allPassed = false;
                break;
            }
        }

        return allPassed;
    }
}
