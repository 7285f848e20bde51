/// <summary>
/// Holds one leaderboard row built from server data. Being a struct, each element that stores it
/// keeps its own copy.
/// </summary>
public struct LeaderBoardCellInfo
{
	public int Rank { get; set; }

	public int LikeCount { get; set; }

	public int StarCount { get; set; }

	public string ImgUrl { get; set; }

	public string VideoUrl { get; set; }

	public string Name { get; set; }

	public int AnswerId { get; set; }
}
