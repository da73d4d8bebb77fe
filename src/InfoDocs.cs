using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out the game data tables under Resources/gamedata by name (e.g. "SkillInfo"). Each doc
/// is read and parsed on first request and kept for the rest of the run.
/// </summary>
public static class InfoDocs
{
    private static Dictionary<string, InfoDoc> loadedDocs = new Dictionary<string, InfoDoc>();

    public static InfoDoc GetInfoDoc(string name)
    {
        InfoDoc infoDoc;
        if (loadedDocs.TryGetValue(name, out infoDoc))
        {
            return infoDoc;
        }

        string text = string.Empty;
        TextAsset textAsset = Resources.Load(GHConst.RESOURCE_PATH + name) as TextAsset;
        if (textAsset != null)
        {
            text = textAsset.text;
        }
        else
        {
            // A missing doc gives an empty table, so callers see no rows instead of failing.
            Debug.LogError("Can't find info doc: " + GHConst.RESOURCE_PATH + name);
        }

        infoDoc = new InfoDoc(name, text);
        loadedDocs[name] = infoDoc;
        return infoDoc;
    }
}
