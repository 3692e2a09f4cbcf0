/*
 * Runs the game's screens by switching Canvas components on and off: a consent prompt, the main
 * menu, a tutorial, the in-game score display, the store and a reward-ad prompt. Awake finds every
 * scene object by hierarchy path, reads saved values from PlayerPrefs and builds each screen.
 * Button listeners then move between screens and write back to PlayerPrefs. Purchases, reward-ad
 * playback and the consent choice are handed to the GameController found in Awake, whose key
 * strings and static pause flag this class also uses.
 */
using UnityEngine.Events;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour
{
    //UI Common
    public string HISH_SCORE_DEVICE_KEY = "HIGHSCORE";
    public string POINTS_KEY = "POINTS";
    private string ADD_CONSENT = "ADD_CONSENT";
    private string READ_TUTORIAL = "READ_TUTORIAL";

    //MENU UI
    //ref
    private Text gameTitle;
    private Text highscoreText;
    private Button startButton;
    private Button storeButton;
    private Canvas menuCanvas;

    //StoreUI
    private string[] buttons = { "CraneOne", "CraneOneFLTwo", "CraneTwo", "CraneTwoFLTwo", "CraneBoost", "FLBoost" };
    private Canvas storeCanvas;
    private Text pointsText;
    private Button backButton;
    private Button buyButton;

    //Game UI
    private Text scoreText;
    private Text levelText;
    private Canvas inGameCanvas;

    //Internal
    private int score;
    private int level;
    private int highscore;
    private int points;

    //Consent
    private Canvas addConsent;
    private Button yesConsentButton;
    private Button noConsentButton;
    private bool hasAddConsent;
    /// <summary>
    /// Holds "" when no choice has been saved, since PlayerPrefs.GetString defaults to an empty
    /// string; otherwise it holds the bool.ToString text written by OnConsentClick.
    /// </summary>
    private string consent;

    //Tutorial
    private Canvas tutorialCanvas;
    private Button closeTutorialButton;

    //Reward
    private Canvas rewardCanvas;
    private Button yesRewardButton;
    private Button noRewardButton;

    //Manager
    private GameController gameManager;

    //Store
    private string selectedAsset;
    private string selectedAssetLabel;
    private string selectedAssetDescription;
    private bool canBuySelectedAsset;
    private int selectedAssetPrice;

    void Awake() {

        // Must run before the Init calls, because InitAddConsentUI sets a field on gameManager and
        // InitializeComponents reads its PlayerPrefs key names.
        gameManager = (GameController) GameObject.Find("GameController").GetComponent(typeof(GameController));

        //init internal
        score = 0;
        level = 1;
        highscore = PlayerPrefs.GetInt(HISH_SCORE_DEVICE_KEY, 0);
        points = PlayerPrefs.GetInt(POINTS_KEY, 0);
        consent = PlayerPrefs.GetString(ADD_CONSENT);

        // Fetched here because InitTutorialUI only runs on the Start click, and the tutorial must
        // stay hidden until then.
        tutorialCanvas = GameObject.Find("TutorialUI").GetComponent<Canvas>();
        tutorialCanvas.enabled = false;
        //call UI init if needed
        InitAddConsentUI();
        InitGameUI();
        InitMenuUI();
        InitStoreUI();
        InitRewardAdUI();
    }

    void InitTutorialUI()
    {
        closeTutorialButton = GameObject.Find("TutorialUI/CloseButton").GetComponent<Button>();

        // A missing key reads as "", so the first run shows the tutorial and leaves the pause flag
        // alone until it is closed; later runs show the game UI and unpause at once.
        string tutorial = PlayerPrefs.GetString(READ_TUTORIAL);
        if(tutorial == null || tutorial == "")
        {
            tutorialCanvas.enabled = true;
        }
        else { inGameCanvas.enabled = true; GameController.isGamePaused = false; }

        closeTutorialButton.onClick.AddListener(OnCloseTutorialClick);
    }

    void InitRewardAdUI()
    {
        rewardCanvas = GameObject.Find("RewardAddUI").GetComponent<Canvas>();
        yesRewardButton = GameObject.Find("RewardAddUI/YesButton").GetComponent<Button>();
        noRewardButton = GameObject.Find("RewardAddUI/NoButton").GetComponent<Button>();

        yesRewardButton.onClick.AddListener(OnYesRewardClick);
        noRewardButton.onClick.AddListener(OnNoRewardClick);
        rewardCanvas.enabled = false;
    }

    public void ShowRewardAddUI()
    {
 
        // Replaces the in-game display with the reward prompt; nothing in this class calls it, so
        // the caller decides when it appears.
        rewardCanvas.enabled = true;
        inGameCanvas.enabled = false;
    }

    public void HideRewardAddUI()
    {
        rewardCanvas.enabled = false;
        menuCanvas.enabled = true;
    }

    void OnYesRewardClick()
    {
        // The prompt stays visible here; GameController handles the ad and can call
        // HideRewardAddUI.
        gameManager.PlayRewardAd();
    }

    void OnNoRewardClick()
    {
        rewardCanvas.enabled = false;
        menuCanvas.enabled = true;

        // The declined time is saved as a local-time string under GameController's key, and the
        // current scene is then reloaded, so every field here is rebuilt from PlayerPrefs.
        DateTime currentDate = System.DateTime.Now;
        PlayerPrefs.SetString(gameManager.LAST_REWARD_ADD_KEY, currentDate.ToString());

        Application.LoadLevel(Application.loadedLevel);
    }

    void OnCloseTutorialClick()
    {
        tutorialCanvas.enabled = false;
        // InitTutorialUI only checks for a non-empty value, so any text here marks the tutorial as
        // read.
        PlayerPrefs.SetString(READ_TUTORIAL, "True");
        inGameCanvas.enabled = true;
        GameController.isGamePaused = false;
    }

    void InitMenuUI() {

        gameTitle = GameObject.Find("MenuUI/GameTitleText").GetComponent<Text>();
        highscoreText = GameObject.Find("MenuUI/HighScoreText").GetComponent<Text>();
        startButton = GameObject.Find("MenuUI/StartButton").GetComponent<Button>();
        storeButton = GameObject.Find("MenuUI/StoreButton").GetComponent<Button>();
        menuCanvas = GameObject.Find("MenuUI").GetComponent<Canvas>();

        // The menu stays hidden until a consent choice exists; OnConsentClick shows it.
        if((consent == null || consent == ""))
        {
            menuCanvas.enabled = false;
        }
        else { menuCanvas.enabled = true; }
        
        
        startButton.onClick.AddListener(OnStartClick);
        storeButton.onClick.AddListener(OnStoreClick);

        SetHighscore(highscore);
    }

    void OnStartClick() {
        menuCanvas.enabled = false;
        InitTutorialUI();
    }

    void OnStoreClick() {
        storeCanvas.enabled = true;
        menuCanvas.enabled = false;
        // Refreshed on each visit because UpdatePoints can change the total after the store was
        // built.
        SetPoints();
    }

    void OnResumeClick() {
        GameController.isGamePaused = false;
        menuCanvas.enabled = false;
        inGameCanvas.enabled = true;
    }

    void InitGameUI() {

        scoreText = GameObject.Find("InGameUI/ScoreText").GetComponent<Text>();
        levelText = GameObject.Find("InGameUI/LevelText").GetComponent<Text>();
        inGameCanvas = GameObject.Find("InGameUI").GetComponent<Canvas>();

        //on init also hide the game UI
        inGameCanvas.enabled = false;
        // Shows the starting values, "Score: 0" and "Level: 1".
        SetScore(score);
        SetLevel(level);
    }

    public void UpdateScore(int value) {
        // Adds to the running total, for example a score of 40 plus 10 shows "Score: 50".
        score += value;
        SetScore(score);
    }

    void SetScore(int value) {
        scoreText.text = "Score: "+value;
    }

    public void UpdateLevel() {
        level++;
        SetLevel(level);
    }

    void SetLevel(int level) {
        levelText.text = "Level: "+level;
    }

    public void UpdateHighScore() {

        // Compares against the highscore field loaded in Awake, then saves the new best and
        // updates the menu label.
        if(score > highscore) {
            PlayerPrefs.SetInt(HISH_SCORE_DEVICE_KEY, score);
            SetHighscore(score);
        }
    }

    void SetHighscore(int value) {
        highscoreText.text = "High Score: "+value;
    }

    void InitStoreUI() {
        storeCanvas = GameObject.Find("StoreUI").GetComponent<Canvas>();
        pointsText = GameObject.Find("StoreUI/PointsText").GetComponent<Text>();
        backButton = GameObject.Find("StoreUI/Wrapper/Description/BackButton").GetComponent<Button>();
        buyButton = GameObject.Find("StoreUI/Wrapper/Description/BuyButton").GetComponent<Button>();
        // Stays disabled until OnAssetClick selects an unowned item the player can afford.
        buyButton.interactable = false;

        backButton.onClick.AddListener(OnBackClick);
        buyButton.onClick.AddListener(OnBuyButtonClick);

        SetPoints();
        // Runs after SetPoints, so the points total is on screen before the items are wired.
        InitializeComponents();
        storeCanvas.enabled = false;
    }

    void OnBuyButtonClick() {
        if(selectedAsset != null && selectedAsset != "" && canBuySelectedAsset == true) {
            // With 250 points, buying a 200-point item leaves 50, and that remaining total is what
            // GameController receives.
            points -= selectedAssetPrice;
            SetPoints();

            gameManager.PurchaseUpdate(selectedAsset, points);
        }
    }

    void OnBackClick() {
        menuCanvas.enabled = true;
        storeCanvas.enabled = false;
        // Clearing the selection makes reopening the store start with nothing chosen, no highlight
        // and the buy button disabled.
        selectedAsset = "";
        selectedAssetLabel = "";
        selectedAssetDescription = "";
        canBuySelectedAsset = false;
        selectedAssetPrice = 0;
        buyButton.interactable = false;
        DeselectButtons();
        SelectedAssetDescriptionLabel("");
        SelectedAssetDescription("");
    }

    public void UpdatePoints(int newPoints) {
        // Adds to the total and saves it at once, for example 50 plus 30 stores 80.
        points += newPoints;
        PlayerPrefs.SetInt(POINTS_KEY, points);
        SetPoints();
    }

    void SetPoints() {
        pointsText.text = "Points: "+points;
    }

    void InitializeComponents() {

        // Ownership is stored as text; only the exact string "true" counts, and a missing key
        // falls back to "false".
        bool ownedCraneTwo = PlayerPrefs.GetString(gameManager.OWNS_CRANE_TWO, "false") == "true";
        bool ownedCraneOneForkliftTwo = PlayerPrefs.GetString(gameManager.OWNS_CRANE_ONE_FORKLIFT, "false") == "true";
        bool ownedCraneTwoForkliftTwo = PlayerPrefs.GetString(gameManager.OWNS_CRANE_TWO_FORKLIFT, "false") == "true";

        int craneBoostLevel = PlayerPrefs.GetInt(gameManager.CRANE_BOOST_LEVEL,0);
        int forkliftBoostLevel = PlayerPrefs.GetInt(gameManager.FORKLIFT_BOOST_LEVEL, 0);

        //Car Tiers
        SetAssetState("CraneOne", true, 200);
        // Tier prices are fixed here, and the first crane above is always passed as owned, so
        // clicking it never selects it.
        SetAssetState("CraneOneFLTwo", ownedCraneOneForkliftTwo, 200);
        SetAssetState("CraneTwo", ownedCraneTwo, 100);
        SetAssetState("CraneTwoFLTwo", ownedCraneTwoForkliftTwo, 200);

        //Boosts crane
        bool isCraneBoostLevelMax = craneBoostLevel == 3;
        // The next level is capped at 3 and costs 200 times that level: a stored level 0 gives
        // level 1 at 200, level 2 gives level 3 at 600, and level 3 is marked owned so it can't be
        // selected.
        int nextCraneBoostLevel = craneBoostLevel >= 3 ? 3 : craneBoostLevel + 1;
        // This keeps the price at least 200 if a negative level is stored, for example -3 gives a
        // next level of -2 but a price based on 1.
        int nextCraneBoost = nextCraneBoostLevel >= 1 ? nextCraneBoostLevel : 1;
        SetBoostState("CraneBoost", isCraneBoostLevelMax, 100 * (nextCraneBoost * 2), nextCraneBoostLevel);

        //Boosts forklift
        bool isForkliftBoostLevelMax = forkliftBoostLevel == 3;
        // Same rule as the crane boost, applied to the forklift boost level.
        int nextForkliftBoostLevel = forkliftBoostLevel >= 3 ? 3 : forkliftBoostLevel + 1;
        int nextForkliftBoost = nextForkliftBoostLevel >= 1 ? nextForkliftBoostLevel : 1;
        SetBoostState("FLBoost", isForkliftBoostLevelMax, 100 * (nextForkliftBoost * 2), nextForkliftBoostLevel);
    }

    void SetAssetState(string name, bool owned, int price) {
        // The AlreadyOwned child is shown for owned items.
        GameObject.Find(name+"/AlreadyOwned").SetActive(owned);
        //add click 
        GameObject.Find(name).GetComponent<Button>().onClick.AddListener(() => OnAssetClick(name, owned, price));
    }

    void SetBoostState(string name, bool owned, int price, int level) {
        SetAssetState(name, owned, price);
        // The Value child shows the next level to buy, for example "Level: 1" when no boost has
        // been bought.
        GameObject.Find(name+"/Value").GetComponent<Text>().text = "Level: "+level;
    }

    void OnAssetClick(string name, bool owned, int price) {

        // Disabled first so that clicking an owned or unaffordable item leaves buying off.
        buyButton.interactable = false;

        if(owned == false) {
            // All items are reset before the new one is highlighted, so only one item is
            // highlighted at a time.
            DeselectButtons();
            Color finalColour;
            ColorUtility.TryParseHtmlString("#FFAB00", out finalColour);
            GameObject.Find(name+"/Background").GetComponent<Graphic>().color = finalColour;

            selectedAsset = name;
            selectedAssetPrice = price;
            GameObject.Find("Description/Price").GetComponent<Text>().text = "Price: "+ price+" points";
            canBuySelectedAsset = false;
            // An equal amount is enough, so 200 points can buy a 200-point item.
            if(price <= points) {
                canBuySelectedAsset = true;
                buyButton.interactable = true;
            }
           

            SelectedAssetDescriptionLabel(name);
            SelectedAssetDescription(name);
        }
    }

    void DeselectButtons() {
        Color finalColour;
        ColorUtility.TryParseHtmlString("#606060", out finalColour);
        foreach(string item in buttons) {
            GameObject.Find(item+"/Background").GetComponent<Graphic>().color = finalColour;
        }
    }

    void SelectedAssetDescriptionLabel(string name) {
        // "CraneOne" and any unknown name fall through to an empty label, which is how OnBackClick
        // clears it by passing "".
        string desc = "";
        if("CraneOneFLTwo" == name) {
            desc = "Crane I Forklift II";
        }
        else if("CraneTwo" == name) {
            desc = "Crane II";
        }
        else if("CraneTwoFLTwo" == name) {
            desc = "Crane II Forklift II";
        }
        else if("CraneBoost" == name) {
            desc = "Crane Boost";
        }
        else if("FLBoost" == name) {
            desc = "Forklift Boost";
        }
        GameObject.Find("DescriptionLabel").GetComponent<Text>().text = desc;
    }

      void SelectedAssetDescription(string name) {
        string desc = "";
        if("CraneOneFLTwo" == name) {
            desc = "Getting a second forklift dboules the amount of containers available for pick-up.";
        }
        else if("CraneTwo" == name) {
            desc = "Getting a second crane allows you to drop 2 containers at a time";
        }
        else if("CraneTwoFLTwo" == name) {
            desc = "Getting a second forklift dboules the amount of containers available for pick-up.";
        }
        else if("CraneBoost" == name) {
            desc = "Imrpviong your cranes' engine makes reloading faster.";
        }
        else if("FLBoost" == name) {
            desc = "Improving your forklifts' engine makes drop-off faster.";
        }
        GameObject.Find("DescriptionContent").GetComponent<Text>().text = desc;
    }

    void InitAddConsentUI()
    {
        addConsent = GameObject.Find("AddConsentUI").GetComponent<Canvas>();
        yesConsentButton = GameObject.Find("AddConsentUI/Background/GameObject/YesButton").GetComponent<Button>();
        noConsentButton = GameObject.Find("AddConsentUI/Background/GameObject/NoButton").GetComponent<Button>();

        yesConsentButton.onClick.AddListener(() => OnConsentClick(true));
        noConsentButton.onClick.AddListener(() => OnConsentClick(false));

        // A saved "True" means consent and any other saved value means none; with nothing saved,
        // gameManager.hasConsent is not set here but by OnConsentClick.
        if(consent != null && consent != "")
        {
            hasAddConsent = consent == "True";
            gameManager.hasConsent = hasAddConsent;
        }

        if(consent == null || consent == "")
        {
            addConsent.enabled = true;
        }
        else { addConsent.enabled = false; }
    }

    void OnConsentClick(bool state)
    {
        // Saved as "True" or "False", which InitAddConsentUI reads on the next load.
        PlayerPrefs.SetString(ADD_CONSENT, state.ToString());
        gameManager.hasConsent = state;
        addConsent.enabled = false;
        // Shows the menu that InitMenuUI hid while no choice was saved.
        menuCanvas.enabled = true;
    }
}
