/// <summary>
/// One page of the free coin panel.
/// </summary>
public class FreeCoinPanelContentData {
  public FreeCoinItem[] freeCoinItem;
}
