using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MyFirstSceneManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Each call starts a separate coroutine, so repeated calls load the scene more than once.
    /// </summary>
    public void SetFirstScene()
    {
        StartCoroutine(Scene());
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, and the coroutine stops if this object is disabled or
    /// destroyed.
    /// </summary>
    IEnumerator Scene()
    {
        yield return new WaitForSeconds(5);
        SceneManager.LoadScene("Level_BattleArena");
    }
}
