/*
 * Shows a comic-style sound-effect sprite at a world position. The static StartRandomAnimation
 * picks a type, and the first matching entry in ressources decides whether the single-sprite
 * holder or the two-sprite holder is used. That holder is placed, tilted and optionally mirrored,
 * its sprites are filled from ressources, and an Animator trigger plays it. The last instance to
 * run Awake serves every static call, and calls made while no instance exists are dropped.
 */
using System;
using UnityEngine;

public class OnomatopoeiaManager : MonoBehaviour
{
	//onomatopoeia obect
	public GameObject holderSinglePart;

	public SpriteRenderer  spriteSinglePart;

	public GameObject holderTwoPart;

	public enum OnomatopoeiaTypes
	{
		Bam,
		Bram,
		Fwom,
		Fwoosh,
		Paf,
		Punch,
		None
	}

	[Serializable]
	public struct OnomatopoeiaRessource
	{
		public OnomatopoeiaTypes type;
		public Boolean haveSeveralPart;
		public int part;
		public Sprite sprite;

	}


	public OnomatopoeiaRessource[] ressources = new OnomatopoeiaRessource[6];
	//animation
	public Animator animator;

	//holderRotation
	public float angleHolder = 20f;




	//sprite for more then one
	public SpriteRenderer[] spriteTwoPart= new SpriteRenderer[2];

	private static OnomatopoeiaManager _instance=null;

	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// Flipping mirrors the x scale and negates the tilt, so with angleHolder 20 the holder turns
	/// -20 degrees instead of 20. Sprites are filled before the trigger fires, so the animation
	/// starts on the new images.
	/// </summary>
	private void StartAnimation(bool isSeveralPart, OnomatopoeiaTypes type, Vector3 position, bool haveToFlip)
	{
		Vector3 rotationAngle;
		Vector3 scaleHolder;
		if (haveToFlip)
		{
			rotationAngle= new Vector3(0, 0, -angleHolder);
			scaleHolder = new Vector3(-1f, 1f, 1f);
		}
		else
		{
			rotationAngle = new Vector3(0, 0, angleHolder);
			scaleHolder = new Vector3(1, 1, 1);
		}
		if (!isSeveralPart)
		{
			holderSinglePart.transform.position = position;
			holderSinglePart.transform.localScale = scaleHolder;
			holderSinglePart.transform.rotation = Quaternion.Euler(rotationAngle);
			FillSingleSprite(type);
			
			animator.SetTrigger("Single");
		}
		else
		{
			holderTwoPart.transform.position = position;
			holderTwoPart.transform.localScale = scaleHolder;
			holderTwoPart.transform.rotation = Quaternion.Euler(rotationAngle);
			FillTwoSprite(type);
			
			animator.SetTrigger("Two");
		}
	}

	/// <summary>
	/// Uses the first entry with this type. If no entry matches, the previous sprite stays on
	/// screen.
	/// </summary>
	private void FillSingleSprite(OnomatopoeiaTypes type)
	{
		for (int i = 0; i < ressources.Length ; i++)
		{
			if(ressources[i].type==type)
			{
				spriteSinglePart.sprite = ressources[i].sprite;
				return;
			}
		}
	}

	/// <summary>
	/// Every entry of this type writes its sprite into the slot given by its part value. A part
	/// outside 0 to spriteTwoPart.Length-1 is skipped, and a slot with no matching entry keeps its
	/// old sprite.
	/// </summary>
	private void FillTwoSprite(OnomatopoeiaTypes type)
	{
		int j = -1;
		for (int i = 0; i < ressources.Length; i++)
		{
			j =  ressources[i].part;
			if (ressources[i].type == type && j < spriteTwoPart.Length && j>=0)
			{
				spriteTwoPart[j].sprite = ressources[i].sprite;
			}
		}
	}

	/// <summary>
	/// Returns the flag of the first entry with this type, or false when the type has no entry.
	/// </summary>
	private Boolean TypeHasSeveralPart(OnomatopoeiaTypes type)
	{
		for (int i = 0; i < ressources.Length; i++)
		{
			if (ressources[i].type == type)
			{
				return ressources[i].haveSeveralPart;
			}
		}
		return false;
	}

	public static void StartRandomAnimation(Vector3 position, bool haveToFlip)
	{
		if (_instance == null) return;
		// Integer Range excludes its upper bound, so only Bam, Bram, Fwom, Fwoosh or Paf can come
		// out.
		OnomatopoeiaTypes type = (OnomatopoeiaTypes)UnityEngine.Random.Range(0, 5);

	    Boolean  isSeveralPart=_instance.TypeHasSeveralPart(type);
		_instance.StartAnimation(isSeveralPart, type, position, haveToFlip);
	}

	void OnDestroy()
	{
		_instance = null;
		for (int i = 0; i < ressources.Length; i++)
		{
			ressources[i].sprite = null;
		}
		ressources = null;
	}
}
