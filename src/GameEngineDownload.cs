/*
 * Loads images from a URL, with a disk cache under persistentDataPath. DownloadImage answers an
 * empty URL with a null callback. Unless noCache is set, it builds the cache path, and when that
 * file exists it decodes the file and calls back at once, synchronously. Otherwise it starts
 * FetchImage as a coroutine, which downloads with WWW, writes the cache file when a path was
 * given, and then calls back. On a download error the callback is never invoked.
 */
using System.IO;
using System;
using System.Collections;
using UnityEngine;

public class GameEngineDownload : GameEngineSingleton<GameEngineDownload> {

    public IEnumerator FetchImage (string url, Action<Texture2D> onDownloaded, string cachePath)
    {
        Texture2D texture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
        WWW www = new WWW (url);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogWarning("GameEngineDownload, failed to download '" + url + "' with " + www.error);
            yield break;
        }



        Texture2D webTexture = www.texture;

        //Save Picture Locally
        if (!string.IsNullOrEmpty(cachePath))
        {
            try
            {
                // The encoding is chosen by ".jpg" anywhere in the URL, so "a.jpg?x=1" is saved as
                // JPG and every other URL is saved as PNG.
                byte[] textureBytes = url.Contains(".jpg") ? webTexture.EncodeToJPG() : webTexture.EncodeToPNG();
                // A failed write is ignored, and the callback still gets the downloaded texture.
                System.IO.File.WriteAllBytes(cachePath, textureBytes);
            }
            catch
            {
            }
        }

        onDownloaded(webTexture);
    }

    public void DownloadImage(string url, Action<Texture2D> onDownloaded, bool noCache = false)
    {
        if (string.IsNullOrEmpty(url))
        {
            onDownloaded(null);
            return;
        }
            
        string cachePath = null;

        if (!noCache)
        {
            // The cache is keyed by a hash of the full URL followed by its file name, so different
            // URLs ending in the same name get their own cache files.
            string fileName;
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                fileName = BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(url))).Replace("-", "") + "_" + Path.GetFileName (url);
            }

            string persistentFolder = System.IO.Path.Combine(Application.persistentDataPath, "GameEngineDownloadCache");
            cachePath = System.IO.Path.Combine(persistentFolder, fileName);

            try
            {
                // Creating the directory does nothing when it already exists, so this runs on
                // every call.
                System.IO.Directory.CreateDirectory(persistentFolder);


                if (!string.IsNullOrEmpty(cachePath) && System.IO.File.Exists(cachePath))
                {
                    byte[] textureBytes = System.IO.File.ReadAllBytes(cachePath);
                    Texture2D tex = new Texture2D(4, 4, TextureFormat.RGBA32, false);
                    // LoadImage resizes the 4x4 placeholder texture to the decoded image's size.
                    tex.LoadImage(textureBytes);

                    onDownloaded(tex);
                    return;
                }
            }
            catch (Exception)
            {

            }
        }
        // The coroutine runs on GameEngine.Instance, not on this component. Both a cache miss and
        // a cache read that threw an exception end up here.
        GameEngine.Instance.StartCoroutine (FetchImage (url, onDownloaded, cachePath));

    }


}
