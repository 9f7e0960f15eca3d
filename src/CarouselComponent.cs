/*
 * Base for carousel items: Carousel builds each one from a data entry and gives it pop-up
 * settings.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class CarouselComponent : MonoBehaviour
{
    public GameObject confirmPopUpHandGo;
    public float confirmPopUpHandTime;

	public abstract void BuildItem<T> (T item);
	
	public abstract CarouselComponent GetCarouselComponent ();
}
