/*
 * Base for components that fit a RectTransform to the screen safe area. Each LateUpdate compares
 * screen size, the reference-space safe area and the transform's change flag with the last seen
 * values, and on any difference records them and calls the virtual ApplySafeArea that subclasses
 * override. GetScreenRectPosition gives the element's horizontal extent in 1136-wide reference
 * units for those subclasses.
 */
using UnityEngine;

public class GameEngineSafeAreaBase : MonoBehaviour
{
    protected RectTransform rectTransform;
    protected Rect initialRectTransform;

    /// <summary>
    /// Zero start values make the first LateUpdate apply the safe area.
    /// </summary>
    private Rect lastSafeArea = new Rect(0, 0, 0, 0);
    private Vector2 lastScreenSize = Vector2.zero;

    public bool debug = false;

    public virtual void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        initialRectTransform = rectTransform.rect;
    }

    public Rect GetScreenRectPosition(RectTransform rectTransform)
    {
        // Only x is converted into the reference width: on a 2272-pixel screen the scale is 0.5,
        // so x 1000 becomes 500, and a 200-wide rect with pivot 0.5 gets left 400. Width is the
        // rect size unscaled; y and height stay 0.
        float scaleFactor = 1136 / (float)Screen.width;

        Vector2 rectPosition = rectTransform.position *scaleFactor;

        Vector2 rectSize = rectTransform.rect.size;
        Vector2 rectPivot = rectTransform.pivot;

        rectPosition.x -= rectSize.x * rectPivot.x;

        return new Rect(rectPosition.x, 0, rectSize.x, 0);
    }

    public virtual void ApplySafeArea(Rect safeArea) { }

    public virtual void LateUpdate()
    {
        bool applySafeArea = false;

        if (lastScreenSize.x != Screen.width)
        {
            applySafeArea = true;
        }
        else if (lastScreenSize.y != Screen.height)
        {
            applySafeArea = true;
        }

        Rect safeArea = GameEngineSafeArea.GetSafeArea();
        if (lastSafeArea != safeArea)
        {
            applySafeArea = true;
        }

        // hasChanged is not cleared here, so while it stays set the safe area is reapplied every
        // frame.
        if (rectTransform.hasChanged)
        {
            applySafeArea = true;
        }

        if (applySafeArea)
        {
            lastScreenSize.x = Screen.width;
            lastScreenSize.y = Screen.height;
            lastSafeArea = safeArea;
            ApplySafeArea(safeArea);
        }
    }
}
