// Stand-in for the game's community server (the plays players upload and each level's top list; a game
// server, not rebuilt), written for this port. It keeps the plays uploaded from this machine in a file
// community_plays.json in the data folder and answers a level's top list from them, in the server's JSON
// ({"level":L,"list":[{"answerId","userNick","userProfile","resourceUrl","like","star"}...]}); nothing is
// canned, so a level nobody uploaded a win for has an empty list. Nobody else likes plays here, so likes
// stay 0; views are counted. An upload is answered one frame later, as from a network. An uploaded recording
// (a file, as the screen recorder stand-in writes) is copied to community_plays/<answerId>.mp4 in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Leaderboard
{
    public static class CommunityServer
    {
        // The top list holds the best three winning plays of a level.
        public const int TopCount = 3;

        private class Play
        {
            public int answerId { get; set; }
            public int level { get; set; }
            public bool isWin { get; set; }
            public string userNick { get; set; }
            public string userProfile { get; set; }
            public string resourceUrl { get; set; }
            public int star { get; set; }
            public int usedInk { get; set; }
            public int like { get; set; }
            public int views { get; set; }
        }

        private static string StoreFile
        {
            get { return Path.Combine(Application.persistentDataPath, "community_plays.json"); }
        }

        private static List<Play> Load()
        {
            string file = StoreFile;
            return File.Exists(file) ? JsonSerializer.Deserialize<List<Play>>(File.ReadAllText(file)) : new List<Play>();
        }

        private static void Store(List<Play> plays)
        {
            File.WriteAllText(StoreFile, JsonSerializer.Serialize(plays));
        }

        // Stores the play and answers its answer id.
        public static void Upload(int level, bool isWin, string userNick, string userProfile, string videoUrl, int star,
            int usedInk, Action<int> onDone)
        {
            var plays = Load();
            var play = new Play
            {
                answerId = plays.Count == 0 ? 1 : plays.Max(p => p.answerId) + 1,
                level = level, isWin = isWin, userNick = userNick, userProfile = userProfile ?? "",
                resourceUrl = videoUrl ?? "", star = star, usedInk = usedInk,
            };
            if (File.Exists(play.resourceUrl))
            {
                string kept = Path.Combine(Application.persistentDataPath, "community_plays", play.answerId + ".mp4");
                Directory.CreateDirectory(Path.GetDirectoryName(kept));
                File.Copy(play.resourceUrl, kept, true);
                play.resourceUrl = kept;
            }
            plays.Add(play);
            Store(plays);
            Debug.Log("[community server] play " + play.answerId + " of level " + level + " stored");
            Host.Schedule(1, () => onDone(play.answerId));
        }

        // Ranked by stars, then likes, then the least ink, then the earliest upload.
        public static string GetTopPlayList(int level)
        {
            var top = Load().Where(p => p.level == level && p.isWin)
                .OrderByDescending(p => p.star).ThenByDescending(p => p.like).ThenBy(p => p.usedInk).ThenBy(p => p.answerId)
                .Take(TopCount);
            var list = new JsonArray();
            foreach (var p in top)
            {
                list.Add(new JsonObject
                {
                    ["answerId"] = p.answerId, ["userNick"] = p.userNick, ["userProfile"] = p.userProfile,
                    ["resourceUrl"] = p.resourceUrl, ["like"] = p.like, ["star"] = p.star,
                });
            }
            return new JsonObject { ["level"] = level, ["list"] = list }.ToJsonString();
        }

        public static void RecordView(int answerId)
        {
            var plays = Load();
            var play = plays.FirstOrDefault(p => p.answerId == answerId);
            if (play != null)
            {
                play.views++;
                Store(plays);
            }
        }
    }
}
