/*
 * Collects the textures and animators the scene uses so they can be released together. At the end
 * of the first frame it walks every root object of the active scene and all their descendants. It
 * records sprite, UI image and material textures and animators, each only once. Other scripts add
 * textures through AddTextureStatic or start a new walk through RequestParseScene. The object
 * survives scene loads; when the Loading scene becomes active it hands itself to
 * SmoothSceneLoader. UnloadTextures unloads every recorded asset and destroys the manager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class TextureMemoryManager : MonoBehaviour
{
	public List<Texture> textureReferences;
	public List<Animator> animatorReferences;
	public static TextureMemoryManager instance = null;
	/// <summary>
	/// A newer instance replaces the static one.
	/// </summary>
	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
		tag = "Destroy-Zone";
	}

	/// <summary>
	/// Waiting for the end of the first frame means sprites assigned during the scene's first frame
	/// are included in the walk.
	/// </summary>
	IEnumerator Start()
	{
		yield return new WaitForEndOfFrame();
		ParseSceneObjects();
	}

	/// <summary>
	/// Roots whose name contains spirit, matched case-sensitively, are skipped together with their
	/// whole subtree. The children of the other roots go to ParseChilds, which recurses
	/// depth-first.
	/// </summary>
	private void ParseSceneObjects()
	{
		List<GameObject> objs = new List<GameObject>(SceneManager.GetActiveScene().GetRootGameObjects());
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < objs.Count; i++)
		{
			if (objs[i].name.Contains("spirit")) continue;
			TryExtractTextureUsed(objs[i].transform);
			int childCount = objs[i].transform.childCount;
			if (childCount > 0)
			{
				// One children list is reused for each root; ParseChilds is finished with it
				// before the next Clear.
				children.Clear();
				for (int j = 0; j < childCount; j++)
				{
					children.Add(objs[i].transform.GetChild(j));
				}
				ParseChilds(children);
			}
		}
	}

	private void ParseChilds(List<Transform> childs)
	{
		// Each recursion level builds its own subChild list, so clearing it for the next sibling
		// does not disturb the caller's list.
		List<Transform> subChild = new List<Transform>();
		for (int i = 0; i < childs.Count; i++)
		{
			TryExtractTextureUsed(childs[i].transform);
			int childCount = childs[i].transform.childCount;
			if (childCount > 0)
			{
				subChild.Clear();
				for (int j = 0; j < childCount; j++)
				{
					subChild.Add(childs[i].transform.GetChild(j));
				}
				ParseChilds(subChild);
			}
		}
	}

	/// <summary>
	/// Sprite and UI image textures are skipped when the object name or texture name contains
	/// Loading-. Mesh materials add every non-null main texture.
	/// </summary>
	private void TryExtractTextureUsed(Transform transform)
	{
		SpriteRenderer spriteRenderer = transform.GetComponent<SpriteRenderer>();
		Image ui = transform.GetComponent<Image>();
		MeshRenderer meshRenderer = transform.GetComponent<MeshRenderer>();
		Animator Anim = transform.GetComponent<Animator>();
		if (spriteRenderer != null && spriteRenderer.sprite != null && spriteRenderer.sprite.texture != null)
		{
			Texture2D sptrTexture = spriteRenderer.sprite.texture;
			if (!spriteRenderer.name.Contains("Loading-") && !sptrTexture.name.Contains("Loading-"))
				AddTexture(sptrTexture);
		}
		if (ui != null && ui.sprite != null && ui.sprite.texture != null)
		{
			Texture2D uiTexture = ui.sprite.texture;
			if (!ui.name.Contains("Loading-") && !uiTexture.name.Contains("Loading-"))
				AddTexture(uiTexture);
		}
		if (meshRenderer != null)
		{
			if (meshRenderer.materials != null)
			{
				if (meshRenderer.materials.Length > 0)
				{
					for (int i = 0; i < meshRenderer.materials.Length; i++)
					{
						if (meshRenderer.materials[i].mainTexture != null)
							AddTexture(meshRenderer.materials[i].mainTexture);
					}
				}

			}
		}
		if (Anim != null)
		{
			// Find with a reference comparison returns null when the animator is absent, so each
			// animator is added only once.
			if (animatorReferences.Find(delegate (Animator match)
			{
				if (match == Anim)
					return true;
				else
					return false;
			}) == null)
				animatorReferences.Add(Anim);
		}
	}

	/// <summary>
	/// Runs after each scene load; the manager is handed over only when the Loading scene is active
	/// and a SmoothSceneLoader exists.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		if (SceneManager.GetActiveScene().name == "Loading" && SmoothSceneLoader.instance != null)
		{
			SmoothSceneLoader.instance.AddTextureMemoryManager(this);
		}
	}

	/// <summary>
	/// Textures named Groupe 2 or Groupe 3 stay loaded, but Clear still drops their entries. For
	/// each animator, the clips currently playing on layer 0 are destroyed and unloaded, then the
	/// animator itself is unloaded. Both lists end up null and instance is cleared, so
	/// AddTextureStatic and RequestParseScene then return without acting.
	/// </summary>
	public void UnloadTextures()
	{
		if (textureReferences != null)
		{
			for (int i = 0; i < textureReferences.Count; i++)
			{
				if (textureReferences[i] != null)
				{
					if (textureReferences[i].name == "Groupe 2" || textureReferences[i].name == "Groupe 3")
						continue;
					Resources.UnloadAsset(textureReferences[i]);
					textureReferences[i] = null;
				}
			}

			textureReferences.Clear();
			textureReferences = null;
		}
		if (animatorReferences != null)
		{
			for (int i = 0; i < animatorReferences.Count; i++)
			{
				if (animatorReferences[i] != null)
				{
					AnimatorClipInfo[] animationClip = animatorReferences[i].GetCurrentAnimatorClipInfo(0);
					if (animationClip != null)
					{
						for (int j = 0; j < animationClip.Length; j++)
						{
							if (animationClip[j].clip != null)
							{
								DestroyImmediate(animationClip[j].clip, false);
								Resources.UnloadAsset(animationClip[j].clip);
							}
						}
					}
					animationClip = null;
					Resources.UnloadAsset(animatorReferences[i]);
					animatorReferences[i] = null;
				}
			}

			animatorReferences.Clear();
			animatorReferences = null;
		}
		instance = null;
		Destroy(gameObject);
	}

	/// <summary>
	/// The reference check keeps each texture only once. textureReferences must not be null, which
	/// holds until UnloadTextures runs.
	/// </summary>
	public void AddTexture(Texture texture)
	{
		if (textureReferences.Find(delegate (Texture match)
		{
			if (match == texture)
				return true;
			else
				return false;
		}) == null)
		{
			textureReferences.Add(texture);
		}
	}

	/// <summary>
	/// Returns silently when no manager exists, so callers need no check.
	/// </summary>
	public static void AddTextureStatic(Texture texture)
	{
		if (instance == null) return;
		if (instance.textureReferences.Find(delegate (Texture match)
		{
			if (match == texture)
				return true;
			else
				return false;
		}) == null)
		{
			instance.textureReferences.Add(texture);
		}
	}

	public static void RequestParseScene()
	{
		if (instance == null) return;
		instance.ParseSceneObjects();
	}
}
