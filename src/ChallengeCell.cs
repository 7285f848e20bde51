/*
 * Fills one challenge list cell. SetName shows the upper-cased title and swaps in the icon,
 * background, line and play-background sprites looked up by nameKey. SetProgress shows the
 * progress text and toggles the clear or play mark.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeCell : MonoBehaviour
{
    [SerializeField]
    Image challengeIcon;
    [SerializeField]
    Image itemBg;
    [SerializeField]
    Text nameText;
    [SerializeField]
    Text progressText;
    [SerializeField]
    GameObject clearMark;
    [SerializeField]
    GameObject playMark;
    [SerializeField]
    Image line;
    [SerializeField]
    Image playBg;

    public void SetName(string name, string nameKey)
    {
        // A null or empty name gives an empty label instead of calling ToUpper on it.
        nameText.text = !string.IsNullOrEmpty(name) ? name.ToUpper() : string.Empty;

        // Each lookup that returns null leaves the image's current sprite in place, so an unknown
        // key keeps the prefab look.
        var icon = ChallengeInfos.GetChallengeSprite(nameKey);
        if (icon != null)
        {
            challengeIcon.sprite = icon;
        }
        var itemBgIcon = ChallengeInfos.GetChallengeItemBgSprite(nameKey);
        if (itemBgIcon != null)
        {
            itemBg.sprite = itemBgIcon;
        }
        var lineIcon = ChallengeInfos.GetChallengeItemLineSprite(nameKey);
        if (lineIcon != null)
        {
            line.sprite = lineIcon;
        }
        var playBgIcon = ChallengeInfos.GetChallengeItemPlayBgSprite(nameKey);
        if (playBgIcon != null)
        {
            playBg.sprite = playBgIcon;
        }
    }

    public void SetProgress(string progressStr, bool finished)
    {
        progressText.text = progressStr;
        // Exactly one of the two marks is visible: the clear mark when finished, the play mark
        // otherwise.
        clearMark.SetActive(finished);
        playMark.SetActive(!finished);
    }
}
