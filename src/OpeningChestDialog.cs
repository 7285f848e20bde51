/*
 * A chest dialog and its context that only forward to their base classes; Show adds no behavior.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class OpeningChestDialogContext : DialogContext
{
    public OpeningChestDialogContext(string from = null) : base(from)
    {
    }
}

public class OpeningChestDialog : Dialog<OpeningChestDialogContext>
{
    public override void Show()
    {
        base.Show();
    }
}
