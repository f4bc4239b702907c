using System;
using System.Collections;using System.Collections.Generic;using System.IO;using System.Linq;using GooglePlayGames;using UnityEngine;using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class GameManager : MonoBehaviour {
    public static GameManager instance;

    private const float cameraMaxSize = 20f;
    
    [SerializeField] private string zPlayerPrefsPassword;
    [SerializeField] private string zPlayerPrefsSalt; 
    [SerializeField] private string ffaModeLeaderboardIDiOS;
    [SerializeField] private string teamModeLeaderboardIDiOS;
    [SerializeField] private string ffaModeLeaderboardIDAndroid;
    [SerializeField] private string teamModeLeaderboardIDAndroid;
    [SerializeField] private string oneSignalAppID;
    [SerializeField] private Transform playersParent;
    [SerializeField] private int joinSameServerCount;
    [SerializeField] private int joinSameServerMaxCount;

    public LayerMask playerLayerMask;
    public LayerMask megaFoodLayerMask;
    public LayerMask ghostBonusLayerMask;
    public FollowCamera camera;
    public Camera mainCamera;
    
    public enum GameMode {
        FFA,
        Teams,
        Tag,
        Last
    }
    
    public enum GameState {
        Menu,
        Game
    }
    
    public GameMode currentGameMode;
    public GameState currentGameState;
    public int playerCount;
    public Color[] inGameObjectColors;
    public Color teamModeRedColor;
    public Color teamModeBlueColor;
    public Color tagModeRedColor;
    public Color tagModeBlueColor;
    public Color tagModeGreenColor;
    public Color tagModePurpleColor;
    public int[] areaRangeX;
    public int[] areaRangeY;
    public PlayerController playerPrefab;
    public PlayerController playerInGame;
    public List<PlayerController> playerList = new List<PlayerController>();

    public bool internetConnection;

    public string androidURL;
    public string appleID;

    public string facebookUrl;
    public string twitterUrl;
    public string instagramUrl;
    public string youtubeURL;
    
    public string googlePlayStoreUrl;
    public string AppStoreUrl;

    public int tagModeColorCount;
    
    private float lastPauseTime;
    public GameMode lastGameMode = GameMode.Last;

    public Transform bombsParent;
    
    public float eatingTolerance;

    public GameManager() {
        if (instance == null) {
            instance = this;
        }
    }

    private void Awake() {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 60;
        
        // OneSignal
        OneSignal.StartInit(oneSignalAppID).HandleNotificationOpened(HandleNotificationOpened).EndInit();
        
        // Google Play Services
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate(success => {});
        
        // ZPlayerPrefs Init.
        ZPlayerPrefs.Initialize(zPlayerPrefsPassword, zPlayerPrefsSalt);
    }

    private void Start() {
        Initialize();
        AdsManager.instance.Initialize();
        MenuUIManager.instance.Initialize();
        UpdateManager.instance.Initialize();
    }

    private void Initialize() {
        if (PlayerPrefs.GetInt("FirstInit") == 0) {
            SetDefaultPrefs();
        }

        SpawnPlayer();
        internetConnection = CheckInternetConnection();
    }

    private void SetDefaultPrefs() {
        PlayerPrefs.SetInt("Skin0", 1);
        PlayerPrefs.SetInt("Font0", 1);

        if (string.IsNullOrEmpty(PlayerPrefs.GetString("UsedSkin"))) {
            PlayerPrefs.SetString("UsedSkin", "Skin0");
        }

        if (string.IsNullOrEmpty(PlayerPrefs.GetString("UsedFont"))) {
            PlayerPrefs.SetString("UsedFont", "Font0");
        }
       
        PlayerPrefs.SetInt("ButtonPositions", 1);
        
        PlayerPrefs.SetInt("FirstInit", 1);
    }

    private void SpawnPlayer() {
        List<int> mRandomList = new List<int>();
        while (mRandomList.Count < playerCount) {
            int mRandomValue = UnityEngine.Random.Range(0, 200);

            if (!mRandomList.Contains(mRandomValue)) {
                mRandomList.Add(mRandomValue);
            }
        }
        
        for (int i = 0; i < playerCount; i++) {
            PlayerController mPlayer = Instantiate(playerPrefab, Vector2.zero, Quaternion.identity, playersParent);

            if (i == 0) {
                mPlayer.playerType = PlayerController.PlayerType.Player;
                mPlayer.gameObject.name = "Player";
                playerInGame = mPlayer;
                camera.target = playerInGame.transform;
            } else {
                mPlayer.playerType = PlayerController.PlayerType.AI;
                mPlayer.gameObject.name = "AI";
                mPlayer.aiController = mPlayer.gameObject.AddComponent<AiController>();
                mPlayer.aiController.playerController = mPlayer;
                
                int mRandomSkillLevel = UnityEngine.Random.Range(0, 3);
                mPlayer.aiController.skillLevel = (AiController.SkillLevel) mRandomSkillLevel;
            }

            mPlayer.playerIndex = i;
            playerList.Add(mPlayer);
            mPlayer.gameObject.SetActive(false);
        }
    }

    private void CheckInternetConnectionInGame() {
        if (!CheckInternetConnection()) {
            Invoke("FailedConnectionEndGame", 7f);
        }
    }

    private void ChangeAiNickname(PlayerController aiPlayer) {
        if (UnityEngine.Random.value > 0.15f) {
            aiPlayer.name = NickNameList.nameList[UnityEngine.Random.Range(0, NickNameList.nameList.Length)];
        } else {
            aiPlayer.name = " ";
        }
    }

    private void ChangeGameMode() {
        InGameUIManager.instance.InitScoreBoard();

        switch (currentGameMode) {
            case GameMode.FFA: {
                for (int i = 0; i < playerList.Count; i++) {
                    if (playerList[i].playerType == PlayerController.PlayerType.AI) {
                        playerList[i].gameObject.SetActive(false);
                        ChangeAiNickname(playerList[i]);
                        playerList[i].gameObject.SetActive(true);
                        
                        int mRandomSkinIndex;
                        if (UnityEngine.Random.value > 0.35f) {
                            mRandomSkinIndex = UnityEngine.Random.Range(0, MenuUIManager.instance.skinItemDatas.Length);
                        } else {
                            mRandomSkinIndex = 0;
                        }

                        int mRandomFontIndex;
                        if (UnityEngine.Random.value > 0.35f) {
                            mRandomFontIndex = UnityEngine.Random.Range(0, MenuUIManager.instance.fontItemDatas.Length);
                        } else {
                            mRandomFontIndex = 0;
                        }

                        playerList[i].eyeRenderer.sprite = MenuUIManager.instance.skinItemDatas[mRandomSkinIndex].skinSprite;
                        playerList[i].nickNameTextMesh.font = MenuUIManager.instance.fontItemDatas[mRandomFontIndex].fontValue;
                        playerList[i].nickNameTextMesh.GetComponent<MeshRenderer>().material =
                                MenuUIManager.instance.fontItemDatas[mRandomFontIndex].fontValue.material;

                        int mRandomSkillLevel = UnityEngine.Random.Range(0, 3);
                        playerList[i].aiController.skillLevel = (AiController.SkillLevel) mRandomSkillLevel;

                        playerList[i].Initialize();
                        SetRandomAiInfo(playerList[i], 2000);
                    }
                }
                break;
            }
            case GameMode.Teams: {
                int mTeamRedOrBlue = Mathf.RoundToInt(playerList.Count / 2);
                
                PlayerController.TeamModeColor mFirstTeamColor;
                PlayerController.TeamModeColor mSecondTeamColor;
                if (UnityEngine.Random.value > 0.5f) {
                    mFirstTeamColor = PlayerController.TeamModeColor.Blue;
                    mSecondTeamColor = PlayerController.TeamModeColor.Red;
                }
                else {
                    mFirstTeamColor = PlayerController.TeamModeColor.Red;
                    mSecondTeamColor = PlayerController.TeamModeColor.Blue;
                }
                
                for (int i = 0; i < playerList.Count; i++) {
                    if (i < mTeamRedOrBlue) {
                        playerList[i].currentTeamModeColor = mFirstTeamColor;
                    } else {
                        playerList[i].currentTeamModeColor = mSecondTeamColor;
                    }

                    if (playerList[i].playerType == PlayerController.PlayerType.AI) {
                        playerList[i].gameObject.SetActive(false);
                        ChangeAiNickname(playerList[i]);
                        playerList[i].gameObject.SetActive(true);
                        
                        int mRandomSkinIndex;
                        if (UnityEngine.Random.value > 0.35f) {
                            mRandomSkinIndex = UnityEngine.Random.Range(0, MenuUIManager.instance.skinItemDatas.Length);
                        } else {
                            mRandomSkinIndex = 0;
                        }

                        int mRandomFontIndex;
                        if (UnityEngine.Random.value > 0.35f) {
                            mRandomFontIndex = UnityEngine.Random.Range(0, MenuUIManager.instance.fontItemDatas.Length);
                        } else {
                            mRandomFontIndex = 0;
                        }

                        playerList[i].eyeRenderer.sprite = MenuUIManager.instance.skinItemDatas[mRandomSkinIndex].skinSprite;
                        playerList[i].nickNameTextMesh.font = MenuUIManager.instance.fontItemDatas[mRandomFontIndex].fontValue;
                        playerList[i].nickNameTextMesh.GetComponent<MeshRenderer>().material =
                                MenuUIManager.instance.fontItemDatas[mRandomFontIndex].fontValue.material;

                        int mRandomSkillLevel = UnityEngine.Random.Range(0, 3);
                        playerList[i].aiController.skillLevel = (AiController.SkillLevel) mRandomSkillLevel;

                        playerList[i].Initialize();
                        SetRandomAiInfo(playerList[i], 2000);
                    }
                }
                break;
            }
            case GameMode.Tag: {
                int mTagCount = Mathf.CeilToInt((float) playerList.Count / tagModeColorCount);
                
                Dictionary<PlayerController.TagModeColor, int> mTagModeColorTable = new Dictionary<PlayerController.TagModeColor, int>();
                mTagModeColorTable = Enum.GetValues(typeof(PlayerController.TagModeColor))
                        .Cast<PlayerController.TagModeColor>()
                        .ToDictionary(t => t, z => 0);

                for (int i = 0; i < playerList.Count; i++) {
                    PlayerController.TagModeColor mRandomColor =
                            mTagModeColorTable.Keys.ElementAt(UnityEngine.Random.Range(0, mTagModeColorTable.Count));
                    playerList[i].temporaryTagModeColor = mRandomColor;

                    mTagModeColorTable[mRandomColor]++;

                    if (mTagModeColorTable[mRandomColor] >= mTagCount) {
                        mTagModeColorTable.Remove(mRandomColor);
                    }
                    
                    if (playerList[i].playerType == PlayerController.PlayerType.AI) {
                        playerList[i].gameObject.SetActive(false);
                        ChangeAiNickname(playerList[i]);
                        playerList[i].gameObject.SetActive(true);
                        
                        int mRandomSkinIndex;
                        if (UnityEngine.Random.value > 0.35f) {
                            mRandomSkinIndex = UnityEngine.Random.Range(0, MenuUIManager.instance.skinItemDatas.Length);
                        } else {
                            mRandomSkinIndex = 0;
                        }

                        int mRandomFontIndex;
                        if (UnityEngine.Random.value > 0.35f) {
                            mRandomFontIndex = UnityEngine.Random.Range(0, MenuUIManager.instance.fontItemDatas.Length);
                        } else {
                            mRandomFontIndex = 0;
                        }

                        playerList[i].eyeRenderer.sprite = MenuUIManager.instance.skinItemDatas[mRandomSkinIndex].skinSprite;
                        playerList[i].nickNameTextMesh.font = MenuUIManager.instance.fontItemDatas[mRandomFontIndex].fontValue;
                        playerList[i].nickNameTextMesh.GetComponent<MeshRenderer>().material =
                                MenuUIManager.instance.fontItemDatas[mRandomFontIndex].fontValue.material;

                        int mRandomSkillLevel = UnityEngine.Random.Range(0, 3);
                        playerList[i].aiController.skillLevel = (AiController.SkillLevel) mRandomSkillLevel;

                        playerList[i].Initialize();
                        SetRandomAiInfo(playerList[i], 2000);
                    }
                }
                break;
            }
        }
    }

    private static void HandleNotificationOpened(OSNotificationOpenedResult result) {
        
    }

    private IEnumerator InitFreeCoinPanel() {
        if (MenuUIManager.instance.freeCoinPanelContent.childCount > 0) {
            for (int i = MenuUIManager.instance.freeCoinPanelContent.childCount - 1; i >= 0; i--) {
                Destroy(MenuUIManager.instance.freeCoinPanelContent.GetChild(i).gameObject);
            }
            MenuUIManager.instance.spawnedFreeCoinItem.Clear();
        }

        List<FreeCoinItem> mFreeCoinItemList = new List<FreeCoinItem>();
        
        FreeCoinItem mFreeCoinVideoAdsItem = Instantiate(MenuUIManager.instance.freeCoinItemTemplate, Vector2.zero,
                Quaternion.identity, MenuUIManager.instance.freeCoinPanelContent);
                
        mFreeCoinVideoAdsItem.indexNo = -1;
        mFreeCoinVideoAdsItem.itemType = FreeCoinItem.FreeCoinItemType.VideoAds;
        mFreeCoinVideoAdsItem.gameObject.name = "VideoAds";
                
        mFreeCoinVideoAdsItem.itemSprite = MenuUIManager.instance.videoAdsSprite;
        MenuUIManager.instance.videoAdsFreeCoinItem = mFreeCoinVideoAdsItem;
                
        mFreeCoinItemList.Add(mFreeCoinVideoAdsItem);

        MenuUIManager.instance.spawnedMyGamesData = MenuUIManager.instance.spawnedMyGamesData.OrderBy(myGames => myGames.IndexNo).ToList();
        for (int i = 0; i < MenuUIManager.instance.spawnedMyGamesData.Count; i++) {
            FreeCoinItem mFreeCoinItem = Instantiate(MenuUIManager.instance.freeCoinItemTemplate, Vector2.zero,
                    Quaternion.identity, MenuUIManager.instance.freeCoinPanelContent);

            mFreeCoinItem.indexNo = i;

            if (MenuUIManager.instance.spawnedMyGamesData[i].Visible == 1 &&
                MenuUIManager.instance.spawnedMyGamesData[i].AndroidMarketUrl != androidURL) {
                mFreeCoinItem.itemType = FreeCoinItem.FreeCoinItemType.MyGame;
                mFreeCoinItem.gameObject.name = MenuUIManager.instance.spawnedMyGamesData[i].Name;

                string mSpritePath = Application.persistentDataPath + "/" + MenuUIManager.instance.spawnedMyGamesData[i].FileName + ".dat";
                
                if (!File.Exists(mSpritePath)) {
                    WWW w = new WWW(MenuUIManager.instance.spawnedMyGamesData[i].IconUrl);
                    yield return w;
                    
                    if (string.IsNullOrEmpty(w.error)) {
                        File.WriteAllBytes(mSpritePath, w.texture.EncodeToPNG());
                    }
                }
                
                Sprite mFreeCoinItemSprite = File.Exists(mSpritePath)
                        ? MenuUIManager.instance.LoadNewSprite(File.ReadAllBytes(mSpritePath), 100f)
                        : null;
                if (mFreeCoinItemSprite != null) {
                    mFreeCoinItem.itemSprite = mFreeCoinItemSprite;
                    mFreeCoinItemList.Add(mFreeCoinItem);
                } else {
                    mFreeCoinItem.gameObject.SetActive(false);
                }
            } else {
                mFreeCoinItem.gameObject.SetActive(false);
            }
        }
        
        for (int i = 0; i < mFreeCoinItemList.Count; i += MenuUIManager.instance.freeCoinPanelItemCountOnView) {
            FreeCoinPanelContentData mFreeCoinPanelContentData = new FreeCoinPanelContentData();
            
            if (mFreeCoinItemList.Count - i >= MenuUIManager.instance.freeCoinPanelItemCountOnView) {
                mFreeCoinPanelContentData.freeCoinItem = new FreeCoinItem[MenuUIManager.instance.freeCoinPanelItemCountOnView];
            } else {
                mFreeCoinPanelContentData.freeCoinItem = new FreeCoinItem[mFreeCoinItemList.Count - i];
            }

            for (int j = 0; j < mFreeCoinPanelContentData.freeCoinItem.Length; j++) {
                mFreeCoinPanelContentData.freeCoinItem[j] = mFreeCoinItemList[j + i];
            }
            
            MenuUIManager.instance.spawnedFreeCoinItem.Add(mFreeCoinPanelContentData);
        }

        MenuUIManager.instance.isFreeCoinPanelInit = true;

        MenuUIManager.instance.CheckFreeCoinPanel();
        
        for (int i = 0; i < MenuUIManager.instance.freeCoinButtons.Length; i++) {
            MenuUIManager.instance.freeCoinButtons[i].interactable = enabled;
        }
    }
    
    private IEnumerator DeadCameraAnimation(int lastScore, int totalKills, float timeAlive) {
        float mNewCameraSize = cameraMaxSize;
        for (float t = 0f; t < 1f; t += Time.deltaTime * 0.8f) {
            mainCamera.orthographicSize = Mathf.Lerp(mainCamera.orthographicSize, mNewCameraSize, t);
            yield return null;
        }

        switch (currentGameMode) {
            case GameMode.FFA:
                if (lastScore > PlayerPrefs.GetInt("FFAGameModeHighScore")) {
                    PlayerPrefs.SetInt("FFAGameModeHighScore", lastScore);
#if UNITY_IOS
                    Social.ReportScore(lastScore, ffaModeLeaderboardIDiOS, success => { });
#else
                    Social.ReportScore(lastScore, ffaModeLeaderboardIDAndroid, success => { });
#endif
                }
                break;
            case GameMode.Teams:
                if (lastScore > PlayerPrefs.GetInt("TeamsGameModeHighScore")) {
                    PlayerPrefs.SetInt("TeamsGameModeHighScore", lastScore);
#if UNITY_IOS
                    Social.ReportScore(lastScore, teamModeLeaderboardIDiOS, success => { });
#else
                    Social.ReportScore(lastScore, teamModeLeaderboardIDAndroid, success => { });
#endif
                }
                break;
        }

        int mCoinMultiplier = 5;
        int mEarnedCoin = Mathf.RoundToInt(lastScore / mCoinMultiplier);
        
        mEarnedCoin += 50 * totalKills;
        
        int mCurrentCoin = ZPlayerPrefs.GetInt("Coin");
        mCurrentCoin += mEarnedCoin;
        ZPlayerPrefs.SetInt("Coin", mCurrentCoin);
        
        MenuUIManager.instance.UpdateCoinText();

        InGameUIManager.instance.ShowPlayerStatisticPanel(lastScore, totalKills, timeAlive, mEarnedCoin);

        CancelInvoke("CheckInternetConnectionInGame");
        
        if (timeAlive > 15f && timeAlive < 200f) {
            AdsManager.instance.CheckAdProperties(false);
        } else if (timeAlive > 200f) {
            AdsManager.instance.CheckAdProperties(true);
        }

        if (PlayerPrefs.GetInt("PopupRated") == 0 && timeAlive > 250f) {
            MenuUIManager.instance.isShowRateUsPanel = true;
        }

    }
    
    private void FailedConnectionEndGame() {
        if (!CheckInternetConnection()) {
            ConnectionLost();
        }
    }

    private void ConnectionLost() {
        if (playerInGame != null && playerInGame.gameObject.activeInHierarchy && currentGameState == GameState.Game) {
            playerInGame.TakingDamage(null);
        }
    }

    private PlayerController GetFirstPlayer() {
        List<PlayerController> mCloneList = playerList
                .OrderByDescending(player => player.currentMass)
                .ToList();
                
        return mCloneList[0];
    }

    private void OnApplicationFocus(bool pauseStatus) {
        if (pauseStatus) {
            if (Time.realtimeSinceStartup - lastPauseTime > 8f) {
                ConnectionLost();
            }
        } else {
            lastPauseTime = Time.realtimeSinceStartup;
        }
    }

    public void StartGame() {
        currentGameState = GameState.Game;
        
        MenuUIManager.instance.gameObject.SetActive(false);
        InGameUIManager.instance.gameObject.SetActive(true);
        
        InGameUIManager.instance.Initialize();
        FarmManager.instance.Initialize();
        
        if (joinSameServerCount >= joinSameServerMaxCount) {
            lastGameMode = GameMode.Last;
        }
        if (lastGameMode != currentGameMode) {
            ChangeGameMode();
            joinSameServerCount = 0;
        } else if(currentGameMode != GameMode.Tag) {
            joinSameServerCount++;
        }

        lastGameMode = currentGameMode;

        playerInGame.gameObject.SetActive(true);

        Sprite mTmpSprite = MenuUIManager.instance.skinItemDatas.Where(mSkin =>
                mSkin.skinName == PlayerPrefs.GetString("UsedSkin")).SingleOrDefault().skinSprite;
        
        Font mTmpFont = MenuUIManager.instance.fontItemDatas.Where(mFont =>
                mFont.fontName == PlayerPrefs.GetString("UsedFont")).SingleOrDefault().fontValue;
        
        playerInGame.eyeRenderer.sprite = mTmpSprite;
        playerInGame.nickNameTextMesh.font = mTmpFont;
        playerInGame.nickNameTextMesh.GetComponent<MeshRenderer>().material = mTmpFont.material;
        
        playerInGame.Initialize();
        
        mainCamera.transform.position = new Vector3(playerInGame.transform.position.x, playerInGame.transform.position.y, mainCamera.transform.position.z);

        lastPauseTime = Time.realtimeSinceStartup;
        InvokeRepeating("CheckInternetConnectionInGame", 5f, 5f);
    }

    public void EndGame(int lastScore, int totalKills, float timeAlive) {
        StartCoroutine(DeadCameraAnimation(lastScore, totalKills, timeAlive));
    }

    public bool CheckInternetConnection() {
        if (Application.internetReachability != NetworkReachability.NotReachable) {
            return true;
        } else {
            return false;
        }
    }

    public void SetRandomAiInfo(PlayerController aiPlayer, int maxValue) {
        aiPlayer.currentMass = UnityEngine.Random.Range(0, maxValue);
        aiPlayer.CheckInfo();
    }

    public IEnumerator GetMyGamesJSON() {
        for (int i = 0; i < MenuUIManager.instance.freeCoinButtons.Length; i++) {
            MenuUIManager.instance.freeCoinButtons[i].interactable = false;
        }

        WWW w = new WWW("http://games.example/MyGames.json?t" + UnityEngine.Random.Range(0f, 10000000000f).ToString());
        yield return w;
        if (string.IsNullOrEmpty(w.error)) {
            string mJSonString = w.text;

            MyGamesData[] mMyGamesData;
            mMyGamesData = JsonHelper.FromJson<MyGamesData>(mJSonString);
            MenuUIManager.instance.spawnedMyGamesData = mMyGamesData.ToList();

            StartCoroutine(InitFreeCoinPanel());
        }
        else {
            for (int i = 0; i < MenuUIManager.instance.freeCoinButtons.Length; i++) {
                MenuUIManager.instance.freeCoinButtons[i].interactable = true;
            }
        }
    }

    public int GetFirstPlayerScore() {
        List<PlayerController> mCloneList = playerList
                .OrderByDescending(player => player.currentMass)
                .ToList();
        float mFirstPlayerMass = mCloneList[0].currentMass;
                
        int mFirstPlayerScore = 0;
        if (mFirstPlayerMass < mCloneList[0].maxMass) {
            mFirstPlayerScore = Mathf.RoundToInt(mFirstPlayerMass * 0.14f);
        }
        else {
            mFirstPlayerScore = Mathf.RoundToInt(mCloneList[0].maxMass * 0.14f);
        }

        if (mFirstPlayerScore > 5000) {
            mFirstPlayerScore = 5000;
        }
        if (mFirstPlayerScore < 1000) {
            mFirstPlayerScore = 1000;
        }

        return mFirstPlayerScore;
    }

    public void CheckFirstPlayer() {
        PlayerController mFirstPlayer = GetFirstPlayer();
        for (int i = 0; i < playerList.Count; i++) {
            if (playerList[i] != mFirstPlayer) {
                playerList[i].isFirst = false;
            } else {
                playerList[i].isFirst = true;
            }
        }
    }

    public void CollisionBetweenPlayers(PlayerController player1, PlayerController player2) {
        if (!player1.isHaveShield && !player2.isHaveShield) {
            int mPlayer1CurrentMass = player1.currentMass;
            int mPlayer2CurrentMass = player2.currentMass;

            if (player1.currentCharacterType == PlayerController.CharacterType.Ghost) {
                if (player1.absorbTimer == 0f) {
                    if (mPlayer1CurrentMass * (eatingTolerance * 1.1f) > mPlayer2CurrentMass) {
                        player2.TakingDamage(player1);
                    } else {
                        int mHarmValue = (int) (player2.currentMass * 0.18f);
                        player2.EatFood(-mHarmValue);
                        player1.absorbTimer = 0.1f;
                    }
                }
            } else if (player2.currentCharacterType == PlayerController.CharacterType.Ghost) {
                if (player2.absorbTimer == 0f) {
                    if (mPlayer2CurrentMass * (eatingTolerance * 1.1f) > mPlayer1CurrentMass) {
                        player1.TakingDamage(player2);
                    } else {
                        int mHarmValue = (int) (player1.currentMass * 0.18f);
                        player1.EatFood(-mHarmValue);
                        player2.absorbTimer = 0.1f;
                    }
                }
            } else {
                if (player1.GetCellSize() != player1.GetMaxCellSize() ||
                    player2.GetCellSize() != player2.GetMaxCellSize()) {
                    if (mPlayer1CurrentMass * eatingTolerance > mPlayer2CurrentMass) {
                        player2.TakingDamage(player1);
                    }

                    if (mPlayer2CurrentMass * eatingTolerance > mPlayer1CurrentMass) {
                        player1.TakingDamage(player2);
                    }
                }
            }
        }
    }
    
}
