/*
 * Offers sharing through a singleton. ShareText builds an Android send Intent with a subject and
 * body and starts it from Unity's current activity. ShareTexture2D encodes a texture to PNG and
 * writes it to a file under persistentDataPath. IsSupported always reports true.
 */
using UnityEngine;
using System.IO;

[PrefabAttribute]
public class GameEngineSharing : GameEngineSingleton<GameEngineSharing>
{
    public RenderTexture rt;

	public bool IsSupported()
    {
        return true;
    }
    
    public void ShareText(string subject,string text)
    {
        // Each putExtra call returns the intent itself, which is why Call uses AndroidJavaObject
        // as the result type.
        AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent");
        intent.Call<AndroidJavaObject>("setAction", "android.intent.action.SEND");
        intent.Call<AndroidJavaObject>("setType", "text/plain");
        intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.SUBJECT", subject);
        intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.TEXT", text);
        AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        activity.Call("startActivity", intent);
    }

    public void ShareTexture2D(string subject,string text,Texture2D texture)
    {
        // The same file name is used every time, so each call overwrites the previous image.
        string path = Path.Combine(Application.persistentDataPath, "shareImage.png");
        byte[] textureAsPNG = texture.EncodeToPNG();
        File.WriteAllBytes(path, textureAsPNG);
    }
}
