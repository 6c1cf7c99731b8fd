/*
 * Draws a row of page-indicator dots under this object. SetPage clones the first child until there
 * are as many children as pages, shows one dot per page and colors the current page's dot as
 * selected. Nothing is shown for a single page.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEngineScrollIndicators : MonoBehaviour
{
    int maxSize;
    public Color colorSelected;
    public Color colorNotSelected;

    public void Awake()
    {
        maxSize = transform.childCount;
    }

    public void SetPage(int page,int count)
    {
        int counter = 0;
        // This is how many dots are missing. With 3 children and count 5, extra is 2, so the first
        // child is cloned twice. If at least one dot is missing, at least one child must already
        // exist to act as the template.
        int extra = count-transform.childCount;
        if (extra > 0)
        {
            Transform original = transform.GetChild(0);
            for (;extra>0;extra--)
            {
                Transform instance = (Transform)GameObject.Instantiate(original);
                // Passing false keeps the clone's local values under the new parent instead of
                // preserving its world position. The scale is then copied from the template so
                // every dot matches.
                instance.SetParent(transform,false);
                instance.localScale = original.localScale;
            }
        }

        foreach (Transform child in transform)
        {
            // Only the first count children are shown, and only when there are at least two pages.
            // With count 1 or 0, every dot is hidden. Surplus children left over from an earlier,
            // larger count are hidden rather than destroyed.
            if (count > counter && count>1)
            {
                child.gameObject.SetActive(true);
                Image image = child.GetComponent<Image>();
                // The dot whose index equals page gets colorSelected. If page is out of range, no
                // dot is highlighted.
                image.color = page != counter ? colorNotSelected : colorSelected;
            }
            else
            {
                child.gameObject.SetActive(false);
            }
            counter++;    
        }
    }
}
