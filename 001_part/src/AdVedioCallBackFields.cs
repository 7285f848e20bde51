using System;
using System.Collections.Generic;

public partial class AdVedioCallBack
{
    private static AdVedioCallBack mInstance;
    private Action callback;
    private List<BallType> list = new List<BallType>();
    private bool isPause;
    private float timeAtPauseStart;
    public static bool watchAds;
}
