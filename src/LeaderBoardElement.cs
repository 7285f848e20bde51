/*
 * Shows one leaderboard row. SetElementInfo stores the row, fills in rank, name, like count,
 * crown, rank badge and stars, positions the item by rank, and loads the portrait. Portraits come
 * from ImageCache first, then from a file on disk (cached after loading), and otherwise from a
 * default sprite. Clicks on the play button or the background pass the stored row to the callback
 * given to RegisterClickListener.
 */
using Community;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.IO;
using Utils;
using System;

public class LeaderBoardElement : MonoBehaviour
{
	[SerializeField]
	public Text rankText;

	[SerializeField]
	public Text nameText;

	[SerializeField]
	public Text inkText;

	[SerializeField]
	public RawImage icon;

	[SerializeField]
	public Image crownImage;

	[SerializeField]
	public RawImage rankImage;

	[SerializeField]
	public Button playButton;

    [SerializeField]
    public PlayerStar playStar;

	[SerializeField]
	public RectTransform item;

	[SerializeField]
	public Button itemBg;

	LeaderBoardCellInfo info;

	Action<LeaderBoardCellInfo> clickCallback;

	public void SetElementInfo(LeaderBoardCellInfo leaderBoardCellInfo)
	{
		info = leaderBoardCellInfo;
		rankText.text = info.Rank.ToString();
		nameText.text = info.Name.ToString();
        inkText.text = info.LikeCount.ToString();
        // Only the rank 1 row shows the crown.
        crownImage.gameObject.SetActive(info.Rank == 1);
		SetRankImage();
        playButton.onClick.AddListener(OnButtonClicked);
        itemBg.onClick.AddListener(OnButtonClicked);
		// Rows stack downward by rank with 40 units of spacing. For example, an item 120 high at
		// rank 3 sits at y = -(120+40)*2 = -320.
		item.anchoredPosition = new Vector2(0, -(item.sizeDelta.y + 40) * (info.Rank-1));
		playStar.SetStarCount(info.StarCount);
		SetPortraitImage();
	}

	void SetRankImage()
	{
		// Ranks above 3 keep this ic_num_1 path, since only ranks 1 to 3 have their own case.
		string resName = "Images/ic_num_1";
		switch(info.Rank)
		{
			case 1:
				resName = "Images/ic_num_1";
				break;
			case 2:
				resName = "Images/ic_num_2";
				break;
			case 3:
				resName = "Images/ic_num_3";
				break;
		}
		rankImage.texture = Resources.Load<Sprite>(resName).texture;
		rankImage.gameObject.SetActive(true);
	}

	void SetPortraitImage()
	{
		icon.gameObject.SetActive(true);
		// The path is built from the hash of ImgUrl, so within a run the same URL always maps to
		// the same file and cache key.
		string cachePath = ImageUtil.GetImageCachePath(info.ImgUrl.GetHashCode().ToString());
		Texture2D texture = ImageCache.Instance.GetCachedImage(cachePath);
		if(texture != null)
		{
			icon.texture = texture;
			return;
		}
		// A file found on disk is loaded once and stored in ImageCache, so later rows with the
		// same URL skip the file read.
		if(File.Exists(cachePath))
		{
			Texture2D fileTexture = ImageUtil.LoadImageFromFile(cachePath);
			icon.texture = fileTexture;
			ImageCache.Instance.CacheImage(cachePath, fileTexture);
			return;
		}
		// When neither the cache nor the disk has the image, the default portrait is shown;
		// nothing here downloads it.
		icon.texture = Resources.Load<Sprite>("Images/ic_default_portrait").texture;
	}


	public void RegisterClickListener(Action<LeaderBoardCellInfo> callback)
	{
		// Replaces any earlier callback, so only one listener is kept.
		clickCallback = callback;
	}

	public void OnButtonClicked()
	{
		if(clickCallback != null)
		{
			clickCallback(info);
		}
	}
}
