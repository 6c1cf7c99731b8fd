/*
 * Static helpers for a Unity game: camera bounds in world space, clearing child objects, reading
 * and building comma-separated lists, mapping an atlas sprite onto a material, turning durations
 * into text, and comparing the build's version string. Textures go to and from PNG files under the
 * app's persistent data folder, and to and from Base64 strings. TextureToString can shrink an
 * image step by step until its Base64 text fits a length limit. StringToTexture and StringToSprite
 * read those strings back. The methods share no state, apart from the version checks reading the
 * build configuration.
 */
using System;
using UnityEngine;

public class GameEngineMisc : MonoBehaviour
{
    /// <summary>
    /// The returned Rect holds the left edge in x but the top edge in y. For example, an
    /// orthographic size of 5 and an aspect of 1.6 with the camera at the origin give height 10,
    /// width 16 and Rect(-8, 5, 16, 10). Camera.main must exist.
    /// </summary>
    public static Rect GetMainCameraWorldRect()
    {
        var height = Camera.main.orthographicSize * 2.0f;
        var width = height * Camera.main.aspect;

        return new Rect(Camera.main.transform.position.x - width * 0.5f, Camera.main.transform.position.y + height * 0.5f, width, height);
    }

    /// <summary>
    /// Multiplies by 3, then flips every bit. For example, 5 gives ~15, which is -16.
    /// </summary>
    public static int ApplyControlScheme(int scheme)
    {
        return ~(scheme * 3);
    }

    /// <summary>
    /// Undoes ApplyControlScheme, because ~~x == x. For example, -16 gives 15 / 3 = 5. This holds
    /// only while scheme * 3 fits in an int.
    /// </summary>
    public static int ResetControlScheme(int scheme)
    {
        return (~scheme) / 3;
    }

    /// <summary>
    /// The float is first truncated toward zero, so 2.7 is treated as 2 and gives ~6 = -7.
    /// </summary>
    public static float ApplyControlScheme(float scheme)
    {
        return ~((int) scheme * 3);
    }

    public static float ResetControlScheme(float scheme)
    {
        return ~(int) scheme / 3;
    }

    /// <summary>
    /// Returns how many direct children were scheduled for destruction. When asked, it first takes
    /// each child's Selectable out of the enclosing GameEngineMenu's initial selection.
    /// </summary>
    public static int DestroyChildGameObjects(Transform transform, bool unlink = false, bool delayedDestroyBugWorkaround = true, bool removeFromInitialMenuSelection = true)
    {
        var count = 0;

        GameEngineMenu gameEngineMenu = null;

        if (removeFromInitialMenuSelection)
        {
            gameEngineMenu = transform.GetComponentInParent<GameEngineMenu>();
        }

        foreach (Transform child in transform)
        {
            count++;

            if (gameEngineMenu != null && removeFromInitialMenuSelection)
            {
                gameEngineMenu.RemoveInitialSelectable(child.GetComponent<UnityEngine.UI.Selectable>());
            }

            // Destroy only takes effect later, so deactivating the child first hides it at once.
            // Looping over the children while destroying them is fine for the same reason.
            child.gameObject.SetActive(false);

            if (delayedDestroyBugWorkaround
            )
            {
                Destroy(child.gameObject, 0.1f);
            }
            else
            {
                Destroy(child.gameObject);
            }
        }

        // Detaching empties the child list right away, while the destroyed objects would otherwise
        // still be listed until they are actually removed.
        if (unlink)
        {
            transform.DetachChildren();
        }

        return count;
    }

    /// <summary>
    /// Only the spaces in str are removed, and the comparison ignores case. So "a, B ,c" matches
    /// "b", but a match of " b" never matches.
    /// </summary>
    public static bool CommaSeparatedStringMatches(string str, string match)
    {
        if (string.IsNullOrEmpty(str))
        {
            return false;
        }
        else
        {
            str = str.Replace(" ", string.Empty);

            var items = str.Split(',');

            foreach (var item in items)
            {
                if (item.Equals(match, System.StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }

    public static void SpriteFromAtlasToMaterial(Sprite sprite, Material material)
    {
        // Converts the sprite's pixel rect into normalized UVs. For example, on a 512x256 texture
        // a rect at (128,64) sized 64x32 gives an offset of (0.25,0.25) and a scale of
        // (0.125,0.125).
        Vector2 offset = new Vector2(1.0f / sprite.texture.width * sprite.textureRect.x, 1.0f / sprite.texture.height * sprite.textureRect.y);
        Vector2 scale = new Vector2(1.0f / sprite.texture.width * sprite.textureRect.width, 1.0f / sprite.texture.height * sprite.textureRect.height);
        material.mainTexture = sprite.texture;
        material.mainTextureOffset = offset;
        material.mainTextureScale = scale;
    }

    /// <summary>
    /// Rounds up to whole minutes, looking only at the integer part of seconds. So 61 gives "2
    /// min", 60.5 gives "1 min", and 0 gives "0 min".
    /// </summary>
    public static string GetMins(double seconds)
    {
        var minutes = (int) (seconds / 60.0);

        if ((int) seconds % 60 > 0)
        {
            minutes++;
        }

        return string.Empty + minutes + " min";
    }
    
	/// <summary>
	/// Any exception, such as an I/O error, is swallowed, so the caller gets no sign of failure.
	/// </summary>
	public static void SaveTextureToFile(Texture2D texture, string fileName)
	{
        try
        {
            System.IO.File.WriteAllBytes(Application.persistentDataPath + "/" + fileName, texture.EncodeToPNG());
		}
		catch (System.Exception)
        {
        }
	}

	public static Texture2D LoadTextureFromFile(string filename)
	{
		try
		{
			var bytes = System.IO.File.ReadAllBytes(Application.persistentDataPath + "/" + filename);
			// The 1x1 size is only a placeholder; LoadImage resizes the texture to the decoded
			// image.
			var tex = new Texture2D(1, 1);
			tex.LoadImage(bytes);
            return tex;
        }
		catch (System.Exception)
        {
        }

        // Reached when the file is missing or unreadable.
        return null;
	}

	public static void RemoveTexture(string filename)
	{
		try
		{
			System.IO.File.Delete(Application.persistentDataPath + "/" + filename);
		}
		catch (System.Exception)
		{
		}
	}

    /// <summary>
    /// The loop first tries the full size. While the Base64 text is longer than maxLength (when
    /// that is positive), it re-encodes at (10 - n)/10 of the original width and height: 90%, 80%
    /// and so on down to 10%. It returns null when even 10% is too big or when anything throws.
    /// </summary>
    public static string TextureToString(Texture2D texture, TextureFormat format, bool jpeg = false, int maxLength = 0)
    {
        if (texture == null)
        {
            return null;
        }

        var scaled = texture;

        try
        {
            const int iterations = 10;
            var w = texture.width;
            var h = texture.height;

            var scaleIndex = 0;

            if (format != texture.format)
            {
                // A format conversion makes a separate texture, so the original is left untouched.
                scaled = new Texture2D(texture.width, texture.height, format, false);
                scaled.SetPixels(texture.GetPixels());
            }

            while (true)
            {
                if (scaleIndex != 0)
                {
                    // Always scaled from the original size rather than the last one. For example,
                    // 400x200 becomes 360x180 at step 1 and 320x160 at step 2.
                    var nw = (int) (w * ((float) (iterations - scaleIndex) / (float) iterations));
                    var nh = (int) (h * ((float) (iterations - scaleIndex) / (float) iterations));

                    GameEngineTextureScale.Bilinear(scaled, nw, nh);
                }

                var image = jpeg ? scaled.EncodeToJPG() : scaled.EncodeToPNG();

                var data = System.Convert.ToBase64String(image);

                if (maxLength > 0 && data.Length > maxLength)
                {
                    Debug.Log("TextureToString: image to big ( " + data.Length + "), allowed is " + maxLength + ", scale down...");

                    scaleIndex += 1;

                    // Before the first resize, a copy is made, so the caller's texture is never
                    // passed to Bilinear.
                    if (scaleIndex == 1 && scaled == texture)
                    {
                        scaled = Instantiate(scaled);
                    }

                    if (scaleIndex == iterations)
                    {
                        return null;
                    }
                }
                else
                {
                    if (scaleIndex == 0)
                    {
                        return data;
                    }
                    else
                    {
                        Debug.Log("TextureToString: image was too big, scaled down by " + ((float) (iterations - scaleIndex) / (float) iterations) + ", final size: " + data.Length);
                        return data;
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("GameEngineMisc: TextureToString failed with " + e);
            return null;
        }
        finally
        {
            // Frees whichever converted or copied texture was made, on every exit path.
            if (scaled != texture)
            {
                Destroy(scaled);
            }
        }
    }

    /// <summary>
    /// Keeps the texture's own format, so no conversion takes place, and uses PNG with no length
    /// limit.
    /// </summary>
    public static string TextureToString(Texture2D texture)
    {
        if (texture == null)
        {
            return null;
        }

        return TextureToString(texture, texture.format, false, 0);
    }

    public static Texture2D StringToTexture(string texture)
    {
        if (string.IsNullOrEmpty(texture))
        {
            return null;
        }

        try
        {
            // The 128x128 size is a placeholder that LoadImage replaces. Passing true marks the
            // loaded texture as no longer readable from the CPU.
            var loaded = new Texture2D(128, 128);

            loaded.LoadImage(System.Convert.FromBase64String(texture), true);

            return loaded;
        }
        catch
        {
            // Invalid Base64 or a failed load ends up here.
            return null;
        }
    }

    public static Sprite StringToSprite(string texture)
    {
        var loaded = StringToTexture(texture);

        if (loaded == null)
        {
            return null;
        }

        // Covers the whole texture, with the pivot at the bottom-left corner.
        return Sprite.Create(loaded, new Rect(0.0f, 0.0f, loaded.width, loaded.height), new Vector2());
    }

    /// <summary>
    /// Builds the format that CommaSeparatedStringMatches reads. Duplicates are not checked.
    /// </summary>
    public static string AddStringList(string list, string item)
    {
        if (string.IsNullOrEmpty(list))
        {
            return item;
        }
        else
        {
            return list + "," + item;
        }
    }
    
    /// <summary>
    /// Expects "x,y" and throws if there is no comma or a number cannot be parsed. Convert.ToSingle
    /// uses the current culture's number format.
    /// </summary>
    public static Vector2 Vector2FromString(string str)
    {
        var tmp = str.Split(',');

        var a = System.Convert.ToSingle(tmp[0]);
        var b = System.Convert.ToSingle(tmp[1]);

        return new Vector2(a, b);
    }
    
	/// <summary>
	/// Returns the seconds until utcTime, or -1 when it is null or already past.
	/// </summary>
	public static double GetTimeUntilString(System.DateTime? utcTime, out string timeRemaining)
	{
		var elapsed = -1.0;

		if (utcTime != null)
		{
			var now = System.DateTime.UtcNow;
            if (utcTime.Value.CompareTo(now) >= 0)
			{
				elapsed = (utcTime.Value - now).TotalSeconds;
			}
		}
		
        if (elapsed == -1)
        {
            timeRemaining = "00:00:00";   
        }
        else if (elapsed == 0)
		{
			timeRemaining = "00:00:00";
		}
		else
		{
			var interval = System.TimeSpan.FromSeconds(elapsed);

            // From two days on, the days are shown separately, as "2d, 03:04:05". Below that, the
            // days are folded into the hours, so 30 hours shows as "30:00:00".
            if (interval.Days >= 2)
            {
                timeRemaining = string.Empty + interval.Days + "d, " + interval.Hours.ToString("00") + ":" + interval.Minutes.ToString("00") + ":" + interval.Seconds.ToString("00");
            }
            else
            { 
                timeRemaining = (interval.Hours + (interval.Days * 24)).ToString("00") + ":" + interval.Minutes.ToString("00") + ":" + interval.Seconds.ToString("00");
            }
		}

		return elapsed;
	}

    /// <summary>
    /// System.Version throws on strings it cannot parse. A version with fewer parts compares lower,
    /// so "1.2" is less than "1.2.0".
    /// </summary>
    public static bool IsVersionGreaterOrEqual(string version)
    {
        Version current = new Version(GameEngine.buildConfiguration.gameVersion);
        Version test = new Version(version);

        if (current.CompareTo(test) >= 0)
        {
            return true;
        }

        return false;
    }

    public static bool IsVersionLowerOrEqual(string version)
    {
        Version current = new Version(GameEngine.buildConfiguration.gameVersion);
        Version test = new Version(version);

        if (current.CompareTo(test) <= 0)
        {
            return true;
        }

        return false;
    }
}
