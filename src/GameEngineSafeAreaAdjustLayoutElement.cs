/*
 * Widens a LayoutElement's minimum width by how far the safe area reaches into the element on the
 * left or right, starting from the minimum width captured in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEngineSafeAreaAdjustLayoutElement : GameEngineSafeAreaBase
{
    public InsetMode insetLeft;
    public InsetMode insetRight;

    [HideInInspector]
    public float initialLayoutElementMinimumSize;
    private LayoutElement layoutElement;

    public enum InsetMode
    {
        None,
        Enlarge,
    }

    public override void Awake()
    {
        base.Awake();
        layoutElement = GetComponent<LayoutElement>();
        if (layoutElement != null)
        {
            // Baseline for ApplySafeArea, which always adds to this value rather than the current
            // one, so repeated calls don't keep growing the width.
            initialLayoutElementMinimumSize = layoutElement.minWidth;
        }
    }

    public override void ApplySafeArea(Rect safeArea)
    {
        switch (insetLeft)
        {
            case InsetMode.Enlarge:
            {
                // Safe left edge minus element left edge, both in reference units: safe left 44
                // with the element at 0 adds 44 to minWidth. layoutElement must exist whenever a
                // mode is Enlarge.
                float diff = safeArea.left - GetScreenRectPosition(rectTransform).left;
                layoutElement.minWidth = initialLayoutElementMinimumSize + diff;
                break;
            }
        }

        // Runs after the left case and overwrites its result, so with both sides set only the
        // right difference counts.
        switch (insetRight)
        {
            case InsetMode.Enlarge:
            {
                float diff = GetScreenRectPosition(rectTransform).right - safeArea.right;
                layoutElement.minWidth = initialLayoutElementMinimumSize + diff;
                break;
            }
        }
    }
}
