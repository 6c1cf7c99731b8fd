/*
 * Shows a random tip from the game profile in the attached Text, once on enable and then every
 * four seconds until disabled. The text is cleared when the profile has no tips.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tip : MonoBehaviour
{
    Text labelText = null;
    
    private void OnEnable()
    {
        labelText = GetComponent<Text>();
        InvokeRepeating("NextTip", 4, 4);
        // Called directly so a tip appears at once instead of after the first four-second wait.
        NextTip();
    }
    
    private void OnDisable()
    {
        CancelInvoke("NextTip");
    }
    
    #region Local functions
    
    private void NextTip()
    {
        // next tip
        if (GameEngineSingleton<GameProfile>.Instance.tips.Count > 0)
            labelText.text = GameEngineSingleton<GameProfile>.Instance.tips[UnityEngine.Random.Range(0, GameEngineSingleton<GameProfile>.Instance.tips.Count)];
        else
            labelText.text = string.Empty;
    }
    #endregion
}
