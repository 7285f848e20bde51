/*
 * Shows a VIP coin reward. A first reward gets the multiple-reward layout and particles, and any
 * other reward gets the single coin layout. Escape, the close button and the collect button all
 * share one path. The first of them sets isClicked, grants the reward through OnReward and
 * schedules Close one second later, so any later press does nothing. OnReward flies the coins from
 * the visible coin icon, unlocks the VIP stickman on a first reward and records when the VIP
 * reward was taken.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class VIPDailyRewardDialog : Dialog<VIPDailyRewardDialogContext>
{
    [SerializeField]
    Transform dialogContainer;

    [SerializeField]
    GameObject mulitpleRewardContainer;

    [SerializeField]
    GameObject coinRewardContainer;

    [SerializeField]
    Text coinsText;
    [SerializeField]
    Text mulitpleRewardCoinText;

    [SerializeField]
    Image mulitpleRewardCoinImage;

    [SerializeField]
    Image coinImage;

    [SerializeField]
    ParticleSystem[] mulitpleRewardParticleSystems;

    [SerializeField]
    ParticleSystem coinParticleSystem;

    Sequence tweener;
    bool isMultipleReward;
    bool isClicked;

    // Public methods
    public override void Show()
    {
        base.Show();
        // The panel starts collapsed to zero size and tweens up on unscaled time.
        dialogContainer.localScale = Vector3.forward;
        tweener = DOTween.Sequence();
        tweener.Append(dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
        tweener.SetUpdate(true);

        // isMultipleReward is set only here, so a null context or a non-first reward leaves the
        // single coin layout.
        if ((dialogContext != null) && dialogContext.IsFirstReward)
            isMultipleReward = true;

        if (isMultipleReward)
        {
            if ((mulitpleRewardParticleSystems != null) && (mulitpleRewardParticleSystems.Length > 0))
            {
                foreach (var p in mulitpleRewardParticleSystems)
                {
                    p.gameObject.SetActive(true);
                    p.Play();
                }
            }

            mulitpleRewardCoinText.text = string.Format("+{0}", dialogContext.Coin);
        }
        else
        {
            if (coinParticleSystem)
            {
                coinParticleSystem.gameObject.SetActive(true);
                coinParticleSystem.Play();
            }

            if (dialogContext != null)
                coinsText.text = string.Format("+{0}", dialogContext.Coin);
        }

        mulitpleRewardContainer.SetActive(isMultipleReward);
        coinRewardContainer.SetActive(!isMultipleReward);
    }

    void OnDestroy()
    {
        if ((mulitpleRewardParticleSystems != null) && (mulitpleRewardParticleSystems.Length > 0))
        {
            foreach (var p in mulitpleRewardParticleSystems)
            {
                // Only particle systems that are still active are destroyed, and Destroy here
                // removes the ParticleSystem component rather than its GameObject.
                if (p && p.gameObject.activeSelf)
                    Destroy(p);
            }
        }

        if (coinParticleSystem)
            Destroy(coinParticleSystem);
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if (isClicked)
                return;

            isClicked = true;
            OnReward();
            // The reward is granted at once, but Close runs one second later.
            Timer.Schedule(1.0f, () => Close(), this);
        }
    }
    public void OnCloseClicked()
    {
        if (isClicked)
            return;

        isClicked = true;
        OnReward();
        Timer.Schedule(1.0f, () => Close(), this);
    }

    public void OnCollectButtonClick()
    {
        if (isClicked)
            return;

        isClicked = true;
        OnReward();
        Timer.Schedule(1.0f, () => Close(), this);
    }

    void OnReward()
    {
        if(isMultipleReward)
        {
            AddCoinsAnimation.AddCoins(dialogContext.Coin, mulitpleRewardCoinImage.transform.position, true);
            StickUpgradeManager.Instance.UnlockVIPStickman();
        }
        else
        {
            AddCoinsAnimation.AddCoins(dialogContext.Coin, coinImage.transform.position, true);
        }

        UserStrategy.RecordVIPRewardCoinssGotTime();
    }

    public override void Close()
    {
        tweener.Kill(false);
        tweener = null;
        base.Close();
    }
}
