using UnityEngine;

public static class RandomUtil
{
    /// <summary>
    /// True with the given probability (0..1).
    /// </summary>
    public static bool GetBool(float probability)
    {
        return Random.value < probability;
    }

    /// <summary>
    /// A random index of the array other than currentIndex (currentIndex itself when there is no
    /// other).
    /// </summary>
    public static int GenerateRandom<T>(T[] array, int currentIndex)
    {
        if (array == null || array.Length < 2)
        {
            return currentIndex;
        }

        int index = Random.Range(0, array.Length - 1);
        return index >= currentIndex ? index + 1 : index;
    }
}
