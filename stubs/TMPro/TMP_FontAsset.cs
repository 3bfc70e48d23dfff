// Stand-in for TextMeshPro's TMP_FontAsset (TMPro): an asset naming its source font.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
        [SerializeField] Font m_SourceFontFile;

        public Font sourceFontFile => m_SourceFontFile;
    }
}
