using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

/// <summary>
/// Paginated ScrollRect with static size pages. Usage for the ScrollRect object:
/// 
///   1. Create a new Mask UI object and make the existing object a child of it
///   2. Add a Mask component to the new parent object
///   3. Add a ScrollRect and this script to the existing object
///   4. If you want page indicators, add them as a child of the new parent object
///      and create a new object for them to be the children of
///   5. Set 'Horizontal' and/or 'Vertical' properties on the ScrollRect component.
///   
/// </summary>
[ExecuteInEditMode]
public class GameEngineSnapScrollView : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler {

	public delegate void PageSnapChange(int page, Transform transform);
	public event PageSnapChange onPageChange;

	public bool autoLayoutChildren = false;
	private bool cachedAutoLayoutChildren;
	public int selectedPage = 0;

	/// <summary>
	/// Page indicator controller.
	/// Assign this object to enable page indicator support.
	/// </summary>
	public GameEngineScrollIndicators scrollIndicators;

	protected int countItems = 0;
	protected int pages = 0;

	protected ScrollRect scrollRect;
	protected RectTransform scrollRectTransform;
	protected RectTransform contentRectTransform;

	protected bool lerp;
	protected Vector3 lerpTarget;

	protected Vector2 cachedScrollRectSize = new Vector2(0,0);

	// drag detection
	protected bool startDrag = true;
	protected Vector3 positionOnDragStart = new Vector3();
	protected int pageOnDragStart;
	
	// fast swipes
	protected bool fastSwipeTimer = false;
	protected int fastSwipeCounter = 0;
	protected int fastSwipeTarget = 10;
	public int itemsVisibleAtOnce = 1;
	public int itemsPerPage = 1;
	public bool useFastSwipe = true;
	public int fastSwipeThreshold = 10;
	protected bool fastSwipe = false;
	
	// pagination anchors
	protected Vector3[] pagesAnchorPosition;
	
	// the center and min/max position of the peek scroll view
	protected float contentMinPosition;
	protected float contentMaxPosition;
	protected float contentSize;
	protected float itemSize;

	public Transform content { get { return scrollRect.content; } }

	protected bool horizontal;

	public string buttonAxisScrollLeft;
	public string buttonAxisScrollRight;
	
	private bool buttonAxisScrollLeftEnabled;
	private bool buttonAxisScrollRightEnabled;
	
	public string buttonAxisSelectLeft;
	public string buttonAxisSelectRight;
	
	private bool buttonAxisSelectLeftEnabled;
	private bool buttonAxisSelectRightEnabled;
	
	public bool autoscrollToFocusNode;
	
	public Transform selectedTransform;
	
	// setup references and initial values
	public void  Awake() {
		
		scrollRect = GetComponent<ScrollRect>();
		scrollRectTransform = scrollRect.GetComponent<RectTransform>();
		// Content size and layout are rebuilt later from the active children, so this only caches
		// references; ScrollRect and its content must exist before Awake runs.
		contentRectTransform = scrollRect.content.GetComponent<RectTransform>();
		
		// An empty axis name disables that button binding, so Update never queries the input
		// system with a blank name.
		buttonAxisScrollLeftEnabled = !string.IsNullOrEmpty(buttonAxisScrollLeft);
		buttonAxisScrollRightEnabled = !string.IsNullOrEmpty(buttonAxisScrollRight);
		
		buttonAxisSelectLeftEnabled = !string.IsNullOrEmpty(buttonAxisSelectLeft);
		buttonAxisSelectRightEnabled = !string.IsNullOrEmpty(buttonAxisSelectRight);
	}
	
	/// <summary>
	/// Inactive children are skipped everywhere; page indices count only active children, not
	/// sibling order.
	/// </summary>
	public int GetActiveChildren() {
		int result = 0;
		foreach (Transform child in contentRectTransform) {
			if (child.gameObject.activeSelf) 
				result++;
		}
		return result;
	}

	// handle resizing
	public void RebuildContent() {

		if (scrollRect.horizontal) {
			horizontal = true; 
		} else {
			horizontal = false;
		}
		
		// Cached so LateUpdate can detect a resize and rebuild; the check compares the exact size,
		// not a resolution.
		cachedScrollRectSize = scrollRectTransform.rect.size;
		countItems = GetActiveChildren();
		cachedAutoLayoutChildren = autoLayoutChildren;

		// calculate new size
		if (horizontal) {
			// Example: a 900 wide view with itemsVisibleAtOnce 3 gives itemSize 300.
			// itemsVisibleAtOnce of zero gives an infinite size.
			itemSize = scrollRectTransform.rect.size.x/itemsVisibleAtOnce;
		} else {
			itemSize = scrollRectTransform.rect.size.y/itemsVisibleAtOnce;  
		}
		
		if (autoLayoutChildren && countItems > 0) {
		
			foreach (Transform child in contentRectTransform) {
				if (child.gameObject.activeSelf) {

					LayoutElement layout = child.GetComponent<LayoutElement>();
					if (layout == null)
						layout = child.gameObject.AddComponent<LayoutElement>();

					if (horizontal) {
						layout.minWidth = itemSize;
						layout.minHeight = 0;
					} else {
						layout.minHeight = itemSize;
						layout.minWidth = 0;
					}
				}

				
			}
		}
		
		// Example: itemSize 300, 10 items, itemsPerPage 2 gives content 1500 long. Integer
		// itemsPerPage of zero divides to infinity.
		var newSize = itemSize * countItems / itemsPerPage;        
		if (horizontal) {
			contentRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newSize);
		} else {
			contentRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newSize);
		}
		
		// set page count
		Array.Resize(ref pagesAnchorPosition, countItems );
		pages = 0;
		if (countItems <= 0) {
			return;
		}
		
		// get current position and save it
		float currentNormalizedPositionH = scrollRect.horizontalNormalizedPosition;
		float currentNormalizedPositionV = scrollRect.verticalNormalizedPosition;

		// calculate how many possible stop positions should exist
		if (itemsVisibleAtOnce == 1) {
			// Example: 5 items with one visible gives 5 stop positions; never fewer than 1 while
			// items exist.
			pages = Mathf.Max(countItems/itemsPerPage - itemsVisibleAtOnce + 1, 1);
		} else {
			// Example: 12 items, itemsPerPage 2, 3 visible gives 12/2-3+1 = 4 pages; the division
			// truncates.
			pages = Mathf.Max(countItems/itemsPerPage - itemsVisibleAtOnce + 1, 1);
		}

		// Positions are probed by setting the normalized position to 0 and then 1 and reading
		// localPosition, so the ScrollRect must already have laid out its content here.
		if (horizontal) {
			scrollRect.verticalNormalizedPosition = 0;
			scrollRect.horizontalNormalizedPosition = 0;
			contentMaxPosition = contentRectTransform.localPosition.x/itemsPerPage;
			scrollRect.horizontalNormalizedPosition = 1;
			contentMinPosition = contentRectTransform.localPosition.x;
		} else {
			scrollRect.verticalNormalizedPosition = 0;
			scrollRect.horizontalNormalizedPosition = 0;
			contentMaxPosition = contentRectTransform.localPosition.y/itemsPerPage;
			scrollRect.verticalNormalizedPosition = 1;
			contentMinPosition = contentRectTransform.localPosition.y;		
		}
		
		// reset normalized position; because of delta size calculation
		// the position is off after the initial 0 normalized position calc
		scrollRect.horizontalNormalizedPosition = currentNormalizedPositionH;
		scrollRect.verticalNormalizedPosition = currentNormalizedPositionV;
							
		// Usually negative for a horizontal list, since max is read at normalized 0 and min at 1.
		contentSize = contentMaxPosition - contentMinPosition;
		
		// calculate distance between pages		
		for (int i = 0; i < pages; i++) {
            if (horizontal) {
				// Anchors step back one itemSize per page from the normalized 0 position; the
				// cross axis keeps the current offset.
				pagesAnchorPosition[i] = new Vector3(contentMaxPosition-itemSize*i, contentRectTransform.localPosition.y, contentRectTransform.localPosition.z);
			} else {
				pagesAnchorPosition[i] = new Vector3(contentRectTransform.localPosition.x, contentMaxPosition-itemSize*i, contentRectTransform.localPosition.z);
			}
		}
		
		// jump to the selected page
		ScrollToIntern( selectedPage, true );

		if (scrollIndicators != null)
			scrollIndicators.SetPage( selectedPage, pages );
	}
	
	public void EnsureVisible( Transform node, bool immediately=false, bool scrollEntirePage=false)  {
		
		RectTransform transform = node.GetComponent<RectTransform>();
		
		int minVisible = 0;
		int maxVisible = 0;
		
		// Uses the position along the scroll axis; integer division floors, and an itemSize
		// below 1 truncates to zero and throws.
		int targetIndex = (int)Mathf.Abs(horizontal ? transform.anchoredPosition.x : transform.anchoredPosition.y) / (int)itemSize;
		minVisible = targetIndex - (itemsVisibleAtOnce - 1);
		if (minVisible < 0)
			minVisible = 0;
		maxVisible = targetIndex;

		// Only scrolls when the selected page falls outside the visible window, so selecting an
		// already visible node does nothing.
		if (selectedPage < minVisible) {
			ScrollTo(scrollEntirePage?maxVisible:minVisible, immediately );
		} else if (selectedPage > maxVisible){ 
			ScrollTo(scrollEntirePage?minVisible:maxVisible, immediately);
		}
	}
	public void EnsureVisibleOnSelect(Transform node)  {
		EnsureVisible(node, false, false);
	}
	
	// internal page scroll method
	private void ScrollToIntern( int page, bool immediate=false ) {
		// With no pages nothing can be indexed, so this snaps to the start and stops any pending
		// lerp.
		if( pages == 0 ) {
			lerp = false;
			if (horizontal) {
				scrollRect.horizontalNormalizedPosition = 0;
			} else {
				scrollRect.verticalNormalizedPosition = 0;
			}
			return;
		}		

		page = Math.Min( page, pages-1 );
		page = Math.Max( page, 0 );
		if( immediate ) {
			lerp = false;
			if (horizontal) {
				// Example: page 2 of 5 maps to normalized 0.5; a single page always sits at 0.
				scrollRect.horizontalNormalizedPosition = pages <= 1 ? 0 : ((float)page/(float)(pages-1));
			} else {
				scrollRect.verticalNormalizedPosition = pages <= 1 ? 0 : ((float)page/(float)(pages-1));
			}
		} else {
			lerp = true;
			// Animated moves go through LateUpdate, which raises the page change only when the
			// lerp settles.
			lerpTarget = pagesAnchorPosition[page];
		}
	}
	
	// scroll content to position
	public void ScrollTo( int page, bool immediate=false ) {
		// Clamps before raising PageChanged, so listeners never see an index outside 0..pages-1.
		if (pages == 0)
			return;
		page = Math.Min( page, pages-1 );
		page = Math.Max( page, 0 );
		ScrollToIntern( page, immediate );
		PageChanged( page );
	}
	
	// scroll node into view on page level (so node must be a direct child of the content editor)
	public void ScrollToNode( Transform node, bool immediate=false ) {
		int i = 0;
		// Counts only active children, so the index matches the active-child page index.
		foreach (Transform child in contentRectTransform) {
			if (child == node) {
				ScrollTo(i, immediate);
				break;
			}
			if (child.gameObject.activeSelf)
				i++;
		}
	}
	
	// scroll to next page
	public void ScrollNext( bool immediate=false ) {
		int page = selectedPage + 1;
		ScrollTo(page, immediate);
	}
	
	// scroll to previous page
	public void ScrollPrev( bool immediate=false ) {
		int page = selectedPage - 1;
		ScrollTo(page, immediate);
	}
	
	// return the child object, as we might have empty/invisible items
	public Transform GetActiveChild(int index) {
		
		foreach (Transform child in contentRectTransform) {
			if (child.gameObject.activeSelf) {
				if (index == 0)
					return child;
				index--;
			}
		}
		return null;
	}
	
	// function to call to trigger page change
	private void PageChanged( int page ) {
		
		selectedPage = page;
		Transform selectedChild = null;
		// Guards the lookup; pages can exceed the active children only if counts change, and then
		// null is reported.
		if (selectedPage < countItems)
			selectedChild = GetActiveChild(selectedPage);
		else
			selectedChild = null;
		
		if (onPageChange != null) {
			onPageChange(selectedPage, selectedChild);
		}
		
		selectedTransform = selectedChild;
		
		if (scrollIndicators != null)  {
			if (horizontal) {
				scrollIndicators.SetPage( selectedPage, pages );
			} else {
				// Vertical indicators are reversed, since page 0 of a vertical list sits at the
				// opposite end.
				scrollIndicators.SetPage( pages - selectedPage - 1, pages );
			}
		}

	}

	public void LateUpdate() {
		
		// check to see if content has changed
		// do not use resolution = Screen.width - we want to respond to rect changes in editor
		if (GetActiveChildren() != countItems || !scrollRectTransform.rect.size.Equals(cachedScrollRectSize) || cachedAutoLayoutChildren != autoLayoutChildren) {
			RebuildContent();
		}
		
		// lerp controller to position
		if(lerp) {
			float before = Vector3.Distance(contentRectTransform.localPosition, lerpTarget);
			// Unscaled time keeps snapping working while the game is paused through timeScale 0.
			contentRectTransform.localPosition = Vector3.Lerp( contentRectTransform.localPosition, lerpTarget, 15*Time.unscaledDeltaTime );
			float delta = Vector3.Distance(contentRectTransform.localPosition, lerpTarget);
			
			// Stops within one unit, or if the distance grew, so a large frame time that
			// overshoots still settles on the target.
			if( delta < 1 || before < delta ) {
				contentRectTransform.localPosition = lerpTarget;
				lerp = false;
				PageChanged(CurrentPage());
			}
		}
		
		// fast swipes is when the user quickly swipes the control, it will automatically advance to the next or previous page
		// this timer tracks how long in frames since they first touched the control
		// we arbitrarily assume if it took less than 10 frames it's a fast swipe
		// swipe is detected in the calling function that initiates this timer
		if (fastSwipeTimer) {
			fastSwipeCounter++;
		}
		
		if (Application.isPlaying) {
			// Only reacts to a newly selected object inside this list's content.
			if (autoscrollToFocusNode && GameEngineInput.Instance.justSelectedGameObject != null && GameEngineInput.Instance.justSelectedGameObject.transform.IsChildOf(scrollRect.content)) {
				EnsureVisibleOnSelect(GameEngineInput.Instance.justSelectedGameObject.transform);				
			}
		}
	}
	
	public void Update() {
		
		// do axis input processing
		if (!Application.isPlaying)
			return;
		
		if (buttonAxisScrollLeftEnabled && GameEngineInput.Instance.GetButtonDown(buttonAxisScrollLeft) && GameEngineInput.Instance.IsObjectSelected(gameObject)) {
			ScrollPrev();
		}
		if (buttonAxisScrollRightEnabled && GameEngineInput.Instance.GetButtonDown(buttonAxisScrollRight) && GameEngineInput.Instance.IsObjectSelected(gameObject)) {
			ScrollNext();
		}
		if (buttonAxisSelectRightEnabled && GameEngineInput.Instance.GetButtonDown(buttonAxisSelectRight) && GameEngineInput.Instance.IsObjectSelected(gameObject)) { 
			int page = selectedPage+1;
			// GetActiveChild returns null when page is past the last active child, so the
			// null check covers the end of the list.
			Transform child = GetActiveChild(page);
			if (child != null) {
				Button buttonMenuItem = child.GetComponent<Button>();
				if (buttonMenuItem != null) {
					PointerEventData eventData = new PointerEventData( EventSystem.current );
					// Sends a submit event to the item's Button as if it had been confirmed.
					ExecuteEvents.Execute( buttonMenuItem.gameObject, eventData, ExecuteEvents.submitHandler );
				}
				ScrollToNode(child);
			}
		}
		
	}

	// scroll one page to the right (does not handle content wrap, stops on last page)
	private void  ScrollRight() {		
		if (pages == 0)
			return;
		int targetPage = pageOnDragStart;
		if (targetPage < pages-1) {
			// Advances by a whole visible window, clamped to the last page; already on the last
			// page, nothing moves.
			targetPage = Mathf.Min(pages-1, pageOnDragStart + itemsVisibleAtOnce);
			lerp = true;
			lerpTarget = pagesAnchorPosition[targetPage];
			PageChanged(targetPage);
		}
	}
	
	// scroll one page to the left (does not handle content wrap, stops on first page)
	private void  ScrollLeft() {
		if (pages == 0)
			return;
		int targetPage = 0;
		if (pageOnDragStart > 0) {
			targetPage = Mathf.Max(0, pageOnDragStart - itemsVisibleAtOnce);
			lerp = true;
			lerpTarget = pagesAnchorPosition[targetPage];
			PageChanged(targetPage);
		}
	}
	
	// touch start/mouse down handler
	public void OnBeginDrag( PointerEventData eventData ) {
		fastSwipeCounter = 0;
		fastSwipeTimer = true;
		positionOnDragStart = eventData.position;
		// The page is captured at drag start so the swipe moves relative to it, not to where the
		// drag ended.
		pageOnDragStart = CurrentPage();
	}
	
	// calculate closest page to anchor and schedule lerp
	public int CurrentPage() {
		
		float pos;
		
		if (horizontal)
			pos = contentMaxPosition - contentRectTransform.localPosition.x;
		else
			pos = contentMaxPosition - contentRectTransform.localPosition.y;
			
		// can drag too far left or right; don't count this
		// it causes errors in last page detection
		pos = Mathf.Clamp(pos, 0, contentSize);
		float _currentPage = pos / itemSize;
		
		return Mathf.Clamp(Mathf.RoundToInt(_currentPage), 0, pages-1);
	}
	
	// touch end/mouse up handler
	public void OnEndDrag( PointerEventData eventData ) {
		// Rearms OnDrag so the next drag records a fresh start point.
		startDrag = true;
		float swipeDelta = 0;
		
		if (horizontal) {
			swipeDelta =  positionOnDragStart.x - eventData.position.x;
		} else {
			swipeDelta = positionOnDragStart.y - eventData.position.y;
		}
		
		// if no fast swipe, scroll content back to current page
		if(useFastSwipe) {
			
			fastSwipe = false;
			fastSwipeTimer = false;
			
			// if the number of frames since they clicked is less than the target AND they've swiped some minimum amount then assume this is a fast swipe
			if (fastSwipeCounter <= fastSwipeTarget && Math.Abs(swipeDelta) > fastSwipeThreshold) {
				fastSwipe = true;
			}
			
			if (fastSwipe) {
				// go right or left by 1 page
				if (swipeDelta > 0) {
					ScrollRight();
				} else {
					ScrollLeft();
				}
			} else {
				if (pages != 0) {
					lerp = true;
					lerpTarget = pagesAnchorPosition[CurrentPage()];
				}
			}
		} else {
			if (pages != 0) {
				lerp = true;
				lerpTarget = pagesAnchorPosition[CurrentPage()];
			}
			
		}
	}

	// touch drag handler
	public void OnDrag( PointerEventData eventData ) {
		lerp = false;
		// OnBeginDrag is also called from here, so the start state is set even if the begin event
		// never arrives.
		if(startDrag) {
			OnBeginDrag(eventData);
			startDrag = false;
		}
	}

}
