/*
 * Both public methods go through Create, which names the instance after the dialog. The typed
 * method shows the dialog with its context only when the prefab's Dialog is a Dialog<T> for that
 * context type; otherwise it returns null and does not show it.
 */
using UnityEngine;

/// <summary>
/// Opens a dialog: loads the prefab Dialogs/&lt;name&gt;, instantiates it and shows it.
/// </summary>
public static class DialogUtil
{
    public static Dialog ShowDialog(string name)
    {
        var dialog = Create(name);
        if (dialog != null)
        {
            dialog.Show();
        }
        return dialog;
    }

    public static Dialog<T> ShowDialogWithContext<T>(string name, T context) where T : DialogContext
    {
        var dialog = Create(name) as Dialog<T>;
        if (dialog != null)
        {
            dialog.ShowWithContext(context);
        }
        return dialog;
    }

    private static Dialog Create(string name)
    {
        Debug.Log("+++ DialogUtil.ShowDialog: " + name);
        var prefab = Resources.Load<GameObject>("Dialogs/" + name);
        var obj = Object.Instantiate(prefab);
        obj.name = name;
        var dialog = obj.GetComponent<Dialog>();
        if (dialog == null)
        {
            Debug.LogError("+++ DialogUtil: no dialog in Dialogs/" + name);
        }
        return dialog;
    }
}
