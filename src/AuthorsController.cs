/*
 * Builds and plays a scrolling credits screen. Start fills Container once, from the entries
 * Config.LoadAuthors returns, with a spacer at each end, and keeps only entries whose language
 * list is empty or names the current language. Show swaps the main menu for the credits canvas,
 * sizes both spacers to one screen height and starts Animate. Animate moves the list upward each
 * frame until its end scrolls into view or Hide clears the runnig flag, then restores the main
 * menu. Update toggles a pause on mouse release and closes the credits on a key press.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AuthorsController : MonoBehaviour
{
    public GameObject MainMenuContent;
    public Canvas CreditsCanvas;

    public GameObject Container;
    public Text Regular;
    public Text Header;
    public Image Logo;
    public GameObject Empty;

    public float Speed = 100;

    /// <summary>
    /// Leading and trailing spacers; Show sets both to one screen height so the list starts just
    /// below the screen and scrolls fully away at the end.
    /// </summary>
    private GameObject fst;
    private GameObject lst;

    /// <summary>
    /// Screen height in canvas units, set in Show and read by Animate's stop test.
    /// </summary>
    float screenRealSize;

    bool runnig;
    bool buttonPressed;

	void Start ()
    {
        Container.DeleteAllChildren();
        fst = AddEmpty();

        List<AuthorsElement> authors = Config.LoadAuthors();
        foreach (AuthorsElement auth in authors)
        {
            // An entry with no languages is shown in every language; otherwise "en, de" matches
            // when the current language equals either trimmed item.
            if (!String.IsNullOrEmpty(auth.languages))
            {
                var languages = auth.languages.Split(',');
                var found = false;
                foreach (var language in languages)
                {
                    if (language.Trim() == LocalizationManager.CurrentLanguage)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                    continue;
            }

            // Entries with any other type are skipped without adding anything.
            switch (auth.type)
            {
                case "logo":
                    AddLogo(auth.value);
                    break;
                case "text":
                    AddText(auth.value);
                    break;
                case "header":
                    AddHeader(auth.value);
                    break;
                case "empty":
                    AddEmpty();
                    break;
            }
        }
        
        lst = AddEmpty();

	}

    public void Show()
    {
        MainMenuContent.SetActive(false);

        Container.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        CreditsCanvas.gameObject.SetActive(true);
        // Pixel height divided by the canvas scale gives the height in the canvas's own units,
        // e.g. 1080 px at scale 1.5 is 720.
        screenRealSize = Camera.main.pixelHeight / CreditsCanvas.scaleFactor;
        fst.GetComponent<LayoutElement>().minHeight = screenRealSize;
        lst.GetComponent<LayoutElement>().minHeight = screenRealSize;
        StartCoroutine(Animate());
    }

    void Hide()
    {
        // Only clears the flag; Animate leaves its loop on its next frame and then restores the
        // menu.
        runnig = false;
    }

    private IEnumerator Animate()
    {
        runnig = true;

        var containerTransform = Container.GetComponent<RectTransform>();
        // Waits one frame before the container's height is read below.
        yield return null;

        buttonPressed = false;

        int size = (int)containerTransform.sizeDelta.y;

        while(runnig)
        {
            if (!buttonPressed)
            {
                Container.transform.localPosition += new Vector3(0, Speed * Time.deltaTime);
            }
            // Stops once the top spacer has scrolled past, e.g. size 3000 and screen 720 end the
            // loop when y passes 2280.
            if(containerTransform.anchoredPosition.y > size - screenRealSize)
            {
                runnig = false;
            }
            yield return null;
        }

        MainMenuContent.SetActive(true);
        CreditsCanvas.gameObject.SetActive(false);
    }

    private GameObject AddEmpty(int size = 100)
    {
        var item = Instantiate(Empty);
        item.transform.SetParent(Container.transform);
        // SetParent keeps world scale by default, so the local scale is reset to match the
        // container.
        item.transform.localScale = Vector3.one;
        item.GetComponent<LayoutElement>().minHeight = size;

        return item;
    }

    private void AddHeader(string value)
    {
        var item = Instantiate(Header);
        item.text = LocalizationManager.Get(value);
        item.transform.SetParent(Container.transform);
        item.transform.localScale = Vector3.one;
    }

    private void AddText(string value)
    {
        var item = Instantiate(Regular);
        item.text = LocalizationManager.Get(value);
        item.transform.SetParent(Container.transform);
        item.transform.localScale = Vector3.one;
    }

    private void AddLogo(string logo)
    {
        var item = Instantiate(Logo);
        item.sprite = LogoProvider.Get(logo);
        item.transform.SetParent(Container.transform);
        item.transform.localScale = Vector3.one;
        item.SetNativeSize();
    }

    void Update()
    {
        if (!CreditsCanvas.gameObject.activeSelf)
            return;

        // Each mouse release flips the pause, so a first click pauses and a second resumes.
        if(Input.GetMouseButtonUp(0))
        {
            buttonPressed = !buttonPressed;
        }
        if (Input.anyKey)
        {
            // On desktop, holding the left mouse button alone does not close the credits; on
            // mobile any input does.
            if (!Input.GetMouseButton(0) || InfoWrapper.IsMobile)
            {
                Hide();
            }
        }
    }
}
