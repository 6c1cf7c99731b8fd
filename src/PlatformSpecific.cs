/*
 * Holds one serialized value per platform for bools, ints and strings, read through get and
 * written through set. Both get and set use only the android field; the other platform fields are
 * stored but not read by these methods. The three classes without Editor in their names let an
 * editor session use a separate value when overrideInsideEditor is on. The string class also falls
 * back to a shared default when the chosen text is empty.
 */
using System;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine.SocialPlatforms;
using UnityEngine.Purchasing;
using UnityEngine.Assertions;

[System.Serializable]
public class PlatformSpecificBool
{
    public bool iOS;
    public bool android;
    public bool webGL;
    public bool macOS;
    public bool windows;
    public bool xboxOne;

    public bool overrideInsideEditor;
    public bool overrideInsideEditorValue;

    /// <summary>
    /// The override applies only while running in the editor with the flag set; in a player build
    /// the flag is ignored and android is returned.
    /// </summary>
    public bool get()
    {
        if (Application.isEditor && overrideInsideEditor)
            return overrideInsideEditorValue;

        return android;
    }

    /// <summary>
    /// set writes only android, so a later get outside an editor override returns this value.
    /// </summary>
    public void set(bool value)
    {
        android = value;
    }
}

[System.Serializable]
public class PlatformSpecificInt
{
    public int iOS;
    public int android;
    public int webGL;
    public int macOS;
    public int windows;
    public int xboxOne;

    public bool overrideInsideEditor;
    public int overrideInsideEditorValue;

    public int get()
    {
        if (Application.isEditor && overrideInsideEditor)
            return overrideInsideEditorValue;

        return android;
    }

    public void set(int value)
    {
        android = value;
    }
}

[System.Serializable]
public class PlatformSpecificString
{
    public bool overrideInsideEditor;
        
    [Multiline]
    public string fallback = string.Empty;

    [Multiline]
    public string iOS = string.Empty;

    [Multiline]
    public string android = string.Empty;

    [Multiline]
    public string webGL = string.Empty;

    [Multiline]
    public string macOS = string.Empty;

    [Multiline]
    public string windows = string.Empty;

    [Multiline]
    public string xboxOne = string.Empty;

    [Multiline]
    public string overrideInsideEditorValue = string.Empty;

    /// <summary>
    /// An empty chosen string means unset: with the override on, an empty overrideInsideEditorValue
    /// yields fallback; otherwise an empty android yields fallback. For example, android "" with
    /// fallback "Hi" returns "Hi".
    /// </summary>
    public string get()
    {
        if (Application.isEditor && overrideInsideEditor)
        {
            if (overrideInsideEditorValue.Length == 0)
                return fallback;
            return overrideInsideEditorValue;
        }

        if (android.Length == 0)
            return fallback;
        return android;
    }

    public void set(string value)
    {
        android = value;
    }
}

/// <summary>
/// Unlike PlatformSpecificBool, the Editor variants have no editor override, so get always returns
/// android.
/// </summary>
[System.Serializable]
public class PlatformSpecificEditorBool
{
    public bool iOS;
    public bool android;
    public bool webGL;
    public bool macOS;
    public bool windows;
    public bool xboxOne;

    public bool get()
    {
        return android;
    }

    public void set(bool value)
    {
        android = value;
    }
}

[System.Serializable]
public class PlatformSpecificEditorInt
{
    public int iOS;
    public int android;
    public int webGL;
    public int macOS;
    public int windows;
    public int xboxOne;

    public int get()
    {
        return android;
    }

    public void set(int value)
    {
        android = value;
    }
}

[System.Serializable]
public class PlatformSpecificEditorString
{
    [Multiline]
    public string iOS = string.Empty;

    [Multiline]
    public string android = string.Empty;

    [Multiline]
    public string webGL = string.Empty;

    [Multiline]
    public string macOS = string.Empty;

    [Multiline]
    public string windows = string.Empty;

    [Multiline]
    public string xboxOne = string.Empty;

    public string get()
    {
        return android;
    }

    public void set(string value)
    {
        android = value;
    }
}
