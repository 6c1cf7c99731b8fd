/*
 * Slides a material's texture vertically between offset 0 and 0.5, pausing between slides and
 * reversing direction each time.
 */
using UnityEngine;

public class Bande : MonoBehaviour {

    public float timeBetweenScroll = 3f;
    public float scrollTime = 1f;
    private float timeUntilScroll = 1f;

    public bool scroll;
    public Material material;
    public float offsetY;
    public bool scrollDown;

    void Start()
    {
        offsetY = 0;
        this.material = GetComponent<MeshRenderer>().sharedMaterial;
        scrollDown = true;
    }

    public void Update()
    {
        if (!scroll)
        {
            // The pause runs on unscaled time, so it continues while Time.timeScale is zero; the
            // slide itself uses scaled time.
            timeUntilScroll -= Time.unscaledDeltaTime;
            if (timeUntilScroll < 0)
            {
                // The first pause lasts 1 second; later pauses are fixed at 3 seconds.
                timeUntilScroll = 3f;
                scroll = true;
            }
            return;
        }

        if (!scrollDown)
        {
            // Moves at 1/scrollTime per second, so with scrollTime 1 the half-texture slide takes
            // 0.5 seconds.
            offsetY -= Time.deltaTime / scrollTime;
            if (offsetY < 0)
            {
                // Clamping to exactly 0 lets the equality check below end the slide.
                offsetY = 0;
            }
            material.mainTextureOffset = new Vector2(0f, offsetY);
            if (offsetY == 0)
            {
                scrollDown = true;
                scroll = false;
            }
        }
        else
        {
            offsetY += Time.deltaTime / scrollTime;
            if (offsetY > .5f)
            {
                // Clamping to exactly 0.5 lets the equality check below end the slide.
                offsetY = .5f;
            }
            material.mainTextureOffset = new Vector2(0f, offsetY);
            if (offsetY == .5f)
            {
                scrollDown = false;
                scroll = false;
            }
        }
    }
}
