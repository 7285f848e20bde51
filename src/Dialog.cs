/*
 * Base for all popups. A static stack tracks shown dialogs so that a back action can close the
 * topmost one, and a generic subclass carries a typed context that is set before Show. Show pushes
 * the dialog, while Close pops it along with anything above it and destroys the object.
 * ClearAllDialogs only empties the stack and closes nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogContext
{
    public DialogContext(string from = null)
    {
        From = from;
    }

    public string From { get; protected set; }
}

public class Dialog : MonoBehaviour
{
    /// <summary>
    /// Shared by every dialog instance across scenes for the app's lifetime.
    /// </summary>
    private static Stack<Dialog> dialogs = new Stack<Dialog>();

    // 移除 dialogs 中带有 null 的元素
    public static bool TryCloseDialog()
    {
        while (dialogs.Count > 0 && dialogs.Peek() == null)
        {
            dialogs.Pop();  // throw away
        }
        if (dialogs.Count == 0)
        {
            // False tells the caller that no dialog handled the back action.
            return false;
        }
        var dialog = dialogs.Peek();
        if (null != dialog)
        {
            // A dialog that refuses to close still returns true, so the caller treats the action
            // as handled.
            if (!dialog.Closable())
            {
                return true;
            }

            dialogs.Pop();  // throw away
            dialog.Close();
        }
        return true;
    }

    public static bool HasDialogShowing()
    {
        if (dialogs == null || dialogs.Count == 0)
        {
            return false;
        }
        else
        {
            return dialogs.Count > 0;
        }
    }

    protected virtual void PlayShowSound()
    {
        SoundHelper.DialogAppear();
    }

    public virtual void Show()
    {
        var canvas = GetComponent<Canvas>();

        canvas.worldCamera = Camera.main;
        canvas.sortingLayerName = "UI";

        PlayShowSound();

        dialogs.Push(this);
    }

    public virtual void Close()
    {
        Debug.Log("+++ Dialog.Close");
        AdVedioCallBack.Instance.stopPauseTimer();
        if (Evledex4Unity.Instance.curIconName != "") {
            Debug.Log(Evledex4Unity.Instance.curIconName);
        }
        // Pops until this dialog comes off, discarding any dialogs stacked above it. The Contains
        // check stops the stack from being emptied when this dialog was never pushed or was
        // already popped.
        do
        {
        } while (dialogs.Count > 0 &&
        dialogs.Contains(this) &&
        dialogs.Pop() != this); // throw away;

        Destroy(gameObject);
    }

    public void ClearAllDialogs()
    {
        dialogs.Clear();
    }

    public virtual bool Closable()
    {
        return true;
    }

   
}

public class Dialog<T> : Dialog where T : DialogContext
{
    protected T dialogContext;

    /// <summary>
    /// The context has to be set before Show, because subclasses read dialogContext there.
    /// </summary>
    public void ShowWithContext(T context)
    {
        SetContext(context);
        Show();
    }

    protected void SetContext(T context) 
    {
        dialogContext = context;
    }
}
