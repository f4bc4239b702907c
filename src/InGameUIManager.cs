using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;

public class InGameUIManager : MonoBehaviour, IPointerDownHandler
{
    public static InGameUIManager instance;

    [HeaderAttribute("Text Formats")]
    [SerializeField] string killNotificationTextFormat = "You ate {0}";

    [HeaderAttribute("Panels")]
    [SerializeField] GameObject playerStatisticPanel;
    [SerializeField] GameObject pausePanel;
    [SerializeField] GameObject videoButton;
    [SerializeField] Transform buttonsParent;

    [HeaderAttribute("Texts")]
    [SerializeField] Text[] scoreBoardTexts;
    [SerializeField] Text scoreText;
    [SerializeField] Text bombCountText;
    [SerializeField] Text notificationText;
    [SerializeField] Text statisticScoreText;
    [SerializeField] Text statisticKillsText;
    [SerializeField] Text statisticTimeAliveText;
    [SerializeField] Text statisticCoinText;

    public VirtualJoystick moveJoystick;
    public Button pauseButton;

    [HideInInspector] public bool isClickedMoveJoystick;
    [HideInInspector] public Vector2? moveJoystickLastPos;

    int scoreBoardRowCount;
    int earnedCoin;

    public enum NotificationType
    {
        KillNotification
    }

    /// <summary>
    /// Only the first one built claims instance; Scene.Load clears it before each load, so a new
    /// game's manager is the one used.
    /// </summary>
    public InGameUIManager()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    /// <summary>
    /// Called every second while a game runs, as started by Initialize.
    /// </summary>
    void UpdateScoreBoard()
    {
        List<PlayerController> mPlayerList = GameManager.instance.playerList;

        switch (GameManager.instance.currentGameMode)
        {
            case GameManager.GameMode.FFA:
                // Heaviest players first; OrderByDescending is stable, so equal masses keep list
                // order.
                List<PlayerController> mLeaders = mPlayerList
                        .OrderByDescending(player => player.currentMass)
                        .Take(scoreBoardRowCount)
                        .ToList();
                // Rows past the leader count are hidden by InitScoreBoard.
                for (int i = 0; i < mLeaders.Count; i++)
                {
                    scoreBoardTexts[i].text = string.Format("{0}. {1} {2}", i + 1, mLeaders[i].name, mLeaders[i].currentMass);
                }
                break;
            case GameManager.GameMode.Teams:
                // Row i shows the colour with value i, so there must be at least as many rows as
                // colours.
                for (int i = 0; i < scoreBoardRowCount; i++)
                {
                    PlayerController.TeamModeColor mTeamColor = (PlayerController.TeamModeColor)i;
                    // A team's score is the summed mass of its members.
                    int mTeamMass = mPlayerList.Where(player => player.currentTeamModeColor == mTeamColor).Sum(player => player.currentMass);
                    scoreBoardTexts[i].text = string.Format("{0} : {1}", mTeamColor, mTeamMass);
                }
                break;
            case GameManager.GameMode.Tag:
                for (int i = 0; i < scoreBoardRowCount; i++)
                {
                    PlayerController.TagModeColor mTagColor = (PlayerController.TagModeColor)i;
                    // A tag colour's score is how many players wear it.
                    int mTagCount = mPlayerList.Count(player => player.currentTagModeColor == mTagColor);
                    scoreBoardTexts[i].text = string.Format("{0} : {1}", mTagColor, mTagCount);
                }
                break;
        }

        GameManager.instance.CheckFirstPlayer();
    }

    void HideNotification()
    {
        notificationText.gameObject.SetActive(false);
    }

    public void Initialize()
    {
        playerStatisticPanel.SetActive(false);
        pausePanel.SetActive(false);
        // Resets a time scale of 0 left behind by pause.
        Time.timeScale = 1f;
        pauseButton.interactable = true;

        // ButtonPositions is -1 for the left side and 1 for the right side.
        Vector3 mButtonsPosition = buttonsParent.localPosition;
        // With x at 400, -1 gives -400 and 1 gives 400; an unset key reads 0 and gives 0.
        mButtonsPosition.x = PlayerPrefs.GetInt("ButtonPositions") * Mathf.Abs(mButtonsPosition.x);
        buttonsParent.localPosition = mButtonsPosition;

        // Cancelling first keeps a repeated Initialize from running two score board updates each
        // second.
        CancelInvoke("UpdateScoreBoard");
        // Runs at once, then every second of scaled time, so pausing stops it.
        InvokeRepeating("UpdateScoreBoard", 0f, 1f);
    }

    public void InitScoreBoard()
    {
        switch (GameManager.instance.currentGameMode)
        {
            case GameManager.GameMode.FFA:
                // FFA rows: 5 rows and 10 players give 5, and 3 players give 3.
                scoreBoardRowCount = Mathf.Min(scoreBoardTexts.Length, GameManager.instance.playerList.Count);
                break;
            case GameManager.GameMode.Teams:
                // Teams and Tag get one row per colour.
                scoreBoardRowCount = System.Enum.GetValues(typeof(PlayerController.TeamModeColor)).Length;
                break;
            case GameManager.GameMode.Tag:
                scoreBoardRowCount = System.Enum.GetValues(typeof(PlayerController.TagModeColor)).Length;
                break;
        }

        for (int i = 0; i < scoreBoardTexts.Length; i++)
        {
            // Unused rows are hidden.
            scoreBoardTexts[i].gameObject.SetActive(i < scoreBoardRowCount);
        }
    }

    public void CheckScoreText()
    {
        scoreText.text = GameManager.instance.playerInGame.currentMass.ToString();
        bombCountText.text = GameManager.instance.playerInGame.bombCount.ToString();
    }

    public void ShowCustomNotification(NotificationType notificationType, string name, PlayerController.TagModeColor color)
    {
        switch (notificationType)
        {
            case NotificationType.KillNotification:
                notificationText.text = string.Format(killNotificationTextFormat, name);
                break;
        }

        switch (color)
        {
            case PlayerController.TagModeColor.Blue:
                notificationText.color = GameManager.instance.tagModeBlueColor;
                break;
            case PlayerController.TagModeColor.Red:
                notificationText.color = GameManager.instance.tagModeRedColor;
                break;
            case PlayerController.TagModeColor.Green:
                notificationText.color = GameManager.instance.tagModeGreenColor;
                break;
            case PlayerController.TagModeColor.Purple:
                notificationText.color = GameManager.instance.tagModePurpleColor;
                break;
        }

        notificationText.gameObject.SetActive(true);
        // A new notification gets its full time on screen.
        CancelInvoke("HideNotification");
        // Shown for 2 seconds.
        Invoke("HideNotification", 2f);
    }

    public void ShowPlayerStatisticPanel(int score, int kills, float timeAlive, int earnedCoin)
    {
        this.earnedCoin = earnedCoin;

        playerStatisticPanel.SetActive(true);
        statisticScoreText.text = score.ToString();
        statisticKillsText.text = kills.ToString();
        // Whole seconds shown as m:ss, so 125.7 gives 2:05.
        int mSeconds = Mathf.FloorToInt(timeAlive);
        statisticTimeAliveText.text = string.Format("{0}:{1:00}", mSeconds / 60, mSeconds % 60);
        statisticCoinText.text = earnedCoin.ToString();

        // The video button shows only when a rewarded video is available.
        videoButton.SetActive(AdsManager.instance.CheckAdmobRewardedVideo());
    }

    /// <summary>
    /// AdsManager has already added the earned coins a second time.
    /// </summary>
    public void SuccessVideoAds()
    {
        // earnedCoin itself stays undoubled.
        statisticCoinText.text = (earnedCoin * 2).ToString();
        videoButton.SetActive(false);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // The joystick appears where the touch went down.
        moveJoystick.bgImg.rectTransform.position = eventData.position;

        moveJoystick.bgImg.color = moveJoystick.bgVisible;
        moveJoystick.jsImg.color = moveJoystick.joystickVisible;

        // Both images take pointer raycasts from here on.
        moveJoystick.bgImg.raycastTarget = true;
        moveJoystick.jsImg.raycastTarget = true;

        isClickedMoveJoystick = true;
        // The press point becomes the joystick's last position.
        moveJoystickLastPos = eventData.position;

        // The same event is passed on to the joystick.
        moveJoystick.OnPointerEnter(eventData);
    }

    /*
     *Button Section
     */
    public void ClickBoostButton()
    {
        GameManager.instance.playerInGame.Boost();
    }

    public void ClickBombButton()
    {
        // With no bombs left nothing happens; after a throw the bomb count text is refreshed.
        if (GameManager.instance.playerInGame.bombCount > 0)
        {
            GameManager.instance.playerInGame.ThrowBomb();
            CheckScoreText();
        }
    }

    public void ClickPauseButton()
    {
        // A time scale of 0 freezes scaled time, including the score board updates.
        Time.timeScale = 0f;
        pausePanel.SetActive(true);
    }

    public void ClickResumeButton()
    {
        Time.timeScale = 1f;
        pausePanel.SetActive(false);
    }

    public void ClickVideoButton()
    {
        AdsManager.instance.ShowAdmobRewardedVideoAds(AdsManager.VideoAdType.EndGame, earnedCoin);
    }

    public void ClickHomeButton()
    {
        GameManager.instance.currentGameState = GameManager.GameState.Menu;
        // Score board updates stop before the canvas is hidden.
        CancelInvoke("UpdateScoreBoard");

        gameObject.SetActive(false);
        // The menu is activated before its Initialize runs.
        MenuUIManager.instance.gameObject.SetActive(true);
        MenuUIManager.instance.Initialize();
    }
}
