using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The obstacle blocks of the challenge: the difficulties of a stage's hits, one a hit.
/// </summary>
public class BlockSpawner : MonoBehaviour
{
    public const int MaxDifficulty = 3;

    [SerializeField]
    private GameObject blockPrefab;

    private ChallengeBall ball;

    public void Init(ChallengeBall ball)
    {
        this.ball = ball;
    }

    /// <summary>
    /// The blocks of one hit: difficulty n (up to MaxDifficulty) puts n blocks on the target's side,
    /// evenly spread between the middle and the target and at random heights above the ball, in the
    /// way of its flight; the ball is lost when it touches one. The caller destroys them on the hit.
    /// </summary>
    public List<GameObject> Spawn(int difficulty, bool inLeft)
    {
        var blocks = new List<GameObject>();
        int count = Mathf.Min(difficulty, MaxDifficulty);
        float side = inLeft ? -1 : 1;
        float ballY = null != ball ? ball.transform.position.y : 0;
        for (int i = 0; i < count; i++)
        {
            var position = new Vector3(side * Spawner.TargetX * (i + 1) / (count + 1), Random.Range(ballY + 2f, ballY + 5f), 0);
            var block = Instantiate(blockPrefab, position, Quaternion.identity, transform);
            block.name = "Block" + (i + 1);
            blocks.Add(block);
        }
        return blocks;
    }

    // Stage 1 has no blocks (difficulty 0); each later stage plays half its hits at the previous
    // difficulty and half at the next, up to MaxDifficulty.
    public static List<int> GetStageDifficulties(int stage)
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
