/*
 * Turns the leaderboard JSON for a level into LeaderBoardCellInfo entries. It can also build
 * sample entries, or a sample JSON string of the same shape, for testing. The parser and the
 * sample writer share the keys level, list, like, star, userProfile, resourceUrl, userNick and
 * answerId, so a change to one must be matched in the other.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace Community
{
	public class CommunityDataHelper
	{

		public static List<LeaderBoardCellInfo> GetLeaderBoardCellInfos(int curLevel)
		{
			// Returns null when the string is empty, when its level differs from curLevel, or when
			// list is not an array, so callers must handle null as well as an empty list.
			string jsonString = PlatformUtils.GetTopPlayListString(curLevel);
			if(!string.IsNullOrEmpty(jsonString))
			{
				JSONNode resultNode = JSON.Parse(jsonString);
				int level = resultNode["level"].AsInt;
				if(curLevel == level)
				{
					var arrayNode = resultNode["list"].AsArray;
					if(arrayNode != null && !arrayNode.IsNull)
					{
						List<LeaderBoardCellInfo> leaderBoardCellInfos = new List<LeaderBoardCellInfo>();
						// Rank comes from each entry's position in the list, starting at 1, not
						// from any field, so the server order is taken as the ranking. For
						// example, the third node gets Rank 3.
						int rank = 1;
						foreach(JSONNode node in arrayNode)
						{
							var info = new LeaderBoardCellInfo()
							{
								Rank = rank,
								LikeCount = node["like"].AsInt,
								StarCount = node["star"].AsInt,
								ImgUrl = node["userProfile"].Value,
								VideoUrl = node["resourceUrl"].Value,
								Name = node["userNick"].Value,
								AnswerId = node["answerId"].AsInt,
							};
							leaderBoardCellInfos.Add(info);
							rank++;
						}
						return leaderBoardCellInfos;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Builds three entries with ranks 1 to 3, answer ids 101 to 103, likes 201 to 203 and
		/// three stars each.
		/// </summary>
		public static List<LeaderBoardCellInfo> GetTestLeaderBoardCellInfos()
		{
			List<LeaderBoardCellInfo> result = new List<LeaderBoardCellInfo>();
			for(int i = 1;i < 4;i ++)
			{
				var info = new LeaderBoardCellInfo()
				{
					Rank = i,
					AnswerId = i + 100,
					LikeCount = 200 + i,
					StarCount = 3,
					ImgUrl = "",
					VideoUrl = "",
					Name = "zf_"+i,
				};
				result.Add(info);
			}
			return result;
		}

		/// <summary>
		/// Produces JSON that GetLeaderBoardCellInfos(level) parses into the same three entries
		/// that GetTestLeaderBoardCellInfos returns.
		/// </summary>
		public static string GetTestLeaderBoardCellInfosJsonString(int level)
		{
			var result = new JSONObject();
			result.Add("level", level);
			JSONArray array = new JSONArray();
			for(int i = 1;i < 4;i ++)
			{
				var node = new JSONObject();
				node.Add("userProfile", "");
				node.Add("resourceUrl", "");
				node.Add("like", 200 + i);
				node.Add("star", 3);
				node.Add("userNick", "zf_"+i);
				node.Add("answerId", i + 100);
				array.Add(node);
			}
			result.Add("list", array);
			return result.ToString();
		}
	}
}
