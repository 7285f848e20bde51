/*
 * Carries the options passed to a spin reward dialog. The first constructor sets the view id, log
 * tag, guide, spin-to-ball and popup-animation values. The other two set only the spin-again flag,
 * and optionally the guide flag. Properties a constructor does not set keep their defaults: 0,
 * null or false.
 */
using UnityEngine;

public class SpinRewardDialogContext : DialogContext
{
    public SpinRewardDialogContext(int viewId, string tag, bool isGuideSpin, bool disableSpinToBall, bool popupWithAnimation, string from = null) : base(from)
    {
        this.ViewId = viewId;
        this.LogTag = tag;
        this.IsGuideSpin = isGuideSpin;
        this.DisableSpinToBall = disableSpinToBall;
        this.PopupWithAnimation = popupWithAnimation;
    }

    public SpinRewardDialogContext(bool disableSpinAgain, string from = null) : base(from)
    {
        this.DisableSpinAgain = disableSpinAgain;
    }

    public SpinRewardDialogContext(bool disableSpinAgain, bool isGuideSpin, string from = null) : base(from)
    {
        this.DisableSpinAgain = disableSpinAgain;
        this.IsGuideSpin = isGuideSpin;
    }

    public int ViewId { get; protected set; }

    public string LogTag { get; protected set; }

    public bool IsGuideSpin { get; protected set; }

    public bool DisableSpinToBall { get; protected set; }

    public bool DisableSpinAgain { get; protected set; }

    public bool PopupWithAnimation { get; protected set; }
}
