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
        
    }

    /// <summary>
    /// Only writes the PNG to persistent storage, overwriting any earlier share image; subject and
    /// text go unused.
    /// </summary>
    public void ShareTexture2D(string subject,string text,Texture2D texture)
    {
        string path = Path.Combine(Application.persistentDataPath, "shareImage.png");
        byte[] textureAsPNG = texture.EncodeToPNG();
        File.WriteAllBytes(path, textureAsPNG);
    }
}
