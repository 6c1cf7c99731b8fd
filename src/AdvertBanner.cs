/*
 * Cycles a material's texture offset through a grid of rows by columns cells, one cell every
 * timeBetweenScroll seconds, wrapping back to the first cell after the last.
 */
using UnityEngine;

public class AdvertBanner : MonoBehaviour
{
    public float timeBetweenScroll = 3f;
    public float scrollTime = 1f;
    public int materialIndex;
    public int rows;
    public int columns;
    public bool scroll;
    public Material material;
    public float offsetY;
    public bool scrollDown;

    int parts;
    int currentPart;

    void Start()
    {
        offsetY = 0;
        // Takes the shared material, so every renderer using it shows the same cell.
        this.material = GetComponent<MeshRenderer>().sharedMaterials[materialIndex];
        scrollDown = true;

        parts = rows * columns;
        ShowPart(0);

        // First step comes timeBetweenScroll seconds after Start, because cell 0 is already shown.
        InvokeRepeating("Scroll", timeBetweenScroll, timeBetweenScroll);
    }

    public void Scroll()
    {
        int next = currentPart + 1;
        if (next >= parts) next = 0;
        ShowPart(next);
    }

    public void ShowPart(int part)
    {
        currentPart = part;
        // Row-major numbering: with 2 rows and 3 columns, part 4 gives row 1, column 1.
        int row = part / columns;
        int column = part % columns;

        ShowColumnAndRow(column, row);
    }


    public void ShowColumnAndRow(int column, int row)
    {
        // Each cell spans 1/columns by 1/rows of the texture, so row 1, column 1 of a 2x3 grid is
        // offset (1/3, 1/2).
        material.mainTextureOffset = new Vector2(1f / columns * column, 1f / rows * row);
    }

    public void Update()
    {
    }
}
