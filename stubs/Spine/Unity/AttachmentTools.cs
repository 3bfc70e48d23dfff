// Stand-in for spine-unity's AttachmentTools (Spine.Unity.AttachmentTools): repacking a skin's attachment images
// into one atlas. With no images, the repacked skin is a copy of the skin under the new name, its material a copy of
// the given one and its texture a new blank texture set on that material.
using UnityEngine;

namespace Spine.Unity.AttachmentTools
{
    public static class AtlasUtilities
    {
        public static Skin GetRepackedSkin(this Skin o, string newName, Material materialPropertySource,
            out Material outputMaterial, out Texture2D outputTexture)
        {
            var repacked = new Skin(newName);
            repacked.AddSkin(o);
            outputTexture = new Texture2D(1024, 1024, TextureFormat.RGBA32, false) { name = newName };
            outputMaterial = materialPropertySource != null ? new Material(materialPropertySource) : new Material(Shader.Find("Spine/Skeleton"));
            outputMaterial.name = newName;
            outputMaterial.SetTexture("_MainTex", outputTexture);
            return repacked;
        }
    }
}
