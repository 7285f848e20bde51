using System;
using System.Collections.Generic;
using System.Linq;

public static class CollectionHelper
{
    /// <summary>
    /// The first element that matches, or the default value when none does or the array is null.
    /// </summary>
    public static T Find<T>(T[] array, Predicate<T> match)
    {
        return array == null ? default(T) : Array.Find(array, match);
    }

    public static bool Exists<T>(T[] array, Predicate<T> match)
    {
        return array != null && Array.Exists(array, match);
    }

    public static bool IsNullOrEmpty<T>(IEnumerable<T> collection)
    {
        return collection == null || !collection.Any();
    }

    /// <summary>
    /// Puts the list in a random order (Fisher-Yates).
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    /// <summary>
    /// A random element, or the default value for a null or empty array.
    /// </summary>
    public static T GetRandomItem<T>(T[] array)
    {
        if (array == null || array.Length == 0)
            return default(T);
        return array[UnityEngine.Random.Range(0, array.Length)];
    }
}
