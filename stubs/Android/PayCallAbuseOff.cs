// Stand-in for the Android billing SDK class paycom.payabuseoff.PayCallAbuseOff, reached through
// UnityEngine.AndroidJavaClass. A billing service is not rebuilt: every charge answers unpaid,
// handleResult("0,<id>,<str>"), one frame later. Only the tests (InternalsVisibleTo) can make it
// answer paid.
using UnityEngine;

namespace AndroidSdk
{
    [JavaClass("paycom.payabuseoff.PayCallAbuseOff")]
    public static class PayCallAbuseOff
    {
        internal static bool answerPaid;
        private static string handleName;

        public static void onCreate(object activity) { Debug.Log("[billing sdk] onCreate"); }
        public static void setHandleName(string name) { handleName = name; }

        public static void doCharge(int payId)
        {
            doCharge(payId, "");
        }

        public static void doCharge(int payId, string payStr)
        {
            string result = (answerPaid ? "1," : "0,") + payId + "," + payStr;
            Debug.Log("[billing sdk] charge " + payId + " answers " + result);
            string handle = handleName;
            Host.Schedule(1, () => Host.UnitySendMessage(handle, "handleResult", result));
        }
    }
}
