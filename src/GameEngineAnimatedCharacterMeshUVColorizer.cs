/*
 * Recolors parts of a skinned mesh that samples a palette texture laid out as columns of parts and
 * rows of colors. Colorize moves the UVs of vertices lying in a part's top-row cell down to the
 * chosen color row. It works on a cloned mesh, so the shared original stays untouched. ModifyColor
 * instead paints a whole cell's pixels into the material's texture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameEngineAnimatedCharacterMeshUVColorizer : MonoBehaviour {
    [Header("Texture Configuration")]
    public SkinnedMeshRenderer meshRenderer;
    public string [] parts;
    public float partsSizeNormalized = 0.2f;
    public int colorsCount = 4;
    public float colorsSizeNormalized = 0.2f;
    
    private Mesh newMesh;
    private Mesh originalMesh;
    private List<Vector2> originalUvs;

    /// <summary>
    /// The original mesh and its UVs are cached once. Each call makes a fresh clone from them,
    /// discarding any earlier recoloring.
    /// </summary>
    public void CreateResetMesh()
    {
        if (originalMesh == null)
        {
            originalMesh = meshRenderer.sharedMesh;
        }
        if (originalUvs == null)
        {
            originalUvs = new List<Vector2>();
            originalMesh.GetUVs(0, originalUvs);
        }
        
        newMesh = Instantiate<Mesh>(originalMesh);
        meshRenderer.sharedMesh = newMesh;
    }

    public void Colorize(int part, int colorIndex)
    {
        if (part < 0 || part >= parts.Length || colorIndex < 0 || colorIndex >= colorsCount)
            return;

        if (originalMesh == null)
        {
            CreateResetMesh();
        }

        // The part's cell in the top row. For example, with size 0.2, part 1 covers u 0.2 to 0.4
        // and v 0.8 to 1.0.
        Rect partRect = new Rect(partsSizeNormalized * part, 1.0f - colorsSizeNormalized, partsSizeNormalized, colorsSizeNormalized);
        // The v offset only lands in the right row if the texture wraps. For example, with size
        // 0.2 and colorIndex 2, v 0.9 becomes 1.5, which samples as 0.5, inside the third row (0.4
        // to 0.6).
        Vector2 uvModifier = new Vector2(0, 1.0f - colorIndex*colorsSizeNormalized);

        List<Vector2> uvs = new List<Vector2>();
        newMesh.GetUVs(0, uvs);

        for (int i = 0; i < uvs.Count; i++)
        {
            // Tests the original UVs rather than the current ones. Each call therefore replaces
            // the part's previous color instead of stacking offsets, and the clone must have the
            // same vertex count as the original.
            Vector2 normalized = originalUvs[i];
            if (partRect.Contains(normalized))
            {
                uvs[i] = normalized + uvModifier;
            }
        }

        newMesh.SetUVs(0, uvs);
    }

    public int GetPartIndex(string part)
    {
        int index = 0;
        foreach (string s in parts)
        {
            if (s == part)
            {
                return index;
            }
            ++index;
        }
        return -1;
    }

    public void ModifyColor(int part, int colorIndex, Color color, bool applyTexture = true)
    {
        if (part < 0 || part >= parts.Length || colorIndex < 0 || colorIndex >= colorsCount)
            return;

        Texture2D texture = meshRenderer.material.mainTexture as Texture2D;
        // Cell size in pixels. For example, on a 512x512 texture with sizes 0.2, the cell is
        // 102x102; part 1 starts at x 102, and colorIndex 1 starts at y 512-204=308.
        int w = (int)(texture.width * partsSizeNormalized);
        int s = w * part;
        int h = (int)(texture.height * colorsSizeNormalized);
        int t = texture.height - h * (colorIndex + 1);

        for (int x = 0; x < w; x++)
        {
            for (int y = 0; y < h; y++)
            {
                // SetPixel requires a readable texture. Passing applyTexture false lets a caller
                // batch several cells and then call ApplyTexture once.
                texture.SetPixel(s + x, t + y, color);
            }
        }
        if (applyTexture)
            texture.Apply(false, false);
    }

    public void ApplyTexture()
    {
        Texture2D texture = meshRenderer.material.mainTexture as Texture2D;
        texture.Apply(false, false);
    }
}
