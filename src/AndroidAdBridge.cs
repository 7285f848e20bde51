using UnityEngine;

/// <summary>
/// The game's line to the phone's ad side; what it sends there (log messages) is logged here.
/// </summary>
public class AndroidAdBridge
{
    private static AndroidAdBridge instance;

    public static AndroidAdBridge Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AndroidAdBridge();
            }
            return instance;
        }
    }

    public void logMsg(string msg)
    {
        Debug.Log("+++ AndroidAdBridge: " + msg);
    }
}
