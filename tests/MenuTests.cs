/*
 * Checks the main menu by driving the game through Harness commands and then reading panels, texts
 * and saved prefs. ToMenu claims the first daily bonus and waits out the loading, so a test that
 * calls Start and then ToMenu begins on the menu with 50 coins. Coins are read through
 * ZPlayerPrefs and other saved values through PlayerPrefs. Tests that need server files create a
 * FileServer before Start, so the game's downloads go through it, and disposing the server drops
 * the proxy again.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// The bytes served as every game icon, and expected back in the icon cache files.
    /// </summary>
    static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNgAAAAAgABSK+kcQAAAABJRU5ErkJggg==");

    static void ToMenu() => Harness.Run("click Day1", "wait 1.5");

    static string[] Times(int count, string command) => Enumerable.Repeat(command, count).ToArray();

    static ItemInShop Item(string name) => Harness.Find(name).GetComponent<ItemInShop>();

    [Fact]
    public void FirstLaunchSavesDefaultsBuildsTheMenuAndASecondStartKeepsTheData()
    {
        Harness.Start();
        string folder = Application.persistentDataPath;
        // A first launch unlocks Skin0 and Font0, sets ButtonPositions to 1 and puts both items in
        // use.
        Assert.Equal(new[] { 1, 1, 1 }, new[] { "Skin0", "Font0", "ButtonPositions" }.Select(k => PlayerPrefs.GetInt(k)));
        Assert.Equal("Skin0 Font0", PlayerPrefs.GetString("UsedSkin") + " " + PlayerPrefs.GetString("UsedFont"));
        Assert.Equal(10, GameManager.instance.playerList.Count(p => !p.gameObject.activeSelf));
        Assert.Equal(new[] { 6, 2 }, MenuUIManager.instance.spawnedSkinItems.Select(p => p.skinItems.Length));
        Assert.Equal(new[] { 6, 2 }, MenuUIManager.instance.spawnedFontItems.Select(p => p.fontItems.Length));
        // 0.9 s after the claim the coins are paid, but the loading image still hides the menu;
        // 0.2 s later it is gone.
        Harness.Run("click Day1", "wait 0.9");
        Assert.Equal("50", Harness.Text("coinText"));
        Assert.NotNull(Harness.Find("loadingImage"));
        Assert.Null(Harness.Find("center"));
        Harness.Run("wait 0.2");
        Assert.Null(Harness.Find("loadingImage"));
        Assert.NotNull(Harness.Find("center"));

        PlayerPrefs.SetString("UsedSkin", "Skin2");
        PlayerPrefs.SetInt("ButtonPositions", -1);
        // A restart on the same folder keeps the coins and the chosen skin, and leaves
        // ButtonPositions at -1 instead of resetting it.
        Harness.Start(folder);
        Assert.Equal("50", Harness.Text("coinText"));
        Assert.Equal("Skin2", Harness.Find("skinsButtonImage").GetComponent<Image>().sprite.name);
        Assert.Equal(-1, PlayerPrefs.GetInt("ButtonPositions"));
        Assert.NotNull(Harness.Find("center"));
    }

    [Fact]
    public void PlayOpensTheTutorialOnceThenStartsTheRoundAndNeedsTheNetwork()
    {
        Harness.Start();
        ToMenu();
        PlayerPrefs.SetString("UsedSkin", "Skin3");
        PlayerPrefs.SetString("UsedFont", "Font2");
        // The first Play only opens the tutorial; the state stays Menu until the tutorial is
        // closed.
        Harness.Run("type nameInputField Bob", "click playButton", "wait 1.2");
        Assert.NotNull(Harness.Find("tutorialPanel"));
        Assert.Equal(GameManager.GameState.Menu, GameManager.instance.currentGameState);
        Harness.Run("click tutorialPanelExit", "wait 1.2");
        Assert.Equal(GameManager.GameState.Game, GameManager.instance.currentGameState);
        Assert.Null(Harness.Find("MenuUIManager"));
        Assert.NotNull(Harness.Find("InGameUIManager"));
        Assert.True(Harness.Player.gameObject.activeInHierarchy);
        Assert.Equal("Skin3", Harness.Player.eyeRenderer.sprite.name);
        Assert.Equal("Font2", Harness.Player.nickNameTextMesh.font.name);
        Assert.Equal("Bob", Harness.Player.nickNameTextMesh.text);

        Harness.Start(Application.persistentDataPath);
        // With the network off, Play shows the connection notice and neither the tutorial nor the
        // menu centre.
        Harness.Run("net off", "click playButton", "wait 1.2");
        Assert.NotNull(Harness.Find("internetConnectionNotification"));
        Assert.Null(Harness.Find("tutorialPanel"));
        Assert.Null(Harness.Find("center"));
        Harness.Run("click internetConnectionNotificationPanelExit", "wait 1.2", "net on");
        Assert.NotNull(Harness.Find("center"));
        // With the network back, Play reaches the Game state within 1.2 s and no tutorial step is
        // needed on this folder.
        Harness.Run("click playButton", "wait 1.2");
        Assert.Equal(GameManager.GameState.Game, GameManager.instance.currentGameState);
    }

    [Fact]
    public void GameModeArrowsCycleTheModesAndTheText()
    {
        Harness.Start();
        ToMenu();
        string seen = string.Concat(new[] { "Right", "Right", "Right", "Left" }.Select(arrow =>
        {
            Harness.Run("click gameMode" + arrow + "Button");
            return GameManager.instance.currentGameMode + "/" + Harness.Text("gameModeText") + ";";
        }));
        // Right goes from FFA to Teams and Tag and then wraps to FFA; Left from FFA wraps to Tag.
        Assert.Equal("Teams/Game Mode : Teams;Tag/Game Mode : Tag;FFA/Game Mode : FFA;Tag/Game Mode : Tag;", seen);
    }

    [Fact]
    public void SkinsShopPagesSellsUnlocksChoosesAndColours()
    {
        Harness.Start();
        ToMenu();
        ZPlayerPrefs.SetInt("Coin", 1100);
        Harness.Run("click skinsButton", "wait 1.2", "click skinsLeftButton");
        Assert.NotNull(Harness.Find("Skin0"));
        // Buying Skin6 takes 1000 of the 1100 coins, leaving 100, and also unlocks and selects it.
        Harness.Run("click skinsRightButton", "click skinsRightButton", "send Skin6 ClickBuyButton 0");
        Assert.Null(Harness.Find("Skin0"));
        Assert.Equal("100", Harness.Text("coinText"));
        Assert.Equal("1 Skin6", PlayerPrefs.GetInt("Skin6") + " " + PlayerPrefs.GetString("UsedSkin"));
        Assert.False(Item("Skin7").customBuyButton.gameObject.activeSelf);

        // With 100 coins Skin7 is too dear: its button turns buyErrorColor and the exit stays
        // disabled until the flash ends about 0.1 s later, and nothing is paid or unlocked.
        Harness.Run("send Skin7 ClickBuyButton 0", "wait 1.2");
        Assert.Equal(Item("Skin7").buyErrorColor, Item("Skin7").buyButton.image.color);
        Assert.False(Harness.Find("skinsPanelExit").GetComponent<Button>().interactable);
        Harness.Run("wait 0.1");
        Assert.Equal(Item("Skin7").buyDefaultColor, Item("Skin7").buyButton.image.color);
        Assert.Equal("100 0", ZPlayerPrefs.GetInt("Coin") + " " + PlayerPrefs.GetInt("Skin7"));

        Harness.Run("click skinsPanelExit", "wait 1.2", "click skinsButton");
        Assert.NotNull(Harness.Find("Skin6"));
        Harness.Run("click skinsLeftButton");
        // Skin1's custom buy button opens the social link and unlocks and selects Skin1.
        Assert.Contains("open URL: https://social.example/facebook/arena", Harness.Run("click customBuyButton"));
        Assert.Equal("1 Skin1", PlayerPrefs.GetInt("Skin1") + " " + PlayerPrefs.GetString("UsedSkin"));

        Color[] colors = GameManager.instance.inGameObjectColors;
        // Colours are kept per skin. Nine right clicks while Skin1 is in use leave it on the last
        // colour, and nine left clicks after choosing Skin0 leave Skin0 on the first.
        Harness.Run(Times(9, "click colorRightButton"));
        Harness.Run("send Skin0 ClickItemButton");
        Assert.Equal("Skin0", PlayerPrefs.GetString("UsedSkin"));
        Harness.Run(Times(9, "click colorLeftButton"));
        Assert.Equal(colors[0], PlayerPrefsX.GetColor("Skin0Color"));
        Assert.Equal(colors[^1], PlayerPrefsX.GetColor("Skin1Color"));
    }

    [Fact]
    public void FontsShopPagesSellsUnlocksAndChooses()
    {
        Harness.Start();
        ToMenu();
        // Font7 is unlocked and in use before the panel opens, so its page must show it.
        PlayerPrefs.SetInt("Font7", 1);
        PlayerPrefs.SetString("UsedFont", "Font7");
        Harness.Run("click fontsButton", "wait 1.2", "click fontsRightButton");
        Assert.NotNull(Harness.Find("Font7"));
        Assert.Null(Harness.Find("colorPanel"));
        // Font6 costs more than the 50 coins: the error flash locks the exit for about 0.1 s, and
        // no coins or fonts change hands.
        Harness.Run("send Font6 ClickBuyButton 0", "wait 1.2");
        Assert.Equal(Item("Font6").buyErrorColor, Item("Font6").buyButton.image.color);
        Assert.False(Harness.Find("fontsPanelExit").GetComponent<Button>().interactable);
        Harness.Run("wait 0.1");
        Assert.True(Harness.Find("fontsPanelExit").GetComponent<Button>().interactable);
        Assert.Equal("50 0", ZPlayerPrefs.GetInt("Coin") + " " + PlayerPrefs.GetInt("Font6"));

        ZPlayerPrefs.SetInt("Coin", 1000);
        // With 1000 coins, Font6 is bought for all of them and selected; two left clicks then
        // return to the first page.
        Harness.Run("send Font6 ClickBuyButton 0", "click fontsLeftButton", "click fontsLeftButton");
        Assert.Equal("0 1 Font6", Harness.Text("coinText") + " " + PlayerPrefs.GetInt("Font6") + " " + PlayerPrefs.GetString("UsedFont"));
        // Font3's buy button, given argument 3, opens the social link and unlocks and selects
        // Font3.
        Assert.Contains("open URL: https://social.example/instagram/arena", Harness.Run("send Font3 ClickBuyButton 3"));
        Assert.Equal("1 Font3", PlayerPrefs.GetInt("Font3") + " " + PlayerPrefs.GetString("UsedFont"));
        Harness.Run("send Font0 ClickItemButton");
        Assert.Equal("Font0", Harness.Find("fontsButtonText").GetComponent<Text>().font.name);
    }

    [Fact]
    public void FreeCoinPanelListsTheVideoAndOtherGamesAndPaysEachOnce()
    {
        // Seven games A, B, C, D, E, H and S get IndexNo 9 down to 3 and prices 10 to 70. H is
        // hidden, and S links to this game's own store page.
        MyGamesData[] games = "ABCDEHS".Select((c, i) => new MyGamesData
        {
            IndexNo = 9 - i, Visible = c == 'H' ? 0 : 1, Name = "Game" + c, FileName = "icon" + c, IconUrl = "http://games.example/" + c + ".png",
            AndroidMarketUrl = c == 'S' ? "https://play.example/store/apps/arena" : "https://play.example/" + c, Price = 10 * (i + 1), AppleCoin = 1
        }).ToArray();
        using FileServer server = new FileServer().Add("http://games.example/MyGames.json", JsonHelper.ToJson(games));
        foreach (MyGamesData game in games)
            server.Add(game.IconUrl, Png);
        Harness.Start();
        ToMenu();
        Harness.Run("click freeCoinButton", "wait 1.2");
        // The list is the video item, then the visible games by rising IndexNo (E at 5 up to A at
        // 9); the hidden H and S, this game, are left out.
        Assert.Equal("VideoAds GameE GameD GameC GameB GameA", string.Join(" ", MenuUIManager.instance.spawnedFreeCoinItem.SelectMany(p => p.freeCoinItem).Select(i => i.name)));
        // Icons are cached under their FileName plus .dat, and the left-out S gets no file.
        Assert.Equal(Png, File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "iconA.dat")));
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "iconS.dat")));

        Assert.Contains("open URL: https://play.example/C", Harness.Run("send GameC ClickPriceButton"));
        // The first click on GameC's price opens its store link and pays its price: 50 + 30 = 80,
        // shown as Earn 30.
        Assert.Equal("80 Earn 30", Harness.Text("coinText") + " " + Harness.Text("earnCoinText"));
        // Once paid, the price button is hidden; the background still opens the link but pays
        // nothing more.
        Assert.False(Harness.Find("GameC").GetComponent<FreeCoinItem>().priceButton.gameObject.activeSelf);
        Assert.True(Harness.Find("GameC").GetComponent<FreeCoinItem>().backgroundButton.interactable);
        Assert.Contains("open URL: https://play.example/C", Harness.Run("send GameC ClickBackgroundButton"));
        Assert.Equal("80", Harness.Text("coinText"));

        Harness.Run("click earnCoinPanelExit", "wait 1.2", "click freeCoinButton", "wait 1.2");
        Assert.Contains("ad: rewarded video played", Harness.Run("click priceButton"));
        // The rewarded video pays 100: 80 + 100 = 180.
        Assert.Equal("180 Earn 100", Harness.Text("coinText") + " " + Harness.Text("earnCoinText"));

        Harness.Run("click freeCoinRightButton", "click freeCoinRightButton");
        // Two right clicks reach a page that shows only GameB and GameA; two left clicks bring the
        // video item back.
        Assert.Equal("GameB GameA", string.Join(" ", MenuUIManager.instance.spawnedFreeCoinItem.SelectMany(p => p.freeCoinItem).Where(i => i.gameObject.activeSelf).Select(i => i.name)));
        Harness.Run("click freeCoinLeftButton", "click freeCoinLeftButton");
        Assert.NotNull(Harness.Find("VideoAds"));

        // Built a second time, the panel replaces its items.
        MenuUIManager.instance.isFreeCoinPanelInit = false;
        Harness.Run("click freeCoinPanelExit", "wait 1.2", "click freeCoinButton", "wait 1.2");
        Assert.Equal("VideoAds GameE GameD GameC GameB GameA", string.Join(" ", MenuUIManager.instance.spawnedFreeCoinItem.SelectMany(p => p.freeCoinItem).Select(i => i.name)));
        // The content holds 8 children after the rebuild, so the old items do not stay beside the
        // new ones.
        Assert.Equal(8, MenuUIManager.instance.freeCoinPanelContent.childCount);

        // Started offline, the video item asks for a video before the ad settings are fetched.
        Scene.Load();
        // The network is off for the first 3.2 s after loading. After the notice is closed and the
        // panel is opened again, the video's price button must be enabled.
        Harness.Run("net off", "wait 3.2", "net on", "click freeCoinButton", "wait 0.6", "click internetConnectionNotificationPanelExit", "wait 1.2", "click freeCoinButton", "wait 0.6");
        Assert.True(Harness.Find("VideoAds").GetComponent<FreeCoinItem>().priceButton.interactable);
    }

    [Fact]
    public void AdSettingsComeFromTheAdConfigFile()
    {
        using FileServer server = new FileServer().Add("http://adconfig.example/gameadproperties.txt", "1,2");
        Harness.Start();
        // The file "1,2" turns ads on with a show range of 2, and the countdown starts at that
        // range.
        Assert.Equal("True 2 2", AdsManager.instance.isEnabledAds + " " + AdsManager.instance.adsShowRange + " " + AdsManager.instance.remainingToShowAds);
    }

    [Fact]
    public void UnreachableServersGiveAdDefaultsAndTheConnectionNotice()
    {
        using FileServer server = new FileServer();
        Harness.Start();
        // With a server that answers 404 to everything, ads stay on with a range of 3.
        Assert.Equal("True 3", AdsManager.instance.isEnabledAds + " " + AdsManager.instance.adsShowRange);
        ToMenu();
        Harness.Run("click freeCoinButton", "wait 1.2");
        Assert.NotNull(Harness.Find("internetConnectionNotification"));
        Assert.Null(Harness.Find("freeCoinPanel"));
        // The games list has been asked for exactly twice, and the panel has still not opened.
        Assert.Equal(2, server.Requests.Count(r => r == "http://games.example/MyGames.json"));
    }

    [Fact]
    public void SettingsSaveButtonPositionsAndSwitchLanguages()
    {
        Harness.Start();
        ToMenu();
        // The left button saves -1 and colours itself as the chosen one; the right button then
        // saves 1 and the two colours swap.
        Harness.Run("click settingsButton", "wait 1.2", "click buttonPositionLeftButton");
        Image left = Harness.Find("buttonPositionLeftButton").GetComponent<Image>(), right = Harness.Find("buttonPositionRightButton").GetComponent<Image>();
        Color on = left.color, off = right.color;
        Assert.NotEqual(on, off);
        Assert.Equal(-1, PlayerPrefs.GetInt("ButtonPositions"));
        Harness.Run("click buttonPositionRightButton");
        Assert.Equal((1, off, on), (PlayerPrefs.GetInt("ButtonPositions"), left.color, right.color));

        // Left from the starting language lands on English; twelve right clicks then reach
        // Portuguese, which also translates the game mode text.
        Harness.Run("click languageLeftButton");
        Assert.Equal("English", Harness.Find("flagImage").GetComponent<Image>().sprite.name);
        Harness.Run(Times(12, "click languageRightButton"));
        Assert.Equal("Portuguese", Harness.Find("flagImage").GetComponent<Image>().sprite.name);
        Assert.Equal("Modo de jogo : FFA", Harness.Text("gameModeText"));
    }

    [Fact]
    public void LeaderboardShowsTheBoardAndRateUsMarksThePopupRated()
    {
        Harness.Start();
        ToMenu();
        Assert.Contains("leaderboard: ", Harness.Run("click leaderboardButton"));
        Assert.Contains("open URL: https://play.example/store/apps/arena", Harness.Run("click rateUsButton"));
        // Rate Us opens this game's store page and marks the popup as rated.
        Assert.Equal(1, PlayerPrefs.GetInt("PopupRated"));

        // A fresh folder starts PopupRated at 0. Going home from a round with isShowRateUsPanel
        // set shows the panel, and closing it marks the popup as rated.
        Harness.Start();
        Harness.StartRound();
        MenuUIManager.instance.isShowRateUsPanel = true;
        Harness.Run("send InGameUIManager ClickHomeButton", "wait 1.2");
        Assert.Equal(0, PlayerPrefs.GetInt("PopupRated"));
        Harness.Run("click rateUsPanelExit");
        Assert.Equal(1, PlayerPrefs.GetInt("PopupRated"));
    }
}
