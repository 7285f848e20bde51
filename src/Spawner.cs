/*
 * Spawns ChallengeItem prefabs 5 units beyond one screen edge and sends each toward x = ±3 on that
 * side. The first spawn after StartSpawn always uses prefab 0 at y = -2, and later spawns pick a
 * prefab through RandomUtil and a random height.
 */
using UnityEngine;


public class Spawner : MonoBehaviour
{
    [SerializeField]
    ChallengeItem[] spawnPrefabs;
    public bool InLeft { get; private set; }
    public const float TargetX = 3;
    ChallengeItem.DirectionType direction;

    int currentIndex = -1;

    public void StartSpawn(bool inLeft)
    {
        InLeft = inLeft;
        currentIndex = -1;
        Spawn();
    }

    public void TurnReverseDirection()
    {
        InLeft = !InLeft;
    }

    public void Next()
    {
        Spawn();
    }

    void Spawn()
    {
        if (InLeft)
            direction = ChallengeItem.DirectionType.Left;
        else
            direction = ChallengeItem.DirectionType.Right;

        // Left side: start at -(halfWidth + 5) and target -3; the right side mirrors this.
        float containerX = !InLeft ? Reg.ScreenSize.x + 5f : -Reg.ScreenSize.x - 5;
        float targetX = !InLeft ? TargetX : -TargetX;

        float y;
        if (currentIndex >= 0)
        {
            currentIndex = RandomUtil.GenerateRandom(spawnPrefabs, currentIndex);
            // Ranges from half the half-height below the centre to a tenth above it.
            y = UnityEngine.Random.Range(Reg.ScreenSize.y * -0.5f, Reg.ScreenSize.y * 0.1f);
        }
        else
        {
            currentIndex = 0;
            y = -2;
        }

        var def = spawnPrefabs[currentIndex];
        // Parented to the spawner before it is positioned and shown.
        var challengeItem = Instantiate(def, transform);
        challengeItem.InitPosition(direction, new Vector3(containerX, y), new Vector3(targetX, y));
        challengeItem.Show();
    }
}
