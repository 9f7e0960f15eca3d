/*
 * Stores miniature, category and unicType as fields, while AffinityIcon is fetched by key on each
 * access.
 */
using System;
using UnityEngine;

[Serializable]
public class JinRaiType : BaseC
{
	public Sprite jinraiMiniatureType;

	public JinRaiCategory category;

	public string unicType;

	public Sprite AffinityIcon
	{
		get
		{
			return this.GetObject<Sprite>("AffinityIcon");
		}
	}
}
