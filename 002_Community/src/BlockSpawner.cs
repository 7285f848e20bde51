using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The obstacle blocks of the challenge: the difficulties of a stage's hits, one a hit.
/// </summary>
public class BlockSpawner : MonoBehaviour
{
    public const int MaxDifficulty = 3;

    // Stage 1 has no blocks (difficulty 0); each later stage plays half its hits at the previous
    // difficulty and half at the next, up to MaxDifficulty.
    public static List<int> GetStageDifficulity(int stage)
    {
        int hard = Mathf.Min(stage - 1, MaxDifficulty);
        int easy = Mathf.Max(hard - 1, 0);
        var difficulties = new List<int>();
        for (int i = 0; i < Reg.HitsPerStage; i++)
        {
            difficulties.Add(i < Reg.HitsPerStage / 2 ? easy : hard);
        }
        return difficulties;
    }
}
