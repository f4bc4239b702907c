/*
 * Serializable entry pairing a Font with its name, price and display index.
 */
using UnityEngine;

[System.Serializable]
public class FontItemData {
  public string fontName;
  public int fontShowingIndex;
  public int fontPrice;
  public Font fontValue;
}
