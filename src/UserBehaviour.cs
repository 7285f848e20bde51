/*
 * Keeps in-memory per-level play statistics (ink used, retries, fails, hint uses, passes) plus UI
 * and ad flags in a single lazily created instance. Each Record call for a level other than the
 * last recorded one first wipes the per-level counters. The getters return defaults for any other
 * level, so only the latest level's numbers are kept. Separate retry counters feed hint and ad
 * decisions and can be reset one by one. The level start time is the only value stored in
 * PlayerPrefs.
 */
using UnityEngine;
using Utils;

public class UserBehaviour {

	private static UserBehaviour instance;
	/// <summary>
	/// Created on first access as a plain object rather than a Unity component, so its state lives
	/// in memory only.
	/// </summary>
	public static UserBehaviour Instance {
		get {
			if (instance == null) {
				instance = new UserBehaviour ();
			}
			return instance;
		}
	}
		
	private int currentLevel;
	private int currentConsumedInk;
	private int retryCount;
	private int failCount;
	private int useHintCount;
	private int passCount;
	private int passTotalInk;
	private int retryCountForShowHint = 0;
	/// <summary>
	/// 0 means not yet computed for the current level; GetRandomRetryIntervalForShowHint fills it
	/// in when needed.
	/// </summary>
	private int curLevelRetryIntervalForShowHint;
	private int freeUseHintCount = 0;
	private bool isFloatHintShow = false;
	private bool isSpinButtonShow = false;
	private bool isFreeHintEnable = false;
	private bool isSkipLevelEnable = false;
	private bool isAdLoaded = false;
	private int retryCountForInterstialAd = 0;
	private int retryCountForHintAd = 0;
	private int retryCountForDoubleAd = 0;

	private int curChallengeId = 0;
	private int curChapterId = 0;
	private int challengeFailCount = 0;
	
	public void RecordFloatHintShow(bool isFloatHintShow)
	{
		this.isFloatHintShow = isFloatHintShow;
		// Hiding the float hint restarts its retry count.
		if(!this.isFloatHintShow)
			this.retryCountForShowHint = 0;
	}

	public bool IsFloatHintShow()
	{	
		return isFloatHintShow;
	}

	public void SetFreeHintEnable(bool isFreeHintEnable){
		this.isFreeHintEnable = isFreeHintEnable;
	}

	public bool IsFreeHintEnable(){
		return isFreeHintEnable;
	}

	public void SetSkipLevelEnable(bool isEnable){
		this.isSkipLevelEnable = isEnable;
	}

	public bool IsSkipLevelEnable(){
		return isSkipLevelEnable;
	}

	public void RecordAdLoaded(bool isAdLoaded)
	{
		this.isAdLoaded = isAdLoaded;
		// When no ad is loaded, all three ad retry counters restart.
		if(!this.isAdLoaded){
			this.retryCountForInterstialAd = 0;
			this.retryCountForHintAd = 0;
			this.retryCountForDoubleAd = 0;
		}
	}

	public bool IsAdLoaded()
	{	
		return isAdLoaded;
	}
	
	public void RecordSpinButtonShow(bool isSpinButtonShow)
	{
		this.isSpinButtonShow = isSpinButtonShow;
	}

	public bool IsSpinButtonShow()
	{	
		return isSpinButtonShow;
	}

	public int GetRandomRetryIntervalForShowHint(int level)
	{
		// Returns the cached value. The -1 used in challenge mode is nonzero, so it is cached too
		// and not recomputed until a Record call switches level.
		if(curLevelRetryIntervalForShowHint == 0)
			curLevelRetryIntervalForShowHint = GetShowHintInterval(GameRecord.GetDisplayLevel(level));

		return curLevelRetryIntervalForShowHint;
	}

	private int GetShowHintInterval(int level)
	{
		// Challenge mode gets -1, and every other case gets 4.
		if (SceneNavigator.mIsChallenge) {
			return -1;
		}
		return 4;
	}
	
	private int GetRandomCount(int min, int max)
	{	
		return Random.Range(min, max);		
	}
	
	public void RecordUnfinishedLevel(int level, int ink)
	{
		// Switching level clears every per-level counter and recomputes the hint interval; each
		// Record method repeats this same block.
		if (level != this.currentLevel)
		{
			this.currentConsumedInk = 0;
			this.retryCountForShowHint = 0;
			this.retryCountForInterstialAd = 0;
			this.retryCountForHintAd = 0;
			this.retryCountForDoubleAd = 0;
			this.retryCount = 0;
			this.failCount = 0;
			this.useHintCount = 0;
			this.passCount = 0;
			this.passTotalInk = 0;
			this.curLevelRetryIntervalForShowHint = GetShowHintInterval(GameRecord.GetDisplayLevel(level));
		}
		
		this.currentLevel = level;
		this.currentConsumedInk += ink;
		this.retryCount++;
		this.retryCountForShowHint++;
		this.retryCountForInterstialAd++;
		this.retryCountForHintAd++;
		this.retryCountForDoubleAd++;
	}
	
	public void RecordFailLevel(int level, int ink)
	{
		if (level != this.currentLevel)
		{
			this.currentConsumedInk = 0;
			this.retryCount = 0;
			this.retryCountForShowHint = 0;
			this.retryCountForInterstialAd = 0;
			this.retryCountForHintAd = 0;
			this.retryCountForDoubleAd = 0;
			this.failCount = 0;
			this.useHintCount = 0;
			this.passCount = 0;
			this.passTotalInk = 0;
			this.curLevelRetryIntervalForShowHint = GetShowHintInterval(GameRecord.GetDisplayLevel(level));
		}
		
		this.currentLevel = level;
		this.failCount++;
		this.retryCount++;
		this.retryCountForShowHint++;
		this.retryCountForInterstialAd++;
		this.retryCountForHintAd++;
		this.retryCountForDoubleAd++;
		this.currentConsumedInk += ink;
	}
	
	public void RecordWinLevel(int level, int ink)
	{
		if (level != this.currentLevel)
		{
			this.currentConsumedInk = 0;
			this.retryCount = 0;
			this.retryCountForShowHint = 0;
			this.retryCountForInterstialAd = 0;
			this.retryCountForHintAd = 0;
			this.retryCountForDoubleAd = 0;
			this.failCount = 0;
			this.useHintCount = 0;
			this.passCount = 0;
			this.passTotalInk = 0;
			this.curLevelRetryIntervalForShowHint = GetShowHintInterval(GameRecord.GetDisplayLevel(level));
		}
		
		this.currentLevel = level;
		// A win counts as an attempt and a pass, but does not advance the hint or ad retry
		// counters.
		this.retryCount++;
		this.currentConsumedInk += ink;
		this.passCount++;
		this.passTotalInk += ink;
	}
	
	public void RecordUseHint(int level)
	{
		if (level != this.currentLevel)
		{
			this.currentConsumedInk = 0;
			this.retryCount = 0;
			this.retryCountForShowHint = 0;
			this.retryCountForInterstialAd = 0;
			this.retryCountForHintAd = 0;
			this.retryCountForDoubleAd = 0;
			this.failCount = 0;
			this.useHintCount = 0;
			this.passCount = 0;
			this.passTotalInk = 0;
			this.curLevelRetryIntervalForShowHint = GetShowHintInterval(GameRecord.GetDisplayLevel(level));
		}
		
		this.currentLevel = level;
		this.useHintCount++;
	}
	
	public int GetTotalConsumedInk(int level)
	{
		if (this.currentLevel != level)
		{	
			return 0;
		}
		
		return this.currentConsumedInk;
	}
	
	public int GetRetryCount(int level)
	{
		// For a level that is not being tracked, 1 is reported, as if this were the first attempt.
		if (this.currentLevel != level)
		{
			return 1;
		}
		
		return this.retryCount;
	}
	
	public int GetRetryCountForShowHint(int level)
	{
		if (this.currentLevel != level)
		{
			return 0;
		}
		
		return this.retryCountForShowHint;
	}

	public int GetRetryCountForLoadAd(int level, int id){
		if (this.currentLevel != level)
		{
			return 0;
		}

		// id 1 selects the hint ad counter, 2 the interstitial one and 3 the double one; any other
		// id gives 0.
		if(id == 1)
			return this.retryCountForHintAd;
		else if(id == 2)
			return this.retryCountForInterstialAd;
		else if(id == 3)
			return this.retryCountForDoubleAd;

		return 0;
	}

	public void ClearRetryCountForLoadAd(int id){
		if(id == 1)
			this.retryCountForHintAd = 0;
		else if(id == 2)
			this.retryCountForInterstialAd = 0;
		else if(id == 3)
			this.retryCountForDoubleAd = 0;
	}
	
	public int GetUseHintCount(int level)
	{
		if (this.currentLevel != level)
		{
			return 0;
		}
		
		return this.useHintCount;
	}
	
	public int GetFailCount(int level)
	{
		if (this.currentLevel != level)
		{
			return 0;
		}
		
		return this.failCount;
	}

	public int GetPassCount(int level)
	{
		if (this.currentLevel != level)
		{
			return 0;
		}
		
		return this.passCount;
	}
	
	public int GetPassTotalInk(int level)
	{
		if (this.currentLevel != level)
		{
			return 0;
		}
		
		return this.passTotalInk;
	}

	public void RecordChallengeFailInCurrentChapter(int challengeId ,int chapterId)
	{
		// The fail count is keyed on the challenge and chapter pair, so a different pair starts
		// over at 1.
		if(this.curChallengeId != challengeId || this.curChapterId != chapterId)
		{
			this.curChallengeId = challengeId;
			this.curChapterId = chapterId;
			this.challengeFailCount = 0;
		}
		this.challengeFailCount ++;
	}

	public int GetChallengeFailCountInCurrentChapter(int challengeId ,int chapterId)
	{
		if(this.curChallengeId != challengeId || this.curChapterId != chapterId)
		{
			return 0;
		}
		return this.challengeFailCount;
	}

	public void RecordLevelStartTime()
	{
		// Stored and flushed to PlayerPrefs, so it survives a restart.
		int levelStartTime = TimeUtil.GetCurentUnixTimeStamp();
		PlayerPrefs.SetInt("level_start_time", levelStartTime);
		PlayerPrefs.Save();
	}

	public bool IsOutFloatHintEndTime()
	{
		int levelStartTime = PlayerPrefs.GetInt("level_start_time",0);
		// True once more than 30 units of the TimeUtil timestamp have passed. With no stored
		// start, 0 is used, so the result is true.
		return TimeUtil.GetCurentUnixTimeStamp() - levelStartTime > 30;
	}

	public int GetLevelConsumeTime()
	{
		int levelStartTime = PlayerPrefs.GetInt("level_start_time",0);
		// With no stored start this returns the whole current timestamp.
		return TimeUtil.GetCurentUnixTimeStamp() - levelStartTime;
	}
}
