/*
 * Shows a series of manga pages one tap at a time, and each page reveals its frames before the
 * next page replaces it. OpenMangaPanel takes an array of page ids and asks AssetVariantsManager
 * for the first page and the one after it. That manager gets a reference to this component in
 * Awake. InstantiateMangaPage parents a page prefab under contentTransform, and ScreenIsTapped
 * later feeds it the preloaded prefab held in _nextPagePrefab. Once the last page has no frames
 * left, a tap unloads its bundle and reports the end to StoryModeManager. _canTap blocks input
 * from each page change until ShowFirstFrame runs one second after the page is created.
 */
using System.Collections.Generic;
using UnityEngine;

public class MangaPanelDisplay : MonoBehaviour
{
    /// <summary>
    /// Maps page ids 1 to 20 to their bundle and asset names. Every id in the array given to
    /// OpenMangaPanel must be a key here, or the lookup throws KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<int, MangaAssetInfo> mangaAssetInfoMap = new Dictionary<int, MangaAssetInfo>
    {
        { 1, new MangaAssetInfo("variants/manga/page1", "Manga_Page_1") },
        { 2, new MangaAssetInfo("variants/manga/page2", "Manga_Page_2") },
        { 3, new MangaAssetInfo("variants/manga/page3", "Manga_Page_3") },
        { 4, new MangaAssetInfo("variants/manga/page4", "Manga_Page_4") },
        { 5, new MangaAssetInfo("variants/manga/page5", "Manga_Page_5") },
        { 6, new MangaAssetInfo("variants/manga/page6", "Manga_Page_6") },
        { 7, new MangaAssetInfo("variants/manga/page7", "Manga_Page_7") },
        { 8, new MangaAssetInfo("variants/manga/page8", "Manga_Page_8") },
        { 9, new MangaAssetInfo("variants/manga/page9", "Manga_Page_9") },
        { 10, new MangaAssetInfo("variants/manga/page10", "Manga_Page_10") },
        { 11, new MangaAssetInfo("variants/manga/page11", "Manga_Page_11") },
        { 12, new MangaAssetInfo("variants/manga/page12", "Manga_Page_12") },
        { 13, new MangaAssetInfo("variants/manga/page13", "Manga_Page_13") },
        { 14, new MangaAssetInfo("variants/manga/page14", "Manga_Page_14") },
        { 15, new MangaAssetInfo("variants/manga/page15", "Manga_Page_15") },
        { 16, new MangaAssetInfo("variants/manga/page16", "Manga_Page_16") },
        { 17, new MangaAssetInfo("variants/manga/page17", "Manga_Page_17") },
        { 18, new MangaAssetInfo("variants/manga/page18", "Manga_Page_18") },
        { 19, new MangaAssetInfo("variants/manga/page19", "Manga_Page_19") },
        { 20, new MangaAssetInfo("variants/manga/page20", "Manga_Page_20") }
    };

    private Animator _myAnimator;

    private CanvasGroup _myCanvasGroup;

    private PanelController _myPanelController;

    private StoryModeManager _myStoryModeManager;

    private AssetVariantsManager _myAssetVariantsManager;

    private UISFXManager _myUISFXManager;

    /// <summary>
    /// Must be a RectTransform, because Awake casts it. Every page instance is parented under it.
    /// </summary>
    public Transform contentTransform;

    private GameObject _nextPagePrefab;

    private MangaSinglePageDisplay _currentSinglePageDisplay;

    /// <summary>
    /// Page ids in display order. _currentPageIndex indexes this array, not mangaAssetInfoMap.
    /// </summary>
    private int[] _pageIndexArray;

    private int _currentPageIndex;

    /// <summary>
    /// Stays false from Awake until ShowFirstFrame runs, and again from each page change until the
    /// new page shows its first frame. Taps during loading or transitions are therefore ignored.
    /// </summary>
    private bool _canTap;

    /// <summary>
    /// Write-only. PreLoadNextPageIfExists clears it before requesting the next page, so null means
    /// the next page has not arrived yet.
    /// </summary>
    public GameObject nextPagePrefab
    {
        set
        {
            _nextPagePrefab = value;
        }
    }

    private void Awake()
    {
        _myAnimator = GetComponent<Animator>();
        _myCanvasGroup = GetComponent<CanvasGroup>();
        _myPanelController = new PanelController(_myAnimator, _myCanvasGroup);

        _myStoryModeManager = StoryModeManager.singleton;
        _myStoryModeManager.myMangaPanelDisplay = this;
        _myAssetVariantsManager = AssetVariantsManager.singleton;
        _myAssetVariantsManager.myMangaPanelDisplay = this;
        _myUISFXManager = UISFXManager.singleton;

        _canTap = false;

        // Both anchors sit at the middle, so the content is centred with a fixed 2732 by 1536 size
        // whatever the parent's size.
        RectTransform contentRectTransform = (RectTransform)contentTransform;
        contentRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        contentRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        contentRectTransform.sizeDelta = new Vector2(2732f, 1536f);
    }

    public void OpenMangaPanel(int[] pageIndexArray)
    {
        // State is reset only when the panel controller's OpenPanel returns true. The array must
        // hold at least one id, because element 0 is read at once.
        if (_myPanelController.OpenPanel())
        {
            _pageIndexArray = pageIndexArray;
            _currentPageIndex = 0;
            // The first page is requested with the flag true, and PreLoadNextPageIfExists requests
            // the second with false. For {3, 7} that means page 3 now and page 7 preloaded.
            _myAssetVariantsManager.LoadMangaSinglePageFromAssetBundle(mangaAssetInfoMap[_pageIndexArray[_currentPageIndex]].assetBundleName, mangaAssetInfoMap[_pageIndexArray[_currentPageIndex]].assetName, true);
            PreLoadNextPageIfExists();
        }
    }

    public void InstantiateMangaPage(GameObject mangaPageGameObject)
    {
        Transform temp = Instantiate(mangaPageGameObject).transform;
        temp.SetParent(contentTransform, false);
        // The new instance becomes the tap target. The old one is only faded out by
        // ScreenIsTapped, not destroyed here.
        _currentSinglePageDisplay = temp.GetComponent <MangaSinglePageDisplay>();
        // Invoke looks the method up by name, so renaming ShowFirstFrame breaks this call without
        // a compile error.
        Invoke("ShowFirstFrame", 1.0f);
    }

    public void ScreenIsTapped()
    {
        if (!_canTap)
        {
            return;
        }
        // The click sound plays for every accepted tap, including one that only finds the next
        // page still loading.
        _myUISFXManager.AToggleIsClicked();
        // True means the page revealed another frame, so the tap is used up there.
        if (_currentSinglePageDisplay.OnTapScreen())
        {
            return;
        }
        _canTap = false;
        // With {3, 7}: at index 1, 1 >= 1 finishes the manga, and at index 0 the tap moves on to
        // page 7.
        if (_currentPageIndex >= _pageIndexArray.Length - 1)
        {
            _myAssetVariantsManager.UnloadAssetBundle(mangaAssetInfoMap[_pageIndexArray[_currentPageIndex]].assetBundleName);
            _myStoryModeManager.OnMangaFinished();
        }
        else
        {
            // The next page is still loading, so taps are re-enabled and a later tap can try
            // again.
            if (_nextPagePrefab == null)
            {
                _canTap = true;
                return;
            }
            _currentSinglePageDisplay.FadeOut();
            // The current bundle is unloaded before the index moves, because the lookup uses
            // _currentPageIndex.
            _myAssetVariantsManager.UnloadAssetBundle(mangaAssetInfoMap[_pageIndexArray[_currentPageIndex]].assetBundleName);
            _currentPageIndex += 1;
            // InstantiateMangaPage schedules ShowFirstFrame, which restores _canTap one second
            // later.
            InstantiateMangaPage(_nextPagePrefab);
            PreLoadNextPageIfExists();
        }
    }

    public void CloseMangaPanel()
    {
        // Only the current page fades here. The panel itself closes one second later through a
        // name-based Invoke.
        _currentSinglePageDisplay.FadeOut();
        Invoke("FadeOutMangaPanel", 1.0f);
    }

    private void ShowFirstFrame()
    {
        _canTap = true;
        // Reveals the first frame without a tap, so each page opens already showing one frame. The
        // bool result is ignored.
        _currentSinglePageDisplay.OnTapScreen();
    }

    private void PreLoadNextPageIfExists()
    {
        _nextPagePrefab = null;
        // On the last page nothing is requested and _nextPagePrefab stays null.
        if (_currentPageIndex < _pageIndexArray.Length - 1)
        {
            _myAssetVariantsManager.LoadMangaSinglePageFromAssetBundle(mangaAssetInfoMap[_pageIndexArray[_currentPageIndex + 1]].assetBundleName, mangaAssetInfoMap[_pageIndexArray[_currentPageIndex + 1]].assetName, false);
        }
    }
    private void FadeOutMangaPanel()
    {
        _myPanelController.ClosePanel();
    }
}
