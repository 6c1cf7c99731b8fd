/*
 * Drives one falling glitter particle whose position, colour, speed and scale pulse are all set at
 * random by Activate. Update then moves and spins it by frame time each frame, and switches its Y
 * scale back and forth between shrinking and growing. When it sinks to deactivationY it switches
 * its own GameObject off, so a pool can hand it out again through Activate.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Glitter : MonoBehaviour
{
    private enum ScaleMode
    {
        Grow,
        Shrink,
    }
    
    private SpriteRenderer spriteRenderer;

    /// <summary>
    /// World Y at or below which Update deactivates the particle; it is set by Activate.
    /// </summary>
    private float deactivationY;

    /// <summary>
    /// Units per second added to Y; Activate always makes it negative, so the particle moves
    /// downward.
    /// </summary>
    private float fallSpeed;

    private float sideSpeed;

    private float baseScale = 1f;

    /// <summary>
    /// Y scale change applied each frame, not scaled by frame time; Activate gives it 0.12 to 0.22.
    /// </summary>
    private float scaleSpeed = 1f;

    private ScaleMode scaleMode = ScaleMode.Shrink;

    private float rotationChange;
    
    void Start()
    {
        
    }
    
    // Update is called once per frame
    void Update()
    {
        Vector3 oldPos = this.transform.position;
        if (oldPos.y <= this.deactivationY)
        {
            this.Deactivate();
        }
        else
        {
            oldPos.y += this.fallSpeed * Time.deltaTime;
            oldPos.x += this.sideSpeed * Time.deltaTime;
            this.transform.position = oldPos;
            
            this.transform.Rotate(new Vector3(0f, 0f, this.rotationChange * Time.deltaTime));
            
            Vector3 newScale = this.transform.localScale;
            // With baseScale 0.8 and scaleSpeed 0.2, Y goes 0.8, 0.6, 0.4, 0.2. The next value,
            // about 0, is below 0.05, so only the mode flips and 0.2 stays. It then grows to 0.4,
            // 0.6, 0.8, and at about 1.0 it flips back without applying.
            switch (this.scaleMode)
            {
                case ScaleMode.Shrink:
                {
                    newScale.y -= this.scaleSpeed;
                    
                    // A step that would fall under 0.05 is dropped and only reverses direction, so
                    // the sprite never flattens to zero or below.
                    if (newScale.y < 0.05)
                    {
                        this.scaleMode = ScaleMode.Grow;
                    }
                    else
                    {
                        this.transform.localScale = newScale;
                    }
                }
                    break;
                case ScaleMode.Grow:
                {
                    newScale.y += this.scaleSpeed;
                    // The same rule applies upward: a step past baseScale only reverses direction,
                    // so the scale never exceeds its starting size.
                    if (newScale.y > this.baseScale)
                    {
                        this.scaleMode = ScaleMode.Shrink;
                    }
                    else
                    {
                        this.transform.localScale = newScale;
                    }
                }
                    break;
            }
        }
    }

    public void Activate(float minX, float maxX, float actY, float deacY)
    {
        float actXPos = UnityEngine.Random.Range(minX, maxX);
        this.transform.position = new Vector3(actXPos, actY);
        
        // color
        Image imageGlitter = this.GetComponent<Image>();
        // The integer Range excludes its upper bound, so the result is 0, 1 or 2 and every case
        // picks a colour.
        switch (UnityEngine.Random.Range(0, 3))
        {
            case 0: imageGlitter.color = new Color32(255, 0, 0, 222); break;
            case 1: imageGlitter.color = new Color32(50, 50, 255, 222); break;
            case 2: imageGlitter.color = new Color32(255, 255, 255, 222); break;
        }
        
        // speed
        float normalized = GameEngineMath.ScaleValueWithSource(actY, 320, 640, 0.5f, 1.0f);
        // The integer overload gives a whole number from -60 to 59 degrees per second.
        this.rotationChange = UnityEngine.Random.Range(-60, 60);
        this.fallSpeed = UnityEngine.Random.Range(-220f, -170f) * normalized;
        this.sideSpeed = UnityEngine.Random.Range(-100f, 100f) * normalized;
        
        // scale
        this.baseScale = UnityEngine.Random.Range(0.7f, 1.0f);
        // The scale pulse starts from full baseScale and shrinks first.
        this.transform.localScale = new Vector3(baseScale, baseScale, baseScale);
        this.scaleMode = ScaleMode.Shrink;
        this.scaleSpeed = UnityEngine.Random.Range(6f, 11f) * 0.02f;
        
        this.deactivationY = deacY;
    }

    private void Deactivate()
    {
        this.gameObject.SetActive(false);
    }
}
