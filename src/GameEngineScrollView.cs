/*
 * Keeps the selected control inside a ScrollRect's viewport by moving the content's
 * anchoredPosition toward lerpTarget a little each Update. Update looks up the selection held by
 * GameEngineInput and calls EnsureVisible when a different direct child of the content holds it.
 * After a drag ends and the ScrollRect's velocity drops below 20, SnapToCenterNode eases to the
 * child at the viewport center. Scroll jumps to the top or bottom. The content's travel is treated
 * as centered, from -(content-viewport)/2 to +(content-viewport)/2 along the scroll axis. Awake
 * must cache the references before Update or the position setter runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GameEngineScrollView : GameEngineNavigatableContent, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    public enum ScrollTo
    {
        Top,
        Bottom
    };

    private ScrollRect scrollRect;              // ScrollRect Reference.
    private RectTransform rectTransformViewport;// Viewport RectTransform Reference.
    private RectTransform rectTransformScrollRect;
    private RectTransform contentRectTransform;    // Content RectTransform Reference.
    private RectTransform selectedRectTransform;   // Currently Selected RectTransform Reference.

    // Stores the Local Coordinates of Content, Rect and Selected objects.
    private Vector3 selectedDifference;
    private float contentDifference;
    private float selectedPosition;
    private float currentScrollRectPosition;
    /// <summary>
    /// above and below bound the window, in scrolled distance along the axis, that the selected
    /// item must fall inside to count as visible.
    /// </summary>
    private float above, below;
    private Vector3 positionSelected;
    private Vector3 positionRect;

    // Flags to check if the focus to new object is changed.
    private bool scrollDone = false;

    // Flags to identify the type of manual scroll (Swipe/Drag).
    private bool drag = false;
    private bool dragEnd = false;

    // Flags to identify whether the Rect has Reached Limits.
    private bool lerp = false;
    /// <summary>
    /// The content position Update eases toward while lerp is set. Only the scroll-axis component
    /// is recomputed by most callers, so the other component keeps its earlier value.
    /// </summary>
    private Vector2 lerpTarget;
    /// <summary>
    /// Set once a finished drag leaves the content past either end of its travel. While set, they
    /// pin lerpTarget to that end.
    /// </summary>
    private bool reachedMin, reachedMax;
	/// <summary>
	/// The direct content child that was last scrolled into view. A different child gaining focus
	/// triggers EnsureVisible again.
	/// </summary>
	public GameObject lastFocusedGameObject;

    public bool useUnscaledDeltaTime = false;
    
    public bool snapToCenter = true;

    /// <summary>
    /// Update eases by scrollSpeed times the frame time as the fraction of the remaining distance.
    /// At 10 and 60 fps, about 17% of the gap closes each frame.
    /// </summary>
    public float scrollSpeedOnFocusSelect = 10f;
    public float scrollSpeedOnSnap = 2f;
    private float scrollSpeed;

    public GameEngineScrollView()
    {
        // Field initializers run before this body, so scrollSpeed starts from the declared
        // default. It then follows the fields again on the next focus change or drag end.
        scrollSpeed = scrollSpeedOnFocusSelect;
    }
    
    /// <summary>
    /// Drops any pending animation, drag or snap state. Clearing lastFocusedGameObject makes the
    /// next Update treat the selected child as newly focused.
    /// </summary>
    private void Reset()
    {
        lerp = false;
        reachedMin = false;
        reachedMax = false;
        scrollDone = false;
        drag = false;
        dragEnd = false;
        lastFocusedGameObject = null;
    }
	
	public void Scroll(ScrollTo scrollTo,bool animated=true)
	{
        Reset();
		if (scrollTo==ScrollTo.Top)
		{
			// The first set aims at the old layout. After the forced rebuild the content size may
			// differ, so the target is computed a second time with current sizes.
			verticalNormalizedPosition = 1;
		}
		else
		{
			verticalNormalizedPosition = 0;
		}
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransformScrollRect);
        if (scrollTo==ScrollTo.Top)
        {
            verticalNormalizedPosition = 1;
        }
        else
        {
            verticalNormalizedPosition = 0;
        }
        // Without animation, the content is placed on the target at once. lerp stays set, so
        // Update keeps holding it there.
        if (!animated && (contentRectTransform!=null))
            contentRectTransform.anchoredPosition = lerpTarget;
	}

    public float verticalNormalizedPosition {
		get {
			return 0;
		}
        set {
                Canvas.ForceUpdateCanvases();
                // Until Awake has cached the content, setting a position has no effect.
                if (contentRectTransform==null) return;
                scrollRect.verticalNormalizedPosition = value;

                lerp = true;
                // Start from the current position so the axis that is not scrolled stays where it
                // is.
                lerpTarget = contentRectTransform.anchoredPosition;
                if (scrollRect.vertical)
                {
                    if (contentRectTransform.rect.height<rectTransformViewport.rect.height)
                    {
                        // Content shorter than the viewport cannot scroll, so it rests centered at
                        // 0.
                        lerpTarget.y = 0;
                    }
                    else
                    {
                        var max = contentRectTransform.rect.height - rectTransformViewport.rect.height;
                        // This maps 0..1 onto the centered travel. With content 1000 and viewport
                        // 400, max is 600: a value of 1 gives -300 and a value of 0 gives +300.
                        lerpTarget.y = max/ 2 - max * value;
                    }
                }
                else
                {
                    if (contentRectTransform.rect.width<rectTransformViewport.rect.width)
                    {
                        lerpTarget.x = 0;
                    }
                    else
                    {
                        var max = contentRectTransform.rect.width - rectTransformViewport.rect.width;
                        lerpTarget.x = max/ 2 - max * value;
                    }
                }
                reachedMax = false;
                reachedMin = false;
                scrollDone = false;
                dragEnd = false;
                drag = false;
        }
    }

    public override void Awake()
	{
		scrollRect = GetComponent<ScrollRect>();
		rectTransformScrollRect = scrollRect.GetComponent<RectTransform>();
		rectTransformViewport = scrollRect.viewport.GetComponent<RectTransform>();
		contentRectTransform = scrollRect.content;
		scrollDone = false;
        // The content is handed to the base class before base.Awake runs, so the base already has
        // it.
        content = contentRectTransform;
		base.Awake();
	}
    
    void OnEnable()
    {
        // Re-enabling forces the next Update to check the selection again, even without a fresh
        // selection event.
        scrollDone = false;
    }
	
	/// <summary>
	/// Scrolls only as far as needed to bring the child fully into view, measuring along the scroll
	/// axis in scrolled distance. If the child already fits between below and above, nothing moves
	/// and scrollDone is set. Otherwise the overshoot is added to the current scroll, normalized,
	/// and turned into a lerpTarget with the same centered mapping the position setter uses.
	/// </summary>
	public void EnsureVisible(GameObject child)
	{
        selectedRectTransform = child.GetComponent<RectTransform>();
        positionSelected = selectedRectTransform.anchoredPosition;
        positionRect = rectTransformViewport.anchoredPosition;
        if (scrollRect.vertical)
        {
            selectedDifference = rectTransformViewport.anchoredPosition - selectedRectTransform.anchoredPosition;
            contentDifference = contentRectTransform.rect.height - rectTransformViewport.rect.height;
            selectedPosition = contentRectTransform.rect.height - selectedDifference.y;
            // The current scroll offset in content units. For example, a normalized y of 0.5 with
            // content 1000 and viewport 400 gives 300.
            currentScrollRectPosition = scrollRect.normalizedPosition.y * contentDifference;
            // Continuing that example with a 100-high item: above is 300 - 50 + 400 = 650 and
            // below is 300 + 50 = 350.
            above = currentScrollRectPosition - selectedRectTransform.rect.height / 2 + rectTransformViewport.rect.height;
            below = currentScrollRectPosition + selectedRectTransform.rect.height / 2;
        }
        else
        {
            selectedDifference = rectTransformViewport.anchoredPosition - selectedRectTransform.anchoredPosition;
            contentDifference = contentRectTransform.rect.width - rectTransformViewport.rect.width;
            selectedPosition = -selectedDifference.x;
            currentScrollRectPosition = scrollRect.normalizedPosition.x * contentDifference;
            above = currentScrollRectPosition - selectedRectTransform.rect.width / 2 + rectTransformViewport.rect.width;
            below = currentScrollRectPosition + selectedRectTransform.rect.width / 2;
        }

		if (selectedPosition > above)
		{
			// Continuing the example, a selectedPosition of 800 gives 150 past above. requiredY is
			// then 450 and normalizedValue 0.75, so lerpTarget.y becomes 300 - 450 = -150.
			float newY = (selectedPosition) - above;
			float requiredY = currentScrollRectPosition + (newY);
			// When the content exactly fits the viewport, the division is skipped and 1 is used.
			// Each difference term below is then 0, so the target is 0.
			float normalizedValue = contentDifference != 0 ? requiredY/ contentDifference : 1;

            if (scrollRect.vertical)
            {
                lerpTarget.y = (contentRectTransform.rect.height - rectTransformViewport.rect.height)/ 2 - normalizedValue * 2 * ((contentRectTransform.rect.height - rectTransformViewport.rect.height) / 2);
            }
            else {
                lerpTarget.x = (contentRectTransform.rect.width - rectTransformViewport.rect.width)/ 2 - normalizedValue * 2 * ((contentRectTransform.rect.width - rectTransformViewport.rect.width) / 2);
            }

			lerp = true;
		}
		else if (selectedPosition < below)
		{
			float newY = (selectedPosition) - below;
			float requiredY = currentScrollRectPosition + (newY);
			float normalizedValue = contentDifference != 0 ? requiredY/ contentDifference : 1;

            if (scrollRect.vertical)
            {
                lerpTarget.y = (contentRectTransform.rect.height - rectTransformViewport.rect.height) / 2 - normalizedValue * 2 * ((contentRectTransform.rect.height - rectTransformViewport.rect.height) / 2);
            }
            else
            {
                lerpTarget.x = (contentRectTransform.rect.width - rectTransformViewport.rect.width) / 2 - normalizedValue * 2 * ((contentRectTransform.rect.width - rectTransformViewport.rect.width) / 2);
            }

            lerp = true;
        }
        else
        {
            scrollDone = true;
        }

    }

    void Update ()
    {
        // Content with no children has nothing to show or snap to, so all scrolling logic is
        // skipped.
        if (contentRectTransform.transform.childCount == 0) return;
		if (dragEnd)
		{
            if (scrollRect.vertical)
            {
                // After a released drag, being past either end of the centered travel marks that
                // end. The lerp block then pulls the target back to it.
                if (contentRectTransform.anchoredPosition.y < 0 - (contentRectTransform.rect.height - rectTransformViewport.rect.height) / 2)
                {
                    reachedMin = true;
                    reachedMax = false;
                }
                if (contentRectTransform.anchoredPosition.y > (contentRectTransform.rect.height - rectTransformViewport.rect.height) / 2)
                {
                    reachedMax = true;
                    reachedMin = false;
                }
            }
            else
            {
                if (contentRectTransform.anchoredPosition.x < 0 - (contentRectTransform.rect.width - rectTransformViewport.rect.width) / 2)
                {
                    reachedMin = true;
                    reachedMax = false;
                }
                if (contentRectTransform.anchoredPosition.x > (contentRectTransform.rect.width - rectTransformViewport.rect.width) / 2)
                {
                    reachedMax = true;
                    reachedMin = false;
                }
            }
        }

		if (lerp)
		{
            if (scrollRect.vertical)
            {
                if (reachedMin)
                {
                    lerpTarget.y = 0 - (contentRectTransform.rect.height - rectTransformViewport.rect.height) / 2;
                }
                else if (reachedMax)
                {
                    lerpTarget.y = (contentRectTransform.rect.height - rectTransformViewport.rect.height) / 2;
                }
            }
            else
            {
                if (reachedMin)
                {
                    lerpTarget.x = 0 - (contentRectTransform.rect.width - rectTransformViewport.rect.width) / 2;
                }
                else if (reachedMax)
                {
                    lerpTarget.x = (contentRectTransform.rect.width - rectTransformViewport.rect.width) / 2;
                }
            }
            // Vector2.Lerp clamps its factor to 1, so a long frame lands on the target instead of
            // overshooting. The unscaled clock keeps the animation running while Time.timeScale is
            // 0.
            if (useUnscaledDeltaTime)
            {
                contentRectTransform.anchoredPosition = Vector2.Lerp(contentRectTransform.anchoredPosition, lerpTarget, scrollSpeed * Time.unscaledDeltaTime);
            }
            else
            {
                contentRectTransform.anchoredPosition = Vector2.Lerp(contentRectTransform.anchoredPosition, lerpTarget, scrollSpeed * Time.deltaTime);
            }
        }

		// Enables/Disables lerp.
		if (dragEnd)
		{
            if (scrollRect.vertical)
            {
                // The snap waits until the ScrollRect's inertia has slowed below 20 units per
                // second. It fires once, because dragEnd is cleared here.
                if (Mathf.Abs(scrollRect.velocity.y) < 20)
                {
                    dragEnd = false;
                    SnapToCenterNode();
                }
            }
            else
            {
                if (Mathf.Abs(scrollRect.velocity.x) < 20)
                {
                    dragEnd = false;
                    SnapToCenterNode();
                }
            }
		}
        if (scrollDone)
        {
            // Once the focused item is in view, the selection scan is skipped until
            // GameEngineInput reports a new selection.
            if (GameEngineSingleton<GameEngineInput>.Instance.justSelectedGameObject == null)
            {
                return;
            }
            scrollDone = false;
        }


        var selected = GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject;
        if (selected == null) return;
        
        // The selection counts for the direct content child that is, or contains, the selected
        // object. Every child must be a RectTransform for this cast to succeed.
        foreach (RectTransform child in (Transform)scrollRect.content)
        {
            if ((selected.transform.IsChildOf(child)) || selected.gameObject == child.gameObject)
            {
                if (lastFocusedGameObject != child.gameObject)
                {
                    
                    // Pending snap and clamp state is dropped first. EnsureVisible then sets lerp
                    // itself only if the child needs scrolling.
                    lerp = false;
                    dragEnd = false;
                    reachedMax = false;
                    reachedMin = false;
                    EnsureVisible(child.gameObject);
                    scrollSpeed = scrollSpeedOnFocusSelect;
                    lastFocusedGameObject = child.gameObject;
                }
                break;
            }
        }
    }

    // Get the BeginDrag Event.
    public void OnBeginDrag(PointerEventData eventData)
    {
        drag = true;
        // Easing stops while the finger moves, so the ScrollRect's own drag is not fought every
        // frame.
        lerp = false;
        dragEnd = false;
    }

    // Get the EndDrag Event.
    public void OnEndDrag(PointerEventData eventData)
    {
        drag = false;
        reachedMin = false;
        reachedMax = false;
        dragEnd = true;
        // Snaps after a drag use the slower speed, while focus changes use the faster one.
        scrollSpeed = scrollSpeedOnSnap;
    }
    
    /// <summary>
    /// Builds the child's rect around its anchoredPosition as the center. y is negated so positions
    /// grow downward, matching the centers computed in SnapToCenterNode.
    /// </summary>
    Rect GetNodeRect(RectTransform child)
    {
        Rect rect = child.rect;
        rect.x = child.anchoredPosition.x - (rect.width / 2);
        rect.y = -child.anchoredPosition.y - (rect.height / 2);
        return rect;
    }

    public void SnapToNode(RectTransform child)
    {
        Rect rect = GetNodeRect(child);
        lerp = true;
        lerpTarget = contentRectTransform.anchoredPosition;
        if (scrollRect.vertical)
        {
            // This puts the node's center at the viewport's center in the centered coordinates.
            // Only the lower end of the travel is enforced here; the upper end is pinned by Update
            // if reachedMax is set.
            lerpTarget.y = rect.center.y - contentRectTransform.rect.height / 2;
            if (contentRectTransform.rect.height >= rectTransformViewport.rect.height)
            {
                if (lerpTarget.y < 0 - (contentRectTransform.rect.height - rectTransformViewport.rect.height) / 2)
                {
                    lerpTarget.y = 0 - (contentRectTransform.rect.height - rectTransformViewport.rect.height) / 2;
                }
            }
        }
        else
        {
            lerpTarget.x = contentRectTransform.rect.width / 2 - rect.center.x;
            if (lerpTarget.x < 0 - (contentRectTransform.rect.width - rectTransformViewport.rect.width) / 2)
            {
                lerpTarget.x = 0 - (contentRectTransform.rect.width - rectTransformViewport.rect.width) / 2;
            }
        }
    }

    public void SnapToCenterNode()
    {
        RectTransform foundChild = null;
        float foundChildCenterOffset = float.MaxValue;
        float center;
        if (scrollRect.vertical)
        {
            // This is the content point under the viewport's center, in the same downward
            // coordinates GetNodeRect produces.
            center = contentRectTransform.anchoredPosition.y+contentRectTransform.rect.height/2;
        }
        else
        {
            center = contentRectTransform.rect.width / 2 - contentRectTransform.anchoredPosition.x;
        }

        foreach (RectTransform child in (Transform)scrollRect.content)
        {
            Rect rect = GetNodeRect(child);
            if (scrollRect.vertical)
            {
                // A child straddling the center wins at once. Otherwise the child with an edge
                // nearest the center is kept. With no children, foundChild stays null and nothing
                // snaps.
                if ((rect.yMin < center) && (rect.yMax > center))
                {
                    SnapToNode(child);
                    return;
                }

                float absMinDistanceFromCenter = Mathf.Abs(center - rect.yMin);
                if (absMinDistanceFromCenter < foundChildCenterOffset)
                {
                    foundChild = child;
                    foundChildCenterOffset = absMinDistanceFromCenter;
                }

                float absMaxDistanceFromCenter = Mathf.Abs(center - rect.yMax);
                if (absMaxDistanceFromCenter < foundChildCenterOffset)
                {
                    foundChild = child;
                    foundChildCenterOffset = absMaxDistanceFromCenter;
                }
            }
            else
            {
                if ((rect.xMin < center) && (rect.xMax > center))
                {
                    SnapToNode(child);
                    return;
                }

                float absMinDistanceFromCenter = Mathf.Abs(center - rect.xMin);
                if (absMinDistanceFromCenter < foundChildCenterOffset)
                {
                    foundChild = child;
                    foundChildCenterOffset = absMinDistanceFromCenter;
                }

                float absMaxDistanceFromCenter = Mathf.Abs(center - rect.xMax);
                if (absMaxDistanceFromCenter < foundChildCenterOffset)
                {
                    foundChild = child;
                    foundChildCenterOffset = absMaxDistanceFromCenter;
                }
            }
        }
        if (foundChild != null)
        {
            SnapToNode(foundChild);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        drag = true;
        lerp = false;
        dragEnd = false;
    }
}
