/*
 * Keeps user settings as one JSON string under the PlayerPrefs key "Settings". Awake writes
 * defaults if the key is missing and keeps the manager alive across scenes. GetSettings parses a
 * fresh copy on each call. ChangeSetting reads the record, edits one field chosen by enum and
 * writes the whole record back.
 */
using System;
using UnityEngine;

[Serializable]
public class Settings
{
    public bool showParticles = true;
    public bool showTrails = true;
    public bool showInstructions = true;
    public bool forceFps;
    public int fps = 60;

    public Settings(bool showParticles, bool showTrails, bool showInstructions, bool forceFps, int fps)
    {
        this.showParticles = showParticles;
        this.showTrails = showTrails;
        this.showInstructions = showInstructions;
        this.forceFps = forceFps;
        this.fps = fps;
    }
}

/// <summary>
/// One value per Settings field; ChangeSetting uses it to pick which field to edit.
/// </summary>
public enum Setting
{
    ShowParticles,
    ShowTrails,
    ShowInstructions,
    ForceFps,
    Fps
}

public class SettingsManager : MonoBehaviour
{
    public static SettingsManager instance;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        
        // A second manager destroys itself. Defaults are written only when the key is missing, so
        // stored settings are not overwritten here.
        if (instance != this)
        {
            Destroy(gameObject);
        }

        if (!PlayerPrefs.HasKey("Settings"))
        {
            var defaultSettings = new Settings(true, true, true, false, 60);
            PlayerPrefs.SetString("Settings", JsonUtility.ToJson(defaultSettings));
        }
        
        DontDestroyOnLoad(gameObject);
    }

    public void SetSettings(bool showParticles, bool showTrails, bool showInstructions, bool forceFps, int fps)
    {
        var newSettings = new Settings(showParticles, showTrails, showInstructions, forceFps, fps);
        
        PlayerPrefs.SetString("Settings", JsonUtility.ToJson(newSettings));
    }

    /// <summary>
    /// Returns a new object on each call, so edits to it are not stored until it is passed to
    /// SetSettings.
    /// </summary>
    public Settings GetSettings()
    {
        return JsonUtility.FromJson<Settings>(PlayerPrefs.GetString("Settings"));
    }

    public void SetSettings(Settings settings)
    {
        PlayerPrefs.SetString("Settings", JsonUtility.ToJson(settings));
    }

    /// <summary>
    /// value is text: "true" or "false" for the flags, case-insensitive, and an integer for Fps.
    /// bool.Parse and int.Parse throw on anything else, which leaves the stored settings unchanged.
    /// </summary>
    public void ChangeSetting(Setting setting, string value)
    {
        var loadedSettings = GetSettings();
        
        switch (setting)
        {
            case Setting.ShowParticles:
                loadedSettings.showParticles = bool.Parse(value);
                SetSettings(loadedSettings);
                
                break;
            case Setting.ShowTrails:
                loadedSettings.showTrails = bool.Parse(value);
                SetSettings(loadedSettings);
                break;
            case Setting.ShowInstructions:
                loadedSettings.showInstructions = bool.Parse(value);
                SetSettings(loadedSettings);
                break;
            case Setting.ForceFps:
                loadedSettings.forceFps = bool.Parse(value);
                SetSettings(loadedSettings);
                break;
            case Setting.Fps:
                loadedSettings.fps = int.Parse(value);
                SetSettings(loadedSettings);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(setting), setting, null);
        }
    }
}
