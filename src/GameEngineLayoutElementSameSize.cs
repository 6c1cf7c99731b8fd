/*
 * Keeps a LayoutElement's minimum and preferred width equal to this RectTransform's current width.
 * It does so on enable and on each dimension change, in edit mode as well, while fitHorizontal is
 * set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
public class GameEngineLayoutElementSameSize : UIBehaviour {
	public LayoutElement layoutElement;
	
	public bool fitHorizontal = false;
	public bool fitVertical = false;
	
	[System.NonSerialized] private RectTransform m_Rect;
	private RectTransform rectTransform
	{
		get
		{
			if (m_Rect == null)
				m_Rect = GetComponent<RectTransform>();
			return m_Rect;
		}
	}
	
	
	/// <summary>
	/// When fitHorizontal is true, layoutElement must be assigned before this runs.
	/// </summary>
	public virtual void RebuildLayout()
	{
		if(fitHorizontal == true)
		{
			layoutElement.minWidth = rectTransform.rect.width;
			layoutElement.preferredWidth = rectTransform.rect.width;
		}
	}
	
	
	public virtual void SetLayoutVertical()
	{
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		RebuildLayout();
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
	}
	
	protected override void OnRectTransformDimensionsChange()
	{
		RebuildLayout();
	}
}
