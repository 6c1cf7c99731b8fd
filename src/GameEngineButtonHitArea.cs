/*
 * Graphic that builds an empty mesh, so nothing is drawn while the element's rect can still act as
 * a UI raycast target.
 */
using UnityEngine;

using UnityEngine.UI;

public class GameEngineButtonHitArea : Graphic {

    protected override void OnPopulateMesh(VertexHelper vh) {
        vh.Clear();
    }
}
