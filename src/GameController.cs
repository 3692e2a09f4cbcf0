/*
 * Sets up and runs one play session. It reads purchases and boost levels from PlayerPrefs, enables
 * the owned cranes and forklifts, spawns ships on a timer and raises their shared speed, routes
 * taps and keys to the cranes' DropContainer calls, and handles ads at game over. Static fields
 * carry the paused flag, the ship speed and crane ownership to the other controllers. Purchases
 * and most ad outcomes end by reloading the scene, so Awake runs again and picks up the new
 * PlayerPrefs values.
 */
using GoogleMobileAds.Api;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameController : MonoBehaviour
{
    public string OWNS_CRANE_TWO = "OWNS_CRANE_TWO";
    public string OWNS_CRANE_ONE_FORKLIFT = "OWNS_CRANE_ONE_FORKLIFT";
    public string OWNS_CRANE_TWO_FORKLIFT = "OWNS_CRANE_TWO_FORKLIFT";
    public string CRANE_BOOST_LEVEL = "CRANE_BOOST_LEVEL";
    public string FORKLIFT_BOOST_LEVEL = "FORKLIFT_BOOST_LEVEL";
    public string LAST_ADD_KEY = "LAST_ADD_TIME";
    public string LAST_REWARD_ADD_KEY = "LAST_REWARD_ADD_KEY";
    private string ADD_CONSENT = "ADD_CONSENT";

    public GameObject shipSpawnPoint;
    public List<GameObject> shipPrefabs = new List<GameObject>();

    private GameController self;
    private GameObject craneTwo;
    private GameObject craneOneForkliftTwo;
    private GameObject craneTwoForkliftTwo;

    private int showAddThreshold;
    private int showRewardAddThreshold;
    private float shipSpeed;
    private float maxShipSpeed;
    private float shipSpeedMultiplier;
    private int shipSpeedIteration;

    /// <summary>
    /// Shared with ShipController, which moves every ship by it on each step.
    /// </summary>
    public static float curShipSpeed;
    /// <summary>
    /// Read by the crane, forklift and container slot controllers, which do nothing while it is
    /// true; InitGameVariables sets it to true on each scene load.
    /// </summary>
    public static bool isGamePaused;

    private DateTime lastAdd;
    public bool hasConsent;
    public static bool ownsCraneTwo;
    public static bool ownsCraneOneForkliftTwo;
    public static bool ownsCraneTwoForkliftTwo;
    private CraneController leftCraneController;
    private CraneController rightCraneController;
    private UIController uiController;
    private InterstitialAd interstitial;
    private RewardBasedVideoAd rewardBasedVideo;
    int craneBoostLevel, forkliftBoostLevel;

    public void Awake()
    {
        // Order matters: InitAssets uses the ownership flags that InitDeviceVariables reads.
        InitDeviceVariables();
        InitGameVariables();
        InitAssets();
    }

    private void InitDeviceVariables()
    {
        ownsCraneTwo = PlayerPrefs.GetString(OWNS_CRANE_TWO, "false") == "true";
        ownsCraneOneForkliftTwo = PlayerPrefs.GetString(OWNS_CRANE_ONE_FORKLIFT, "false") == "true";
        ownsCraneTwoForkliftTwo = PlayerPrefs.GetString(OWNS_CRANE_TWO_FORKLIFT, "false") == "true";
        craneBoostLevel = PlayerPrefs.GetInt(CRANE_BOOST_LEVEL, 0);
        forkliftBoostLevel = PlayerPrefs.GetInt(FORKLIFT_BOOST_LEVEL, 0);
        // Only the exact string True counts as consent; a missing key gives an empty string and so
        // no consent.
        hasConsent = PlayerPrefs.GetString(ADD_CONSENT) == "True";
    }

    private void InitGameVariables()
    {
        self = this;
        shipSpeed = 10;
        showAddThreshold = 45;
        showRewardAddThreshold = 120;
        shipSpeedMultiplier = 0.5F;
        maxShipSpeed = 18;
        shipSpeedIteration = 1;
        curShipSpeed = shipSpeed;
        isGamePaused = true;
    }

    private void InitAssets()
    {
        leftCraneController = GameObject.Find("LeftCrane").GetComponent(typeof(CraneController)) as CraneController;
        rightCraneController = GameObject.Find("RightCrane").GetComponent(typeof(CraneController)) as CraneController;
        uiController = GameObject.Find("GameController").GetComponent(typeof(UIController)) as UIController;
        craneTwo = GameObject.Find("LeftCrane");
        // Both forklift objects are found before the SetActive calls below, because
        // GameObject.Find skips inactive objects and would miss them under a disabled crane.
        craneTwoForkliftTwo = GameObject.Find("LeftCrane/RightForklift");
        craneOneForkliftTwo = GameObject.Find("RightCrane/RightForklift");
        craneTwo.SetActive(ownsCraneTwo);
        craneOneForkliftTwo.SetActive(ownsCraneOneForkliftTwo);
        craneTwoForkliftTwo.SetActive(ownsCraneTwoForkliftTwo);
        GameObject leftSpawn = GameObject.Find("LeftCrane/RightContainerSpawn");
        GameObject rightSpawn = GameObject.Find("RightCrane/RightContainerSpawn");
        // leftSpawn is used only when crane two is owned, since otherwise its parent crane was
        // just disabled and Find does not return objects under it.
        if (ownsCraneTwo)
        {
            leftSpawn.SetActive(ownsCraneTwoForkliftTwo);
        }
        rightSpawn.SetActive(ownsCraneOneForkliftTwo);
        // Ships spawn every 5 seconds from the start, and the speed rises every 30 seconds after a
        // 15-second delay; both methods are called by name.
        InvokeRepeating("SpawnShip", 0.0f, 5.0f);
        InvokeRepeating("IncreaseSpeed", 15.0f, 30.0f);
        InitAdds();
    }

    private void Update()
    {
        HandleTouch();
        HandleClick();
    }

    private void HandleClick()
    {
        if (!isGamePaused)
        {
            if (ownsCraneTwo)
            {
                if (Input.GetKeyUp(KeyCode.Q))
                {
                    leftCraneController.DropContainer();
                } else if (Input.GetKeyUp(KeyCode.W))
                {
                    rightCraneController.DropContainer();
                }
            } else if (Input.GetKeyUp(KeyCode.W))
            {
                rightCraneController.DropContainer();
            }
        }
    }

    private void HandleTouch()
    {
        // Runs on every frame a finger is down, so a held touch calls DropContainer repeatedly,
        // and the crane's state check lets only the first call act.
        if (!isGamePaused && Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            if (ownsCraneTwo)
            {
                // With two cranes, the left half of the screen drops from the left crane and the
                // right half from the right crane; with one crane, any touch uses the right crane.
                if (touch.position.x < Screen.width / 2)
                {
                    leftCraneController.DropContainer();
                } else if (touch.position.x >= Screen.width / 2)
                {
                    rightCraneController.DropContainer();
                }
            } else
            {
                rightCraneController.DropContainer();
            }
        }
    }

    public void IncreaseSpeed()
    {
        // Starting from 10 in steps of 0.5, the speed reaches 18 after 16 raises, the last at 465
        // seconds, and then stays there.
        if (curShipSpeed < maxShipSpeed)
        {
            curShipSpeed = curShipSpeed + shipSpeedMultiplier;
            shipSpeedIteration++;
            uiController.UpdateLevel();
        }
    }

    public void SpawnShip()
    {
        if (!isGamePaused)
        {
            int index = UnityEngine.Random.Range(0, shipPrefabs.Count);
            GameObject selectedShip = shipPrefabs[index];
            // Ships appear 20 units below the spawn point and are turned -90 degrees about the
            // world up axis.
            float shipHeight = shipSpawnPoint.transform.position.y - 20;
            Vector3 position = new Vector3(shipSpawnPoint.transform.position.x, shipHeight, shipSpawnPoint.transform.position.z);
            GameObject newShip = Instantiate(selectedShip, position, Quaternion.identity);
            newShip.transform.parent = shipSpawnPoint.transform;
            newShip.transform.Rotate(new Vector3(0, -90, 0), Space.World);
        }
    }

    public void PurchaseUpdate(string selectedAsset, int newPoints)
    {
        // Points are saved first for every asset name, so an unrecognised name only saves points
        // before the reload.
        PlayerPrefs.SetInt(uiController.POINTS_KEY, newPoints);
        if ("CraneOneFLTwo" == selectedAsset)
        {
            PlayerPrefs.SetString(OWNS_CRANE_ONE_FORKLIFT, "true");
        } else if ("CraneTwo" == selectedAsset)
        {
            PlayerPrefs.SetString(OWNS_CRANE_TWO, "true");
        } else if ("CraneTwoFLTwo" == selectedAsset)
        {
            PlayerPrefs.SetString(OWNS_CRANE_TWO_FORKLIFT, "true");
        } else if ("CraneBoost" == selectedAsset)
        {
            // Levels stored here start from 0; the crane and forklift controllers add 1 when they
            // read them.
            craneBoostLevel = craneBoostLevel + 1;
            PlayerPrefs.SetInt(CRANE_BOOST_LEVEL, craneBoostLevel);
        } else if ("FLBoost" == selectedAsset)
        {
            forkliftBoostLevel = forkliftBoostLevel + 1;
            PlayerPrefs.SetInt(FORKLIFT_BOOST_LEVEL, forkliftBoostLevel);
        }
        // Reloading the scene reruns every Awake, which applies the new ownership and boost
        // values.
        Application.LoadLevel(Application.loadedLevel);
    }

    public void InitAdds()
    {
       string appId = "ca-app-pub-0000000000000000~0000000000";
        MobileAds.Initialize(appId);
        this.rewardBasedVideo = RewardBasedVideoAd.Instance;
        this.rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
        this.rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
        this.rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
        this.rewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoLeftApplication;
        this.RequestRewardBasedVideo();
        this.RequestInterstitial();
    }

    private void OnDestroy()
    {
        // The video is one object for the whole run; a reloaded scene's controller must not stay
        // on it.
        this.rewardBasedVideo.OnAdFailedToLoad -= this.HandleRewardBasedVideoFailedToLoad;
        this.rewardBasedVideo.OnAdRewarded -= this.HandleRewardBasedVideoRewarded;
        this.rewardBasedVideo.OnAdClosed -= this.HandleRewardBasedVideoClosed;
        this.rewardBasedVideo.OnAdLeavingApplication -= this.HandleRewardBasedVideoLeftApplication;
    }

    public void PlayRewardAd()
    {
        if (rewardBasedVideo.IsLoaded())
        {
            uiController.HideRewardAddUI();
            lastAdd = DateTime.Now;
            // The reward timer is written only here, so GameOver keeps offering the reward video
            // until one has been shown, then waits 120 seconds.
            PlayerPrefs.SetString(LAST_REWARD_ADD_KEY, lastAdd.ToString());
            // A new video is requested straight after Show; the closed, rewarded and
            // left-application handlers then reload the scene.
            rewardBasedVideo.Show();
            RequestRewardBasedVideo();
        } else
        {
            Application.LoadLevel(Application.loadedLevel);
        }
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // No reload here: the scene would request again on load and fail again. PlayRewardAd
        // reloads when no video is loaded.
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        Application.LoadLevel(Application.loadedLevel);
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        uiController.UpdatePoints(10);
        Application.LoadLevel(Application.loadedLevel);
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        Application.LoadLevel(Application.loadedLevel);
    }

    private void RequestInterstitial()
    {
        string adUnitId = "ca-app-pub-0000000000000000/0000000000";
        this.interstitial = new InterstitialAd(adUnitId);
        this.interstitial.OnAdFailedToLoad += this.HandleOnAdFailedToLoad;
        this.interstitial.OnAdClosed += this.HandleOnAdClosed;
        this.interstitial.OnAdLeavingApplication += this.HandleOnAdLeavingApplication;
        this.interstitial.LoadAd(this.GetAdRequest());
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // No reload here, as for the video: GameOver reloads when no interstitial is loaded.
    }

    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        Application.LoadLevel(Application.loadedLevel);
    }

    public void HandleOnAdLeavingApplication(object sender, EventArgs args)
    {
        Application.LoadLevel(Application.loadedLevel);
    }

    private void RequestRewardBasedVideo()
    {
        string adUnitId = "ca-app-pub-0000000000000000/1111111111";
        rewardBasedVideo.LoadAd(this.GetAdRequest(), adUnitId);
    }

    private AdRequest GetAdRequest()
    {
        // Without consent the request adds the npa (non-personalized ads) extra with value 1.
        return (hasConsent ? new AdRequest.Builder().Build() : new AdRequest.Builder().AddExtra("npa", "1").Build());
    }

    public void GameOver()
    {
        uiController.UpdateHighScore();
        isGamePaused = true;
        // The reward prompt has priority. It is offered once 120 seconds have passed since the
        // last reward video; otherwise an interstitial is shown if 45 seconds have passed and one
        // is loaded; otherwise the scene reloads straight away.
        bool showAdd = IsTimerUp(LAST_ADD_KEY, showAddThreshold);
        if (IsTimerUp(LAST_REWARD_ADD_KEY, showRewardAddThreshold))
        {
            uiController.ShowRewardAddUI();
        } else if (showAdd && interstitial.IsLoaded())
        {
            // After it is shown, the interstitial's closed or leaving handlers reload the scene.
            this.lastAdd = DateTime.Now;
            PlayerPrefs.SetString(LAST_ADD_KEY, lastAdd.ToString());
            this.interstitial.Show();
            this.RequestInterstitial();
        } else
        {
            Application.LoadLevel(Application.loadedLevel);
        }        
    }

    private bool IsTimerUp(string key, int threshold)
    {
        // A missing key yields an empty string, so the first game over counts as timed out.
        // Example: with a threshold of 45, a stored time from 50 seconds ago gives true and one
        // from 30 seconds ago gives false.
        string time = PlayerPrefs.GetString(key);
        if (time == null || time == "")
        {
            return true;
        } else
        {
            DateTime lastAdd = DateTime.Parse(time);
            if ((DateTime.Now - lastAdd).TotalSeconds > threshold)
            {
                return true;
            } else
            {
                return false;
            }
        }
        
    }
}
