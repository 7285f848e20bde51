/*
 * Pops a language panel in from zero size; when a button passes a language code, selects it
 * through LanguageManager and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LangDialog : Dialog
{
    [SerializeField]
    protected RectTransform panelTransform = null;

    public override void Show()
    {
        base.Show();

        panelTransform.localScale = Vector3.forward;
        panelTransform.DOScale(Vector3.one, 0.5f)
            .SetEase(Ease.OutBack);
    }

    public void OnLangSelected(string lang)
    {
        LanguageManager.Instance.SelectLang(lang);
        Close();
    }
}
