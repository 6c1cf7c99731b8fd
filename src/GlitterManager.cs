/*
 * Keeps a fixed pool of 50 glitter instances under this object and, while isEmitting, tries to
 * spawn one at random intervals. Update turns elapsed time into 0.01-second ticks, and each tick
 * has a 10 percent chance of taking the next pool slot. A taken slot is re-parented, placed first
 * among the children, and activated across the object's scaled width. Glitter switches itself off
 * at Y -50, which frees the slot again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GlitterManager : MonoBehaviour
{
    private const int MAX_CNT_GLITTER = 50;
    private const int STD_GLITTER_CHANCE = 4;
    
    public GameObject prefabGlitter;

    public bool isEmitting;

    /// <summary>
    /// Holds GameObjects only; indices 0 to 49 are filled once by InitGlitters.
    /// </summary>
    private ArrayList glitters = new ArrayList(MAX_CNT_GLITTER);

    private int glitterChance = 10;

    /// <summary>
    /// Round-robin cursor into the pool; it is advanced before use, so the first spawn takes slot
    /// 1.
    /// </summary>
    private int lastActivatedIndex;

    private float activationDelta = 0.01f;

    private float collectedDeltaTime;

    // Use this for initialization
    void Start()
    {
        this.isEmitting = true;
        this.collectedDeltaTime = 0f;
        
        // Must run before Reset, which reads every pool slot and would fail on an empty list.
        this.InitGlitters();
        this.Reset();
    }
    
    // Update is called once per frame
    void Update()
    {
        if (!this.isEmitting)
        {
            return;
        }
        this.collectedDeltaTime += Time.deltaTime;
        
        // Leftover time carries over. A 0.035 s frame gives 3 ticks, and the last 0.005 s is kept
        // for the next frame.
        int cntActivation = (int)(this.collectedDeltaTime / this.activationDelta);
        for (int i = 0; i < cntActivation; ++i)
        {
            int random = UnityEngine.Random.Range(0, 100);
            // glitterChance is 10, so about one tick in ten spawns.
            if (random < this.glitterChance)
            {
                GameObject glitterObj = this.GetInactiveGlitter();
                if (glitterObj != null)
                {
                    glitterObj.SetActive(true);
                    Glitter glitter = glitterObj.GetComponent<Glitter>();

                    RectTransform rt = gameObject.GetComponent<RectTransform>();
                    glitterObj.transform.SetParent(null);
                    glitterObj.transform.SetParent(this.gameObject.transform);
                    // As first child it comes before its siblings in the parent's order.
                    glitterObj.transform.SetAsFirstSibling();
                        
                    glitter.Activate(0f, rt.rect.width * transform.localScale.x,
                            rt.rect.height * transform.localScale.y , -50f);
                }
            }
            // Each tick is paid for even when no glitter spawns.
            this.collectedDeltaTime -= this.activationDelta;
        }
    }

    /// <summary>
    /// Checks only the next slot. If that glitter is still active, it returns null and that spawn
    /// is skipped rather than searching further.
    /// </summary>
    private GameObject GetInactiveGlitter()
    {
        this.lastActivatedIndex++;
        if (this.lastActivatedIndex >= MAX_CNT_GLITTER)
        {
            this.lastActivatedIndex = 0;
        }
        
        GameObject glitterObj = (GameObject) this.glitters[this.lastActivatedIndex];
        if (glitterObj != null && !glitterObj.activeSelf)
        {
            return glitterObj;
        }
        
        return null;
    }

    private void InitGlitters()
    {
        for (int index = 0; index < MAX_CNT_GLITTER; ++index)
        {
            GameObject glitterObj = UnityEngine.Object.Instantiate(this.prefabGlitter);
            this.glitters.Add(glitterObj);
            glitterObj.transform.SetParent(this.gameObject.transform);
        }
    }

    private void Reset()
    {
        this.DeactivateAllGlitter();
        
        this.isEmitting = true;
    }

    private void DeactivateAllGlitter()
    {
        for (int index = 0; index < MAX_CNT_GLITTER; ++index)
        {
            GameObject glitterObj = (GameObject)this.glitters[index];
            glitterObj.SetActive(false);
        }
    }
}
