/*
 * Scales a gift panel in; on OK it adds 200 coins with an animation starting at the coin image,
 * calls PlatformUtils.RequestNotification and closes. The coins are added before that call,
 * whatever its outcome.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NotificationGuideGiftDialog : Dialog {
    public Transform dialogContainer;
    public Transform coinImageTransform;

    public override void Show()
    {
        base.Show();

        dialogContainer.localScale = Vector3.forward;

        Sequence tweener = DOTween.Sequence();
        tweener.Append(dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
    }

    public void OnOKButtonClicked()
    {
        AddCoinsAnimation.AddCoins(200, coinImageTransform.transform.position, true);
        PlatformUtils.RequestNotification();
        Close();
    }
}
