using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

public class CutoutMaskUI : Image {
     public override Material materialForRendering {
         get {
             // A new material each get, with the stencil test inverted so the image shows only
             // outside the mask.
             Material material = new Material(base.materialForRendering);
             material.SetInt("_StencilComp", (int)CompareFunction.NotEqual);
             return material;
         }
     }
}
