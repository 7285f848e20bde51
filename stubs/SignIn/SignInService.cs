// Stand-in for the sign-in service and the game server at the far end of DataSyncMonitor (services, not
// rebuilt), written for this port. Signing in always succeeds, as one fixed player. The server keeps each
// player's uploaded record string in a file <temp folder>/signin_server/<userId>.txt, one fixed place per
// machine user whatever the data folder, so a second data folder loads what the first one uploaded. Each
// answer comes one frame later, as from a network.
using System;
using System.IO;
using UnityEngine;

namespace SignIn
{
    public static class SignInService
    {
        private const string UserJson = "{\"authType\":1,\"userId\":\"player1\",\"username\":\"player1\",\"displayName\":\"Player\",\"isValid\":true}";

        private static string RecordFile(string userId)
        {
            return Path.Combine(Path.GetTempPath(), "signin_server", userId + ".txt");
        }

        // Answers the signed-in user as JSON.
        public static void LogIn(Action<string> onDone)
        {
            Debug.Log("[sign-in] log in: succeeds");
            Host.Schedule(1, () => onDone(UserJson));
        }

        public static void Upload(string userId, string record, Action<bool> onDone)
        {
            string file = RecordFile(userId);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, record);
            Debug.Log("[sign-in] record of " + userId + " stored");
            Host.Schedule(1, () => onDone(true));
        }

        // Answers the record last uploaded for the player, or null when there is none.
        public static void Download(string userId, Action<string> onDone)
        {
            string file = RecordFile(userId);
            string record = File.Exists(file) ? File.ReadAllText(file) : null;
            Debug.Log("[sign-in] record of " + userId + (record == null ? ": none" : " sent"));
            Host.Schedule(1, () => onDone(record));
        }
    }
}
