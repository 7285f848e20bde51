using System;

namespace Utils
{
    public static class TimeUtil
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static int GetCurentUnixTimeStamp()
        {
            return (int)(DateTime.UtcNow - UnixEpoch).TotalSeconds;
        }

        public static DateTime UnixTimeStampToDateTime(int timestamp)
        {
            return UnixEpoch.AddSeconds(timestamp).ToLocalTime();
        }

        // True when the first time stamp falls on a later day than the second.
        public static bool IsLater(int timestamp, int thanTimestamp)
        {
            return UnixTimeStampToDateTime(timestamp).Date > UnixTimeStampToDateTime(thanTimestamp).Date;
        }
    }
}
