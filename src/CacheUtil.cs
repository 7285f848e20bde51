using System.IO;
using UnityEngine;

/// <summary>
/// Keeps a serializable object as JSON in a file under Application.persistentDataPath.
/// </summary>
public static class CacheUtil<T> where T : class
{
    public static T Load(string fileName)
    {
        string path = Application.persistentDataPath + fileName;
        if (!File.Exists(path))
        {
            return null;
        }
        return JsonUtility.FromJson<T>(File.ReadAllText(path));
    }

    public static void Save(T obj, string fileName)
    {
        File.WriteAllText(Application.persistentDataPath + fileName, JsonUtility.ToJson(obj));
    }
}
