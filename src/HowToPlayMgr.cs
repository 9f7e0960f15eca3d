/*
 * Tutorial browser with tabs. SelectItem highlights the matching entry in
 * highlightedImageElements, makes the chosen tutorial object visible through its CanvasGroup
 * alpha, and opens it at page 0. Each child of a tutorial object is one page with an Image.
 * DisplayTutorialPage shows one page, stores the current page and page count, and updates the
 * buttons and the counter text. NextPage and PreviousPage step through pages within those bounds.
 */
using UnityEngine;
using UnityEngine.UI;

public class HowToPlayMgr : MonoBehaviour
{
    public Image[] highlightedImageElements;

    public GameObject[] tutorialGOElements;

    public Text pagesTxt;

    public Button previous;
    public Button next;

    private int _selectedOption = 0;
    private int _currentPage = 0;
    private int _maxPage = 0;

    public void SelectItem(int index)
    {
        _selectedOption = index;
        HighlightOption(_selectedOption);
        DisplayTutorial(index);
    }

    public void NextPage()
    {
        // The page is incremented inline and the new value is passed on. With 3 pages, page 2 is
        // the last, so nothing happens.
        if(_currentPage < _maxPage - 1)
            DisplayTutorialPage(tutorialGOElements[_selectedOption], _currentPage += 1);
    }

    public void PreviousPage()
    {
        if (_currentPage > 0)
            DisplayTutorialPage(tutorialGOElements[_selectedOption], _currentPage -= 1);
    }

    private void DisplayTutorial(int index)
    {
        for (int i = 0; i < tutorialGOElements.Length; i++)
        {
            if (index == i)
            {
                // Hidden tutorials stay active; only their alpha changes.
                tutorialGOElements[i].GetComponent<CanvasGroup>().alpha = 1f;
                DisplayTutorialPage(tutorialGOElements[i], 0);
            }
            else
            {
                tutorialGOElements[i].GetComponent<CanvasGroup>().alpha = 0f;
            }
        }
    }

    private void DisplayTutorialPage(GameObject tutorialGO, int page)
    {
        _currentPage = page;
        // The page count is read again on every call, so it always matches the tutorial being
        // shown.
        _maxPage = tutorialGO.transform.childCount;

        for (int i = 0; i < tutorialGO.transform.childCount; i++)
        {
            if (i == page)
                tutorialGO.transform.GetChild(i).GetComponent<Image>().color = Color.white;
            else
                tutorialGO.transform.GetChild(i).GetComponent<Image>().color = new Color(0, 0, 0, 0);
        }

        // For example, with page 1 of 3 both buttons are enabled and the text reads "2 / 3".
        previous.interactable = _currentPage != 0 ? true : false;
        next.interactable = _currentPage < _maxPage - 1 ? true : false;

        pagesTxt.text = (_currentPage + 1) + " / " + _maxPage;
    }

    private void HighlightOption(int index)
    {
        for (int i = 0; i < highlightedImageElements.Length; i++)
        {
            if (index == i)
                highlightedImageElements[i].color = Color.white;
            else
                highlightedImageElements[i].color = new Color(0, 0, 0, 0);
        }
    }

    private void Start()
    {
        SelectItem(0);
    }

    private void Update()
    {

    }
}
