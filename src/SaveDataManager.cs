/*
 * Stores values as one key=value line each in a text file under the app's data folder. Every call
 * reads the whole file afresh, and SaveData writes it back whole with one key set, so nothing is
 * cached between calls.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps values across runs in a plain file of key=value lines under Application.persistentDataPath.
/// </summary>
public static class SaveDataManager
{
    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "SaveData.txt"); }
    }

    private static Dictionary<string, string> Load()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        if (File.Exists(FilePath))
        {
            foreach (string line in File.ReadAllLines(FilePath))
            {
                int split = line.IndexOf('=');
                // Splits at the first =, so a value may hold = but a key may not; a later line
                // with the same key wins.
                data[line.Substring(0, split)] = line.Substring(split + 1);
            }
        }
        return data;
    }

    public static bool Contains(string key)
    {
        return Load().ContainsKey(key);
    }

    public static T GetData<T>(string key)
    {
        // A missing key makes the indexer throw, so callers check Contains first; the text is
        // converted in the invariant culture, as SaveData wrote it.
        return (T)System.Convert.ChangeType(Load()[key], typeof(T), CultureInfo.InvariantCulture);
    }

    public static void SaveData<T>(string key, T value)
    {
        Dictionary<string, string> data = Load();
        data[key] = System.Convert.ToString(value, CultureInfo.InvariantCulture);
        Directory.CreateDirectory(Application.persistentDataPath);
        List<string> lines = new List<string>();
        foreach (KeyValuePair<string, string> pair in data)
        {
            lines.Add(pair.Key + "=" + pair.Value);
        }
        File.WriteAllLines(FilePath, lines);
    }
}
