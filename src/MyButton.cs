using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Has no fields; Start only looks up the Button on this object.
/// </summary>
public class MyButton : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        gameObject.GetComponent<Button>();
    }

    // Update is called once per frame
    void Update()
    {
    }
}
