using System;

/// <summary>
/// Inspector-set bool whose value a downloaded patch can override at patchString; defaultValue is
/// used when the path is absent.
/// </summary>
[Serializable]
public class GameEngineSerializablePatchableBool
{
    public bool defaultValue;
    public string patchString;
    [NonSerialized]public bool initialized;
    public GameEngineSerializablePatchableBool()
    {
        initialized = false;
    }
    private bool _value;
    public bool value
    {
        get
        {
            // The first read subscribes for later downloads and resolves at once; before any patch
            // plist exists the value stays defaultValue.
            if (!initialized)
            {
                initialized = true;
                _value = defaultValue;
                GameEnginePatch.patchDownloadedDelegate+=OnPatchDownloaded;
                OnPatchDownloaded();
            }
            return _value;
        }
    }
    public void OnPatchDownloaded()
    {
        // some bit of patch downloaded, might not be ours

        if (GameEngineSingleton<GameEnginePatch>.Instance.plist!=null)
        {
            // Reset to the default on every download so a key removed from a later patch reverts.
            _value = defaultValue;
            object t = GameEngineSingleton<GameEnginePatch>.Instance.plist.GetValueForPath(patchString,null);
            if (t!=null)
            {
                _value = Convert.ToBoolean(t);
            }
        }
    }
}
