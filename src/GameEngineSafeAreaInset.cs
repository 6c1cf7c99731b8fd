/*
 * Pushes a RectTransform's left and right edges inside the safe area by changing offsetMin and
 * offsetMax, and pulls them back toward the offsets captured in Awake when the safe area no longer
 * reaches them. Each side either insets that edge or moves the whole rect.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEngineSafeAreaInset : GameEngineSafeAreaBase
{
    public InsetMode insetLeft;
    public InsetMode insetRight;

    [HideInInspector]
    public Vector2 initialSize;
    [HideInInspector]
    public Vector2 initialOffsetMin;
    [HideInInspector]
    public Vector2 initialOffsetMax;

    public enum InsetMode
    {
        Inset,
        Move,
    }

    public override void Awake()
    {
        base.Awake();
        initialSize = rectTransform.rect.size;
        initialOffsetMin = rectTransform.offsetMin;
        initialOffsetMax = rectTransform.offsetMax;
    }

    public override void ApplySafeArea(Rect safeArea)
    {
        // -Vector2.one marks an offset as unchanged; only offsets given a new value are written at
        // the end.
        Vector2 offsetMin = -Vector2.one;
        Vector2 offsetMax = -Vector2.one;

        if (debug)
        {
            Debug.Log("SafeArea  : " + safeArea);
            Debug.Log("ScreenRect: " + GetScreenRectPosition(rectTransform) + ", left: " + GetScreenRectPosition(rectTransform).left + ", right: " + GetScreenRectPosition(rectTransform).right);
            Debug.Log("initialOffsetMin: " + initialOffsetMin + ", max: " + initialOffsetMax);
            Debug.Log("currentOffsetMin: " + rectTransform.offsetMin + ", max: " + rectTransform.offsetMax);
        }
        // Positive means the left edge lies outside the safe area and is pushed in. Negative only
        // undoes an earlier inset: offsetMin.x moved from 0 to 44 with the safe edge now at 0
        // gives -44, restoring 0; otherwise nothing changes.
        float diffLeft = safeArea.left - GetScreenRectPosition(rectTransform).left;
        if (diffLeft < -0.5f)
        {
            if (rectTransform.offsetMin.x > initialOffsetMin.x)
            {
                diffLeft = initialOffsetMin.x - rectTransform.offsetMin.x;
            }
            else
            {
                diffLeft = 0;
            }
        }

        // Differences within 0.5 units either way are ignored so rounding doesn't cause constant
        // tiny adjustments.
        if (diffLeft > 0.5f || diffLeft < -0.5f)
        {
            if (debug) Debug.Log("inset left by " + diffLeft);
            offsetMin = rectTransform.offsetMin + new Vector2(diffLeft, 0);
            // Move shifts both edges and keeps the width; Inset moves only the left edge and
            // narrows the rect.
            if (insetLeft == InsetMode.Move)
            {
                offsetMax = rectTransform.offsetMax + new Vector2(diffLeft, 0);
            }
        }

        // Mirror of the left case: negative means the right edge is past the safe area and is
        // pulled in; positive only undoes an earlier inset toward initialOffsetMax.
        float diffRight = safeArea.right - GetScreenRectPosition(rectTransform).right;
        if (diffRight > 0.5f)
        {
            if (rectTransform.offsetMax.x < initialOffsetMax.x)
            {
                diffRight = initialOffsetMax.x - rectTransform.offsetMax.x;
            }
            else
            {
                diffRight = 0;
            }
        }

        if (diffRight < -0.5f || diffRight > 0.5f)
        {
            if (debug) Debug.Log("inset right by " + diffRight);
            if (insetRight == InsetMode.Move)
            {
                // With both sides in Move mode, this offsetMin replaces the one computed for the
                // left side.
                offsetMin = rectTransform.offsetMin + new Vector2(diffRight, 0);
            }
            offsetMax = rectTransform.offsetMax + new Vector2(diffRight, 0);
        }

        if (offsetMin != -Vector2.one)
        {
            if (offsetMin != rectTransform.offsetMin)
            {
               rectTransform.offsetMin = offsetMin;
            }
        }

        if (offsetMax != -Vector2.one)
        {
            if (offsetMax != rectTransform.offsetMax)
            {
                rectTransform.offsetMax = offsetMax;
            }
        }
    }
}
