using System;

/// <summary>
/// Inspector-set int overridable by a downloaded patch at patchString, falling back to
/// defaultValue.
/// </summary>
[Serializable]
public class GameEngineSerializablePatchableInt
{
    public int defaultValue;
    public string patchString;
    [NonSerialized]public bool initialized;

    public GameEngineSerializablePatchableInt()
    {
        initialized = false;
    }

    private int _value;

    public int value
    {
        get
        {
            // The first read subscribes to downloads; with no plist yet it returns
            // defaultValue.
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
            // Reset first so a missing path restores the default; Convert.ToInt32 throws on
            // non-numeric values.
            _value = defaultValue;
            object t = GameEngineSingleton<GameEnginePatch>.Instance.plist.GetValueForPath(patchString,null);
            if (t!=null)
            {
                _value = Convert.ToInt32(t);
            }
        }
    }
}
