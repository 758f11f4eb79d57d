// Stand-in for TextMeshPro (not the package's code): a text component holding its string.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = "";
    }
}
