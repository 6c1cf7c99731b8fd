/*
 * Empty component with no behaviour: Start and OnDestroy do nothing.
 */
using UnityEngine;

public class GameEngineBannerAffectedArea : MonoBehaviour
{

    void Start()
    {

    }

    public void OnDestroy()
    {
    }

 
}
