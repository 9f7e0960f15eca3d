/*
 * Carousel entry for a PercheminElement. BuildItem shows the element's icon on the item. When the
 * item enters the selection zone with the mouse released, the icon is also copied onto a shared
 * preview Image, found by the tag "Reference" under the carousel's grandparent. It listens to the
 * CarouselItemController on the same object, which must exist by Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class PercheminElementComponent : CarouselComponent
{
    public PercheminElement percheminElement;
    Image selectedComponentImage;

    CarouselItemController carouselItem;

    // Use this for initialization
    void Start()
    {
        carouselItem = GetComponent<CarouselItemController>();

        carouselItem.clickEvent += OnPercheminClick;
        carouselItem.selectedEvent += OnPercheminSelected;
        carouselItem.unselectedEvent += OnPercheminUnselected;
    }

    public override void BuildItem<T>(T item)
    {
        percheminElement = item as PercheminElement;

        // GetComponentInChildren also checks this object itself, so the first Image found in this
        // hierarchy receives the icon.
        GetComponentInChildren<UnityEngine.UI.Image>().sprite = percheminElement.icon;
    }

    private void OnPercheminClick(CarouselItemController item)
    {
        if (item.Selected)
        {

        }
    }
    private void OnPercheminSelected(CarouselItemController item)
    {
        if (!Input.GetMouseButton(0))
        {
            // The preview is searched for once and cached; while none has been found, the search
            // repeats on each selection.
            if (selectedComponentImage == null)
            {
                GameObject reference = GetComponentChild("Reference", carouselItem.carouselScript.transform.parent.parent);

                if (reference != null)
                    selectedComponentImage = reference.GetComponent<Image>();
            }

            if (selectedComponentImage != null)
            {
                selectedComponentImage.sprite = percheminElement.icon;
                selectedComponentImage.color = Color.white;
            }
        }
    }
    private void OnPercheminUnselected(CarouselItemController item)
    {
    }

    void PopConfirmation()
    {
    }

    /// <summary>
    /// Depth-first search by tag: it tests tr first, then each child subtree in order, and stops at
    /// the first hit by pushing i to childCount. It returns null when nothing under tr carries the
    /// tag.
    /// </summary>
    private GameObject GetComponentChild(string child, Transform tr)
    {
        GameObject reference = null;

        if (tr.tag == child)
            reference = tr.gameObject;
        else
        {
            for (int i = 0; i < tr.childCount; i++)
            {
                reference = GetComponentChild(child, tr.GetChild(i));

                if (reference != null)
                    i = tr.childCount;
            }
        }

        return reference;
    }

    public override CarouselComponent GetCarouselComponent()
    {
        return this;
    }
}
