/*
 * Drives one free-coin list entry, which is either a rewarded-video offer or a link to another
 * game, using MenuUIManager data at indexNo. Initialize sets the buttons; for video items it
 * starts a 0.5 s poll that enables the price button when AdsManager reports a video. For game
 * items, ClickPriceButton marks the game as claimed under its name, opens its store link, adds its
 * Price to "Coin" and reruns Initialize.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeCoinItem : MonoBehaviour {

  public enum FreeCoinItemType {
    VideoAds,
    MyGame
  }

  public FreeCoinItemType itemType;

  public int indexNo;
  public Sprite itemSprite;
  public Image itemImage;
  public Text coinText;
  public Text itemNameText;
  public Button priceButton;
  public Button backgroundButton;

  private void CheckVideoAds() {
    if (AdsManager.instance.CheckAdmobRewardedVideo()) {
      priceButton.interactable = true;
      priceButton.image.color = MenuUIManager.instance.videoAdsAvailableColor;
    } else {
      priceButton.interactable = false;
      priceButton.image.color = MenuUIManager.instance.videoAdsNotAvailableColor;
    }

    // The poll stops itself once the free-coin panel is hidden; only another Initialize call
    // restarts it.
    if (!MenuUIManager.instance.freeCoinPanel.activeInHierarchy) {
      CancelInvoke("CheckVideoAds");
    }
  }

  public void Initialize() {
    itemImage.sprite = itemSprite;

    if (itemType == FreeCoinItemType.MyGame) {
      itemNameText.text = MenuUIManager.instance.spawnedMyGamesData[indexNo].Name;
      // PlayerPrefs.GetInt returns 0 for a missing key, so a game never clicked counts as
      // unclaimed and shows its reward.
      if (PlayerPrefs.GetInt(MenuUIManager.instance.spawnedMyGamesData[indexNo].Name) == 0) {
        priceButton.gameObject.SetActive(true);
        backgroundButton.interactable = false;
        coinText.text = "+" + MenuUIManager.instance.spawnedMyGamesData[indexNo].Price.ToString();
      } else {
        priceButton.gameObject.SetActive(false);
        backgroundButton.interactable = true;
      }

      // This runs after the claim check, so an AppleCoin of 0 hides the price button even for an
      // unclaimed game.
      if (MenuUIManager.instance.spawnedMyGamesData[indexNo].AppleCoin == 0) {
        priceButton.gameObject.SetActive(false);
        backgroundButton.interactable = true;
      }

    } else if (itemType == FreeCoinItemType.VideoAds) {
      itemNameText.gameObject.SetActive(false);
      backgroundButton.interactable = false;
      coinText.text = "+" + MenuUIManager.instance.videoAdsPrice;
      priceButton.gameObject.SetActive(true);

      // Cancelling first keeps reruns of Initialize, as ClickPriceButton does, from stacking
      // polls.
      CancelInvoke("CheckVideoAds");
      InvokeRepeating("CheckVideoAds", 0.5f, 0.5f);
    }
  }

  public void ClickPriceButton() {
    if (itemType == FreeCoinItemType.MyGame) {
      PlayerPrefs.SetInt(MenuUIManager.instance.spawnedMyGamesData[indexNo].Name, 1);
      Application.OpenURL(MenuUIManager.instance.spawnedMyGamesData[indexNo].AndroidMarketUrl);

      int currentCoin = ZPlayerPrefs.GetInt("Coin");
      currentCoin += MenuUIManager.instance.spawnedMyGamesData[indexNo].Price;

      ZPlayerPrefs.SetInt("Coin", currentCoin);
      MenuUIManager.instance.UpdateCoinText();

      MenuUIManager.instance.ShowEarnCoinPanel(MenuUIManager.instance.spawnedMyGamesData[indexNo].Price);

      // Rerunning Initialize now reads the flag set above and hides the price button.
      Initialize();
    } else if (itemType == FreeCoinItemType.VideoAds) {
      AdsManager.instance.ShowAdmobRewardedVideoAds(AdsManager.VideoAdType.FreeCoin, MenuUIManager.instance.videoAdsPrice);
      Initialize();
    }
  }

  public void ClickBackgroundButton() {
    Application.OpenURL(MenuUIManager.instance.spawnedMyGamesData[indexNo].AndroidMarketUrl);
  }
}
