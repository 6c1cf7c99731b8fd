/*
 * A layout controller that sizes its RectTransform for monospaced text. Width is the Text
 * component's character count times characterWidth, and height becomes fixedHeight when that is
 * nonzero. The layout system calls SetLayoutHorizontal before SetLayoutVertical, so clearing the
 * tracker in the horizontal pass lets both passes register their driven properties afresh.
 * Enabling marks the layout for rebuild, and disabling releases the driven properties.
 */
using System;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.Internal;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
public class GameEngineTextWidthByMonosize : UIBehaviour, ILayoutSelfController
{
   protected GameEngineTextWidthByMonosize()
    {}
    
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
    
    public int characterWidth;
    public int fixedHeight;
    private DrivenRectTransformTracker m_Tracker;
    
        void HandleSelfFittingAlongAxis(int axis)
        {
            // Registers this axis's anchor max and size delta as driven by this component, so the
            // Inspector shows them as controlled.
            m_Tracker.Add(this, rectTransform, (axis == 0 ? DrivenTransformProperties.AnchorMaxX : DrivenTransformProperties.AnchorMaxY) | (axis == 0 ? DrivenTransformProperties.SizeDeltaX : DrivenTransformProperties.SizeDeltaY));

            Vector2 sizeDelta = rectTransform.sizeDelta;
            if (axis == 0)
                {
                // For example, 12 characters with characterWidth 8 give a width of 96.
                int text =  GetComponent<Text>().text.Length * characterWidth;
                sizeDelta.x = text;
                }
            // A fixedHeight of 0 leaves the current height unchanged.
            if (axis == 1 && fixedHeight != 0)
                {
                sizeDelta.y = fixedHeight;
                }
            rectTransform.sizeDelta = sizeDelta;
        }

        public void SetLayoutHorizontal()
        {

        m_Tracker.Clear();
        HandleSelfFittingAlongAxis(0);
        }
        
        public void SetLayoutVertical()
        {
        HandleSelfFittingAlongAxis(1);
        }
        
        protected void SetDirty()
        {
            if (!IsActive())
                return;

            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }
    
    protected override void OnEnable()
        {
            SetDirty();
        }


    protected override void OnDisable()
        {
            m_Tracker.Clear();
        }
}
}
