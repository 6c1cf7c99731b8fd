/*
 * Holds the background image, its inlay images, and normal and blurred colors with transition
 * speeds.
 */
using UnityEngine;
using UnityEngine.UI;

public class Background : MonoBehaviour
{
    public Image background;
    public Image[] backgroundInlays;
    public Color colorNormal;
    public Color colorBlurred;

    public float blurTransitionSpeed = 1f;
    public float normalTransitionSpeed = 1f;

    public void ShowInlay(bool show)
    {
        // All inlays are switched together; there is no per-inlay control.
        foreach (Image backgroundInlay in backgroundInlays)
            backgroundInlay.gameObject.SetActive(show);
    }

    public void ShowBlurred(bool animated = true)
    {
    }

    public void ShowNormal(bool animated = true)
    {
    }
}
