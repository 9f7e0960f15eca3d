// Missing game type, written from its callers: an image (the spirit's weapon, shield...) that plays its "Change" animation when it is given a new sprite.
using UnityEngine;
using UnityEngine.UI;

public class AnimOnChange : MonoBehaviour
{
	public void Change(Sprite sprite)
	{
		Image image = GetComponent<Image>();
		if (image != null) image.sprite = sprite;

		Animator animator = GetComponent<Animator>();
		if (animator != null) animator.SetTrigger("Change");
	}
}
