using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using GoogleMobileAds.Api;	//Admob service

/// <summary>
/// Shared ads controller. Ad settings are fetched once a connection exists, then an interstitial is
/// shown every adsShowRange rounds.
/// </summary>
public class AdsManager : MonoBehaviour
{
    public static AdsManager instance;
    private float videoAdsTimer;

    //For Admob Rewarded Video Ad
    [Header("AdProperties")]
    private int currentVideoAdCoin;
    public bool isEnabledAds;
    public int adsShowRange;
    public int remainingToShowAds;
    public VideoAdType currentVideoAdType;

    [Header("Admob")]
    // Admob ads
    [SerializeField]
    private string admobAndroidAppID;
    [SerializeField]
    private string admobIOSAppID;
    private InterstitialAd admobInterstitial;
    private RewardBasedVideoAd admobRewardedVideo;

    [Header("Interstitial")]
    [SerializeField]
    private string admobInterstitialAndroidAdUnitID = string.Empty;
    [SerializeField]
    private string admobInterstitialIosAdUnitID = string.Empty;

    [Header("RewardedVideo")]
    [SerializeField]
    private string admobRewardedVideoAndroidAdUnitID = string.Empty;
    [SerializeField]
    private string admobRewardedVideoIosAdUnitID = string.Empty;

    public enum AdType
    {
        UnityAds,
        Admob,
        Last
    }

    public enum VideoAdType
    {
        FreeCoin,
        EndGame
    }

    public AdsManager()
    {
        // The first instance constructed becomes the shared one, and later instances never replace
        // it.
        if(instance == null) instance = this;
    }

    //Check Internet Connection
    private void CheckInternetConnection() {
        // Once a connection is found, the settings fetch starts and the one-second polling stops,
        // so the fetch runs only once.
        if(GameManager.instance.CheckInternetConnection()) {
            StartCoroutine("GetAdPropertiest");
            CancelInvoke("CheckInternetConnection");
        }
    }

    //Get AdProperties
    private IEnumerator GetAdPropertiest() {
        // A random number is appended to the query so each request URL differs and a cached
        // response is not reused.
        WWW w = new WWW("http://adconfig.example/gameadproperties.txt?t" + Random.Range(0f, 10000000000f));
        yield return w;
        if(string.IsNullOrEmpty(w.error)) {
            string[] info = w.text.Split(new string[] {","}, System.StringSplitOptions.None);

            // At least two comma-separated fields are needed. The first is an integer where any
            // nonzero value enables ads, and the second is the round range. With fewer fields the
            // current values stay.
            if(info.Length > 1) {
                isEnabledAds = System.Convert.ToBoolean(int.Parse(info[0]));
                adsShowRange = int.Parse(info[1]);
            }
        } else {
            //Error
            //Default properties
            isEnabledAds = true;
            adsShowRange = 3;
        }

        // The countdown restarts at the full range. With a range of 3, the third
        // CheckAdProperties(false) call shows the ad.
        remainingToShowAds = adsShowRange;

        InitAdmobRewardedVideo();
        RequestAdmobInterstitial();

        StopCoroutine("GetAdPropertiest");
    }

    private void InitAdmobRewardedVideo() {
        // Initialize the Mobile Ads SDK.
#if UNITY_IOS
        string appId = admobIOSAppID;
#else
        string appId = admobAndroidAppID;
#endif

        MobileAds.Initialize(appId);

        // Get singleton reward based video ad reference.
        this.admobRewardedVideo = RewardBasedVideoAd.Instance;

        // Called when the user should be rewarded for watching a video.
        this.admobRewardedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;

        this.RequestAdmobRewardedVideo();
    }

    private void RequestAdmobInterstitial() {
        
        if(isEnabledAds) {
            //Create an interstitial object
#if UNITY_IOS
            string adUnitId = admobInterstitialIosAdUnitID;
#else
            string adUnitId = admobInterstitialAndroidAdUnitID;
#endif

            // The previous interstitial is destroyed before a new one replaces it.
            if(admobInterstitial != null) admobInterstitial.Destroy();

            this.admobInterstitial = new InterstitialAd(adUnitId);
            AdRequest request = new AdRequest.Builder().Build();
            // Load the interstitial with the request.
            this.admobInterstitial.LoadAd(request);
        }
    }

    private void RequestAdmobRewardedVideo() {
#if UNITY_IOS
        string adUnitId = admobRewardedVideoIosAdUnitID;
#else
        string adUnitId = admobRewardedVideoAndroidAdUnitID;
#endif
        AdRequest request = new AdRequest.Builder().Build();
        RewardBasedVideoAd.Instance.LoadAd(request, adUnitId);
    }

    /// <summary>
    /// This adds currentVideoAdCoin to the saved total, then updates the menu or the in-game UI
    /// depending on currentVideoAdType.
    /// </summary>
    private void HandleRewardBasedVideoRewarded(object sender, Reward args) {
        int coin = ZPlayerPrefs.GetInt("Coin");
        coin += currentVideoAdCoin;
        ZPlayerPrefs.SetInt("Coin", coin);

        MenuUIManager.instance.UpdateCoinText();
        
        switch (currentVideoAdType) {
            case VideoAdType.FreeCoin : MenuUIManager.instance.ShowEarnCoinPanel(currentVideoAdCoin); break;
            case VideoAdType.EndGame : InGameUIManager.instance.SuccessVideoAds(); break;
            default : break;
        }
    }

    private void ShowAdmobInterstitial() {
        if(admobInterstitial.IsLoaded()) {
            admobInterstitial.Show();
            // The countdown is reset only when an ad was actually shown. Otherwise it stays at or
            // below zero, so the next check tries again.
            remainingToShowAds = adsShowRange;
        }
        //in all cases request new
        this.RequestAdmobInterstitial();
    }

    private void ShowAdmobRewardedVideo() {
        if(admobRewardedVideo.IsLoaded()) {
            admobRewardedVideo.Show();
        }
        //in all cases request new
        this.RequestAdmobRewardedVideo();
    }

    public void Initialize() {
        if(GameManager.instance.internetConnection) {
            StartCoroutine("GetAdPropertiest");
        } else {
            InvokeRepeating("CheckInternetConnection", 1f, 1f);
        }
        videoAdsTimer = 0;
    }

    public void Update() {
        // This counts down and holds at zero. Zero allows another rewarded video request.
        if(videoAdsTimer > 0) {
            videoAdsTimer -= Time.deltaTime;
        } else {
            videoAdsTimer = 0;
        }
    }
    
    /// <summary>
    /// Passing true forces an interstitial now. Otherwise one round is counted.
    /// </summary>
    public void CheckAdProperties(bool zero) {
        if(zero) {
            remainingToShowAds = 0;
        } else {
            remainingToShowAds --;
        }

        if(remainingToShowAds <= 0 && isEnabledAds) {
            ShowAdmobInterstitial();
        }
    }

    /// <summary>
    /// Type and coin are stored before showing, because the reward handler reads them when the
    /// reward arrives.
    /// </summary>
    public void ShowAdmobRewardedVideoAds(VideoAdType type, int coin) {
        currentVideoAdType = type;
        currentVideoAdCoin = coin;
        ShowAdmobRewardedVideo();
    }
    
    public bool CheckAdmobRewardedVideo() {
        if(admobRewardedVideo != null) {
            // While no video is loaded, this requests again at most once every 7 seconds.
            if(!admobRewardedVideo.IsLoaded() && videoAdsTimer == 0) {
                RequestAdmobRewardedVideo();
                videoAdsTimer = 7;
            }
            
            return admobRewardedVideo.IsLoaded();
        }
        else {
            RequestAdmobRewardedVideo();
            return false;
        }
    }
}
