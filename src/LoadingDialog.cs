/*
 * Shows the loading panel in two ways: ShowDialog closes it after a timed wait and then calls
 * back, while StartLoading and EndLoading share one static instance.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;
using DG.Tweening;

public class LoadingDialog : Dialog
{
    public static void ShowDialog(float dismissTime, Action dismissCallback)
    {
        LoadingDialog dialog = (LoadingDialog)DialogUtil.ShowDialog("LoadingPanel");
        dialog.StartAutoDismiss(dismissTime, dismissCallback);
    }

    private static LoadingDialog loadingPanel = null;

    /// <summary>
    /// A second StartLoading while one is open does nothing, so a single EndLoading closes the
    /// panel.
    /// </summary>
    public static void StartLoading()
    {
        if (loadingPanel != null)
        {
            return;
        }
        
        loadingPanel = (LoadingDialog)DialogUtil.ShowDialog("LoadingPanel");
    }

    public static void EndLoading()
    {
        if (loadingPanel != null)
        {
            loadingPanel.Close();
            loadingPanel = null;
        }
    }

    public override bool Closable()
    {
        return false;
    }

    private void StartAutoDismiss(float dismissTime, Action dismissCallback)
    {
        StartCoroutine(AutoDismiss(dismissTime, dismissCallback));
    }

    IEnumerator AutoDismiss(float dismissTime, Action dismissCallback)
    {
        // WaitForSeconds uses scaled time, so the wait does not advance while Time.timeScale is 0;
        // the callback runs only after Close.
        yield return new WaitForSeconds(dismissTime);

        Close();

        if (dismissCallback != null)
        {
            dismissCallback();
        }
    }
}
