using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

public class CutoutMaskUI : Image {
     Material m_base_material;
     Material m_cutout_material;
     public override Material materialForRendering {
         get {
             // One copy of the base material, made again only when the base changes, with the
             // stencil test inverted so the image shows only outside the mask.
             Material base_material = base.materialForRendering;
             if (m_cutout_material != null && m_base_material == base_material) return m_cutout_material;
             if (m_cutout_material != null) Destroy(m_cutout_material);
             m_base_material = base_material;
             Material material = new Material(base_material);
             material.SetInt("_StencilComp", (int)CompareFunction.NotEqual);
             m_cutout_material = material;
             return material;
         }
     }
}
