/*
 * Converts Screen.safeArea from pixels into the 1136×640 reference space used by the safe-area
 * components, scaling x and width against Screen.width and y and height against Screen.height.
 */
using UnityEngine;

/// <summary>
/// Gives the screen safe-area rectangle in a 1136×640 reference space.
/// </summary>
public class GameEngineSafeArea
{
    public static Rect GetSafeArea()
    {
        float x = Screen.safeArea.x;
        float y = Screen.safeArea.y;
        float w = Screen.safeArea.width;
        float h = Screen.safeArea.height;

        x = GameEngineMath.ScaleValueWithSource(x, 0, Screen.width, 0f, 1136f);
        w = GameEngineMath.ScaleValueWithSource(w, 0, Screen.width, 0f, 1136f);

        y = GameEngineMath.ScaleValueWithSource(y, 0, Screen.height, 0f, 640f);
        h = GameEngineMath.ScaleValueWithSource(h, 0, Screen.height, 0f, 640f);

        return new Rect(x, y, w, h);
    }
}
