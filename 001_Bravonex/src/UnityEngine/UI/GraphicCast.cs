/*
 * A Graphic with no vertices: invisible, yet still a target for UI raycasts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI {
public class GraphicCast : Graphic {
    protected override void OnFillVBO(System.Collections.Generic.List <UIVertex> vbo)
    {
        base.OnFillVBO (vbo);
        vbo.Clear ();
    }
}
}
