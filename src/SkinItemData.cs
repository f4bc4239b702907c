/*
 * Serializable record holding one skin's name, showing index, price and sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class SkinItemData
{
    public string skinName;
    public int skinShowingIndex;
    public int skinPrice;
    public Sprite skinSprite;
}
