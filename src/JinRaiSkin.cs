/*
 * Exposes one skin's sprites and particle objects as read-only properties that call inherited
 * lookup helpers on each access instead of storing them. The first seven build a path from the
 * class name, the instance's Name and a key, so a skin named X asks for "JinRaiSkin/X/middleBg"
 * for MiddleBg.
 */
using System;
using UnityEngine;

[Serializable]
public class JinRaiSkin : BaseC
{
	public int jinraiTypeId;

	public Sprite StartBgPair
	{
		get
		{
			// typeof(JinRaiSkin).Name stays "JinRaiSkin" even on a subclass, unlike
			// GetType().Name, so the folder prefix never changes.
			return this.GetPathObject<Sprite>($"{typeof(JinRaiSkin).Name}/{Name}/startBgPair");
		}
	}

	public Sprite StartBgImpair
	{
		get
		{
			return this.GetPathObject<Sprite>($"{typeof(JinRaiSkin).Name}/{Name}/startBgImpair");
		}
	}

	public Sprite MiddleBg
	{
		get
		{
			return this.GetPathObject<Sprite>($"{typeof(JinRaiSkin).Name}/{Name}/middleBg");
		}
	}

	public Sprite EndBg
	{
		get
		{
			return this.GetPathObject<Sprite>($"{typeof(JinRaiSkin).Name}/{Name}/endBg");
		}
	}

	public Sprite FirstCartouche
	{
		get
		{
			return this.GetPathObject<Sprite>($"{typeof(JinRaiSkin).Name}/{Name}/firstCartouche");
		}
	}

	public Sprite MiddleCartouche
	{
		get
		{
			return this.GetPathObject<Sprite>($"{typeof(JinRaiSkin).Name}/{Name}/middleCartouche");
		}
	}

	public Sprite EndCartouche
	{
		get
		{
			return this.GetPathObject<Sprite>($"{typeof(JinRaiSkin).Name}/{Name}/endCartouche");
		}
	}

	public Sprite SlotPref
	{
		get
		{
			// From here on, each property passes only a bare key, with no type or Name segment.
			return this.GetObject<Sprite>("slotPref");
		}
	}

	public Sprite MiniStartOdd
	{
		get
		{
			return this.GetObject<Sprite>("miniStartOdd");
		}
	}

	public Sprite MiniStartEvenL
	{
		get
		{
			return this.GetObject<Sprite>("miniStartEvenL");
		}
	}

	public Sprite MiniStartEvenR
	{
		get
		{
			return this.GetObject<Sprite>("miniStartEvenR");
		}
	}

	public Sprite MiniMiddleL
	{
		get
		{
			return this.GetObject<Sprite>("miniMiddleL");
		}
	}

	public Sprite MiniMiddleR
	{
		get
		{
			return this.GetObject<Sprite>("miniMiddleR");
		}
	}

	public Sprite MiniEndL
	{
		get
		{
			return this.GetObject<Sprite>("miniEndL");
		}
	}

	public Sprite MiniEndR
	{
		get
		{
			return this.GetObject<Sprite>("miniEndR");
		}
	}

	public GameObject Particle
	{
		get
		{
			// The same GetObject helper is called with a GameObject type argument instead of
			// Sprite.
			return this.GetObject<GameObject>("particle");
		}
	}

	public GameObject ParticleP2
	{
		get
		{
			return this.GetObject<GameObject>("particleP2");
		}
	}
}
