/*
 * Stores per-level progress for the current game in one PlayerPrefs string, keyed by "save-" plus
 * the currentGame name, with each level's Save written as JSON and followed by a "<SEP>" marker.
 * Every Save or Load call splits and parses the whole string. A write replaces one entry by level
 * index and serializes all entries again. LoadAll first writes 30 blank entries when fewer than 30
 * are present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Serializable so JsonUtility can write its public fields; checkpoint holds rounded x and y, with
/// {0, 0} meaning none.
/// </summary>
[Serializable]
public class Save
{
    public bool completed;
    public bool[] coinsCollected;
    public bool hiddenCompleted;
    public int[] checkpoint;

    public Save(bool completed, bool[] coinsCollected, int[] checkpoint, bool hiddenCompleted = false)
    {
        this.completed = completed;
        this.coinsCollected = coinsCollected;
        this.hiddenCompleted = hiddenCompleted;
        this.checkpoint = checkpoint;
    }
}

public class SaveLoadSystem : MonoBehaviour
{
    public static SaveLoadSystem instance;
    [HideInInspector] public string prefName;

    private void Awake()
    {
        // The first instance survives scene loads, and later copies destroy themselves, so
        // prefName is set once.
        if (instance == null)
        {
            instance = this;
            prefName = "save-" + PlayerPrefs.GetString("currentGame");
            print(PlayerPrefs.GetString(prefName));
        } else if (instance != this)
        {
            Destroy(gameObject);
        }
        
        DontDestroyOnLoad(gameObject);
    }

    public void Save(int level, bool completed, bool[] collected, Vector2 checkpoint, bool alternateExit = false)
    {
        var saves = new List<Save>();

        foreach (string s in PlayerPrefs.GetString(prefName).Split("<SEP>", StringSplitOptions.None))
        {
            saves.Add(JsonUtility.FromJson<Save>(s));
        }

        // The List indexer throws unless level is below the number of stored entries, so the slots
        // must already exist, e.g. from SaveBlank.
        saves[level] = new Save(completed, collected, new[] { Mathf.RoundToInt(checkpoint.x), Mathf.RoundToInt(checkpoint.y)}, alternateExit);

        var newString = "";
        
        foreach (var save in saves)
        {
            newString += JsonUtility.ToJson(save) + "<SEP>";
        }
        
        PlayerPrefs.SetString(prefName, newString);
    }
    
    public void Save(int level, Save _save)
    {
        var saves = new List<Save>();

        foreach (var s in PlayerPrefs.GetString(prefName).Split("<SEP>", StringSplitOptions.None))
        {
            saves.Add(JsonUtility.FromJson<Save>(s));
        }

        // Replaces only this level's entry; the other entries are written back as they were
        // parsed.
        saves[level] = _save;

        var newString = "";
        
        foreach (var save in saves)
        {
            newString += JsonUtility.ToJson(save) + "<SEP>";
        }
        
        PlayerPrefs.SetString(prefName, newString);
    }

    public Save Load(int level)
    {
        var saves = new List<Save>();

        foreach (string s in PlayerPrefs.GetString(prefName).Split("<SEP>", StringSplitOptions.None))
        {
            saves.Add(JsonUtility.FromJson<Save>(s));
        }

        return saves[level];
    }

    public Save[] LoadAll()
    {
        if (PlayerPrefs.GetString(prefName).Split("<SEP>", StringSplitOptions.None).Length < 30)
        {
            SaveBlank();
        }

        var saves = new List<Save>();
        
        for (int i = 0; i < 30; i++)
        {
            saves.Add(Load(i));
        }

        return saves.ToArray();
    }

    public void SaveBlank()
    {
        var saves = new List<Save>();

        for (var i = 0; i < 30; i++)
        {
            // Three coin flags per level, matching the three collectables LevelLoader reads.
            saves.Add(new Save(false, new []{false,false,false}, new []{0, 0},false));
        }

        var newString = "";
        
        foreach (var save in saves)
        {
            newString += JsonUtility.ToJson(save) + "<SEP>";
        }
        
        PlayerPrefs.SetString(prefName, newString);
    }

}
