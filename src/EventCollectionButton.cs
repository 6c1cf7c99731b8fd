/*
 * Drives one button in the event-collection list. SetEventCollection binds the collection and must
 * run before UpdateEventCollection, which turns expiry, lock and new or updated state into panel
 * visibility. Later checks read that state back from the panels: IsLocked means panelLocked is
 * active, and HasExpired means panelUpdating is active. Clicks and selection are passed on to
 * PanelEventCollections.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class EventCollectionButton : MonoBehaviour
{
    public Text labelEventName;
    public Text labelEventTime;
    public Image imageSelected;
    public EventCollection eventCollection;
    public PanelEventCollections panelEventCollections;
    public RectTransform panelLocked;		// If marked as locked, you cannot select it
    public RectTransform panelLockedShutImage;
    public Text labelLockedRank;
    public GameEnginePlayerAccountCurrencyLabelRepresentation labelLockedCurrency;
    public Image imageSpinner;
    public RectTransform panelNew;
    public RectTransform panelUpdated;
    public Image imageButton;
    public RectTransform panelUpdating;
    public RectTransform panelEventDetails;
    public int DEBUG_ForceExpireOffset = 0;


    // Public interface


    public void SetEventCollection(EventCollection eventCollection_)
    {
        eventCollection = eventCollection_;
        labelEventName.text = eventCollection.Name;
        imageSelected.gameObject.SetActive(false);
        // imageButton is taken from this object's own Image, replacing any inspector value, and
        // UpdateEventCollection tints it.
        imageButton = GetComponent<Image>();
    }

	public void UpdateEventCollection()
    {
        string timeText;
        // The collection counts as expired when no time is left or it reports expiry. Then details
        // are hidden, the updating panel is shown, and the lock panel is raised without its shut
        // image, so the button also counts as locked.
        if (eventCollection.GetTimeUntilExpiration(eventCollection.ResetNext, out timeText) <= 0 ||
            eventCollection.HasExpired())
        {
            panelEventDetails.gameObject.SetActive(false);
            panelUpdating.gameObject.SetActive(true);
            panelLocked.gameObject.SetActive(true);
            panelLockedShutImage.gameObject.SetActive(false);

        }
        else
        {
            labelEventTime.text = timeText;
            panelEventDetails.gameObject.SetActive(true);
            panelUpdating.gameObject.SetActive(false);

            GameEnginePlayerAccountTitleDataEventCollection.LockRule lockRule;
            if (eventCollection.IsLocked(out lockRule))
            {
                panelLocked.gameObject.SetActive(true);
                panelLockedShutImage.gameObject.SetActive(true);
                // Both lock labels are hidden first so only the one matching the rule family
                // shows. An unknown family shows neither.
                labelLockedCurrency.gameObject.SetActive(false);
                labelLockedRank.gameObject.SetActive(false);
                switch (lockRule.Family)
                {
                    case "Rank":
                        labelLockedRank.gameObject.SetActive(true);
                        labelLockedRank.text = "Rank " + lockRule.Value;
                        break;
                    case "Coins":
                        labelLockedCurrency.gameObject.SetActive(true);
                        labelLockedCurrency.SetVirtualCurrency("CN", lockRule.Value);
                        break;
                }
                // A locked event shows no countdown.
                labelEventTime.text = string.Empty;
            }
            else
            {
                panelLocked.gameObject.SetActive(false);
            }
        }

        if (panelLocked.gameObject.activeSelf)
        {
            // Locked or expired buttons get a fully transparent background.
            imageButton.color = new Color(1f, 1f, 1f, 0f);
        }
        else
        {
            imageButton.color = new Color(1f, 1f, 1f, 1f);
        }

		// If this EventCollection is Locked, update selection to first EventCollection that is not locked
		if (IsLocked() && IsSelected())
        {
            panelEventCollections.OnEventCollectionSelectFirstSelectable();
        }

        // The new badge is reset first and shown only for an unlocked, enabled collection that
        // reports itself new.
        panelNew.gameObject.SetActive(false);
        if (!IsLocked() && !eventCollection.IsDisabled())
        {
            panelNew.gameObject.SetActive(eventCollection.IsNew());
        }

        // The updated badge follows the same reset-then-set pattern and also needs the new badge
        // to be off.
        panelUpdated.gameObject.SetActive(false);
        if (!IsLocked() && !eventCollection.IsDisabled() && !panelNew.gameObject.activeSelf)                   // Cannot both be new and updated!
        {
            panelUpdated.gameObject.SetActive(eventCollection.IsNewerThanLastPlayedResetTime());
        }
    }

    public bool IsLocked()
    {
        return panelLocked.gameObject.activeSelf;
    }

    public bool HasExpired()
    {
        return panelUpdating.gameObject.activeSelf;
    }

    public void Update()
    {
        if (IsLocked())
        {
            // The spinner turns 180 degrees per second clockwise, from -360 × deltaTime / 2.
            imageSpinner.transform.Rotate(new Vector3(0.0f, 0.0f, -360.0f * (Time.deltaTime / 2.0f)));
        }
    }

    public bool IsSelectable()
    {
        if (IsLocked())
        {
            return false;
        }
        return true;
    }

    public bool IsSelected()
    {
        return imageSelected.gameObject.activeSelf;
    }

    /// <summary>
    /// Only toggles the highlight, which IsSelected reads back from the same object.
    /// </summary>
    public void Select(bool select)
    {
        imageSelected.gameObject.SetActive(select);
    }

    public void OnSelect()
    {
        panelEventCollections.OnEventCollectionSelect(this);
    }

	public void OnClicked()
    {
        // Locked buttons open the info view instead of selecting. Unlocked ones play a click and
        // select through the parent panel.
        if (panelLocked.gameObject.activeSelf)
        {
            panelEventCollections.menuOnlineChallenges.OnEventCollectionInfoClicked(eventCollection);
        }
        else
        {
            GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
            OnSelect();
        }
    }

    public void OnInfoClicked()
    {
        panelEventCollections.menuOnlineChallenges.OnEventCollectionInfoClicked(eventCollection);
    }
}
