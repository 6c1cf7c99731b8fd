/*
 * Draws a centered box of 400 by 100 with animated connecting dots and the Photon connection
 * state, then disables itself once a room is joined.
 */
using UnityEngine;

public class ShowStatusWhenConnecting : MonoBehaviour
{
    public GUISkin Skin;

    void OnGUI()
    {
        if(Skin != null)
        {
            GUI.skin = Skin;
        }
        float width = 400;
        float height = 100;
        Rect rect = new Rect((Screen.width - width)/2, (Screen.height - height)/2, width, height);

        GUILayout.BeginArea(rect, GUI.skin.box);
        // The skin must define at least one custom style, or this index fails.
        GUILayout.Label("Connecting" + GetConnectingDots(), GUI.skin.customStyles[0]);
        GUILayout.Label("Status: " + PhotonNetwork.connectionStateDetailed);

        GUILayout.EndArea();

        if(PhotonNetwork.inRoom)
        {
            this.enabled = false;
        }
    }

    private string GetConnectingDots()
    {
        string r = string.Empty;
        // Time times 3, modulo 4, floored, gives 0 to 3 dots, stepping every third of a second: at
        // t = 1.0 this gives three dots.
        for (int i = Mathf.FloorToInt(Time.timeSinceLevelLoad*3%4); i > 0; i--) r+=" .";
        return r;
    }
}
