/*
 * Lazily created singleton that supplies a guide prefab for a level. It offers one only for levels
 * above the highest passed level and loads it from Resources by the level's real id.
 */
using UnityEngine;

public class LevelGuideManager {
    private static LevelGuideManager instance;

    /// <summary>
    /// The instance is created on first access and reused after that.
    /// </summary>
    public static LevelGuideManager Instance {
        get {
            if (instance == null) {
                instance = new LevelGuideManager();
            }
            return instance;
        }
    }

    public LevelGuideManager() {
        
    }

    /// <summary>
    /// 根据当前关卡获取是否有引导预制体
    /// </summary>
    /// <returns>The level prefab.</returns>
    /// <param name="level">Level.</param>
    public GameObject GetLevelPrefab(int level) {
        // 从没有通关过的关卡才引导
        if (level <= GameRecord.MaxPassedLevel) {
            return null;
        }

        // The level number is mapped to its real id to build the prefab name. If no prefab has
        // that name, Resources.Load returns null, which means the level has no guide.
        int realLevelId = GameRecord.GetRealLevelId(level);
        return Resources.Load<GameObject>("Prefabs/Guides/Guide_" + realLevelId);
    }
}
