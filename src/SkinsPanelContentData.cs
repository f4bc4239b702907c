/// <summary>
/// One page of the skins panel.
/// </summary>
public class SkinsPanelContentData {
  public ItemInShop[] skinItems;
}
