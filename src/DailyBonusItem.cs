using System;
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusItem : MonoBehaviour {

  [HideInInspector] public int index;
  [HideInInspector] public int price;
  [HideInInspector] public bool active;

  public Text dayText;
  public Text priceText;
  public Button claimButton;

  /// <summary>
  /// Only the item of the current streak day is active, so only it can be claimed.
  /// </summary>
  public void Initialize() {
    dayText.text = string.Format(MenuUIManager.instance.dailyBonusDayTextFormat, index);
    priceText.text = "+" + price.ToString();
    claimButton.interactable = active;
  }

  /// <summary>
  /// LastPlayedTime is written with Convert.ToString, the form CheckDailyBonus reads back with
  /// Convert.ToDateTime.
  /// </summary>
  public void ClickItem() {
    int currentCoin = ZPlayerPrefs.GetInt("Coin");
    currentCoin += price;
    ZPlayerPrefs.SetInt("Coin", currentCoin);
    MenuUIManager.instance.UpdateCoinText();

    PlayerPrefs.SetString("LastPlayedTime", Convert.ToString(DateTime.Now));
    PlayerPrefs.SetInt("CurrentDayValue", index + 1);

    MenuUIManager.instance.ExitDailyBonusPanel();
  }
}
