/*
 * Carries the parchment build choices across scenes. Awake keeps the object alive with
 * DontDestroyOnLoad and tags it. LaunchMusicGame records the element selected in each of the five
 * carousels and loads "Music Game". CreatePerchemin and BackToEditor load the creation and
 * designer scenes. SelectCreatedPerchemin selects the last carousel item and then destroys this
 * object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class PercheminCreatorManager : MonoBehaviour
{
    public Carousel sheetComponentCarousel;
    public Carousel tissueComponentCarousel;
    public Carousel threadComponentCarousel;
    public Carousel rodComponentCarousel;
    public Carousel sealComponentCarousel;
    public BeatMusics beatMusics;
    public PercheminsSkins percheminTypes;
    public BeatPattern.PatternDifficulty difficulty;

    List<PercheminElement> _percheminBuildElements;
    public GameObject percheminPrefab;

    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        // Unity throws if the "Destroy-Zone" tag is not defined in the project's tag list.
        tag = "Destroy-Zone";
    }

	void Start ()
    {
        _percheminBuildElements = new List<PercheminElement>();
	}

    /// <summary>
    /// The list is created in Start, so this must run after Start. The order is always sheet,
    /// tissue, thread, rod, seal. The list is not cleared here, so each call appends five more
    /// entries.
    /// </summary>
    public void LaunchMusicGame()
    {
        _percheminBuildElements.Add(sheetComponentCarousel.GetSelectedItem().GetComponent<PercheminElementComponent>().percheminElement);
        _percheminBuildElements.Add(tissueComponentCarousel.GetSelectedItem().GetComponent<PercheminElementComponent>().percheminElement);
        _percheminBuildElements.Add(threadComponentCarousel.GetSelectedItem().GetComponent<PercheminElementComponent>().percheminElement);
        _percheminBuildElements.Add(rodComponentCarousel.GetSelectedItem().GetComponent<PercheminElementComponent>().percheminElement);
        _percheminBuildElements.Add(sealComponentCarousel.GetSelectedItem().GetComponent<PercheminElementComponent>().percheminElement);
        SceneManager.LoadScene("Music Game");
    }

    public void CreatePerchemin(float finalScore)
    {
        Debug.Log("Create perchemin with score : " + finalScore);

        SceneManager.LoadScene("PercheminCreation");
    }

    public void BackToEditor()
    {
        SceneManager.LoadScene("PercheminDesigner");
    }

    void OnSkip()
    {
        Debug.Log("Skip");
        CreatePerchemin(0);
    }

    /// <summary>
    /// The object is destroyed even when nothing was recorded and no selection is made.
    /// </summary>
    void SelectCreatedPerchemin()
    {
        if(_percheminBuildElements.Count > 0)
            Carousel.instance.SelectItem(Carousel.instance.components[Carousel.instance.components.Count - 1].GetComponent<CarouselItemController>());

        Destroy(this.gameObject);
    }
}
