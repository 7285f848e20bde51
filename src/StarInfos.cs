using System;
using System.Collections.Generic;

/// <summary>
/// The best stars won per level (by order, from 1), the stars of each chapter, and the highest
/// chapter unlocked by stars or coins. Saved with CacheUtil in the progress file.
/// </summary>
[Serializable]
public class StarInfos
{
    public List<int> starNumPerLevel = new List<int>();
    public int maxUnlockedChapter;

    [NonSerialized]
    private Dictionary<int, int> chapterStars = new Dictionary<int, int>();

    public int GetLevelStar(int level)
    {
        return level >= 1 && level <= starNumPerLevel.Count ? starNumPerLevel[level - 1] : 0;
    }

    // Keeps the best result of the level.
    public void UpdateStarInfo(int level, int star)
    {
        if (level < 1)
        {
            return;
        }
        while (starNumPerLevel.Count < level)
        {
            starNumPerLevel.Add(0);
        }
        if (star > starNumPerLevel[level - 1])
        {
            starNumPerLevel[level - 1] = star;
        }
        CalcChapterAndTotalStar();
    }

    public int GetChapterStar(int chapterId)
    {
        if (chapterStars == null)
        {
            CalcChapterAndTotalStar();
        }
        int star;
        return chapterStars.TryGetValue(chapterId, out star) ? star : 0;
    }

    public void CalcChapterAndTotalStar()
    {
        chapterStars = new Dictionary<int, int>();
        foreach (var chapter in GameRecord.ChapterInfos)
        {
            int star = 0;
            for (int level = chapter.startLevel; level <= chapter.GetLastLevel(); level++)
            {
                star += GetLevelStar(level);
            }
            chapterStars[chapter.id] = star;
        }
    }
}
