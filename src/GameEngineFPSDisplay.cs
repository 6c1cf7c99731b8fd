/*
 * Draws a smoothed frame-rate label on the immediate-mode GUI. Update refreshes the layout when
 * the screen changes and blends each frame time into an exponential average. OnGUI turns that
 * average into whole frames per second, capped at 99. The label string is rebuilt only when the
 * value changes.
 */
using UnityEngine;

public class GameEngineFPSDisplay : MonoBehaviour
{
    int oldFPS = -1;
    string label = string.Empty;


    float deltaTime = 0.0f;


    GUIStyle style;
    Rect rect;

    int prevScreenWidth;
    int prevScreenHeight;
    ScreenOrientation prevScreenOrientation;

    void Update()
    {
        CheckScreenProperties ();

        // Exponential average with weight 0.1. For example, an average of 0.016 followed by a
        // frame of 0.033 gives 0.016 + 0.0017 = 0.0177.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        // The style stays null until CheckScreenProperties has run once, so nothing is drawn
        // before then.
        if (style != null)
        {
            int fps = (int) (1.0f / deltaTime);
            if (fps > 99)
                fps = 99;
            
            if (fps != oldFPS)
            {
                label = string.Format("{0:0} fps", fps);
                oldFPS = fps;
            }
            GUI.Label(rect, label, style);
        }
   }

    void Start()
    {
        CheckScreenProperties ();
    }

    public void CheckScreenProperties()
    {
        // Width, height and orientation start at default values, so the first call always builds
        // the style and rect.
        if (Screen.width != prevScreenWidth || Screen.height != prevScreenHeight || prevScreenOrientation != Screen.orientation)
        {
            prevScreenWidth = Screen.width;
            prevScreenHeight = Screen.height;
            prevScreenOrientation = Screen.orientation;

            int w = Screen.width, h = Screen.height;


            style = new GUIStyle();




            rect = new Rect(0, 0, w, h);
            style.alignment = TextAnchor.LowerCenter;
            // Integer font size of one thirtieth of the screen height. For example, a height of
            // 1080 gives 36.
            style.fontSize = h * 2 / 60;
            style.normal.textColor = new Color (0.0f, 0.0f, 0.0f, 1.0f);
        }
    }
}
