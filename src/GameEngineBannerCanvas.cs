/*
 * Keeps this object above its siblings by making it the last sibling every 0.1 seconds.
 */
using UnityEngine;

public class GameEngineBannerCanvas : MonoBehaviour
{
    public float updateTime;

    // Update is called once per frame
    void Update()
    {
        updateTime -= Time.deltaTime;

        if(updateTime < 0.0f)
        {
            updateTime = 0.1f;
            this.transform.SetAsLastSibling();
        }
    }
}
