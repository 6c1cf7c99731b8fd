/*
 * Resizes a texture in place by mapping each target pixel back to a fractional source position,
 * blending the four neighbouring source pixels, then resizing the texture and writing the blended
 * pixels back.
 */
using UnityEngine;

/// <summary>
/// Resizes a texture in place.
/// </summary>
public static class GameEngineTextureScale
{
	// Bilinear filtering: each new pixel blends the four source pixels around its position.
	public static void Bilinear(Texture2D texture, int newWidth, int newHeight)
	{
		int width = texture.width;
		int height = texture.height;
		Color[] source = texture.GetPixels();
		Color[] scaled = new Color[newWidth * newHeight];

		// Maps the first and last target pixels onto the first and last source pixels; e.g. width
		// 5 to 9 gives 0.5, and a target size of 1 samples only index 0.
		float ratioX = newWidth > 1 ? (float)(width - 1) / (newWidth - 1) : 0f;
		float ratioY = newHeight > 1 ? (float)(height - 1) / (newHeight - 1) : 0f;

		for (int y = 0; y < newHeight; y++)
		{
			float sy = y * ratioY;
			int y0 = (int)sy;
			// Clamped so the last row never reads past the edge.
			int y1 = Mathf.Min(y0 + 1, height - 1);
			float fy = sy - y0;

			for (int x = 0; x < newWidth; x++)
			{
				float sx = x * ratioX;
				int x0 = (int)sx;
				int x1 = Mathf.Min(x0 + 1, width - 1);
				float fx = sx - x0;

				Color bottom = Color.Lerp(source[y0 * width + x0], source[y0 * width + x1], fx);
				Color top = Color.Lerp(source[y1 * width + x0], source[y1 * width + x1], fx);
				scaled[y * newWidth + x] = Color.Lerp(bottom, top, fy);
			}
		}

		// Resize must come first so the texture size matches the scaled array's length before
		// SetPixels.
		texture.Resize(newWidth, newHeight);
		texture.SetPixels(scaled);
		texture.Apply();
	}
}
