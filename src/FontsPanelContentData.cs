/// <summary>
/// One page of the fonts panel.
/// </summary>
public class FontsPanelContentData {
  public ItemInShop[] fontItems;
}
