/// <summary>
/// One entry of the MyGames.json list read by GameManager.GetMyGamesJSON.
/// </summary>
[System.Serializable]
public class MyGamesData {
  public int IndexNo;
  public int Visible;
  public string Name;
  public string FileName;
  public string IconUrl;
  public string AndroidMarketUrl;
  public int Price;
  public int AppleCoin;
}
