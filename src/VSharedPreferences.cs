using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

/// <summary>
/// Preferences that the phone's Android side shares with the game, from its shared-preferences file.
/// </summary>
public class VSharedPreferences : MonoBehaviour
{
    Dictionary<string, string> preferences = new();

    public void init()
    {
        preferences.Clear();
        var path = Path.Combine(Application.persistentDataPath, "shared_prefs", "prefs.xml");
        if (!File.Exists(path))
        {
            return;
        }
        foreach (var e in XDocument.Load(path).Root.Elements("string"))
        {
            preferences[(string)e.Attribute("name")] = e.Value;
        }
    }

    // A missing key gives null.
    public string getPreferences(string key)
    {
        string value;
        preferences.TryGetValue(key, out value);
        return value;
    }
}
