/*
 * On Start, registers the inspector-assigned textures with TextureMemoryManager, then clears its
 * own references to them.
 */
using UnityEngine;
public class TextureMemoryTagger : MonoBehaviour
{
	public Texture[] textureToTag;

	void Start() { TagTextures(); }

	public void TagTextures()
	{
		if (textureToTag == null) return;
		for (int i = 0; i < textureToTag.Length; i++)
		{
			TextureMemoryManager.AddTextureStatic(textureToTag[i]);
			textureToTag[i] = null;
		}
		textureToTag = null;
	}
}
