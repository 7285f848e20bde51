/*
 * Holds the values a win page dialog is built from. The constructor copies its arguments into the
 * properties and hands from to the base class. ShowGameCenter and EndDuration are not set there,
 * so they stay false and 0 until a caller assigns them.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WinPageDialogContext : DialogContext
{
	public WinPageDialogContext(bool isWin, int usedInkVolume, int highStar, int starCount, bool isRecordVideo, bool isShowIntAd, bool isHideSuperBundleEntry, GiftType giftType, FloatVideoAd floatVideoAd, string from = null) : base(from)
	{
		IsWin = isWin;
		UsedInkVolume = usedInkVolume;
		HistoryHighStar = highStar;
		StarCount = starCount;
		IsRecordVideo = isRecordVideo;
		IsShowIntAd = isShowIntAd;
		IsHideSuperBundleEntry = isHideSuperBundleEntry;
		GiftType = giftType;
		this.floatVideoAd = floatVideoAd;
	}

	public bool IsWin
	{
		get;
		protected set;
	}

	public int UsedInkVolume
	{
		get;
		protected set;
	}

	public int HistoryHighStar
	{
		get;
		private set;
	}

	public int StarCount
	{
		get;
		private set;
	}

	public bool ShowGameCenter
	{
		get;
		set;
	}

	public bool IsRecordVideo
	{
		get;
		set;
	}

	public bool IsShowIntAd
	{
		get;
		set;
	}

	public bool IsHideSuperBundleEntry
	{
		get;
		set;
	}

	public GiftType GiftType
	{
		get;
		set;
	}

	public FloatVideoAd floatVideoAd
	{
		get;
		set;
	}

	public float EndDuration
	{
		get;
		set;
	}
}
