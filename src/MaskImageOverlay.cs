using UnityEngine;
using UnityEngine.UI;

public class MaskImageOverlay : Image
{
    public override Material materialForRendering
    {
        get
        {
            // A new material is built on every get and is never destroyed.
            Material mat = new Material(base.materialForRendering);

            // _StencilComp is declared in mask shader - 6 = "NOTEQUAL" and overlaps outside the mask
            // 8 = "ALWAYS" to ignore the stencil mask entirely.
            mat.SetInt("_StencilComp", 6);
            return mat;
        }
    }
}
