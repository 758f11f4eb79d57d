using UnityEngine;
using UnityEngine.UI;

public class MaskImageOverlay : Image
{
    private Material _baseMaterial;
    private Material _overlayMaterial;

    public override Material materialForRendering
    {
        get
        {
            // The material is built again only when the base material changes, and the old one
            // is destroyed.
            Material baseMaterial = base.materialForRendering;
            if (_overlayMaterial != null)
            {
                if (baseMaterial == _baseMaterial)
                {
                    return _overlayMaterial;
                }
                Destroy(_overlayMaterial);
            }
            _baseMaterial = baseMaterial;
            Material mat = new Material(baseMaterial);

            // _StencilComp is declared in mask shader - 6 = "NOTEQUAL" and overlaps outside the mask
            // 8 = "ALWAYS" to ignore the stencil mask entirely.
            mat.SetInt("_StencilComp", 6);
            _overlayMaterial = mat;
            return mat;
        }
    }
}
