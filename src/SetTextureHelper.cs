/*
 * In Awake, _MainTex is set through a MaterialPropertyBlock, leaving the shared material asset
 * unmodified.
 */
using UnityEngine;

public class SetTextureHelper : MonoBehaviour
{
    public Texture Texture;
    public MeshRenderer MeshRenderer;

    void Awake()
    {
		MaterialPropertyBlock props = new MaterialPropertyBlock();
		props.SetTexture("_MainTex", Texture);
		MeshRenderer.SetPropertyBlock(props);
    }
}
