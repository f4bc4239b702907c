/*
 * Builds the game scene in code. It first nulls every public static "instance" field in the game's
 * assembly and resets the engine, rewarded-ad and language state. Then it creates managers,
 * camera, four walls, templates and two canvases under one inactive root and activates the root
 * last. Set, Get and Fill reach fields by name through reflection, public or not, so each string
 * must match a field of the target's class. Fill creates one child per named field and gives it
 * the field's type; Wire adds click calls; Panel and ShopPanel make hidden menu panels with exit
 * buttons. Templates sit under a "Prefabs" object that stays inactive after the root is switched
 * on.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the Unity scene and its prefabs held: the managers, the camera, the arena,
/// the inactive prefab root and both canvases, with the values the inspector held. Loading anew
/// first clears the managers' instances and the engine, so each load is a fresh game.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Layer 8 gives a player layer mask of 1 &lt;&lt; 8 = 256.
    /// </summary>
    public const int PlayerLayer = 8;

    /// <summary>
    /// Every language name except "Max", in enum order; BuildMenu names one icon after each.
    /// </summary>
    static readonly string[] Languages = Enum.GetNames(typeof(MenuUIManager.Languages)).Where(l => l != "Max").ToArray();

    public static void Load()
    {
        // Types without such a field get null from GetField, and the null-conditional skips them.
        foreach (Type type in typeof(GameManager).Assembly.GetTypes())
            type.GetField("instance", BindingFlags.Public | BindingFlags.Static)?.SetValue(null, null);
        // Clears engine, ad and language state, so nothing from an earlier load carries into this
        // game.
        Engine.Reset();
        GoogleMobileAds.Api.RewardBasedVideoAd.Reset();
        Lean.Localization.LeanLocalization.CurrentLanguage = "English";

        // Everything is built under an inactive root, so Awake runs only once the values are set.
        GameObject root = new GameObject("Scene");
        root.SetActive(false);
        GameObject prefabs = Child(root.transform, "Prefabs");
        // Still inactive after root activation, so the templates never wake up themselves.
        prefabs.SetActive(false);

        // Non-public fields go through Set; public ones are assigned directly.
        GameManager game = Add<GameManager>(root.transform, "GameManager");
        Set(game, "zPlayerPrefsPassword", "arena-prefs");
        Set(game, "zPlayerPrefsSalt", "arena-salt");
        Set(game, "ffaModeLeaderboardIDAndroid", "FFA");
        Set(game, "teamModeLeaderboardIDAndroid", "Teams");
        Set(game, "oneSignalAppID", "onesignal-app");
        Set(game, "playersParent", Child(root.transform, "Players").transform);
        Set(game, "joinSameServerMaxCount", 3);
        game.bombsParent = Child(root.transform, "Bombs").transform;
        // 1 << 8 = 256, matching the layer BuildPlayer puts on the player and its Character child.
        game.playerLayerMask = 1 << PlayerLayer;
        game.playerCount = 10;
        game.tagModeColorCount = 4;
        game.inGameObjectColors = new[]
        {
            new Color(0.95f, 0.3f, 0.3f), new Color(0.3f, 0.6f, 0.95f), new Color(0.4f, 0.85f, 0.4f), new Color(0.95f, 0.8f, 0.25f),
            new Color(0.7f, 0.4f, 0.9f), new Color(0.95f, 0.55f, 0.2f), new Color(0.3f, 0.85f, 0.85f), new Color(0.95f, 0.45f, 0.75f)
        };
        game.teamModeRedColor = new Color(0.9f, 0.2f, 0.2f);
        game.teamModeBlueColor = new Color(0.2f, 0.4f, 0.9f);
        game.tagModeRedColor = new Color(0.9f, 0.2f, 0.2f);
        game.tagModeBlueColor = new Color(0.2f, 0.4f, 0.9f);
        game.tagModeGreenColor = new Color(0.2f, 0.8f, 0.3f);
        game.tagModePurpleColor = new Color(0.6f, 0.3f, 0.8f);
        // The playable area spans -200 to 200 on both axes; the walls below sit just outside it.
        game.areaRangeX = new[] { -200, 200 };
        game.areaRangeY = new[] { -200, 200 };
        game.androidURL = "https://play.example/store/apps/arena";
        game.facebookUrl = "https://social.example/facebook/arena";
        game.twitterUrl = "https://social.example/twitter/arena";
        game.instagramUrl = "https://social.example/instagram/arena";
        game.youtubeURL = "https://social.example/youtube/arena";
        game.eatingTolerance = 0.8f;

        GameObject cameraObject = Child(root.transform, "Camera");
        cameraObject.transform.position = new Vector3(0f, 0f, -10f);
        game.mainCamera = cameraObject.AddComponent<Camera>();
        // The camera sits at z = -10 in front of the play plane; orthographic size 37 shows 37
        // units above and below its centre.
        game.mainCamera.orthographicSize = 37f;
        game.camera = cameraObject.AddComponent<FollowCamera>();
        game.camera.followSpeed = 5f;
        cameraObject.AddComponent<FPSDisplay>();

        // x and y place each wall. z is read only for the side walls, whose x is not zero: walls
        // at x = ±205 get a 10 by 420 box, and walls at y = ±205 get 420 by 10. A side wall at
        // -205 spans x from -210 to -200, so its inner edge meets the area's edge.
        foreach (Vector3 wall in new[] { new Vector3(-205f, 0f, 10f), new Vector3(205f, 0f, 10f), new Vector3(0f, -205f, 420f), new Vector3(0f, 205f, 420f) })
        {
            GameObject block = Child(root.transform, "Block");
            block.tag = "Block";
            // The z value is dropped here, so every wall sits on the play plane.
            block.transform.position = new Vector3(wall.x, wall.y);
            block.AddComponent<BoxCollider2D>().size = wall.x != 0f ? new Vector2(wall.z, 420f) : new Vector2(420f, 10f);
        }

        game.playerPrefab = BuildPlayer(prefabs.transform);

        FarmManager farm = Add<FarmManager>(root.transform, "FarmManager");
        // Pickup sizes differ only by trigger radius: food 0.5, mega food 3, ghost bonus 2, portal
        // 4.
        Set(farm, "foodPrefab", Pickup(prefabs.transform, "Food", 0.5f));
        Set(farm, "megaFoodPrefab", Pickup(prefabs.transform, "MegaFood", 3f));
        Set(farm, "ghostBonusPrefab", Pickup(prefabs.transform, "GhostBonus", 2f));
        Set(farm, "portalPrefab", Pickup(prefabs.transform, "Portal", 4f));
        Set(farm, "ghostBonusRange", 60);
        farm.foodCount = 500;
        farm.megaFoodCount = 6;
        farm.ghostBonusCount = 5;
        farm.portalCount = 4;

        AdsManager ads = Add<AdsManager>(root.transform, "AdsManager");
        Set(ads, "admobAndroidAppID", "admob-app");
        Set(ads, "admobInterstitialAndroidAdUnitID", "admob-interstitial");
        Set(ads, "admobRewardedVideoAndroidAdUnitID", "admob-rewarded");
        Add<UpdateManager>(root.transform, "UpdateManager");

        BuildMenu(root.transform, prefabs.transform);
        BuildInGameUI(root.transform);

        // Awake runs across the active tree here. The Prefabs branch, the in-game canvas and the
        // hidden panels do not wake yet.
        root.SetActive(true);
    }

    /// <summary>
    /// Builds the player template: a root with rigidbody and controller, a Character child holding
    /// sprites and colliders, a nickname label, and an inactive bomb trigger.
    /// </summary>
    static PlayerController BuildPlayer(Transform prefabs)
    {
        GameObject player = Child(prefabs, "Player");
        player.tag = "Player";
        // The layer must match playerLayerMask for overlap queries on players.
        player.layer = PlayerLayer;
        Rigidbody2D rb = player.AddComponent<Rigidbody2D>();
        rb.drag = 2f;
        PlayerController pc = player.AddComponent<PlayerController>();

        GameObject character = Child(player.transform, "Character");
        // Character carries the colliders, so it needs the player layer too.
        character.layer = PlayerLayer;
        pc.characterTransform = character.transform;
        // The body has its own object: CheckPlayerSize scales Character, PortalAnimation the body.
        GameObject body = Child(character.transform, "Body");
        pc.playerBodyRenderer = body.AddComponent<SpriteRenderer>();
        pc.playerBodyAnimator = body.AddComponent<Animator>();
        pc.eyeRenderer = Child(character.transform, "Eye").AddComponent<SpriteRenderer>();
        pc.crownRenderer = Child(character.transform, "Crown").AddComponent<SpriteRenderer>();
        // The crown starts hidden.
        pc.crownRenderer.gameObject.SetActive(false);
        pc.nickNameTextMesh = Child(player.transform, "NickName").AddComponent<TextMesh>();
        // A TextMesh draws only through a MeshRenderer on the same object.
        pc.nickNameTextMesh.gameObject.AddComponent<MeshRenderer>();

        GameObject bomb = Child(player.transform, "Bomb");
        bomb.tag = "Bomb";
        // The bomb object starts inactive, with a trigger collider of radius 2.
        bomb.SetActive(false);
        CircleCollider2D bombCollider = bomb.AddComponent<CircleCollider2D>();
        bombCollider.radius = 2f;
        bombCollider.isTrigger = true;

        Set(pc, "rb", rb);
        // The colliders sit on Character and not on the root; a query reaches the controller
        // through attachedRigidbody.
        Set(pc, "circleCollider", character.AddComponent<CircleCollider2D>());
        Set(pc, "ghostCollider", character.AddComponent<PolygonCollider2D>());
        Set(pc, "bombCollider", bombCollider);
        Set(pc, "myBomb", bomb.AddComponent<Bomb>());
        Set(pc, "thisTrailRenderer", player.AddComponent<TrailRenderer>());
        Set(pc, "shieldColor", new Color(1f, 1f, 1f, 0.5f));
        Set(pc, "sizeMultiplier", 100f);
        // Asset makes a new sprite that carries only a name.
        Set(pc, "circlePlayerSprite", Asset<Sprite>("Circle"));
        Set(pc, "ghostPlayerSprite", Asset<Sprite>("Ghost"));
        Set(pc, "ghostTime", 10f);
        Set(pc, "ghostMovementSpeedMultiplier", 1.3f);
        Set(pc, "ghostSlowMovementSpeedMultiplier", 0.5f);
        Set(pc, "boostSpeed", 100);
        pc.minMass = 10;
        pc.maxMass = 2000;
        pc.rotationSpeed = 8f;
        pc.startMovementSpeed = 60f;
        pc.minMovementSpeed = 10f;
        pc.minGhostTime = 3f;
        pc.defaultPlayerSize = new Vector2(0.6f, 0.6f);
        // Scaled once its children are in, so they keep local scale 1.
        player.transform.localScale = new Vector3(3f, 3f, 1f);
        return pc;
    }

    /// <summary>
    /// Makes an inactive template whose tag equals its name, with a sprite and a trigger circle.
    /// </summary>
    static GameObject Pickup(Transform prefabs, string tag, float radius)
    {
        GameObject pickup = Child(prefabs, tag);
        pickup.tag = tag;
        pickup.AddComponent<SpriteRenderer>();
        CircleCollider2D collider = pickup.AddComponent<CircleCollider2D>();
        collider.radius = radius;
        collider.isTrigger = true;
        return pickup;
    }

    static void BuildMenu(Transform root, Transform prefabs)
    {
        MenuUIManager menu = Add<MenuUIManager>(root, "MenuUIManager");
        Transform canvas = menu.transform;
        Set(menu, "skinsPanelItemCountOnView", 6);
        Set(menu, "fontsPanelItemCountOnView", 6);
        Set(menu, "dailyBonusPrices", new[] { 50, 100, 150, 200, 300, 400, 500 });
        Set(menu, "localizationIcons", Languages.Select(Asset<Sprite>).ToArray());
        Set(menu, "activatedButtonColor", new Color(0.3f, 0.8f, 0.3f));
        Set(menu, "deactivatedButtonColor", new Color(0.5f, 0.5f, 0.5f));
        menu.freeCoinPanelItemCountOnView = 4;
        menu.videoAdsAvailableColor = new Color(0.3f, 0.8f, 0.3f);
        menu.videoAdsNotAvailableColor = new Color(0.5f, 0.5f, 0.5f);
        menu.videoAdsPrice = 100;
        // Prices by item index: items 0 to 4 are free, and 5, 6 and 7 cost 500, 1000 and 1500.
        // Skins and fonts share this table.
        int[] prices = { 0, 0, 0, 0, 0, 500, 1000, 1500 };
        // Skin i is named "Skin" + i and is shown at position i.
        menu.skinItemDatas = prices.Select((price, i) => new SkinItemData { skinName = "Skin" + i, skinShowingIndex = i, skinPrice = price, skinSprite = Asset<Sprite>("Skin" + i) }).ToArray();
        // Each font is a new Font, named "Font" + i, with its own material.
        menu.fontItemDatas = prices.Select((price, i) => new FontItemData { fontName = "Font" + i, fontShowingIndex = i, fontPrice = price, fontValue = new Font { name = "Font" + i, material = new Material() } }).ToArray();
        menu.videoAdsSprite = Asset<Sprite>("VideoAds");
        menu.facebookSprite = Asset<Sprite>("Facebook");
        menu.youtubeSprite = Asset<Sprite>("Youtube");
        menu.instagramSprite = Asset<Sprite>("Instagram");
        menu.twitterSprite = Asset<Sprite>("Twitter");

        Fill(menu, canvas, "coinText", "blackPanel", "ignoreRaycastPanel", "loadingText", "connectionText", "loadingImage");
        // These overlay objects start hidden; coinText stays visible.
        foreach (string name in new[] { "blackPanel", "ignoreRaycastPanel", "loadingText", "connectionText", "loadingImage" })
            Get<GameObject>(menu, name).SetActive(false);

        GameObject center = Child(canvas, "center");
        // The main menu content starts hidden.
        center.SetActive(false);
        Set(menu, "centerGameObjects", new[] { center });
        Fill(menu, center.transform, "gameModeText", "nameInputField", "skinsButtonImage", "skinsPlayerBodyImage", "fontsButtonText");
        Wire(Button(center.transform, "playButton"), menu.ClickPlayButton);
        Wire(Button(center.transform, "gameModeLeftButton"), menu.ClickGameModeLeftArrowButton);
        Wire(Button(center.transform, "gameModeRightButton"), menu.ClickGameModeRightArrowButton);
        Wire(Button(center.transform, "skinsButton"), menu.ClickSkinsPanel);
        Wire(Button(center.transform, "fontsButton"), menu.ClickFontsPanel);
        Wire(Button(center.transform, "settingsButton"), menu.ClickSettingsButton);
        Wire(Button(center.transform, "leaderboardButton"), menu.ClickLeaderBoardButton);
        Wire(Button(center.transform, "rateUsButton"), menu.ClickRateUsButton);
        Button freeCoinButton = Button(center.transform, "freeCoinButton");
        Wire(freeCoinButton, menu.ClickFreeCoinPanel);

        // Each out argument writes the panel's exit button straight into the menu's field.
        Button skinsFreeCoinButton = ShopPanel(menu, "skins", MenuUIManager.ExitType.SkinsPanel, menu.ClickSkinsPanelArrow, out menu.skinsPanelExitButton);
        Button fontsFreeCoinButton = ShopPanel(menu, "fonts", MenuUIManager.ExitType.FontsPanel, menu.ClickFontsPanelArrow, out menu.fontPanelExitButton);
        // One free-coin button for the main view and one for each shop panel.
        menu.freeCoinButtons = new[] { freeCoinButton, skinsFreeCoinButton, fontsFreeCoinButton };

        GameObject settings = Panel(menu, "settingsPanel", MenuUIManager.ExitType.SettingsPanel);
        Fill(menu, settings.transform, "flagImage", "buttonPositionLeftButton", "buttonPositionRightButton");
        // Left and right arrows pass -1 and +1; the language and free-coin arrows do the same.
        Wire(Get<Button>(menu, "buttonPositionLeftButton"), () => menu.ClickButtonPositionsButton(-1));
        Wire(Get<Button>(menu, "buttonPositionRightButton"), () => menu.ClickButtonPositionsButton(1));
        Wire(Button(settings.transform, "languageLeftButton"), () => menu.ClickLanguageArrowButton(-1));
        Wire(Button(settings.transform, "languageRightButton"), () => menu.ClickLanguageArrowButton(1));

        GameObject earnCoin = Panel(menu, "earnCoinPanel", MenuUIManager.ExitType.EarnCoinPanel);
        Fill(menu, earnCoin.transform, "earnCoinText");
        Panel(menu, "tutorialPanel", MenuUIManager.ExitType.TutorialPanel);
        Panel(menu, "internetConnectionNotification", MenuUIManager.ExitType.InternetConnectionNotification);
        GameObject freeCoin = Panel(menu, "freeCoinPanel", MenuUIManager.ExitType.FreeCoinPanel);
        menu.freeCoinPanelContent = Child(freeCoin.transform, "freeCoinPanelContent").transform;
        Wire(Button(freeCoin.transform, "freeCoinLeftButton"), () => menu.ClickFreeCoinPanelArrow(-1));
        Wire(Button(freeCoin.transform, "freeCoinRightButton"), () => menu.ClickFreeCoinPanelArrow(1));
        GameObject rateUs = Panel(menu, "rateUsPanel", MenuUIManager.ExitType.RateUsPanel);
        Wire(Button(rateUs.transform, "rateButton"), () => menu.ClickRateStarButton(true));
        Wire(Button(rateUs.transform, "laterButton"), () => menu.ClickRateStarButton(false));
        // Built by hand rather than through Panel, so it has no exit button and no offset.
        GameObject dailyBonus = Child(canvas, "dailyBonusPanel");
        dailyBonus.SetActive(false);
        menu.dailyBonusPanel = dailyBonus;
        Set(menu, "dailyBonusContent", Child(dailyBonus.transform, "dailyBonusContent").transform);

        // Item templates go under the inactive Prefabs object.
        Set(menu, "skinItemTemplate", ShopItem(prefabs, ItemInShop.ItemType.Skin));
        Set(menu, "fontItemTemplate", ShopItem(prefabs, ItemInShop.ItemType.Font));

        DailyBonusItem day = Add<DailyBonusItem>(prefabs, "DailyBonusItem");
        Fill(day, day.transform, "dayText", "priceText");
        // The item's root is itself the claim button, so it gets an Image before its Button.
        day.gameObject.AddComponent<Image>();
        day.claimButton = day.gameObject.AddComponent<Button>();
        Wire(day.claimButton, day.ClickItem);
        Set(menu, "dailyBonusItemTemplate", day);

        FreeCoinItem coinItem = Add<FreeCoinItem>(prefabs, "FreeCoinItem");
        Fill(coinItem, coinItem.transform, "itemImage", "itemNameText", "priceButton", "backgroundButton");
        // The price label is a child of the price button.
        Fill(coinItem, coinItem.priceButton.transform, "coinText");
        Wire(coinItem.priceButton, coinItem.ClickPriceButton);
        Wire(coinItem.backgroundButton, coinItem.ClickBackgroundButton);
        menu.freeCoinItemTemplate = coinItem;
    }

    /// <summary>
    /// Builds the shop item template, named "SkinItem" or "FontItem" from the enum value.
    /// </summary>
    static ItemInShop ShopItem(Transform prefabs, ItemInShop.ItemType type)
    {
        ItemInShop item = Add<ItemInShop>(prefabs, type + "Item");
        item.itemType = type;
        // Both data objects are set on every item, whichever its type.
        item.skinItemData = new SkinItemData();
        item.fontItemData = new FontItemData();
        item.buyDefaultColor = Color.white;
        item.buyErrorColor = new Color(0.9f, 0.2f, 0.2f);
        // Fill gives each Selectable field an Image before its component.
        Fill(item, item.transform, "skinImage", "playerBodyImage", "fontText", "numberText", "lockImage", "colorPreview",
                "buyButton", "customBuyButton", "backgroundButton", "colorPanel");
        Fill(item, item.buyButton.transform, "coinText");
        item.backgroundButton.image.color = new Color(1f, 1f, 1f, 0.3f);
        item.customBuyButton.gameObject.SetActive(false);
        // The custom buy button and the colour panel start hidden.
        item.colorPanel.SetActive(false);
        // The buy button always passes 0.
        Wire(item.buyButton, () => item.ClickBuyButton(0));
        Wire(item.backgroundButton, item.ClickItemButton);
        Wire(Button(item.colorPanel.transform, "colorLeftButton"), () => item.ClickColorArrow(-1));
        Wire(Button(item.colorPanel.transform, "colorRightButton"), () => item.ClickColorArrow(1));
        return item;
    }

    static void BuildInGameUI(Transform root)
    {
        InGameUIManager ui = Add<InGameUIManager>(root, "InGameUIManager");
        // The in-game canvas starts hidden.
        ui.gameObject.SetActive(false);
        Transform canvas = ui.transform;
        Fill(ui, canvas, "scoreText", "bombCountText", "notificationText", "pauseButton", "buttonsParent", "pausePanel", "playerStatisticPanel");
        Get<Text>(ui, "notificationText").gameObject.SetActive(false);
        Wire(ui.pauseButton, ui.ClickPauseButton);
        // Moves the boost and bomb buttons as a group.
        Get<Transform>(ui, "buttonsParent").localPosition = new Vector3(400f, -700f);
        Wire(Button(Get<Transform>(ui, "buttonsParent"), "boostButton"), ui.ClickBoostButton);
        Wire(Button(Get<Transform>(ui, "buttonsParent"), "bombButton"), ui.ClickBombButton);
        Wire(Button(Get<GameObject>(ui, "pausePanel").transform, "resumeButton"), ui.ClickResumeButton);

        Transform statistic = Get<GameObject>(ui, "playerStatisticPanel").transform;
        Fill(ui, statistic, "statisticScoreText", "statisticKillsText", "statisticTimeAliveText", "statisticCoinText", "videoButton");
        // videoButton is a GameObject field, so Fill gives it no components; its Image and Button
        // are added here.
        Get<GameObject>(ui, "videoButton").AddComponent<Image>();
        Wire(Get<GameObject>(ui, "videoButton").AddComponent<Button>(), ui.ClickVideoButton);
        Wire(Button(statistic, "homeButton"), ui.ClickHomeButton);

        Transform board = Child(canvas, "scoreBoard").transform;
        // Five Text rows, named scoreBoardRow1 to scoreBoardRow5.
        Set(ui, "scoreBoardTexts", Enumerable.Range(1, 5).Select(i => Add<Text>(board, "scoreBoardRow" + i)).ToArray());

        VirtualJoystick stick = Add<VirtualJoystick>(canvas, "moveJoystick");
        stick.bgImg = Add<Image>(stick.transform, "bgImg");
        stick.bgImg.rectTransform.sizeDelta = new Vector2(300f, 300f);
        stick.jsImg = Add<Image>(stick.bgImg.transform, "jsImg");
        stick.bgVisible = new Color(1f, 1f, 1f, 0.5f);
        stick.joystickVisible = new Color(1f, 1f, 1f, 0.8f);
        stick.invisible = Color.clear;
        ui.moveJoystick = stick;
    }

    /// <summary>
    /// Makes a hidden panel, moves it 1080 units down, stores it in the menu field of the same
    /// name, and gives it an exit button.
    /// </summary>
    static GameObject Panel(MenuUIManager menu, string name, MenuUIManager.ExitType exit)
    {
        GameObject panel = Child(menu.transform, name);
        panel.SetActive(false);
        panel.transform.localPosition = new Vector3(0f, -1080f);
        Set(menu, name, panel);
        // Every "Panel" in the name is removed before "PanelExit" is added: "settingsPanel" gives
        // "settingsPanelExit", and "internetConnectionNotification" gives
        // "internetConnectionNotificationPanelExit". The exit button is created first, so it is
        // the panel's child 0.
        Wire(Button(panel.transform, name.Replace("Panel", "") + "PanelExit"), () => menu.ClickExitButton((int)exit));
        return panel;
    }

    // A shop panel (skins or fonts): its content, arrows and free-coin button, which it returns.
    static Button ShopPanel(MenuUIManager menu, string shop, MenuUIManager.ExitType exit, Action<int> clickArrow, out Button exitButton)
    {
        GameObject panel = Panel(menu, shop + "Panel", exit);
        // Fills the content field named after the shop, such as "skinsPanelContent".
        Set(menu, shop + "PanelContent", Child(panel.transform, shop + "PanelContent").transform);
        // Child 0 is the exit button Panel made first.
        exitButton = panel.transform.GetChild(0).GetComponent<Button>();
        Wire(Button(panel.transform, shop + "LeftButton"), () => clickArrow(-1));
        Wire(Button(panel.transform, shop + "RightButton"), () => clickArrow(1));
        Button freeCoinButton = Button(panel.transform, shop + "FreeCoinButton");
        Wire(freeCoinButton, menu.ClickFreeCoinPanel);
        return freeCoinButton;
    }

    static GameObject Child(Transform parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }

    static T Add<T>(Transform parent, string name) where T : Component => Child(parent, name).AddComponent<T>();

    static Button Button(Transform parent, string name)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<Image>();
        return go.AddComponent<Button>();
    }

    /// <summary>
    /// Adds the call to the button's click event.
    /// </summary>
    static void Wire(Button button, UnityAction call) => button.onClick.AddPersistentListener(call);

    static T Asset<T>(string name) where T : UnityEngine.Object, new() => new T { name = name };

    /// <summary>
    /// Finds public and private instance fields declared on the target's own type. It returns null
    /// when no field matches, and Set or Get then throw.
    /// </summary>
    static FieldInfo Field(object target, string name) =>
            target.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

    static void Set(object target, string name, object value) => Field(target, name).SetValue(target, value);

    /// <summary>
    /// Casts the field's value to T; a wrong T throws.
    /// </summary>
    static T Get<T>(object target, string name) => (T)Field(target, name).GetValue(target);

    /// <summary>
    /// Fills each named object field with a new child named after it, carrying the field's type.
    /// </summary>
    static void Fill(object target, Transform parent, params string[] names)
    {
        foreach (string name in names)
        {
            Type type = Field(target, name).FieldType;
            GameObject go = Child(parent, name);
            // A GameObject field gets the bare child.
            if (type == typeof(GameObject))
            {
                Set(target, name, go);
                continue;
            }
            // Selectables get an Image first, so they have a graphic.
            if (typeof(Selectable).IsAssignableFrom(type))
                go.AddComponent<Image>();
            // A Transform field gets the child's transform. Any other type is added with the
            // generic AddComponent, built for that type through reflection.
            Set(target, name, type == typeof(Transform) ? go.transform : typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(go, null));
        }
    }
}
