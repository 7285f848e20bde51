/*
 * Keeps the game's progress as static state: the level order and chapter layout read from
 * Resources config, the current and highest passed level, stars, coins, hearts and challenge
 * scores. The static constructor runs once, on first access. It parses the config, reads
 * PlayerPrefs, converts old keys and clamps values, and then loads star data from a cache file.
 * Most level members check SceneNavigator.mIsChallenge, and in challenge mode they return -1 or
 * defer to ChallengeInfos, so their results depend on the mode at the time of the call. A level
 * "order" is a 1-based position in LevelOrder, and GetRealLevelId maps it to a config level id.
 * Save, Win and the coin and heart methods write progress back, and it can also be exported to or
 * merged from a server record as JSON.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using System.Linq;

public class GameRecord
{
    /// <summary>
    /// 木棍人关卡顺序固定
    /// </summary>
    static int[] GROUP_STICKMAN_LEVELS = new int[] { 650, 651, 652, 653, 654 };

    /// <summary>
    /// Backing values for normal mode only; the public properties hide them while challenge mode is
    /// active. Both are persisted under the "new_" keys.
    /// </summary>
    static int mNormalCurrentLevel = 0;
    static int mNormalMaxPassedLevel = 0;

    /// <summary>
    /// Read in the static constructor and written through MaxRewardReceivedChapter.
    /// </summary>
    static int rewardReceivedChapter = 0;

    public const string progressFileName = "/progress.dat";

    public static int retryCount = 0;
    public static int ChallengeRetryCount = 0;
    public static int retryLevel = 0;

    // 存储跳关数
	public static int continueRetryCount = 0;

    /// <summary>
    /// Cached lists of per-order cells for the two modes, built on first request by GetLevelInfos.
    /// </summary>
    static List<LevelCellInfo> cellInfos;
    static List<LevelCellInfo> availableLevelsInfos;
    /// <summary>
    /// Config level ids, concatenated chapter by chapter; index i holds the id for order i + 1.
    /// </summary>
    static List<int> LevelOrder = new List<int>();
    /// <summary>
    /// Every real level id already handed out by the screenshot id helpers, so that each id is
    /// returned at most once per run.
    /// </summary>
    static List<int> downloadScreenshotLevelIds = new List<int>();

    /// <summary>
    /// Parsed level data keyed by real level id, filled by LoadLevelConfig.
    /// </summary>
    private static Dictionary<int, LevelInfo> levelInfos = new Dictionary<int, LevelInfo>();

    /// <summary>
    /// Real level id to retry count, read from hint_retry_config.
    /// </summary>
    private static Dictionary<int, int> hintRetryNumDic = new Dictionary<int, int>();

    static List<LevelCellInfo> challengeCellInfos;
    public static List<ChapterInfo> ChapterInfos = new List<ChapterInfo>();

    /// <summary>
    /// The public field names are the JSON keys produced and read by JsonUtility, so renaming one
    /// changes the server record format; JsonUtility only handles the class because it is
    /// Serializable with public fields.
    /// </summary>
    [Serializable]
    class SyncRecord
    {
        public int passed_level;
        public int coins;
        public int passed_chl_1;
        public int passed_chl_2;
        public int passed_chl_3;
        public int passed_chl_4;
        public int score_chl_5;
        public bool paid_skin_candy;
        public bool paid_skin_sky;
        /// <summary>
        /// Comma-separated numeric BallType and InkColorType values, for example "3,7".
        /// </summary>
        public string paid_balls;
        public string paid_colors;
    }

    public static int MaxLevelCount
    {
        // In challenge mode this is the current challenge's level count; otherwise it is the
        // length of LevelOrder.
        get { return SceneNavigator.mIsChallenge ? ChallengeInfos.Instance.currentChallenge.GetLevelCount() : LevelOrder.Count; }
    }

    public static int MaxRewardReceivedChapter
    {
        get { return rewardReceivedChapter; }
        // Writes to PlayerPrefs only when the value changes, so setting the same value again costs
        // nothing.
        set
        {
            if (rewardReceivedChapter != value)
            {
                rewardReceivedChapter = value;
                PlayerPrefs.SetInt("max_reward_received_chapter", value);
                PlayerPrefs.Save();
            }
        }
    }

    // 当前关卡数，从1开始，可以大于最大关卡数，此时界面展示为最大关卡数
    public static int CurrentLevel
    {
        get { return SceneNavigator.mIsChallenge ? -1 : mNormalCurrentLevel; }
        // Ignored in challenge mode. The value is persisted only when Save runs.
        set
        {
            if (SceneNavigator.mIsChallenge) return;
            mNormalCurrentLevel = value;
        }
    }

    public static ChapterInfo CurrentChapter
    {
        // Resolves to null when the current level lies outside every chapter range, including the
        // -1 returned in challenge mode.
        get { return GetChapterByLevel(CurrentLevel); }
    }

    // 最大解锁关卡数，包括当前最大已通关关卡和之前挑战分数过关的关卡
    public static int MaxAvailableLevel
    {
        // Example with TutorialLevelCount 5: highest passed 12 gives 13, while highest passed 3
        // still gives 6, so the first non-tutorial level is always available.
        get
        {
            if (SceneNavigator.mIsChallenge) return -1;

            if (mNormalMaxPassedLevel >= TutorialLevelCount)
            {
                return mNormalMaxPassedLevel + 1;
            }
            return TutorialLevelCount + 1;
        }
    }

    public static int MaxPassedLevel
    {
        get { return SceneNavigator.mIsChallenge ? -1 : mNormalMaxPassedLevel; }
        set
        {
            if (SceneNavigator.mIsChallenge) return;
            mNormalMaxPassedLevel = value;
        }
    }

    public static int InkVolume
    {
        get;
        private set;
    }

    public static bool IsTutorialLevel(int level)
    {
        // Tutorial levels are the first TutorialLevelCount orders, because tutorial chapters are
        // counted while chapters are read in order.
        return !SceneNavigator.mIsChallenge && level <= TutorialLevelCount;
    }

    public static int GetDisplayLevel(int level)
    {
        // Example with TutorialLevelCount 5: order 7 shows as 2 and order 5 gives 0. GetLevelName
        // formats order 5 with the tutorial prefix, so that 0 is not shown there.
        if (!SceneNavigator.mIsChallenge && level >= TutorialLevelCount)
        {
            return level - TutorialLevelCount;
        }
        return level;
    }

    public static int TutorialLevelCount
    {
        get; set;
    }

    public static StarInfos StarInfo
    {
        get; set;
    }

    public static void LoadLevelConfig()
    {
        // Needs to run before anything reads LevelOrder or TutorialLevelCount; the static
        // constructor calls it first.
        var jsonTextAsset = Resources.Load<TextAsset>(("Config/level_config"));
        var json = SimpleJSON.JSON.Parse(jsonTextAsset.text);
        var node = json["challenge_config"];
        if (node != null)
        {
            // The constructed instance is not stored here; the config node is handed to
            // ChallengeInfos.
            new ChallengeInfos(node);
        }
        levelInfos.Clear();
        foreach (SimpleJSON.JSONNode level in json["levels"].AsArray)
        {
            // Entries that parse to null are skipped, and a later entry with the same Id replaces
            // an earlier one.
            var levelInfo = LevelInfo.ParseLevelInfo(level);
            if (levelInfo != null)
            {
                levelInfos[levelInfo.Id] = levelInfo;
            }
        }

        ChapterInfos.Clear();
        LevelOrder.Clear();
        TutorialLevelCount = 0;
        // Chapter ranges follow one another: chapters of 5 and 20 levels get startLevel 1 and 6,
        // and the next chapter would start at 26.
        int startLevel = 1;
        foreach (SimpleJSON.JSONNode chapter in json["chapters"].AsArray)
        {
            var chapterInfo = new ChapterInfo(chapter, startLevel);
            ChapterInfos.Add(chapterInfo);
            startLevel += chapterInfo.LevelCount;
            LevelOrder.AddRange(chapterInfo.levels);
            if (chapterInfo.IsTutorial)
            {
                TutorialLevelCount += chapterInfo.LevelCount;
            }
        }
    }

    /// <summary>
    /// 获取需要上传到服务器的游戏记录字符串
    /// </summary>
    public static string GetRecordString()
    {
        // Normal-mode progress is read from the backing field directly, so the export does not
        // depend on the current mode.
        var record = new SyncRecord();
        record.passed_level = mNormalMaxPassedLevel;
        record.coins = (int)CoinsVolume;
        record.passed_chl_1 = ChallengeInfos.Instance.GetMaxPassedLevel(1);
        record.passed_chl_2 = ChallengeInfos.Instance.GetMaxPassedLevel(2);
        record.passed_chl_3 = ChallengeInfos.Instance.GetMaxPassedLevel(3);
        record.passed_chl_4 = ChallengeInfos.Instance.GetMaxPassedLevel(4);
        record.score_chl_5 = CPlayerPrefs.GetInt(("challenge_max_score_" + 5), 0);
        record.paid_skin_candy = SceneSkinManager.Instance.IsPaidForSkin(SceneSkinType.Candy);
        record.paid_skin_sky = SceneSkinManager.Instance.IsPaidForSkin(SceneSkinType.Sky);

        List<string> paidBalls = new List<string>();
        // Covers BallType values from Ball1 through Ball26 inclusive; RestoreRecordData accepts
        // the same range.
        for (BallType type = BallType.Ball1; type <= BallType.Ball26; type++)
        {
            if (BallManager.Instance.IsPaidForBall(type))
            {
                paidBalls.Add((int)type + "");
            }
        }
        // When nothing is paid the field stays unset rather than becoming an empty list.
        if (paidBalls.Count > 0)
        {
            record.paid_balls = string.Join(",", paidBalls.ToArray());
        }

        List<string> paidColors = new List<string>();
        for (var i = InkColorType.Black; i <= InkColorType.Purple; ++i)
        {
            if (InkColorManager.Instance.IsPaidForColor(i))
            {
                paidColors.Add((int)i + "");
            }
        }
        if (paidColors.Count > 0)
        {
            record.paid_colors = string.Join(",", paidColors.ToArray());
        }
        return JsonUtility.ToJson(record);
    }

    /// <summary>
    /// 恢复服务器返回的游戏记录
    /// </summary>
    public static void RestoreRecordData(string recordString)
    {
        // Every merge below sits inside the passed_level check, so coins, challenges, skins, balls
        // and colors are restored only when the server is ahead on normal levels.
        var record = JsonUtility.FromJson<SyncRecord>(recordString);
        if (record != null)
        {
            // 以下数据只有当服数据> 本地数据的时候才更新
            var maxLevel = record.passed_level;
            if (maxLevel > mNormalMaxPassedLevel)
            {
                mNormalMaxPassedLevel = maxLevel;
                mNormalCurrentLevel = maxLevel;
                // The restored player goes to the level after their best, unless that best is
                // already the last order in LevelOrder.
                if(maxLevel < LevelOrder.Count)
                {
                    mNormalCurrentLevel = maxLevel + 1;
                }
                
                // Reloads the star cache. If none exists, every level up to the new highest passed
                // level is filled in with three stars.
                LoadStarInfo();
                if (record.coins > 0)
                {
                    // A positive server coin count replaces the local count rather than adding to
                    // it.
                    CoinsVolume = record.coins;
                    PlayerPrefs.SetInt(PREF_COINS_VOLUME, record.coins);
                }

                var challengeInfo = ChallengeInfos.Instance;
                if(record.passed_chl_1 > challengeInfo.GetMaxPassedLevel(1))
                {
                    challengeInfo.RestoreMaxPassedLevel(1, record.passed_chl_1);
                }
                if(record.passed_chl_2 > challengeInfo.GetMaxPassedLevel(2))
                {
                    challengeInfo.RestoreMaxPassedLevel(2, record.passed_chl_2);
                }
                if(record.passed_chl_3 > challengeInfo.GetMaxPassedLevel(3))
                {
                    challengeInfo.RestoreMaxPassedLevel(3, record.passed_chl_3);
                }
                if(record.passed_chl_4 > challengeInfo.GetMaxPassedLevel(4))
                {
                    challengeInfo.RestoreMaxPassedLevel(4, record.passed_chl_4);
                }
                if(record.score_chl_5 > 0)
                {
                    CPlayerPrefs.SetInt(("challenge_max_score_" + 5), record.score_chl_5);
                }
                if(record.paid_skin_candy)
                {
                    SceneSkinManager.Instance.PaidForSkin(SceneSkinType.Candy);
                }
                if(record.paid_skin_sky)
                {
                    SceneSkinManager.Instance.PaidForSkin(SceneSkinType.Sky);
                }
                if (!string.IsNullOrEmpty(record.paid_balls))
                {
                    var paidBalls = record.paid_balls.Split(',');
                    // Entries that do not parse as numbers, or that fall outside Ball1..Ball26,
                    // are skipped one by one without stopping the loop.
                    foreach (var paidBall in paidBalls)
                    {
                        int ballValue;
                        if (!int.TryParse(paidBall, out ballValue))
                        {
                            continue;
                        }
                        var balltype = (BallType)ballValue;
                        if (balltype >= BallType.Ball1 && balltype <= BallType.Ball26)
                        {
                            BallManager.Instance.PaidForBall(balltype);
                        }
                    }
                }

                if (!string.IsNullOrEmpty(record.paid_colors))
                {
                    var paidColors = record.paid_colors.Split(',');
                    foreach (var paidColor in paidColors)
                    {
                        int colorValue;
                        if (!int.TryParse(paidColor, out colorValue))
                        {
                            continue;
                        }
                        var inkColorType = (InkColorType)colorValue;
                        if (inkColorType >= InkColorType.Black && inkColorType <= InkColorType.Purple)
                        {
                            InkColorManager.Instance.PaidForColor(inkColorType);
                        }

                    }
                }

                // 本地化
                PlayerPrefs.SetInt("new_max_passed_level", mNormalMaxPassedLevel);
                // Persists challenge progress and then, through Save, the current level and the
                // star file, so the merged state survives a restart.
                challengeInfo.SaveProgress();
                Save();
            }

            // A parsed record counts as a successful load even when the local progress was already
            // ahead and nothing was changed.
            PlatformUtils.showToastAndroid("Load successful");
            PlatformUtils.ReportEvent("sync", "load", "success");
        }
        else
        {
            PlatformUtils.showToastAndroid("Load failed");
            PlatformUtils.ReportEvent("sync", "load", "failed");
        }

    }

    private static void LoadHintRetryInfo()
    {
        var jsonTextAsset = Resources.Load<TextAsset>(("Config/hint_retry_config"));
        var json = SimpleJSON.JSON.Parse(jsonTextAsset.text);

        hintRetryNumDic.Clear();
        foreach (SimpleJSON.JSONNode level in json["list"].AsArray)
        {   
            int id = level["id"].AsInt;
            int retryNum = level["retryNum"].AsInt;
            // A repeated id overwrites the earlier retry count.
            hintRetryNumDic[id] = retryNum;

        }
    }

    /// <summary>
    /// Takes an order, not a real id, and converts it through GetRealLevelId before the lookup.
    /// Levels missing from the config get 10.
    /// </summary>
    public static int GetHintRetryNumByRealId(int level) {
        
        int realId = GetRealLevelId(level);

        if (hintRetryNumDic.ContainsKey(realId))
        {
            return hintRetryNumDic[realId];
        }

        // 默认改为10次
        return 10;
    }

    static void LoadStarInfo()
    {
        try
        {
            // A missing cache and a cache that throws while loading both rebuild stars the same
            // way: each level from 1 to mNormalMaxPassedLevel gets three stars. For example,
            // highest passed 8 fills levels 1 to 8.
            StarInfo = CacheUtil<StarInfos>.Load(progressFileName);
            if (StarInfo == null)
            {
                StarInfo = new StarInfos();
                // 旧客户端，默认关卡最大已通关关卡数量所有都是三星
                for(int i = 1; i <= mNormalMaxPassedLevel; i++){
                    StarInfo.UpdateStarInfo(i, 3);
                }
            }
            else
            {
                // Only a loaded cache needs its chapter and total star sums worked out again.
                StarInfo.CalcChapterAndTotalStar();
            }
        }
        catch (Exception)
        {
            StarInfo = new StarInfos();
            for(int i = 1; i <= mNormalMaxPassedLevel; i++){
                StarInfo.UpdateStarInfo(i, 3);
            }
        }
    }

    static void VerifyLevels()
    {
        // Logs each level whose two-star ink limit is not above its three-star limit.
        var abnormalLevels = levelInfos.Values.Where(g => g.TwoStarInk <= g.ThreeStarInk).Select(y => y.Id).ToList();
        foreach (var level in abnormalLevels)
        {
            Debug.LogError("Level" + level + " : 2star Ink <= 3star Ink");
        }

        var duplicatedLevels = LevelOrder.GroupBy(x => x).Where(g => g.Count() > 1).Select(y => y.Key).ToList();
        foreach (int levelId in duplicatedLevels)
        {
            // Id 0 is left out of the duplicate report.
            if (levelId != 0)
            {
                Debug.LogError(levelId + " appear 1+ times in level list");
            }
        }
    }

    static void VerifyChapters()
    {
        // Logs chapter ids configured more than once, chapters with no levels, and chapters whose
        // unlock star count is higher than three stars per level allows.
        var duplicatedId = ChapterInfos.GroupBy(x => x.id).Where(g => g.Count() > 1).Select(y => y).ToList();
        foreach (var id in duplicatedId)
        {
            Debug.LogError("chapterId = " + id.Key + " has duplicated config");
        }


        var emptyChapters = ChapterInfos.Where(g => g.LevelCount < 1).Select(y => y.Name).ToList();
        foreach (var chapter in emptyChapters)
        {
            Debug.LogError(chapter + " is empty, no level in this chapter");
        }

        var invalidUnlockChapters = ChapterInfos.Where(g => g.LevelCount * 3 < g.UnlockNextChapterStarNum).Select(y => y.Name).ToList();
        foreach (var name in invalidUnlockChapters)
        {
            Debug.LogError(name + " vaild unlock_next_condition");
        }
    }

    public static void Win(int level)
    {
        // Progress moves only forward. Replaying an older level skips the block but still saves
        // the current level.
        if (MaxPassedLevel < level)
        {
            MaxPassedLevel = level;
            UserBehaviour.Instance.RecordAdLoaded(false);
            PlayerPrefs.SetInt(SceneNavigator.mIsChallenge ? "challenge_max_passed_level" : "new_max_passed_level", MaxPassedLevel);
            // Skips tutorial levels; the recorded level is the display number, so it excludes
            // tutorial orders.
            if (!SceneNavigator.mIsChallenge && !GameRecord.IsTutorialLevel(CurrentLevel))
            {
                // 过关了，记录一下该关卡进了多少游戏到过关
                PlatformUtils.RecordMaxPassedLevel(GetDisplayLevel(mNormalMaxPassedLevel));
                UserStrategy.ResetCurLevelRetryTimes();

                UserStrategy.RecordPassedLevelInfos();
            }
        }
        Save();
    }

    public static void Save()
    {
        // The key depends on the mode. In challenge mode CurrentLevel is -1, so that value is what
        // is written under the challenge key.
        PlayerPrefs.SetInt(SceneNavigator.mIsChallenge ? "challenge_current_level" : "new_current_level", CurrentLevel);
        PlayerPrefs.Save();
        
        try
        {
            CacheUtil<StarInfos>.Save(StarInfo, progressFileName);
        }
        catch (Exception ex)
        {
            PlatformUtils.ReportEvent("save_failed", progressFileName, ex.Message);
        }
    }

    public static List<LevelCellInfo> GetLevelInfos()
    {
        // Each mode's list is built on the first call and the same list instance is returned after
        // that.
        if (SceneNavigator.mIsChallenge)
        {
            if (challengeCellInfos != null)
            {
                return challengeCellInfos;
            }

            challengeCellInfos = new List<LevelCellInfo>(MaxLevelCount);
            for (int i = 1; i <= MaxLevelCount; i++)
            {
                challengeCellInfos.Add(new LevelCellInfo
                {
                    Level = i,
                });
            }

            return challengeCellInfos;
        }
        else
        {
            if (cellInfos != null)
            {
                return cellInfos;
            }
            cellInfos = new List<LevelCellInfo>(MaxLevelCount);
            for (int i = 1; i <= MaxLevelCount; i++)
            {
                cellInfos.Add(new LevelCellInfo
                {
                    Level = i,
                });
            }

            return cellInfos;
        }
    }

    public static List<LevelCellInfo> getAvailableLevelsInfos()
    {
        var levelInfos = GetLevelInfos();
        if (SceneNavigator.mIsChallenge)
        {
            return levelInfos;
        }
        else
        {
            // Normal mode drops the cells of the first chapter. Example: first chapter of 5 levels
            // and 100 cells in all returns cells 6 to 100, i.e. 95 entries. Needs at least one
            // chapter loaded.
            availableLevelsInfos = levelInfos.GetRange(ChapterInfos[0].LevelCount, levelInfos.Count - ChapterInfos[0].LevelCount);
            return availableLevelsInfos;
        }
    }

    public static List<ChapterInfo> GetChapterInfos()
    {
        return ChapterInfos;
    }

    /// <summary>
    /// 根据顺序获取关卡id
    /// </summary>
    /// <param name="order">序号，从1开始</param>
    public static int GetRealLevelId(int order)
    {
        // In challenge mode the order is ignored and the challenge's current level id is returned.
        if (SceneNavigator.mIsChallenge)
        {
            return ChallengeInfos.Instance.currentLevelId;
        }

        if (UserStrategy.IsStickmanLevelTestMode())
        {
            if(order - 6 >= 0 && order - 6 < GROUP_STICKMAN_LEVELS.Length)
            {
                return GROUP_STICKMAN_LEVELS[order - 6];
            }
        }
        // Orders past the end map to id 0, which GetLevelInfo and VerifyLevels both treat as no
        // level.
        return order > LevelOrder.Count ? 0 : LevelOrder[order - 1];
    }

    /// <summary>
    /// 根据关卡id获取顺序
    /// </summary>
    /// <param name="levelId">关卡Id，从1开始</param>
    public static int GetOrderById(int levelId)
    {
        if (SceneNavigator.mIsChallenge)
        {
            return ChallengeInfos.Instance.currentLevelOrder;
        }

        if (UserStrategy.IsStickmanLevelTestMode())
        {
            for (int i = 0; i < GROUP_STICKMAN_LEVELS.Length; i++)
            {
                if (GROUP_STICKMAN_LEVELS[i] == levelId)
                {
                    // Reverses the stickman mapping, so index 0 gives order 6.
                    return i+6;
                }
            }
        }


        for (int i = 0; i < LevelOrder.Count; i++)
        {
            if (LevelOrder[i] == levelId)
            {
                return i + 1;
            }
        }
        // An id that appears nowhere falls back to order 1.
        return 1;
    }

    public static string GetLevelName(int order)
    {
        if (SceneNavigator.mIsChallenge && ChallengeInfos.Instance == null)
        {
            return "Unknown";
        }
        if(order < 1)
        {
            return "Unknown";
        }
        if (SceneNavigator.mIsChallenge)
        {
            // D3 pads each number to at least three digits, for example order 4 with id 57 gives
            // "004_057" after the challenge prefix.
            return ChallengeInfos.Instance.GetCurrentChallengeNamePrefix() + (string.Format("{0:D3}_{1:D3}", ChallengeInfos.Instance.currentLevelOrder, ChallengeInfos.Instance.currentLevelId));
        }
        // Example with TutorialLevelCount 5: order 3 with id 42 gives "T003_042", and order 12
        // with id 130 gives "L007_130".
        return IsTutorialLevel(order) ? string.Format("T{0:D3}_{1:D3}", order, GetRealLevelId(order)) : string.Format("L{0:D3}_{1:D3}", GetDisplayLevel(order), GetRealLevelId(order));
    }

    public static int GetBasicLevelCostInk(int order)
    {
        // Returns 0 for every order.
        return 0;
    }

	public static LevelInfo GetLevelInfo (int order)
	{
        int id = GetRealLevelId(order);
		// Returns null for ids missing from the config, such as the 0 returned for orders past the
		// end.
		return levelInfos.ContainsKey (id) ? levelInfos [id] : null;
	}

	public static bool IsNextLevelUnlocked()
	{
        // Challenge mode only compares the mode's CurrentLevel and MaxPassedLevel properties.
        if (SceneNavigator.mIsChallenge)
        {
            return CurrentLevel <= MaxPassedLevel;
        }
        var chapterInfo = GetChapterByLevel(CurrentLevel);
        if (chapterInfo == null)
        {
            return false;
        }
        // Within a chapter the next level is always open; at the chapter's last level the next
        // chapter opens only if this chapter is passed.
        if (CurrentLevel < chapterInfo.GetLastLevel())
        {
            return true;
        }
        if(CurrentLevel == chapterInfo.GetLastLevel() && chapterInfo.IsPassed)
        {
            return true;
        }
        return false;
	}

    public static ChapterInfo GetChapterByLevel(int level)
    {
        // Linear scan that returns the first chapter whose range holds the level, or null.
        foreach(var info in ChapterInfos)
        {
            if(level >= info.startLevel && level <= info.GetLastLevel())
            {
                return info;
            }
        }
        return null;
    }

    public static string GetNextChapterLevelIds()
    {
        var currentChapter = GameRecord.GetChapterByLevel(MaxPassedLevel);
        if (currentChapter != null)
        {
            // The next chapter is found by the order just after the current chapter's last level.
            var nextChapter = GameRecord.GetChapterByLevel(currentChapter.startLevel + currentChapter.LevelCount);
            if (nextChapter != null)
            {
                SimpleJSON.JSONArray idArrayJson = new SimpleJSON.JSONArray();

                // Only ids not handed out before are added, so a second call for the same chapter
                // returns an empty array.
                for (int i = nextChapter.startLevel; i < nextChapter.startLevel + nextChapter.LevelCount; i++)
                {
                    int realLevelId = GetRealLevelId(i);
                    if (!downloadScreenshotLevelIds.Contains(realLevelId)) {
                        //不存在的任务
                        idArrayJson.Add(realLevelId);
                        downloadScreenshotLevelIds.Add(realLevelId);
                    }
                }
                return idArrayJson.ToString();
            }
        }
        return string.Empty;
    }

    public static string GetFirstTwoChapterLevelIds()
    {
        SimpleJSON.JSONArray idArrayJson = new SimpleJSON.JSONArray();

        // Uses the constant 20 as a count, so it covers orders 1 to 20 whatever the chapter sizes
        // are.
        for (int i = 0; i < MORE_COINS_REWARDED_EVERY_CHAPTER; i++)
        {
            int realLevelId = GetRealLevelId(i+1);
            if (!downloadScreenshotLevelIds.Contains(realLevelId)) {
                //不存在的任务
                idArrayJson.Add(realLevelId);
                downloadScreenshotLevelIds.Add(realLevelId);
            }


        }
        return idArrayJson.ToString();
    }

    /// <summary>
    /// True once a helper has returned this id in the current run.
    /// </summary>
    public static bool IsExistsDownloadTask(int realLevelId){
        return downloadScreenshotLevelIds.Contains(realLevelId);
    }

    public static string GetCurrentAndNextChapterListLevelIds()
    {
        SimpleJSON.JSONArray idArrayJson = new SimpleJSON.JSONArray();
        var currentChapter = GameRecord.GetChapterByLevel(MaxPassedLevel);
        if (currentChapter != null)
        {
            // Starts at MaxPassedLevel itself, not the level after it, and runs to the end of that
            // chapter before adding the next chapter.
            for (int i = MaxPassedLevel; i < currentChapter.startLevel + currentChapter.LevelCount; i++)
            {
                int realLevelId = GetRealLevelId(i);
                if (!downloadScreenshotLevelIds.Contains(realLevelId)) {
                    //不存在的任务
                    idArrayJson.Add(realLevelId);
                    downloadScreenshotLevelIds.Add(realLevelId);

                }
            }
            var nextChapter = GameRecord.GetChapterByLevel(currentChapter.startLevel + currentChapter.LevelCount);
            if (nextChapter != null)
            {
                for (int i = nextChapter.startLevel; i < nextChapter.startLevel + nextChapter.LevelCount; i++)
                {
                    int realLevelId = GetRealLevelId(i);
                    if (!downloadScreenshotLevelIds.Contains(realLevelId)) {
                        //不存在的任务
                        idArrayJson.Add(realLevelId);
                        downloadScreenshotLevelIds.Add(realLevelId);

                    }
                }
                return idArrayJson.ToString();
            }
        }
        return idArrayJson.ToString();
    }

    public static string GetChapterListLevelIds()
    {
        if (ChapterInfos == null)
        {
            ChapterInfos = GetChapterInfos();
        }
        SimpleJSON.JSONArray idArrayJson = new SimpleJSON.JSONArray();

        // Sends only the first level of each chapter.
        for (int i = 0; i < ChapterInfos.Count; i++)
        {
            int realLevelId = GetRealLevelId(ChapterInfos[i].startLevel);
            if (!downloadScreenshotLevelIds.Contains(realLevelId)) {
                //不存在的任务
                idArrayJson.Add(realLevelId);
                downloadScreenshotLevelIds.Add(realLevelId);
            }

        }
        return idArrayJson.ToString();
    }

    public static float HeartCount
    {
        get; private set;
    }

    public const string PREF_HEART_COUNT = "heart_count";
    public static void AddHearts(float count)
    {
        // The sum is stored as a float, then listeners are told about the change.
        HeartCount += count;
        PlayerPrefs.SetFloat(GameRecord.PREF_HEART_COUNT, HeartCount);
        PlayerPrefs.Save();
        Reg.OnHeartCountChanged.Invoke();
    }

    public static float CoinsVolume
    {
        get; private set;
    }
    public const string PREF_COINS_VOLUME = "coins_volume";
    public const int BASIC_COINS_REWARDED = 40;
    public const int MORE_COINS_REWARDED_EVERY_CHAPTER = 20;
    public const int HINT_COST = 200;
    public const int ERASER_COST = 100;
    // 游戏中通关掉5个美球减少一次失败机会
    public const int COINS_IN_GAME = 5;   

    public static void AddCoins(int coinsToBeAdded)
    {
        // CoinsVolume is a float but is stored truncated to an int, so fractions are lost on
        // reload.
        CoinsVolume += coinsToBeAdded;
        PlayerPrefs.SetInt(GameRecord.PREF_COINS_VOLUME, (int)CoinsVolume);
        PlayerPrefs.Save();
        Reg.OnCoinCountChanged.Invoke();
        PlatformUtils.RecordCoinVolume((int)CoinsVolume);
    }

    public static void CostCoins(float coinsToBeCost)
    {
        // Takes a float cost; the in-memory value keeps any fraction until the next reload
        // truncates it.
        CoinsVolume -= coinsToBeCost;
        PlayerPrefs.SetInt(GameRecord.PREF_COINS_VOLUME, (int)CoinsVolume);
        PlayerPrefs.Save();
        PlatformUtils.RecordCostCoin();
        PlatformUtils.RecordCoinVolume((int)CoinsVolume);
        Reg.OnCoinCountChanged.Invoke();
    }

    static int GetBasicLevelRewardCoins(int order)
    {
        // Orders past the end are clamped to the last order, so they reward like the last chapter.
        // Chapter id 3 gives 40 + 2 * 20 = 80 coins.
        var chapter = GetChapterByLevel(Math.Min(order, LevelOrder.Count));
        int chapterId = chapter.id;
        return BASIC_COINS_REWARDED + ((chapterId - 1) * MORE_COINS_REWARDED_EVERY_CHAPTER);
    }

    public static int GetRewardCoins(int currentStars)
    {
        int basicLevelRewardCoins = 0;
        if (SceneNavigator.mIsChallenge)
        {
            // Challenge levels use a flat base of 160 coins.
            basicLevelRewardCoins = 160;
        }
        else
        {
            basicLevelRewardCoins = GetBasicLevelRewardCoins(CurrentLevel);
        }

        // 关卡历史最高星星
        var levelStar = StarInfo.GetLevelStar(CurrentLevel);

        // 当前可以获得的奖励百分比
        int curRewardPercent = PercentRewardForStars[currentStars] - PercentRewardForStars[levelStar];

        // 该局真实的奖励金币数
        var coins = basicLevelRewardCoins * curRewardPercent / 100;
        // Equal or worse results come out at zero or below and are clamped to 0.
        return coins <= 0 ? 0 : coins;
    }

    /// <summary>
    /// Cumulative reward percent indexed by star count 0 to 3.
    /// </summary>
    public static readonly int[] PercentRewardForStars = new int[] { 0, 25, 60, 100 };

    const int MaxRemainingCount = 3;
    /// <summary>
    /// One remaining count is shared by every challengeId; the id parameters below are not used to
    /// tell them apart.
    /// </summary>
    static int remainingCount = MaxRemainingCount;

    static int curScore = 0;

    /// <summary>
    /// Config must load first so that TutorialLevelCount and LevelOrder are ready for the key
    /// conversion and the star rebuild below.
    /// </summary>
    static GameRecord()
    {

        LoadLevelConfig();
        LoadHintRetryInfo();
        mNormalCurrentLevel = PlayerPrefs.GetInt("new_current_level", -1);
        mNormalMaxPassedLevel = PlayerPrefs.GetInt("new_max_passed_level", -1);
        InkVolume = PlayerPrefs.GetInt("ink_volume", ConfigController.GetInitInkVolume());
        CoinsVolume = PlayerPrefs.GetInt(PREF_COINS_VOLUME, 50);
        HeartCount = PlayerPrefs.GetFloat(PREF_HEART_COUNT);

        // Offset between the old fixed 10 and the configured tutorial count. Example with
        // TutorialLevelCount 5: an old current level 25 becomes Max(25 - 5, 10) = 20.
        int tutorialLevelCount = 10 - TutorialLevelCount;
        // 本地化初始化
        if (mNormalCurrentLevel == -1 || mNormalMaxPassedLevel == -1)
        {
            mNormalCurrentLevel = PlayerPrefs.GetInt("current_level", 1);
            mNormalMaxPassedLevel = PlayerPrefs.GetInt("max_passed_level", 0);
            if (mNormalCurrentLevel > 10)
            {
                mNormalCurrentLevel = Math.Max(mNormalCurrentLevel - tutorialLevelCount, 10);
            }
            if (mNormalMaxPassedLevel > 10)
            {
                mNormalMaxPassedLevel = Math.Max(mNormalMaxPassedLevel - tutorialLevelCount, 10);
            }
        }

        // 之前版本跟现有关卡策略不重合,需要重置
        if (mNormalCurrentLevel < 6)
        {
            mNormalCurrentLevel = 6;
        }
        if (mNormalMaxPassedLevel < 5)
        {
            mNormalMaxPassedLevel = 5;
        }

        rewardReceivedChapter = PlayerPrefs.GetInt("max_reward_received_chapter");
        
        // Runs after the clamps, because a missing star cache is rebuilt from
        // mNormalMaxPassedLevel.
        LoadStarInfo();

        PlatformUtils.RecordMaxLevelCount(LevelOrder.Count);
        UserStrategy.RecordNone3StarPassedLevel(true, 0);
        PlatformUtils.RecordCoinVolume((int)CoinsVolume);
    }

    public static int GetRemainingCount(int challengeId)
    {
        return remainingCount;
    }

    public static void SetRemainingCount(int challengeId, int value)
    {
        // Clamps to 0..3: subtracting from 0 stays 0, and Reset sets 3.
        remainingCount = Mathf.Max(0, Mathf.Min(MaxRemainingCount, value));
    }

    public static void ResetRemainingCount(int challengeId)
    {
        SetRemainingCount(challengeId, MaxRemainingCount);
    }

    public static void ChangeRemainingCount(int challengeId, int value)
    {
        SetRemainingCount(challengeId, GetRemainingCount(challengeId) + value);
    }

    public static int GetCurScore()
    {
        return curScore;
    }

    public static void AddScore(int add)
    {
        // Session score only; it is not persisted until UpdateMaxScore is called with it.
        curScore += add;
    }

    public static void ResetScore()
    {
        curScore = 0;
    }

    public static int GetMaxScore(int challengeId)
    {
        // Same key pattern as the id-5 score synced in GetRecordString and RestoreRecordData.
        return CPlayerPrefs.GetInt(("challenge_max_score_" + challengeId), 0);
    }

    public static void UpdateMaxScore(int challengeId, int max)
    {
        int previous = GetMaxScore(challengeId);
        // Stores the score only when it beats the saved best.
        if (max > previous)
        {
            CPlayerPrefs.SetInt(("challenge_max_score_" + challengeId), max);
            CPlayerPrefs.Save();
        }
    }
}
