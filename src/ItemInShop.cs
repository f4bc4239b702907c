/*
 * Drives one shop entry for a skin or font. Initialize reads the unlock flag, a PlayerPrefs int
 * keyed by the item's name, and the in-use name, then shows one of two views: a locked view with a
 * coin or social buy button, or an unlocked view the player can select. ClickBuyButton either
 * spends coins or, for social items, unlocks without cost and opens a link, and then asks
 * MenuUIManager to recheck the skin or font items. Skins also keep a colour from GameManager's
 * palette, saved per skin through PlayerPrefsX. The colour methods share currentColorIndex.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ItemInShop : MonoBehaviour {

	/// <summary>
	/// Chooses which data field and which PlayerPrefs keys an entry uses. FreeCoin entries get no
	/// state changes in Initialize or ClickItemButton.
	/// </summary>
	public enum ItemType
	{
		Skin,
		Font,
		FreeCoin,
	}

    /// <summary>
    /// Values match the purchaseIndex passed to ClickBuyButton. 0 is a coin purchase, and 1 to 4
    /// are the social buttons that Initialize wires up for showing indices 1 to 4.
    /// </summary>
    public enum PurchaseType
    {
        Coin,
        Facebook,
        Youtube,
        Instagram,
        Twitter,
        Length,
    }

	public ItemType itemType ;

	/// <summary>
	/// Only the field that matches itemType is read.
	/// </summary>
	public SkinItemData skinItemData ;
	public FontItemData fontItemData ;

	public Image skinImage;
	public Image playerBodyImage;
	public Text fontText ;
	public Text coinText;
	public Text numberText ;
	public Image lockImage;
	public Image colorPreview;
	public Button buyButton ;
    public Button customBuyButton;
	public Button backgroundButton;
	/// <summary>
	/// buyDefaultColor is put back after the error flash and whenever Initialize shows a locked
	/// item.
	/// </summary>
	public Color buyDefaultColor;
	public Color buyErrorColor ;
	public GameObject colorPanel;

	/// <summary>
	/// Index into GameManager.instance.inGameObjectColors. Initialize sets it for skins, and
	/// ClickColorArrow keeps it inside the array.
	/// </summary>
	private int currentColorIndex;

	/// <summary>
	/// Turns the buy button to the error colour and blocks it and the panel's exit button for 1.25
	/// seconds, so the player can neither retry nor close the panel during the flash. FreeCoin and
	/// any other type use the skins panel exit button.
	/// </summary>
	IEnumerator BuyErrorAnimation()
	{
        Button mExitButton;

        switch (itemType)
        {
            case ItemType.Skin:
                mExitButton = MenuUIManager.instance.skinsPanelExitButton;
                break;
            case ItemType.Font:
                mExitButton = MenuUIManager.instance.fontPanelExitButton;
                break;
            case ItemType.FreeCoin:
                mExitButton = MenuUIManager.instance.skinsPanelExitButton;
                break;
            default:
                mExitButton = MenuUIManager.instance.skinsPanelExitButton;
                break;
		}

        mExitButton.interactable = false;
		buyButton.image.color = buyErrorColor;
		buyButton.interactable = false ;
		yield return new WaitForSeconds (1.25f) ;
		buyButton.image.color = buyDefaultColor;
		buyButton.interactable = true ;
		mExitButton.interactable = true ;
	}

	/// <summary>
	/// Shows the palette colour at currentColorIndex on both the preview swatch and the body image,
	/// so the index must be set first.
	/// </summary>
	void CheckSkinColor()
	{
		Color currentColor = GameManager.instance.inGameObjectColors [currentColorIndex] ;
		colorPreview.color = currentColor;
		playerBodyImage.color = currentColor;
	}

	/// <summary>
	/// Saves under the skin name plus Color, the same key GetCurrentColorIndex reads.
	/// </summary>
	void SetSkinColorPrefs()
	{
		string prefsName = skinItemData.skinName + "Color" ;
		Color newColor = GameManager.instance.inGameObjectColors [currentColorIndex];
		PlayerPrefsX.SetColor (prefsName, newColor);
	}

	/// <summary>
	/// If the saved colour equals Color.clear, a random palette colour is saved first, so each skin
	/// gets a colour the first time it is shown. The saved colour is then looked up in the palette
	/// and its position returned. If it is not in the current palette, the result is 0.
	/// </summary>
	int GetCurrentColorIndex()
	{
		int colorIndex = 0;
		string prefsName = skinItemData.skinName + "Color" ;

		Color checkColor = PlayerPrefsX.GetColor(prefsName);
		if (checkColor == Color.clear) {
			PlayerPrefsX.SetColor (prefsName, GameManager.instance.inGameObjectColors [Random.Range (0, GameManager.instance.inGameObjectColors.Length)]);
		}
		// The value is read back so that both paths go through the same search below.
		Color newCheckColor = PlayerPrefsX.GetColor(prefsName);

		for (int i = 0; i < GameManager.instance.inGameObjectColors.Length; i++) {
			if (GameManager.instance.inGameObjectColors [i] == newCheckColor) {
				colorIndex = i;
				break;
			}
		}
			
		return colorIndex;
	}

	public void Initialize()
	{
		// Both colours keep the background's current RGB and change only alpha: 0.8 marks the item
		// in use and 0.3 marks every other item.
		Color enableColor = backgroundButton.image.color;
		enableColor.a = 0.8f;

		Color disableColor = backgroundButton.image.color;
		disableColor.a = 0.3f;

		// Stays 0 for FreeCoin, so no social button is set up for it.
		int itemShowingIndex = 0;

		switch (itemType)
		{
		case ItemType.Skin:
			// A key that was never set reads as 0, so items that were never bought show as locked.
			if (PlayerPrefs.GetInt (skinItemData.skinName) == 0) 
			{
				lockImage.gameObject.SetActive (true);
				buyButton.gameObject.SetActive (true);
				colorPanel.SetActive (false);
				currentColorIndex = GetCurrentColorIndex ();
				CheckSkinColor ();
				coinText.text = skinItemData.skinPrice.ToString ();
				backgroundButton.image.color = disableColor;
				backgroundButton.interactable = false;
                // Undoes what BuyErrorAnimation changes, so a locked entry starts out buyable.
                buyButton.image.color = buyDefaultColor;
                buyButton.interactable = true;
			} 
			else 
			{
				lockImage.gameObject.SetActive (false);
				buyButton.gameObject.SetActive (false);
                customBuyButton.gameObject.SetActive(false);
				// Unlocked skins load their colour too, so the preview shows the saved one.
				currentColorIndex = GetCurrentColorIndex ();
				CheckSkinColor ();
				backgroundButton.interactable = true;
				// Only the skin in use is highlighted and gets the colour panel.
				if (PlayerPrefs.GetString ("UsedSkin") == skinItemData.skinName) {
					backgroundButton.image.color = enableColor;
					colorPanel.SetActive (true);
				} else {
					backgroundButton.image.color = disableColor;
					colorPanel.SetActive (false);
				}
			}
			// The shown number is one-based: showing index 2 displays 3.
			numberText.text = (skinItemData.skinShowingIndex + 1).ToString ();
			itemShowingIndex = skinItemData.skinShowingIndex ;
			break;

		case ItemType.Font:
			if (PlayerPrefs.GetInt (fontItemData.fontName) == 0) 
			{
				lockImage.gameObject.SetActive (true);
				buyButton.gameObject.SetActive (true);
				coinText.text = fontItemData.fontPrice.ToString ();
				backgroundButton.image.color = disableColor;
				backgroundButton.interactable = false ;
                buyButton.image.color = buyDefaultColor;
                buyButton.interactable = true;
			} 
			else 
			{
				lockImage.gameObject.SetActive (false);
				buyButton.gameObject.SetActive (false);
                customBuyButton.gameObject.SetActive(false);
				backgroundButton.interactable = true;
				if (PlayerPrefs.GetString ("UsedFont") == fontItemData.fontName) {
					backgroundButton.image.color = enableColor;
				} else {
					backgroundButton.image.color = disableColor;
				}
			}
			numberText.text = (fontItemData.fontShowingIndex + 1).ToString ();
			itemShowingIndex = fontItemData.fontShowingIndex;
			break;

		case ItemType.FreeCoin:
			break;
		}

        // Only locked entries reach this. Showing indices 1 to 4 swap the coin button for a social
        // button, and any other index keeps the coin price button.
        if (buyButton.gameObject.activeInHierarchy == true)
        {
            for (int i = 1; i <= 4; i++)
            {
                if (itemShowingIndex == i)
                {
                    int j = i;

                    switch (i)
                    {
                        case 1:
                            //Facebook
                            buyButton.gameObject.SetActive(false);
                            customBuyButton.gameObject.SetActive(true);

                            // Clearing listeners first keeps repeated Initialize calls from
                            // stacking click handlers.
                            customBuyButton.onClick.RemoveAllListeners();
                            customBuyButton.image.sprite = MenuUIManager.instance.facebookSprite;
                            
                            // j equals i, so showing index 1 calls ClickBuyButton(1), which maps
                            // to PurchaseType.Facebook.
                            j = 1;
                            
                            customBuyButton.onClick.AddListener(() => ClickBuyButton(j));
                            break;
                        case 2:
                            //Youtube
                            buyButton.gameObject.SetActive(false);
                            customBuyButton.gameObject.SetActive(true);

                            customBuyButton.onClick.RemoveAllListeners();
                            customBuyButton.image.sprite = MenuUIManager.instance.youtubeSprite;

                            j = 2;

                            customBuyButton.onClick.AddListener(() => ClickBuyButton(j));
                            break;
                        case 3:
                            //Instagram
                            buyButton.gameObject.SetActive(false);
                            customBuyButton.gameObject.SetActive(true);

                            customBuyButton.onClick.RemoveAllListeners();
                            customBuyButton.image.sprite = MenuUIManager.instance.instagramSprite;

                            j = 3;

                            customBuyButton.onClick.AddListener(() => ClickBuyButton(j));
                            break;
                        case 4:
                            //Twitter
                            buyButton.gameObject.SetActive(false);
                            customBuyButton.gameObject.SetActive(true);

                            customBuyButton.onClick.RemoveAllListeners();
                            customBuyButton.image.sprite = MenuUIManager.instance.twitterSprite;

                            j = 4;

                            customBuyButton.onClick.AddListener(() => ClickBuyButton(j));
                            break;
                    }
                }
            }
        }
	}

	/// <summary>
	/// purchaseIndex 0 charges the item's price. Any other value unlocks and selects the item
	/// without cost, then opens the matching social link. For example, 120 coins and a price of 100
	/// leave 20 coins and mark the item unlocked and in use. With 80 coins nothing is saved and the
	/// error flash runs.
	/// </summary>
	public void ClickBuyButton(int purchaseIndex)
	{
		// Coins are stored through ZPlayerPrefs, while unlock flags and the item in use are in
		// plain PlayerPrefs.
		int currentCoin = ZPlayerPrefs.GetInt("Coin");

		switch (itemType)
		{
		case ItemType.Skin:
            if (purchaseIndex == 0)
            {
                //Purchase coin

                if (currentCoin >= skinItemData.skinPrice)
                {
                    currentCoin -= skinItemData.skinPrice;
                    ZPlayerPrefs.SetInt("Coin", currentCoin);
                    PlayerPrefs.SetInt(skinItemData.skinName, 1);
                    PlayerPrefs.SetString("UsedSkin", skinItemData.skinName);

                    // The coin text is refreshed only on this path, since social unlocks leave the
                    // balance unchanged.
                    MenuUIManager.instance.UpdateCoinText();
                    MenuUIManager.instance.CheckSkinItems();
                }
                else
                {
                    StartCoroutine(BuyErrorAnimation());
                }
            }
            else
            {
                PlayerPrefs.SetInt(skinItemData.skinName, 1);
                PlayerPrefs.SetString("UsedSkin", skinItemData.skinName);

                MenuUIManager.instance.CheckSkinItems();
            }
			break;

		case ItemType.Font:
            if (purchaseIndex == 0)
            {
                //Purchase Coin

                if (currentCoin >= fontItemData.fontPrice)
                {
                    currentCoin -= fontItemData.fontPrice;
                    ZPlayerPrefs.SetInt("Coin", currentCoin);
                    PlayerPrefs.SetInt(fontItemData.fontName, 1);
                    PlayerPrefs.SetString("UsedFont", fontItemData.fontName);

                    MenuUIManager.instance.UpdateCoinText();
                    MenuUIManager.instance.CheckFontItems();
                }
                else
                {
                    StartCoroutine(BuyErrorAnimation());
                }
            }
            else
            {
                PlayerPrefs.SetInt(fontItemData.fontName, 1);
                PlayerPrefs.SetString("UsedFont", fontItemData.fontName);

                MenuUIManager.instance.CheckFontItems();
            }
			break;
		}

        //Custom purchase
        switch ((PurchaseType)purchaseIndex)
        {
            case PurchaseType.Facebook:
                Application.OpenURL(GameManager.instance.facebookUrl);
                break;
            case PurchaseType.Youtube:
                Application.OpenURL(GameManager.instance.youtubeURL);
                break;
            case PurchaseType.Instagram:
                Application.OpenURL(GameManager.instance.instagramUrl);
                break;
            case PurchaseType.Twitter:
                Application.OpenURL(GameManager.instance.twitterUrl);
                break;
        }
	}

	/// <summary>
	/// Makes this item the one in use. The background button is interactable only for unlocked
	/// items, so locked ones cannot be chosen this way.
	/// </summary>
	public void ClickItemButton()
	{
		switch (itemType)
		{
		case ItemType.Skin:
			PlayerPrefs.SetString ("UsedSkin", skinItemData.skinName);
			MenuUIManager.instance.CheckSkinItems ();
			break;

		case ItemType.Font:
			PlayerPrefs.SetString ("UsedFont", fontItemData.fontName);
			MenuUIManager.instance.CheckFontItems ();
			break;

		case ItemType.FreeCoin:
			break;
		}
	}
		
	/// <summary>
	/// Steps through the palette by value and stops at the ends instead of wrapping. With 5
	/// colours, index 4 plus 1 stays 4, and 0 minus 1 stays 0. The choice is saved at once and the
	/// skin items are rechecked.
	/// </summary>
	public void ClickColorArrow(int value)
	{
		currentColorIndex += value ;

		if (currentColorIndex < 0) {
			currentColorIndex = 0;
		}

		if (currentColorIndex > GameManager.instance.inGameObjectColors.Length - 1) {
			currentColorIndex = GameManager.instance.inGameObjectColors.Length - 1;
		}

		SetSkinColorPrefs ();
		CheckSkinColor ();
		MenuUIManager.instance.CheckSkinItems ();
	}
	
}
