/*
 * Runs a Unity main menu. It builds skin and font shop items from serialized data, groups them
 * into fixed-size pages that are shown one page at a time, spawns one daily bonus item per
 * configured price, and keeps these views in step with PlayerPrefs keys such as UsedSkin,
 * UsedFont, CurrentDayValue, ButtonPositions and PopupRated. Initialize does the one-time building
 * while isFirstInit is true and refreshes coins, game mode text and the daily bonus on every call.
 * The daily bonus panel or LoadingAnimation then reveals the center objects, and LoadingAnimation
 * clears isFirstInit. Panels slide in and out through coroutines that switch on a raycast-blocking
 * panel while they move. Pressing play goes through a connection check before GameManager starts
 * the game.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Facebook.Unity;

public class MenuUIManager : MonoBehaviour
{
    /// <summary>
    /// Read by ClickFreeCoinPanel. When it is false and a connection exists, the games JSON is
    /// requested again and the connection notification is shown instead of the free coin panel.
    /// </summary>
    [HideInInspector] public bool isFreeCoinPanelInit;
    /// <summary>
    /// When true, Initialize opens the rate-us panel, and ClickRateUsPanel sets it back to false,
    /// so each request shows the panel once.
    /// </summary>
    [HideInInspector] public bool isShowRateUsPanel;

    //Fields
    public static MenuUIManager instance;

    /// <summary>
    /// CheckLocalizationTextFormat overwrites all three formats with translated text at the start
    /// of every Initialize. They are used as composite format strings whose {0} receives a coin
    /// count, a day number or the game mode.
    /// </summary>
    [HeaderAttribute("Text Formats")]
    [SerializeField] string earnCoinTextFormat;
    [SerializeField] string gameModeTextFormat;
    public string dailyBonusDayTextFormat;

    [HeaderAttribute("Other")]
    [SerializeField] int skinsPanelItemCountOnView;
    [SerializeField] int fontsPanelItemCountOnView;
    /// <summary>
    /// Prefabs that are cloned once per data entry, under the matching content transform.
    /// </summary>
    [SerializeField] ItemInShop skinItemTemplate;
    [SerializeField] ItemInShop fontItemTemplate;
    [SerializeField] DailyBonusItem dailyBonusItemTemplate;
    [SerializeField] Transform skinsPanelContent;
    [SerializeField] Transform fontsPanelContent;
    [SerializeField] Transform dailyBonusContent;

    [SerializeField] Text coinText;
    [SerializeField] Text earnCoinText;
    [SerializeField] Text gameModeText;

    [SerializeField] GameObject skinsPanel;
    [SerializeField] GameObject fontsPanel;
    [SerializeField] GameObject settingsPanel;
    [SerializeField] GameObject earnCoinPanel;
    [SerializeField] GameObject tutorialPanel;
    [SerializeField] GameObject blackPanel;
    [SerializeField] GameObject ignoreRaycastPanel;
    [SerializeField] GameObject internetConnectionNotification;
    [SerializeField] GameObject loadingText;
    [SerializeField] GameObject connectionText;
    [SerializeField] GameObject loadingImage;
    /// <summary>
    /// Hidden while ConnectionAnimation runs. Shown again after LoadingAnimation finishes, when the
    /// daily bonus panel is closed or skipped, or when the connection notification is closed.
    /// </summary>
    [SerializeField] GameObject[] centerGameObjects;

    /// <summary>
    /// One daily bonus item is spawned per entry, so the array length is the number of days.
    /// CheckDailyBonus clamps the stored day to this count.
    /// </summary>
    [SerializeField] int[] dailyBonusPrices;
    /// <summary>
    /// Indexed by the Languages value, so the order must match that enum from English through
    /// Portuguese.
    /// </summary>
    [SerializeField] Sprite[] localizationIcons;

    public int freeCoinPanelItemCountOnView;
    public Transform freeCoinPanelContent;
    public Button[] freeCoinButtons;
    public Color videoAdsAvailableColor;
    public Color videoAdsNotAvailableColor;
    public int videoAdsPrice;
    /// <summary>
    /// Sorted by skinShowingIndex before spawning. skinName is matched against the UsedSkin
    /// preference and also forms the "&lt;name&gt;Color" key of the skin's saved color.
    /// </summary>
    public SkinItemData[] skinItemDatas;
    public FontItemData[] fontItemDatas;
    public InputField nameInputField;
    public Button skinsPanelExitButton;
    public Button fontPanelExitButton;
    public Image skinsButtonImage;
    public Image skinsPlayerBodyImage;
    public Text fontsButtonText;
    public FreeCoinItem freeCoinItemTemplate;
    public Sprite videoAdsSprite;
    public GameObject freeCoinPanel;
    public GameObject dailyBonusPanel;
    public GameObject rateUsPanel;
    public Sprite googlePlayStoreSprite;
    public Sprite appStoreSprite;
    public Sprite facebookSprite;
    public Sprite twitterSprite;
    public Sprite instagramSprite;
    public Sprite youtubeSprite;

    [HeaderAttribute("SettingsPanel")]
    [SerializeField] Image flagImage;
    [SerializeField] Button buttonPositionLeftButton;
    [SerializeField] Button buttonPositionRightButton;
    [SerializeField] Color activatedButtonColor;
    [SerializeField] Color deactivatedButtonColor;

    /// <summary>
    /// Set when the first play press opens the tutorial instead. Closing the tutorial then calls
    /// ClickPlayButton again and clears this flag.
    /// </summary>
    bool playTutorial;
    /// <summary>
    /// Stays true until LoadingAnimation finishes. It gates the one-time building in Initialize and
    /// decides whether the menu reveal plays the spinner or shows the center objects at once.
    /// </summary>
    bool isFirstInit = true;
    /// <summary>
    /// Holds the running games JSON request so ClickFreeCoinPanel can stop it before starting a new
    /// one.
    /// </summary>
    IEnumerator myGamesJSONRoutine;
    /// <summary>
    /// Page numbers into spawnedSkinItems, spawnedFontItems and spawnedFreeCoinItem. The arrow
    /// handlers keep each one between 0 and the page count minus one.
    /// </summary>
    int skinPanelShowingCurrentIndex;
    int fontPanelShowingCurrentIndex;
    int freeCoinPanelShowingCurrentIndex;
    /// <summary>
    /// Parsed from Lean's current language name on the first Initialize, so the enum names must
    /// equal the Lean language names exactly.
    /// </summary>
    Languages currentLanguage;

    /// <summary>
    /// Each entry is one page of at most the page size of items. The entries are in showing-index
    /// order.
    /// </summary>
    [HideInInspector] public List<SkinsPanelContentData> spawnedSkinItems = new List<SkinsPanelContentData>();
    [HideInInspector] public List<FontsPanelContentData> spawnedFontItems = new List<FontsPanelContentData>();
    [HideInInspector] public List<MyGamesData> spawnedMyGamesData = new List<MyGamesData>();
    [HideInInspector] public List<FreeCoinPanelContentData> spawnedFreeCoinItem = new List<FreeCoinPanelContentData>();
    [HideInInspector] public List<DailyBonusItem> spawnedDailyBonusItems = new List<DailyBonusItem>();
    [HideInInspector] public FreeCoinItem videoAdsFreeCoinItem;

    /// <summary>
    /// The first instance constructed becomes the shared instance. Later instances leave it
    /// unchanged.
    /// </summary>
    public MenuUIManager()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    /// <summary>
    /// Shows the loading text and spinner, then rotates the spinner by 20 degrees every 0.07 s for
    /// one second, which is about 14 steps. After that it reveals the center objects and clears
    /// isFirstInit, so later Initialize calls skip building and later menu reveals skip the
    /// spinner.
    /// </summary>
    IEnumerator LoadingAnimation()
    {
        loadingText.SetActive(true);
        loadingImage.SetActive(true);
        // InvokeRepeating and CancelInvoke look the method up by its name string, so renaming
        // LoadingImageAnimation stops the spinner without a compile error.
        InvokeRepeating("LoadingImageAnimation", 0.07f, 0.07f);

        yield return new WaitForSeconds(1.0f);

        loadingText.SetActive(false);
        loadingImage.SetActive(false);
        CancelInvoke("LoadingImageAnimation");

        ChangeCenterGameObjectStatus(true);
        isFirstInit = false;
    }

    /// <summary>
    /// Hides the center objects and spins for one second, then checks the connection. On success
    /// GameManager starts the game. Otherwise the notification slides in, and the center objects
    /// stay hidden until ClickExitButton closes that notification.
    /// </summary>
    IEnumerator ConnectionAnimation()
    {
        ChangeCenterGameObjectStatus(false);

        connectionText.SetActive(true);
        loadingImage.SetActive(true);
        InvokeRepeating("LoadingImageAnimation", 0.07f, 0.07f);

        yield return new WaitForSeconds(1.0f);

        connectionText.SetActive(false);
        loadingImage.SetActive(false);
        CancelInvoke("LoadingImageAnimation");

        if (GameManager.instance.CheckInternetConnection())
        {
            GameManager.instance.StartGame();
        }
        else
        {
            internetConnectionNotification.SetActive(true);
            StartCoroutine(PanelAnimationIn(internetConnectionNotification.transform));
        }
    }

    /// <summary>
    /// Slides a panel toward local (0,0) over about one second of scaled time. Each frame lerps
    /// from the current position with a growing t, so movement speeds up as it goes. For example,
    /// at t = 0.5 the panel covers half of its remaining distance in that frame, and the first
    /// frame, with t = 0, does not move it. The black panel is left on, and the raycast blocker
    /// stops clicks until the slide ends.
    /// </summary>
    IEnumerator PanelAnimationIn(Transform panelTransform)
    {
        ignoreRaycastPanel.SetActive(true);
        blackPanel.SetActive(true);
        Vector2 mNewPosition = new Vector2(0, 0);
        for (float t = 0.0f; t < 1.0f; t += Time.deltaTime * 1.0f)
        {
            if (panelTransform != null)
            {
                panelTransform.localPosition = Vector2.Lerp(panelTransform.localPosition, mNewPosition, t);
                // The cast drops z, so only x and y are compared. Unity's Vector2 equality allows
                // a tiny tolerance, so the loop can stop before t reaches 1.
                if ((Vector2)panelTransform.localPosition == mNewPosition)
                {
                    break;
                }
            }

            yield return null;
        }
        ignoreRaycastPanel.SetActive(false);
    }

    /// <summary>
    /// Works like PanelAnimationIn but targets y = -1080, the same parked position that
    /// ClickFreeCoinPanel and ClickExitButton assign directly. It hides the black panel at the
    /// start and deactivates the panel once the slide ends.
    /// </summary>
    IEnumerator PanelAnimationOut(Transform panelTransform)
    {
        ignoreRaycastPanel.SetActive(true);
        blackPanel.SetActive(false);
        Vector2 mNewPosition = new Vector2(0, 0);
        mNewPosition.y = -1080;
        for (float t = 0.0f; t < 1.0f; t += Time.deltaTime * 1.0f)
        {
            if (panelTransform != null)
            {
                panelTransform.localPosition = Vector2.Lerp(panelTransform.localPosition, mNewPosition, t);
                if ((Vector2)panelTransform.localPosition == mNewPosition)
                {
                    break;
                }
            }

            yield return null;
        }
        panelTransform.gameObject.SetActive(false);
        ignoreRaycastPanel.SetActive(false);
    }

    void ChangeCenterGameObjectStatus(bool status)
    {
        for (int i = 0; i < centerGameObjects.Length; i++)
        {
            centerGameObjects[i].SetActive(status);
        }
    }

    /// <summary>
    /// Sorts the skin data by showing index, clones the template for each entry and copies the data
    /// onto the clone, then cuts the clones into pages. For example, 7 skins with a page size of 3
    /// give pages of 3, 3 and 1 items. It ends by showing the page at the current index, which is 0
    /// on the first build.
    /// </summary>
    void InitSkinsPanel()
    {
        //Sort With ShowingIndex
        var itemList = skinItemDatas.OrderBy(skin => skin.skinShowingIndex).ToList();
        List<ItemInShop> items = new List<ItemInShop>();
        for (int i = 0; i < itemList.Count; i++)
        {
            ItemInShop item = Instantiate(skinItemTemplate, Vector2.zero, Quaternion.identity, skinsPanelContent);
            item.gameObject.name = itemList[i].skinName;
            item.skinItemData.skinSprite = itemList[i].skinSprite;
            item.skinItemData.skinName = itemList[i].skinName;
            item.skinItemData.skinPrice = itemList[i].skinPrice;
            item.skinItemData.skinShowingIndex = itemList[i].skinShowingIndex;
            item.skinImage.sprite = item.skinItemData.skinSprite;
            // Sizes the image to the sprite's pixel size, so differently sized skin sprites keep
            // their own proportions.
            item.skinImage.SetNativeSize();
            items.Add(item);
        }

        //Spawn
        int j = 0;
        while (j < items.Count)
        {
            SkinsPanelContentData sPCD = new SkinsPanelContentData();
            // A full page is made while at least a page size of items remain. Otherwise the last,
            // shorter page takes the rest.
            if ((items.Count - j) >= skinsPanelItemCountOnView)
            {
                sPCD.skinItems = new ItemInShop[skinsPanelItemCountOnView];
            }
            else //Last Spawned
            {
                sPCD.skinItems = new ItemInShop[items.Count - j];
            }

            for (int k = 0; k < sPCD.skinItems.Length; k++)
            {
                sPCD.skinItems[k] = items[k + j];
            }
            spawnedSkinItems.Add(sPCD);

            // The step is a full page even after the short last page, which moves j past the count
            // and ends the loop.
            j += skinsPanelItemCountOnView;
        }

        CheckSkinsPanel();
    }

    /// <summary>
    /// Same build as InitSkinsPanel, for fonts: it sorts by fontShowingIndex, assigns each clone
    /// its font, pages the clones by fontsPanelItemCountOnView and shows the current page.
    /// </summary>
    void InitFontsPanel()
    {
        //Sort With ShowingIndex
        var itemList = fontItemDatas.OrderBy(font => font.fontShowingIndex).ToList();
        List<ItemInShop> items = new List<ItemInShop>();
        for (int i = 0; i < itemList.Count; i++)
        {
            ItemInShop item = Instantiate(fontItemTemplate, Vector2.zero, Quaternion.identity, fontsPanelContent);
            item.gameObject.name = itemList[i].fontName;
            item.fontItemData.fontValue = itemList[i].fontValue;
            item.fontItemData.fontName = itemList[i].fontName;
            item.fontItemData.fontPrice = itemList[i].fontPrice;
            item.fontItemData.fontShowingIndex = itemList[i].fontShowingIndex;
            item.fontText.font = item.fontItemData.fontValue;
            items.Add(item);
        }

        //Spawn
        int j = 0;
        while (j < items.Count)
        {
            FontsPanelContentData fPCD = new FontsPanelContentData();
            if ((items.Count - j) >= fontsPanelItemCountOnView)
            {
                fPCD.fontItems = new ItemInShop[fontsPanelItemCountOnView];
            }
            else //Last Spawned
            {
                fPCD.fontItems = new ItemInShop[items.Count - j];
            }

            for (int k = 0; k < fPCD.fontItems.Length; k++)
            {
                fPCD.fontItems[k] = items[k + j];
            }
            spawnedFontItems.Add(fPCD);

            j += fontsPanelItemCountOnView;
        }

        CheckFontsPanel();
    }

    /// <summary>
    /// Creates one item per price, with a 1-based index that matches CurrentDayValue. For example,
    /// 7 prices give Day1 to Day7 with indexes 1 to 7.
    /// </summary>
    void InitDailyBonusPanel()
    {
        for (int i = 0; i < dailyBonusPrices.Length; i++)
        {
            DailyBonusItem dbItem = Instantiate(dailyBonusItemTemplate, Vector2.zero, Quaternion.identity, dailyBonusContent);
            dbItem.gameObject.name = "Day" + (i + 1).ToString();
            dbItem.index = i + 1;
            dbItem.price = dailyBonusPrices[i];
            spawnedDailyBonusItems.Add(dbItem);
        }
    }

    /// <summary>
    /// Finds the spawned skin whose name equals the saved UsedSkin, scanning every page. With
    /// duplicate names the last match wins. UsedSkin must name a spawned skin, because item stays
    /// null otherwise and is used below. The button then shows that skin's sprite, and the body
    /// image takes the color saved under "&lt;name&gt;Color".
    /// </summary>
    void CheckSkinsButtonImage()
    {
        string usedSkin = PlayerPrefs.GetString("UsedSkin");
        ItemInShop item = null;
        for (int i = 0; i < spawnedSkinItems.Count; i++)
        {
            for (int j = 0; j < spawnedSkinItems[i].skinItems.Length; j++)
            {
                if (spawnedSkinItems[i].skinItems[j].skinItemData.skinName == usedSkin)
                {
                    item = spawnedSkinItems[i].skinItems[j];
                }
            }
        }

        string key = item.skinItemData.skinName + "Color";
        Color color = PlayerPrefsX.GetColor(key);
        skinsPlayerBodyImage.color = color;
        skinsButtonImage.sprite = item.skinItemData.skinSprite;
        skinsButtonImage.SetNativeSize();
    }

    /// <summary>
    /// Same lookup as CheckSkinsButtonImage, keyed on UsedFont. UsedFont must name a spawned font,
    /// and the button text takes that font.
    /// </summary>
    void CheckFontsButtonText()
    {
        string usedFont = PlayerPrefs.GetString("UsedFont");
        ItemInShop item = null;
        for (int i = 0; i < spawnedFontItems.Count; i++)
        {
            for (int j = 0; j < spawnedFontItems[i].fontItems.Length; j++)
            {
                if (spawnedFontItems[i].fontItems[j].fontItemData.fontName == usedFont)
                {
                    item = spawnedFontItems[i].fontItems[j];
                }
            }
        }

        fontsButtonText.font = item.fontItemData.fontValue;
    }

    /// <summary>
    /// Activates only the items on page skinPanelShowingCurrentIndex and deactivates all others.
    /// Initialize runs on every item, hidden or not, and the exit button is made interactable
    /// again.
    /// </summary>
    void CheckSkinsPanel()
    {
        for (int i = 0; i < spawnedSkinItems.Count; i++)
        {
            for (int j = 0; j < spawnedSkinItems[i].skinItems.Length; j++)
            {
                if (skinPanelShowingCurrentIndex != i)
                {
                    spawnedSkinItems[i].skinItems[j].gameObject.SetActive(false);
                }
                else
                {
                    spawnedSkinItems[i].skinItems[j].gameObject.SetActive(true);
                }
                spawnedSkinItems[i].skinItems[j].Initialize();
            }
        }
        skinsPanelExitButton.interactable = true;
    }

    /// <summary>
    /// Font version of CheckSkinsPanel, driven by fontPanelShowingCurrentIndex.
    /// </summary>
    void CheckFontsPanel()
    {
        for (int i = 0; i < spawnedFontItems.Count; i++)
        {
            for (int j = 0; j < spawnedFontItems[i].fontItems.Length; j++)
            {
                if (fontPanelShowingCurrentIndex != i)
                {
                    spawnedFontItems[i].fontItems[j].gameObject.SetActive(false);
                }
                else
                {
                    spawnedFontItems[i].fontItems[j].gameObject.SetActive(true);
                }
                spawnedFontItems[i].fontItems[j].Initialize();
            }
        }
        fontPanelExitButton.interactable = true;
    }

    /// <summary>
    /// Decides whether to show the daily bonus panel from the whole days since LastPlayedTime.
    /// Under 1 day hides the panel. Exactly 1 day keeps the streak and activates the item for the
    /// stored day. Any other value, including negative values from a clock set back, resets the
    /// streak to day 1. When the panel stays hidden, the menu is revealed here; otherwise
    /// ExitDailyBonusPanel reveals it later.
    /// </summary>
    void CheckDailyBonus()
    {
        // GetInt returns 0 for a missing key, so a first run starts at day 1.
        if (PlayerPrefs.GetInt("CurrentDayValue") == 0)
        {
            PlayerPrefs.SetInt("CurrentDayValue", 1);
        }

        if (string.IsNullOrEmpty(PlayerPrefs.GetString("LastPlayedTime")))
        {
            // A missing time is stored as DateTime.MinValue. The elapsed time is then very large,
            // so a first run takes the reset branch and shows the panel with day 1 active. Both
            // Convert calls use the current culture's date format, so the stored string and the
            // parse must agree on culture.
            PlayerPrefs.SetString("LastPlayedTime", Convert.ToString(DateTime.MinValue));
        }

        int currentDayValue = PlayerPrefs.GetInt("CurrentDayValue");
        string lastPlayedTime = PlayerPrefs.GetString("LastPlayedTime");
        DateTime lastPlayedTimeToDateTime = Convert.ToDateTime(lastPlayedTime);
        DateTime nowTime = DateTime.Now;
        // TimeSpan.Days counts whole days and truncates. For example, 30 hours and 47 hours both
        // give 1, and 48 hours gives 2.
        TimeSpan timeBetween = nowTime.Subtract(lastPlayedTimeToDateTime);

        // Past the last item, the streak stays on the last day. For example, with 7 items a stored
        // 9 activates day 7. The clamp is not written back to PlayerPrefs.
        if (currentDayValue > spawnedDailyBonusItems.Count)
        {
            currentDayValue = spawnedDailyBonusItems.Count;
        }

        if (timeBetween.Days == 0)
        {
            dailyBonusPanel.SetActive(false);
        }
        else if (timeBetween.Days == 1)
        {
            dailyBonusPanel.SetActive(true);
            for (int i = 0; i < spawnedDailyBonusItems.Count; i++)
            {
                if ((currentDayValue) == (i + 1))
                {
                    spawnedDailyBonusItems[i].active = true;
                }
                else
                {
                    spawnedDailyBonusItems[i].active = false;
                }

                spawnedDailyBonusItems[i].Initialize();
            }
        }
        else
        {
            dailyBonusPanel.SetActive(true);
            // The reset is saved so the next visit counts from day 1.
            PlayerPrefs.SetInt("CurrentDayValue", 1);
            currentDayValue = 1;
            for (int i = 0; i < spawnedDailyBonusItems.Count; i++)
            {
                if ((currentDayValue) == (i + 1))
                {
                    spawnedDailyBonusItems[i].active = true;
                }
                else
                {
                    spawnedDailyBonusItems[i].active = false;
                }

                spawnedDailyBonusItems[i].Initialize();
            }
        }

        if (!dailyBonusPanel.activeInHierarchy)
        {
            if (isFirstInit)
            {
                StartCoroutine(LoadingAnimation());
            }
            else
            {
                ChangeCenterGameObjectStatus(true);
            }
        }
    }

    /// <summary>
    /// Sets Lean's language by enum name and reloads the text formats. Only the game mode text is
    /// refreshed at once; the earn-coin text takes the new format on its next ShowEarnCoinPanel.
    /// </summary>
    void ChangeCurrentLanguage()
    {
        Lean.Localization.LeanLocalization.CurrentLanguage = currentLanguage.ToString();
        CheckLocalizationTextFormat();
        CheckGameModeText();
    }

    /// <summary>
    /// Returns the page that holds the used skin or font, by counting the multiples of the page
    /// size that do not exceed its showing index. For example, with a page size of 4 and a showing
    /// index of 9, k takes the values 4 and 8, so the result is 2. This matches the built pages
    /// only when showing indexes run 0 to n-1 without gaps. If no item matches, it returns 0.
    /// </summary>
    int FindItemPanelShowingIndex(ItemInShop.ItemType type)
    {
        int index = 0;
        switch (type)
        {
            case ItemInShop.ItemType.Skin:
                string usedSkin = PlayerPrefs.GetString("UsedSkin");
                for (int i = 0; i < spawnedSkinItems.Count; i++)
                {
                    for (int j = 0; j < spawnedSkinItems[i].skinItems.Length; j++)
                    {
                        var compareSkinData = spawnedSkinItems[i].skinItems[j].skinItemData;
                        if (compareSkinData.skinName == usedSkin)
                        {
                            for (int k = skinsPanelItemCountOnView; k <= compareSkinData.skinShowingIndex; k += skinsPanelItemCountOnView)
                            {
                                index++;
                            }
                            // This break leaves only the inner loop. The outer loop continues
                            // through the remaining pages.
                            break;
                        }
                    }
                }
                break;
            case ItemInShop.ItemType.Font:
                string usedFont = PlayerPrefs.GetString("UsedFont");
                for (int i = 0; i < spawnedFontItems.Count; i++)
                {
                    for (int j = 0; j < spawnedFontItems[i].fontItems.Length; j++)
                    {
                        var compareFontData = spawnedFontItems[i].fontItems[j].fontItemData;
                        if (compareFontData.fontName == usedFont)
                        {
                            for (int k = fontsPanelItemCountOnView; k <= compareFontData.fontShowingIndex; k += fontsPanelItemCountOnView)
                            {
                                index++;
                            }
                            break;
                        }
                    }
                }
                break;
        }
        return index;
    }

    /// <summary>
    /// Vector3.back is the negative z axis, so each call turns the spinner 20 degrees clockwise on
    /// screen.
    /// </summary>
    void LoadingImageAnimation()
    {
        loadingImage.transform.Rotate(Vector3.back * 20.0f);
    }

    /// <summary>
    /// ButtonPositions -1 highlights the left button and 1 the right button. Any other value,
    /// including 0 when the key is unset, leaves both buttons deactivated. The flag sprite follows
    /// currentLanguage by index.
    /// </summary>
    void CheckSettingsPanel()
    {
        int buttonPositions = PlayerPrefs.GetInt("ButtonPositions");
        buttonPositionLeftButton.image.color = deactivatedButtonColor;
        buttonPositionRightButton.image.color = deactivatedButtonColor;
        if (buttonPositions == -1)
        {
            buttonPositionLeftButton.image.color = activatedButtonColor;
        }
        if (buttonPositions == 1)
        {
            buttonPositionRightButton.image.color = activatedButtonColor;
        }

        flagImage.sprite = localizationIcons[(int)currentLanguage];
    }

    public void Initialize()
    {
        CheckLocalizationTextFormat();
        if (isFirstInit)
        {
            // Runs only on the first pass, so repeated calls do not clone the items again.
            InitSkinsPanel();
            InitFontsPanel();
            InitDailyBonusPanel();
            if (GameManager.instance.internetConnection)
            {
                StartCoroutine(myGamesJSONRoutine = GameManager.instance.GetMyGamesJSON());
            }
            // Enum.Parse is case-sensitive and throws when Lean's language name has no matching
            // member.
            currentLanguage = (Languages)Enum.Parse(typeof(Languages), Lean.Localization.LeanLocalization.CurrentLanguage);
        }
        // These calls need the items built above. CheckDailyBonus reads spawnedDailyBonusItems,
        // and the skin and font checks search the pages for the used items.
        CheckDailyBonus();
        UpdateCoinText();
        CheckGameModeText();
        CheckSkinItems();
        CheckFontItems();

        if (isShowRateUsPanel)
        {
            ClickRateUsPanel();
        }
    }

    public void UpdateCoinText()
    {
        // The coin balance is read through ZPlayerPrefs rather than PlayerPrefs, so it must be
        // written through the same class.
        coinText.text = ZPlayerPrefs.GetInt("Coin").ToString();
    }

    public void CheckSkinItems()
    {
        for (int i = 0; i < spawnedSkinItems.Count; i++)
        {
            for (int j = 0; j < spawnedSkinItems[i].skinItems.Length; j++)
            {
                spawnedSkinItems[i].skinItems[j].Initialize();
            }
        }

        CheckSkinsButtonImage();
    }

    public void CheckFontItems()
    {
        for (int i = 0; i < spawnedFontItems.Count; i++)
        {
            for (int j = 0; j < spawnedFontItems[i].fontItems.Length; j++)
            {
                spawnedFontItems[i].fontItems[j].Initialize();
            }
        }

        CheckFontsButtonText();
    }

    /// <summary>
    /// The panel starts sliding before the text is set. Both happen in the same frame, so the first
    /// visible frame already shows the new amount.
    /// </summary>
    public void ShowEarnCoinPanel(int coin)
    {
        earnCoinPanel.SetActive(true);
        StartCoroutine(PanelAnimationIn(earnCoinPanel.transform));
        earnCoinText.text = string.Format(earnCoinTextFormat, coin);
    }

    public void CheckGameModeText()
    {
        gameModeText.text = string.Format(gameModeTextFormat, GameManager.instance.currentGameMode);
    }

    /// <summary>
    /// The 2x2 size is only a placeholder, because LoadImage resizes the texture to the image data.
    /// The sprite pivot is the bottom-left corner. Bytes that are not an image give null.
    /// </summary>
    public Sprite LoadNewSprite(byte[] fileData, float PixelsPerUnit = 100.0f)
    {
        // Load PNG or JPG image data into a Texture2D, assign this texture to a new sprite and return its reference
        Texture2D spriteTexture = new Texture2D(2, 2);
        Sprite NewSprite = new Sprite();
        Texture2D SpriteTexture;

        if (spriteTexture.LoadImage(fileData)) // Load the imagedata into the texture (size is set automatically)
        {
            SpriteTexture = spriteTexture;
        }
        else
        {
            return null;
        }

        // With the default of 100 pixels per unit, a 256-pixel-wide image spans 2.56 world units.
        NewSprite = Sprite.Create(SpriteTexture, new Rect(0, 0, SpriteTexture.width, SpriteTexture.height), new Vector2(0, 0), PixelsPerUnit);

        return NewSprite;
    }

    /// <summary>
    /// Same paging as CheckSkinsPanel, over spawnedFreeCoinItem and
    /// freeCoinPanelShowingCurrentIndex.
    /// </summary>
    public void CheckFreeCoinPanel()
    {
        for (int i = 0; i < spawnedFreeCoinItem.Count; i++)
        {
            for (int j = 0; j < spawnedFreeCoinItem[i].freeCoinItem.Length; j++)
            {
                if (freeCoinPanelShowingCurrentIndex != i)
                {
                    spawnedFreeCoinItem[i].freeCoinItem[j].gameObject.SetActive(false);
                }
                else
                {
                    spawnedFreeCoinItem[i].freeCoinItem[j].gameObject.SetActive(true);
                }
                spawnedFreeCoinItem[i].freeCoinItem[j].Initialize();
            }
        }
    }

    /// <summary>
    /// The lookup keys are the English format strings themselves, placeholder included.
    /// </summary>
    public void CheckLocalizationTextFormat()
    {
        earnCoinTextFormat = Lean.Localization.LeanLocalization.GetTranslationText("Earn {0}");
        dailyBonusDayTextFormat = Lean.Localization.LeanLocalization.GetTranslationText("Day {0}");
        gameModeTextFormat = Lean.Localization.LeanLocalization.GetTranslationText("Game Mode : {0}");
    }

    /*
     *Button Section
     */
    public enum ExitType
    {
        /// <summary>
        /// UI buttons pass these positions as ints to ClickExitButton, so reordering the members
        /// changes which panel a button closes.
        /// </summary>
        InternetConnectionNotification,
        SkinsPanel,
        FreeCoinPanel,
        SettingsPanel,
        EarnCoinPanel,
        FontsPanel,
        TutorialPanel,
        RateUsPanel
    }

    public enum Languages
    {
        /// <summary>
        /// The order must match localizationIcons, and each name must match a Lean language name.
        /// Max comes after the last real language and cannot be reached, because
        /// ClickLanguageArrowButton clamps the range to English through Portuguese.
        /// </summary>
        English,
        Chinese,
        Spanish,
        German,
        Korean,
        French,
        Russian,
        Japanese,
        Italian,
        Turkish,
        Portuguese,
        Max
    }

    /// <summary>
    /// The first press ever opens the tutorial and records FirstPlay. Closing the tutorial calls
    /// this method again, and it then takes the connection path.
    /// </summary>
    public void ClickPlayButton()
    {
        if (PlayerPrefs.GetInt("FirstPlay") == 1)
        {
            StartCoroutine(ConnectionAnimation());
        }
        else
        {
            ClickTutorialButton();
            PlayerPrefs.SetInt("FirstPlay", 1);
            playTutorial = true;
        }
    }

    public void ClickLeaderBoardButton()
    {
        Social.ShowLeaderboardUI();
    }

    public void ClickSettingsButton()
    {
        settingsPanel.SetActive(true);
        StartCoroutine(PanelAnimationIn(settingsPanel.transform));
        CheckSettingsPanel();
    }

    public void ClickGameModeLeftArrowButton()
    {
        // The left arrow wraps from the first mode to Tag, and the right arrow wraps from Last
        // back to FFA. Together they treat Tag as the last real mode before Last.
        int currentModeInteger = (int)(GameManager.instance.currentGameMode);
        currentModeInteger--;

        if (currentModeInteger < 0)
        {
            currentModeInteger = (int)GameManager.GameMode.Tag;
        }

        GameManager.instance.currentGameMode = (GameManager.GameMode)currentModeInteger;
        CheckGameModeText();
    }

    public void ClickGameModeRightArrowButton()
    {
        int currentModeInteger = (int)(GameManager.instance.currentGameMode);
        currentModeInteger++;

        if (currentModeInteger >= (int)GameManager.GameMode.Last)
        {
            currentModeInteger = (int)GameManager.GameMode.FFA;
        }

        GameManager.instance.currentGameMode = (GameManager.GameMode)currentModeInteger;
        CheckGameModeText();
    }

    /// <summary>
    /// Each time the panel opens, it jumps to the page that holds the used skin rather than the
    /// last page viewed.
    /// </summary>
    public void ClickSkinsPanel()
    {
        skinsPanel.SetActive(true);
        StartCoroutine(PanelAnimationIn(skinsPanel.transform));
        skinPanelShowingCurrentIndex = FindItemPanelShowingIndex(ItemInShop.ItemType.Skin);
        CheckSkinsPanel();
    }

    /// <summary>
    /// Each time the panel opens, it jumps to the page that holds the used font.
    /// </summary>
    public void ClickFontsPanel()
    {
        fontsPanel.SetActive(true);
        StartCoroutine(PanelAnimationIn(fontsPanel.transform));
        fontPanelShowingCurrentIndex = FindItemPanelShowingIndex(ItemInShop.ItemType.Font);
        CheckFontsPanel();
    }

    /// <summary>
    /// Refreshes the stored connection flag first, then takes one of three paths. With the panel
    /// built and online, it opens the free coin panel at page 0. With the panel not built but
    /// online, it restarts the games JSON request and shows the notification. Offline, it only
    /// shows the notification. In all three paths the skins and fonts panels are closed.
    /// </summary>
    public void ClickFreeCoinPanel()
    {
        GameManager.instance.internetConnection = GameManager.instance.CheckInternetConnection();
        if (isFreeCoinPanelInit && GameManager.instance.internetConnection)
        {
            freeCoinPanelShowingCurrentIndex = 0;
            CheckFreeCoinPanel();

            skinsPanel.SetActive(false);
            fontsPanel.SetActive(false);
            freeCoinPanel.SetActive(true);
            StartCoroutine(PanelAnimationIn(freeCoinPanel.transform));
            videoAdsFreeCoinItem.Initialize();
        }
        else if (!isFreeCoinPanelInit && GameManager.instance.internetConnection)
        {
            if (myGamesJSONRoutine != null)
            {
                // Stopping the old request first means only one request runs, and the field always
                // refers to the latest one.
                StopCoroutine(myGamesJSONRoutine);
            }
            StartCoroutine(myGamesJSONRoutine = GameManager.instance.GetMyGamesJSON());
            internetConnectionNotification.SetActive(true);
            StartCoroutine(PanelAnimationIn(internetConnectionNotification.transform));

            skinsPanel.SetActive(false);
            fontsPanel.SetActive(false);
            // The panels are snapped to the parked position without animation, so a later
            // PanelAnimationIn slides them up from below again.
            skinsPanel.transform.localPosition = new Vector2(0, -1080);
            fontsPanel.transform.localPosition = new Vector2(0, -1080);
        }
        else
        {
            internetConnectionNotification.SetActive(true);
            StartCoroutine(PanelAnimationIn(internetConnectionNotification.transform));

            skinsPanel.SetActive(false);
            fontsPanel.SetActive(false);
            skinsPanel.transform.localPosition = new Vector2(0, -1080);
            fontsPanel.transform.localPosition = new Vector2(0, -1080);
        }
    }

    public void ClickTutorialButton()
    {
        tutorialPanel.SetActive(true);
        StartCoroutine(PanelAnimationIn(tutorialPanel.transform));
    }

    public void ClickRateUsPanel()
    {
        rateUsPanel.SetActive(true);
        StartCoroutine(PanelAnimationIn(rateUsPanel.transform));
        isShowRateUsPanel = false;
    }

    /// <summary>
    /// Gives the same reveal that CheckDailyBonus gives when the panel is not shown.
    /// </summary>
    public void ExitDailyBonusPanel()
    {
        dailyBonusPanel.SetActive(false);
        if (isFirstInit)
        {
            StartCoroutine(LoadingAnimation());
        }
        else
        {
            ChangeCenterGameObjectStatus(true);
        }
    }

    /// <summary>
    /// Takes an int so UI button events can pass it. Values outside ExitType match no case and do
    /// nothing.
    /// </summary>
    public void ClickExitButton(int exitTypeIndex)
    {
        ExitType exitType = (ExitType)exitTypeIndex;
        switch (exitType)
        {
            case ExitType.InternetConnectionNotification:
                StartCoroutine(PanelAnimationOut(internetConnectionNotification.transform));
                // Restores the center objects that ConnectionAnimation hid.
                ChangeCenterGameObjectStatus(true);
                break;
            case ExitType.SkinsPanel:
                StartCoroutine(PanelAnimationOut(skinsPanel.transform));
                break;
            case ExitType.FreeCoinPanel:
                StartCoroutine(PanelAnimationOut(freeCoinPanel.transform));
                skinsPanel.transform.localPosition = new Vector2(0, -1080);
                fontsPanel.transform.localPosition = new Vector2(0, -1080);
                break;
            case ExitType.SettingsPanel:
                StartCoroutine(PanelAnimationOut(settingsPanel.transform));
                break;
            case ExitType.EarnCoinPanel:
                StartCoroutine(PanelAnimationOut(earnCoinPanel.transform));
                // Closing the earn-coin panel also closes the free coin panel and parks the skins
                // and fonts panels.
                ClickExitButton((int)ExitType.FreeCoinPanel);
                break;
            case ExitType.FontsPanel:
                StartCoroutine(PanelAnimationOut(fontsPanel.transform));
                break;
            case ExitType.TutorialPanel:
                StartCoroutine(PanelAnimationOut(tutorialPanel.transform));
                if (playTutorial)
                {
                    // FirstPlay is already 1 at this point, so this starts the connection
                    // animation.
                    ClickPlayButton();
                    playTutorial = false;
                }
                break;
            case ExitType.RateUsPanel:
                StartCoroutine(PanelAnimationOut(rateUsPanel.transform));
                // PopupRated is set to 1 whether the panel is dismissed or rated.
                PlayerPrefs.SetInt("PopupRated", 1);
                break;
        }
    }

    /// <summary>
    /// Only -1 and 1 act, and the page stays within 0 to count minus one. For example, with 3 pages
    /// at page 2, a press of +1 is ignored.
    /// </summary>
    public void ClickSkinsPanelArrow(int direction)
    {
        if (direction == -1 && skinPanelShowingCurrentIndex > 0)
        {
            skinPanelShowingCurrentIndex--;
            CheckSkinsPanel();
        }
        else if (direction == 1 && skinPanelShowingCurrentIndex < spawnedSkinItems.Count - 1)
        {
            skinPanelShowingCurrentIndex++;
            CheckSkinsPanel();
        }
    }

    public void ClickFontsPanelArrow(int direction)
    {
        if (direction == -1 && fontPanelShowingCurrentIndex > 0)
        {
            fontPanelShowingCurrentIndex--;
            CheckFontsPanel();
        }
        else if (direction == 1 && fontPanelShowingCurrentIndex < spawnedFontItems.Count - 1)
        {
            fontPanelShowingCurrentIndex++;
            CheckFontsPanel();
        }
    }

    public void ClickFreeCoinPanelArrow(int direction)
    {
        if (direction == -1 && freeCoinPanelShowingCurrentIndex > 0)
        {
            freeCoinPanelShowingCurrentIndex--;
            CheckFreeCoinPanel();
        }
        else if (direction == 1 && freeCoinPanelShowingCurrentIndex < spawnedFreeCoinItem.Count - 1)
        {
            freeCoinPanelShowingCurrentIndex++;
            CheckFreeCoinPanel();
        }
    }

    /// <summary>
    /// Both choices slide the panel out and set PopupRated. Only goStore opens the store link from
    /// GameManager.
    /// </summary>
    public void ClickRateStarButton(bool goStore)
    {
        if (goStore)
        {
            Application.OpenURL(GameManager.instance.androidURL);
            StartCoroutine(PanelAnimationOut(rateUsPanel.transform));
        }
        else
        {
            StartCoroutine(PanelAnimationOut(rateUsPanel.transform));
        }
        PlayerPrefs.SetInt("PopupRated", 1);
    }

    public void ClickRateUsButton()
    {
        Application.OpenURL(GameManager.instance.androidURL);
        PlayerPrefs.SetInt("PopupRated", 1);
    }

    /// <summary>
    /// Expects -1 for left or 1 for right, the values CheckSettingsPanel highlights.
    /// </summary>
    public void ClickButtonPositionsButton(int value)
    {
        PlayerPrefs.SetInt("ButtonPositions", value);
        CheckSettingsPanel();
    }

    /// <summary>
    /// Steps the language by value and clamps it, with no wraparound. For example, +1 from
    /// Portuguese (10) gives 11, which is clamped back to Portuguese, and -1 from English gives -1,
    /// which becomes English. The flag updates before the language change is applied.
    /// </summary>
    public void ClickLanguageArrowButton(int value)
    {
        currentLanguage = (Languages)((int)currentLanguage + value);
        if ((int)currentLanguage >= (int)Languages.Portuguese)
        {
            currentLanguage = Languages.Portuguese;
        }
        if ((int)currentLanguage <= 0)
        {
            currentLanguage = Languages.English;
        }

        CheckSettingsPanel();
        ChangeCurrentLanguage();
    }
}
