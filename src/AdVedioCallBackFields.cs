using System;
using System.Collections.Generic;
using UnityEngine;

// Its Update checks the video icon after the pages' Updates (ChapterListController's unlock icon).
[DefaultExecutionOrder(100)]
public partial class AdVedioCallBack
{
    private static AdVedioCallBack mInstance;
    private Action callback;
    private List<BallType> list = new List<BallType>();
    private bool isPause;
    private float timeAtPauseStart;
    public static bool watchAds;
}
