/*
 * Holds the running platform's identity and screen-size helpers as a singleton. Awake sets
 * platform to Android in both branches and uses IsAndroidTV only to choose the name strings.
 * IsAndroidTV returns false, so the names become "android" and "Android".
 */
using UnityEngine;

public class GameEngineDevice : GameEngineSingleton<GameEngineDevice>
{
    public enum Platform
    {
        iOS,
        Android,
        Amazon,
        WSA,
        WebGL, 
        MacOS, 
        XboxOne
    };

    public Platform platform = Platform.iOS;
    public string platformName;
    public string platformReadableName;

    /// <summary>
    /// Ratio of a 1136-pixel reference width to the current screen width. For example, a width of
    /// 568 gives 2 and a width of 2272 gives 0.5.
    /// </summary>
    public static float screenScaleFactor
    {
        get { return 1136f / Screen.width;}
    }

    private bool didCheckAndroidTV = false;
    private bool isAndroidTV = false;


    void Awake()
    {
        if (IsAndroidTV())
        {
            platform = Platform.Android;
            platformName = "androidtv";
            platformReadableName = "AndroidTV";
        }
        else
        {
            platform = Platform.Android;
            platformName = "android";
            platformReadableName = "Android";
        }
    }

    private void Start()
    {
    }

    public bool IsAndroidTV()
    {
        return false;
    }

    public bool HasWebCam()
    {
        return true;
    }

    /// <summary>
    /// Converts both screen sides to inches with the reported dpi, then applies Pythagoras. For
    /// example, 1080x1920 at 480 dpi gives 2.25 and 4 inches, and a diagonal of about 4.59.
    /// </summary>
    public float GetDiagonalSizeInInches()
    {
        float screenWidthInInches = Screen.width / Screen.dpi;
        float screenHeightInInches = Screen.height / Screen.dpi;

        float diagonalSizeInInches = Mathf.Sqrt(Mathf.Pow(screenWidthInInches, 2) + Mathf.Pow(screenHeightInInches, 2));

        return diagonalSizeInInches;
    }
}
