/*
 * Receives payment results that the native Android payment side sends as strings. On success it
 * passes the payload to a single pending callback. On failure it drops that callback and reports
 * the raw result to the payment controller.
 */
using System;
using UnityEngine;

public partial class AdPayCallback : MonoBehaviour
{
    public static AdPayCallback Instance
    {
        get
        {
            return mInstance;
        }
    }

    // Use this for initialization
    void Awake()
    {
        Debug.Log("+++AdPayCallback Awake: ");
        // Keeps this component reachable through Instance, and DontDestroyOnLoad keeps it alive
        // across scene loads so later results still find it.
        mInstance = this;
        DontDestroyOnLoad(gameObject);
    }

    //回调函数，必须是公开的
    public void handleResult(string result)
    {
        Debug.Log("+++AdPayCallback handleResult: " + result);
        if (!string.IsNullOrEmpty(result))
        {
            // The status comes first, for example "1,7,abc" logs 7 as the pay id and passes "abc"
            // to the callback; a success needs at least three fields.
            string[] strs = result.Split(',');

            if (strs[0].Equals("1"))
            {
                Debug.Log("+++AdPayCallback payid : " + strs[1]);
                Debug.Log("+++AdPayCallback payStr : " + strs[2]);
                if (callback != null)
                {
                    callback(strs[2]);
                    // Clearing after the call makes each callback run at most once per result.
                    callback = null;
                }
            }
            else
            {
                // Any status other than "1" drops the pending callback and sends the whole raw
                // string to PaymentFailure.
                callback = null;
                Controllers.PaymentController.Instance.SendMessage("PaymentFailure", result);
            }
        }
    }

    public void SetCallback(Action<string> action)
    {
        callback = action;
        // In debug mode the callback runs at once with the string saved by the two-argument Pay,
        // and it stays set.
        if (Evledex4Unity.Instance.isDebug)
        {

            callback(Evledex4Unity.Instance.debugPayStr);
        }
    }
}
