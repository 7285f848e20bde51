/*
 * Holds the stage upgrade progression. This covers two sublevel counters (one for items, one
 * shared by stickman and dancer) with five sublevels per config entry, the stage level, and the
 * selected stickman, all loaded in Awake from a JSON TextAsset and PlayerPrefs. Costs grow by a
 * factor of 1.1 per sublevel, and the counters drive the hearts-per-tap multipliers. Guide counts
 * can override the affordable-upgrade counts while a guide runs. Rare stickmen are unlocked
 * through per-id PlayerPrefs flags. The instance is published as Instance in Awake and cleared in
 * OnDestroy, so callers must not use it before Awake or after destruction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StickUpgradeManager : MonoBehaviour
{
    /// <summary>
    /// Each entry in upgrade_items or upgrade_stickmen spans this many sublevels, and the saved
    /// counters count sublevels. A counter of 12 therefore means two full entries plus two
    /// sublevels.
    /// </summary>
    private static readonly int SUBLEVELS_IN_UPGRADE_LEVEL = 5;
	
	public TextAsset config;
	public Sprite[] stickmanSprites;
	public Sprite[] stickmanShades;
	
	private StickUpgradeConfig upgradeConfig; 	
	private int itemUpgradeLevel;
	private int stickmanUpgradeLevel;
	private int stageLevel;
	private bool hasChange;
	private int selectedStickmanLevel;
	private int selectedStickmanId;
	
	/// <summary>
	/// -1 means no guide is active; a positive value is reported by GetItemUpgradeCount in place of
	/// the affordable count.
	/// </summary>
	private int guideItemCount = -1;

	public static StickUpgradeManager Instance { get; private set; }

	private void Awake()
	{
		upgradeConfig = JsonUtility.FromJson<StickUpgradeConfig>(config.text);
		
		// JsonUtility不支持Tuple，手动注入Level
		for (int i = 0; i < upgradeConfig.stage_config.levels.Length; i++)
		{
			StickStageLevel stage = upgradeConfig.stage_config.levels[i];
			// Levels get 1-based numbers matching their array position, which is how
			// GetStageLevelInfo and GetStageUpgradeHearts index them with level - 1.
			stage.level = i + 1;
		}
		
		// Missing keys default to 0 sublevels and no selection, while the stage level defaults to
		// 1.
		itemUpgradeLevel = PlayerPrefs.GetInt ("stage_item_level");
		stickmanUpgradeLevel = PlayerPrefs.GetInt ("stage_stickman_level");
		stageLevel = PlayerPrefs.GetInt ("stage_level", 1);
		selectedStickmanLevel = PlayerPrefs.GetInt("stage_selected_stickman_level");
		selectedStickmanId = PlayerPrefs.GetInt ("stage_selected_stickman_id");
		
		Instance = this;
	}

    void OnDestroy()
	{
		Instance = null;
    }

	public void StartItemUpgradeGuide(int itemCount)
	{
		this.guideItemCount = itemCount;
	}
	
	public void StopItemUpgradeGuide()
	{
		this.guideItemCount = -1;
	}
	
	public int GetItemUpgradeCount()
	{
		// Only a positive guide count overrides; a guide count of 0 falls through to the real
		// computation.
		if (guideItemCount > 0)
		{
			return guideItemCount;
		}
		
		// Counts how many consecutive sublevels the current coins can pay for, summing the costs
		// from the next sublevel up to the last one. Example with 5 coins at counter 0: 1.65 +
		// 1.815 = 3.465 fits, but adding 1.9965 exceeds 5, so the result is 2.
		int max = upgradeConfig.upgrade_items.Length * SUBLEVELS_IN_UPGRADE_LEVEL;
		int from = this.itemUpgradeLevel + 1;
		int count = 0;
		float totalCost = 0;
		for(int i = from; i <= max; i++)
		{
			float cost = GetStageUpgradeCost(i);
			if (GameRecord.CoinsVolume < totalCost + cost)
			{
				break;
			}
			
			totalCost += cost;
			count++;
		}

		return count;
	}

	private int guideStickCount = -1;
	
	public void StartStickUpgradeGuide(int itemCount)
	{
		this.guideStickCount = itemCount;
	}
	
	public void StopStickUpgradeGuide()
	{
		this.guideStickCount = -1;
	}

	public int GetStickUpgradeCount()
	{
		if (guideStickCount > 0)
		{
			return guideStickCount;
		}
		
		// Same greedy count as GetItemUpgradeCount, but on the stickman counter and the stickman
		// cost curve.
		int max =  upgradeConfig.upgrade_stickmen.Length * SUBLEVELS_IN_UPGRADE_LEVEL;
		int from = this.stickmanUpgradeLevel + 1;
		int count = 0;
		float totalCost = 0;
		for (int i = from; i <= max; i++)
		{
			float cost = GetStickmanUpgradeCost(i);
			if (GameRecord.CoinsVolume < totalCost + cost)
			{
				break;
			}
			
			totalCost += cost;
			count++;
		}
		
		return count;
	}
	
	public List<StickUpgradeItem> GetStickmanLevelItems()
	{
		// Returns a new list with the upgrade entries first, followed by the rare unlockable ones.
		List<StickUpgradeItem> items = upgradeConfig.upgrade_stickmen.ToList();
		items.AddRange(upgradeConfig.unlock_stickmen);
		return items;
	}
	
    public int GetCurrentStickmanUpgradeLevel()
    {
        // Number of whole entries completed, e.g. 12 sublevels gives 2.
        return stickmanUpgradeLevel / SUBLEVELS_IN_UPGRADE_LEVEL;
    }

	public UpgradeItem GetCurrentUpgradeItem()
	{
		UpgradeItem item = new UpgradeItem();
		
		// The entry in progress has index counter/5 and is reported as the 1-based NextItemLevel.
		// Once all entries are done, the method returns null.
		item.NextItemLevel = itemUpgradeLevel/SUBLEVELS_IN_UPGRADE_LEVEL + 1;
		if (item.NextItemLevel - 1 < upgradeConfig.upgrade_items.Length)
		{
			StickUpgradeItem stickItem = upgradeConfig.upgrade_items[item.NextItemLevel - 1];
			item.UpgradeType = stickItem.type;
			// UnlockCoins is the price of the next single sublevel, not of the whole entry.
			item.UnlockCoins = GetStageUpgradeCost();
			item.UnlockProgress = stickItem.unlock_progress;
			return item;
		}
		
		return null;
	}
	
	public UpgradeItem GetCurrentStickmanUpgradeItem()
	{
		int stickmanItemLevel = stickmanUpgradeLevel/SUBLEVELS_IN_UPGRADE_LEVEL;
		if (stickmanItemLevel < upgradeConfig.upgrade_stickmen.Length)
		{
			StickUpgradeItem stickItem = upgradeConfig.upgrade_stickmen[stickmanItemLevel];
			UpgradeItem item = new UpgradeItem();
			item.NextItemLevel = stickmanItemLevel + 1;
			item.UpgradeType = stickItem.type;
			item.UnlockCoins = GetStickmanUpgradeCost();
			item.UnlockProgress = stickItem.unlock_progress;
			return item;
		}
		
		return null;
	}
	
	public StickStageLevel[] GetStageLevels()
	{
		return upgradeConfig.stage_config.levels;
	}
	
	public void SaveToLocal()
	{
		// Writes the four upgrade and selection keys only when something changed. It does not call
		// PlayerPrefs.Save itself, whereas UpgradeStage and UnlockStickman do.
		if (hasChange)
		{
			PlayerPrefs.SetInt("stage_item_level", itemUpgradeLevel);
			PlayerPrefs.SetInt("stage_stickman_level", stickmanUpgradeLevel);
			PlayerPrefs.SetInt("stage_selected_stickman_level", selectedStickmanLevel);
			PlayerPrefs.SetInt("stage_selected_stickman_id", selectedStickmanId);
		}
		
		hasChange = false;
	}
	
	private static Comparison<UpgradeItem> upgradeItemComparison;

	public bool UpgradeItem(StickUpgradeType upgradeType)
	{
		hasChange = true;
		// Stickman and Dancer share the stickman counter, and every other type advances the item
		// counter. The result is true when the increment completes an entry, e.g. when the counter
		// goes from 9 to 10.
		if (upgradeType == StickUpgradeType.Stickman || upgradeType == StickUpgradeType.Dancer)
		{	
			// An active guide counts down with each purchase; once it reaches 0, the getter falls
			// back to the real count.
			if (guideStickCount >= 0)
			{
				guideStickCount--;
			}
						
			stickmanUpgradeLevel++;
			
			SaveToLocal();
			
			return stickmanUpgradeLevel % SUBLEVELS_IN_UPGRADE_LEVEL == 0;
		}
		
		if (guideItemCount >= 0)
		{
			guideItemCount--;
		}
		
		itemUpgradeLevel++;
		
		SaveToLocal();
		
		return itemUpgradeLevel % SUBLEVELS_IN_UPGRADE_LEVEL == 0;
    }

    public void UpgradeStage()
    {
        stageLevel ++;

        // The stage level is saved and flushed right away, separately from SaveToLocal.
        PlayerPrefs.SetInt ("stage_level", stageLevel);
    	PlayerPrefs.Save ();
    }

    public int GetItemUpgradeLevel(StickUpgradeType upgradeType)
    {
        // 某个Item每五级升级后，可解锁物品增加最终级
		if (upgradeType == StickUpgradeType.Stickman || upgradeType == StickUpgradeType.Dancer)
		{
			// Walks the completed entries newest first and returns the config level of the latest
			// one of this type; for example, counter 12 checks indices 1 and then 0. If no entry
			// of this type is completed, Stickman falls back to 1 and other types to 0.
			for (int level = stickmanUpgradeLevel/SUBLEVELS_IN_UPGRADE_LEVEL - 1; level >= 0; level--)
			{
				StickUpgradeItem item = upgradeConfig.upgrade_stickmen[level];
				if (item.type == upgradeType)
				{
					return item.level;
				}
			}
		}
		else
		{
			for (int level = itemUpgradeLevel/SUBLEVELS_IN_UPGRADE_LEVEL - 1; level >= 0; level--)
			{
				StickUpgradeItem item = upgradeConfig.upgrade_items[level];
				if (item.type == upgradeType)
				{
					return item.level;
				}
			}
		}
		return upgradeType == StickUpgradeType.Stickman ? 1 : 0;
    }
	
	public void SelectStickmanWithId(int id)
	{
		// Selecting by id clears the level selection and vice versa, so after either call at most
		// one of the two is nonzero.
		if (this.selectedStickmanId != id)
		{
			this.selectedStickmanId = id;
			this.selectedStickmanLevel = 0;
			
			hasChange = true;
			
			SaveToLocal();
		}
	}
	
	public void SelectStickmanWithLevel(int level)
	{
		if (this.selectedStickmanLevel != level)
		{
			this.selectedStickmanLevel = level;
			this.selectedStickmanId = 0;
			
			hasChange = true;
			
			SaveToLocal();
		}
	}
	
	public int GetCurrentStickmanLevel()
	{
		// Priority order: an explicit level, then the level of the rare stickman with the selected
		// id, then the latest completed Stickman upgrade.
		if (this.selectedStickmanLevel > 0)
		{
			return this.selectedStickmanLevel;
		}
		
		if (this.selectedStickmanId > 0)
		{
			return CollectionHelper.Find(this.upgradeConfig.unlock_stickmen, x=>x.id == selectedStickmanId).level;
		}
		return GetItemUpgradeLevel(StickUpgradeType.Stickman);
	}
	
	public StickUpgradeItem[] GetRareStickmanItems()
	{
		return this.upgradeConfig.unlock_stickmen;
	}
	
	public StickUpgradeItem GetRareStickmanItem(bool isRandom)
	{
		int currLevel = GameRecord.GetDisplayLevel(GameRecord.CurrentLevel);
		int maxPassedLevel = GameRecord.GetDisplayLevel(GameRecord.MaxPassedLevel);

		StickUpgradeItem[] rareItems = GetRareStickmanItems();
		if (rareItems == null || rareItems.Length == 0)
		{
			return null;
		}
		
		// On displayed level 17 or 32, if the player has passed no level beyond it and isRandom is
		// false, the first or second rare item is returned. Otherwise a random still-locked item
		// is returned, or null when all are unlocked.
		if (currLevel == 17 && maxPassedLevel <= 17 && !isRandom)
		{
			return rareItems[0];
		}
		if (currLevel == 32 && maxPassedLevel <= 32 && !isRandom)
		{
			return rareItems[1];
		}
		
		StickUpgradeItem[] lockedItems = GetLockedRareItems(rareItems);
		if (lockedItems != null && lockedItems.Length > 0)
		{
			// Random.Range with ints excludes the maximum, so every index of lockedItems can be
			// picked.
			return lockedItems[UnityEngine.Random.Range(0, lockedItems.Length)];
		}

		return null;
	}

	public StickUpgradeItem GetVIPRewardStickmanItem()
	{
		StickUpgradeItem[] items = GetRareStickmanItems();
		if (items == null || items.Length == 0)
		{
			return null;
		}
		// The last rare entry is treated as the VIP reward.
		return items[items.Length - 1];
	}

	public void UnlockVIPStickman()
	{
		StickUpgradeItem vipStickman = GetVIPRewardStickmanItem();
		if (vipStickman == null)
		{
			return;
		}
		UnlockStickman(vipStickman.id);
	}
	
	private StickUpgradeItem[] GetLockedRareItems(StickUpgradeItem[] items)
	{
		if (items != null && items.Length > 0)
		{
			
			List<StickUpgradeItem> result = new List<StickUpgradeItem>();
			foreach (StickUpgradeItem item in items)
			{
				if (this.IsStickmanUnlocked(item.id) == false)
				{
					result.Add(item);
				}
			}
			return result.ToArray();
		}
		return null;
	}

	public Sprite GetStickmanShade(string name)
	{
		// Sprites are found by name in the serialized arrays, as shade_{name} here and
		// stickman_{name}_0 for bodies.
		string spriteName = string.Format("shade_{0}", name);
		return CollectionHelper.Find(this.stickmanShades, x=>x.name == spriteName);
	}

	public Sprite GetStickmanShade(StickUpgradeItem stickUpgradeItem)
	{
		return this.GetStickmanShade(stickUpgradeItem.name);
	}
	
	public Sprite GetStickmanSprite(string name)
	{
		string spriteName = string.Format("stickman_{0}_0", name);
		return CollectionHelper.Find(this.stickmanSprites, x=>x.name == spriteName);
	}
	
	public Sprite GetStickmanSprite(StickUpgradeItem stickUpgradeItem)
	{
		return this.GetStickmanSprite(stickUpgradeItem.name);
	}
	
	public bool IsStickmanUnlocked(int id)
	{
		// Each stickman's unlock is a separate PlayerPrefs int. Unset keys read as 0, so unknown
		// ids count as locked.
		return PlayerPrefs.GetInt(string.Format("stage_unlocked_stickman_{0}", id)) == 1;
	}
	
	public void UnlockStickman(int id)
	{
		PlayerPrefs.SetInt(string.Format("stage_unlocked_stickman_{0}", id), 1);
		PlayerPrefs.Save();
	}

    /// <summary>
    /// 获取Item总等级（用于统计数据埋点）
    /// </summary>
    public int GetTotalItemUpgradeLevel()
    {
        return this.itemUpgradeLevel;
    }
	
    /// <summary>
    /// 获取Stickman总等级（用于统计数据埋点）
    /// </summary>
	public int GetTotalStickmanUpgradeLevel()
	{
		return this.stickmanUpgradeLevel;
	}
	
	public float GetItemUpgradeProgress()
	{
		// Fraction of the current entry that is done, e.g. counter 7 gives 2/5 = 0.4.
		return (itemUpgradeLevel % SUBLEVELS_IN_UPGRADE_LEVEL) * 1f/SUBLEVELS_IN_UPGRADE_LEVEL;
	}
	
	public float GetStickmanUpgradeProgress()
	{
		return (stickmanUpgradeLevel % SUBLEVELS_IN_UPGRADE_LEVEL) * 1f/SUBLEVELS_IN_UPGRADE_LEVEL;
	}
    
    public int GetStageLevel()
    {
        return stageLevel;
    }

	public StickStageLevel GetStageLevelInfo(int level)
	{
		// Clamps into the configured range: level 0 or below yields the first stage, and any level
		// past the end yields the last.
		int index = level - 1;
		if (index < 0)
		{
			index = 0;
		}
		if (index > this.upgradeConfig.stage_config.levels.Length - 1)	
		{
			index = this.upgradeConfig.stage_config.levels.Length - 1;
		}
		return this.upgradeConfig.stage_config.levels[index];
    }
    
    /// <summary>
    /// 更新关卡目标红心数
    /// </summary>
    public long GetStageUpgradeHearts(int level)
    {
		if (level <= 0)
		{
			return 0;
		}
		
		if (level > this.upgradeConfig.stage_config.levels.Length)
		{
			// Past the last configured stage, the target becomes long.MaxValue.
			return long.MaxValue;
		}
		
        return this.upgradeConfig.stage_config.levels[level - 1].hearts;
    }
	
	public float GetHeartCountPerTap()
	{
		// Product of both multipliers, e.g. item counter 10 and stickman counter 25 give 3 × 2 =
		// 6.
		return GetStageMultiplier() * GetStickmanMultiplier();
	}
	
	public float GetStageMultiplier()
	{	
		return (itemUpgradeLevel * 0.2f + 1);
	}
	
	public float GetStickmanMultiplier()
	{	
		return (stickmanUpgradeLevel * 0.04f + 1);			
	}
	
	public float GetStageUpgradeCost()
	{
		return GetStageUpgradeCost(itemUpgradeLevel + 1);			
	}
	
	public float GetStickmanUpgradeCost()
	{
		return GetStickmanUpgradeCost(stickmanUpgradeLevel + 1);
	}
	
	private float GetStageUpgradeCost(int level)
	{
		// Geometric growth: sublevel 1 costs 1.65 and sublevel 10 about 3.89.
		return 1.5f * Mathf.Pow(1.1f, level);
	}
	
	private float GetStickmanUpgradeCost(int level)
	{
		return 3.5f * Mathf.Pow(1.1f, level);
	}
	
	public static string GetUpgradeEventName(StickUpgradeType upgradeType)
	{
		// Unlisted types map to the Stereo event.
		switch (upgradeType)
		{
			case StickUpgradeType.Stereo:   return "stage_level_up_hifi";
			case StickUpgradeType.Light:    return "stage_level_up_light";
			case StickUpgradeType.Dancer:   return "stage_level_up_dancer";
			case StickUpgradeType.Stickman: return "stage_level_up_stickman";
			default:                        return "stage_level_up_hifi";
		}
	}
	
	public static string GetUpgradeItemName(StickUpgradeType upgradeType)
	{
		switch (upgradeType)
		{
			case StickUpgradeType.Stereo:   return "Stereo";
			case StickUpgradeType.Light:    return "Lamp";
			case StickUpgradeType.Dancer:   return "Dancer";
			case StickUpgradeType.Stickman: return "Accessories";
			default:                        return "Stereo";
		}
	}
	
	private bool IsContainSpriteInList(List<Sprite> list, int upgradeLevel)
	{
		if (list == null || list.Count <= 0 || upgradeLevel < 0 || upgradeLevel >= list.Count)
		{
			return false;
		}
		return true;
	}

	public UpgradeItem GetUnlockUpgradeGuideItem(int displayLevel)
	{
		// No guide item is offered while the win-page video button is shown.
		if (GiftManager.Instance.IsShowWinpageVideoButton())
			return null;
		
		UpgradeItem nextNormalUpgradeItem = GetCurrentUpgradeItem();
		List<UpgradeItem> list = new List<UpgradeItem>();
		
		// Only the next item-track upgrade is considered, and only when displayLevel has reached
		// its unlock_progress and the coins cover its next sublevel.
		if (nextNormalUpgradeItem != null && nextNormalUpgradeItem.UnlockProgress <= displayLevel
		    && GameRecord.CoinsVolume >= nextNormalUpgradeItem.UnlockCoins)
		{
			list.Add (nextNormalUpgradeItem);
		}
		
		if (list.Count <= 0)
		{
			return null;
		}
		
		// The comparison is built once and kept in a static field. It orders by UnlockProgress and
		// then by UnlockCoins, and the last element, the highest, is returned.
		if (upgradeItemComparison == null)
		{
			upgradeItemComparison = (item1, item2) => {
				if (item1.UnlockProgress != item2.UnlockProgress)
				{
					return item1.UnlockProgress.CompareTo(item2.UnlockProgress);
				}
				return item1.UnlockCoins.CompareTo(item2.UnlockCoins);
			};
		}
		
		list.Sort(upgradeItemComparison);
		
		return list[list.Count - 1];
	}
}
