using UnityEngine;
using System.Collections;
using DG.Tweening;

/// <summary>
/// Drives the start-up sequence and the progress bar. After a tap it starts the game and destroys
/// both itself and the loading camera.
/// </summary>
public class LoadingManager : MonoSingleton<LoadingManager>
{
    public Camera loadingCamera;
    public Tongue tongue;
    public tk2dTextMesh loadingText;
    public tk2dClippedSprite loadingBarSprite;
    public tk2dTextMesh loadingBarText;
    public Transform bottomRightAnchor;
    public float minimumLoadingTime = 5.0f;
    public tk2dTextMesh versionText;
    public tk2dTextMesh userIDText;
    public OptionPopUp newVersionPopUp;

    private bool canStartGame = false;
    private bool isDoneLoading = true;
    private bool isWaitingForResponse = true;
    private bool privacyDialogShouldBeRePrompt = false;

    protected override void init()
    {
        base.init();

        Application.targetFrameRate = 60;
        // The screen stays awake while loading runs without input.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        loadingText.gameObject.SetActive(false);
        MonoSingleton<MultiLanguageSetting>.Instance.setLanguageAsset();

        // Pulses between the current alpha and 0.5 forever.
        loadingText.DOToAlpha(0.5f, 1.0f).SetLoops(-1, LoopType.Yoyo);
        this.UpdateLoadingBar(0.0f);

        versionText.SetText(MonoSingleton<GameVersion>.Instance.GetShortVersionString(), true);
        userIDText.SetText(string.Empty, false);

        StartCoroutine(StartLoading());
    }

    void Update()
    {
        // A tap counts only after loading completes and while the new-version popup is hidden.
        // Destroying this object stops further taps.
        if (Input.GetMouseButtonDown(0) && canStartGame && !newVersionPopUp.gameObject.activeSelf)
        {
            MonoSingleton<GameManager>.Instance.StartGame();
            GameObject.Destroy(this.loadingCamera.gameObject);
            GameObject.Destroy(this.gameObject);
        }
    }

    void ShowTongue()
    {
        this.tongue.StartTongueAttack();
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.MONSTER_ATTACK);
        // Reschedules itself every 5–10 s for as long as this object exists.
        Invoke("ShowTongue", Random.Range(5.0f, 10.0f));
    }

    IEnumerator StartLoading()
    {
        float loadingStartTime =  Time.time;

        // let the loading set text to correct langauge
        yield return new WaitForSeconds(0.1f);
        loadingText.GetComponent<tk2dLocalizedFont>().LocalizeAsset();
        loadingText.gameObject.SetActive(true);

        // Must be set before LoadGame below reads the save.
        SaveGameSystem.Instance.CurrentGameDataVersion = MonoSingleton<GameVersion>.Instance.GetSaveVersionNumber();

        //P.S.no need to wait for this before connecting to gameservice, can do it in parallel
        Evmevan.APCP.APCPAgent.Instance.initClient();
        MonoSingleton<FBAgent>.Instance.Init();

        // Consent has to finish before analytics is initialised and the agent connects.
        yield return StartCoroutine(LoadPrivacyCoroutine());

        GameAnalyticsSDK.GameAnalytics.Initialize();
        Evmevan.APCP.APCPAgent.Instance.connect();

        int currentStep = 0;
        ParallelCoroutine parallelCoroutine = new ParallelCoroutine(this);
        // Each finished step adds 5%. The three steps reach 15%, and the bar then jumps to 17%.
        parallelCoroutine.OnStepComplete += () => this.UpdateLoadingBar((++currentStep) * 0.05f);
        parallelCoroutine.AddCoroutine(LoadAudioCoroutine());
        parallelCoroutine.AddCoroutine(LoginGameServiceCoroutine());
        parallelCoroutine.AddCoroutine(LoadGameSettingsCoroutine());
        parallelCoroutine.Start();

        yield return parallelCoroutine;

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Loading:LoadStart", 1f);
        bool isLoggedIn = MonoSingleton<CloudSaveManager>.Instance.IsUserLoggedIn;
        Debug.Log(isLoggedIn);
        this.UpdateLoadingBar(0.17f);
        // With neither a cloud login nor a game-service account, isDoneLoading keeps its initial
        // true and the wait below passes at once.
        if (MonoSingleton<CloudSaveManager>.Instance.IsUserLoggedIn)
        {
            this.UpdateLoadingBar(0.18f);
            userIDText.SetText(MonoSingleton<CloudSaveManager>.Instance.UserId, true);
            // Cleared before the async call. Every callback path must set it true again, or the
            // loop below waits forever.
            this.isDoneLoading = false;
            MonoSingleton<CloudSaveManager>.Instance.CheckCloudData(SaveGameSystem.Instance.GetSaveData(), delegate(CloudSaveManager.CloudResult result)
            {
                this.UpdateLoadingBar(0.19f);
                switch (result)
                {
                    case CloudSaveManager.CloudResult.SUCCESS:
                    case CloudSaveManager.CloudResult.REQUIRE_RESTART:
                        MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = true;
                        this.isDoneLoading = true;
                        break;
                    // A merged or invalid account is logged out and the local save cleared. It
                    // then logs in again with the game service if an account exists.
                    case CloudSaveManager.CloudResult.ACCOUNT_INVALID_MERGED:
                        this.UpdateLoadingBar(0.20f);
                        MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = false;
                        MonoSingleton<CloudSaveManager>.Instance.Logout(delegate(CloudSaveManager.CloudResult logoutResult)
                        {
                            this.UpdateLoadingBar(0.21f);
                            if (logoutResult == CloudSaveManager.CloudResult.SUCCESS)
                            {
                                SaveGameSystem.Instance.ClearSaveData();
                                if (GameAgent.Instance.isLogined() && GameAgent.Instance.getAccountId() != string.Empty)
                                {
                                    this.UpdateLoadingBar(0.22f);
                                    MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = false;
                                    MonoSingleton<CloudSaveManager>.Instance.LoginWithGameService(LoginCompleteCallback);
                                }
                                else
                                {
                                    this.isDoneLoading = true;
                                }
                            }
                            else
                            {
                                this.isDoneLoading = true;
                            }
                        });
                        break;
                    default:
                        MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = false;
                        this.isDoneLoading = true;
                        break;
                }
            });
        }
        else if (GameAgent.Instance.isLogined() && GameAgent.Instance.getAccountId() != string.Empty)
        {
            this.UpdateLoadingBar(0.23f);
            this.isDoneLoading = false;
            MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = false;
            MonoSingleton<CloudSaveManager>.Instance.LoginWithGameService(LoginCompleteCallback);
        }

        while (!this.isDoneLoading)
        {
            yield return null;
        }

        this.UpdateLoadingBar(0.25f);

        bool saveLoadResult = SaveGameSystem.Instance.LoadGame();

        // On failure the update dialog's button quits the app. Loading stops here, so canStartGame
        // stays false.
        if (!saveLoadResult)
        {
            PluginAgent.Instance.callDialogBox(Language.Get("ui_dialog_update_title", "Game"), Language.Get("ui_dialog_update_message", "Game"), Language.Get("ui_text_ok", "Game"),
                delegate()
                {
                    Application.OpenURL("market://details?id=com.evmevan.crabwar");
                    Application.Quit();
                }
                , false);
            yield break;
        }

        // Additive, so the loading scene and camera stay up until the tap.
        AsyncOperation asyncOp = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Main", UnityEngine.SceneManagement.LoadSceneMode.Additive);

        while (!asyncOp.isDone)
        {
            yield return null;
        }

        this.UpdateLoadingBar(0.40f); // main is loaded

        // The game manager reports its own progress through UpdateLoadingBar.
        yield return StartCoroutine(MonoSingleton<GameManager>.Instance.StartLoad(this.UpdateLoadingBar));

        Evmevan.APCP.APCPAgent.Instance.showInterstitial("announcement");

        this.UpdateLoadingBar(0.99f);

        // Waits out the rest of minimumLoadingTime. A 3.2 s load with the 5 s default waits about
        // 1.8 s more.
        while (loadingStartTime + this.minimumLoadingTime > Time.time)
        {
            yield return null;
        }

        ShowTongue();

        yield return new WaitForSeconds(0.1f);

        this.UpdateLoadingBar(1.00f);
        this.canStartGame = true;
        this.loadingText.SetText(Language.Get("ui_text_touchscreen", "Game"), true);

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Loading:LoadComplete", 1f);
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Loading:LoadTime", Time.time - loadingStartTime);
    }

    void LoginCompleteCallback(CloudSaveManager.CloudResult result)
    {
        // Loading is marked done whatever the result. Cloud save is enabled only on SUCCESS or
        // REQUIRE_RESTART.
        this.isDoneLoading = true;
        userIDText.SetText(MonoSingleton<CloudSaveManager>.Instance.UserId, true);
        switch (result)
        {
            case CloudSaveManager.CloudResult.SUCCESS:
            case CloudSaveManager.CloudResult.REQUIRE_RESTART:
                MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = true;
                break;
            default:
                MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = false;
                break;
        }
    }

    void UpdateLoadingBar(float ratio)
    {
        // The "0%" format scales by 100, so 0.17 shows as "17%". The same value sets the bar's
        // clip width.
        ratio = Mathf.Clamp01(ratio);
        this.loadingBarSprite.clipTopRight = new Vector2(ratio, 1.0f);

        string message = string.Format("{0} {1}", Language.Get("ui_text_loading", "Game"), ratio.ToString("0%"));

        loadingText.SetText(message, true);
    }

    IEnumerator LoadAudioCoroutine()
    {
        bool isAudioDoneLoading = false;
        // If audio is already loaded, this returns at once without changing the music.
        if (!MonoSingleton<AudioManager>.Instance.IsAudioManagerReady)
        {
            isAudioDoneLoading = false;
            MonoSingleton<AudioManager>.Instance.startLoadData(() =>
                {
                    isAudioDoneLoading = true;
                    MonoSingleton<AudioManager>.Instance.ChangeBGM(Music.BGM_INTRO, 0.0f, 0.0f, true);
                    // Switches from the intro track to the loop track 15 s after the intro starts.
                    DOVirtual.DelayedCall(15.0f, () => MonoSingleton<AudioManager>.Instance.ChangeBGM(Music.BGM_LOOP, 0.0f, 0.0f, loop: true)); 
                });
        }
        else
        {
            isAudioDoneLoading = true;
        }

        while (!isAudioDoneLoading)
        {
            yield return null;
        }
    }

    IEnumerator LoginGameServiceCoroutine()
    {
        bool isWaitingCallback = true;

        GameAgent.createInstanceIfNeed();
        GameAgent.Instance.setupClient();

        yield return null;
        GameAgent.Instance.connect((code) =>
                {
                    isWaitingCallback = false;
                }, false);
        
        // Waits at most 10 s for the connect callback. On timeout, loading continues with whatever
        // state the agent has.
        Timeout gameAgentConnectTimeout = TimeoutHelper.CreateTimeout(10.0f);
        while (!gameAgentConnectTimeout.HasReached && isWaitingCallback)
        {
            yield return null;
        }
    }

    IEnumerator LoadGameSettingsCoroutine()
    {
        yield return StartCoroutine(MonoSingleton<GameSettings>.Instance.LoadSettingsCoroutine());

        // If the settings failed to load, both version checks are skipped.
        if (MonoSingleton<GameSettings>.Instance.IsLoaded)
        {
            // yield break ends only this parallel step. The dialog's button is what quits the app.
            if (MonoSingleton<GameSettings>.Instance.MinimumVersion > MonoSingleton<GameVersion>.Instance.GetVersionCode())
            {
                PluginAgent.Instance.callDialogBox(Language.Get("ui_dialog_update_title", "Game"), Language.Get("ui_dialog_update_message", "Game"), Language.Get("ui_text_ok", "Game"),
                    delegate()
                    {
                        Application.OpenURL("market://details?id=com.evmevan.crabwar");
                        Application.Quit();
                    }
                    , false);

                yield break;
            }

            // A newer optional version shows a popup. Either button releases the wait, so the
            // player can continue.
            if (MonoSingleton<GameSettings>.Instance.CurrentVersion > MonoSingleton<GameVersion>.Instance.GetVersionCode())
            {
                bool isWaitingForResponse = true;
                newVersionPopUp.ShowPopUp(delegate()
                    {
                        Application.OpenURL("market://details?id=com.evmevan.crabwar");
                        this.newVersionPopUp.HidePopUp();
                        isWaitingForResponse = false;
                    },
                    delegate()
                    {
                        isWaitingForResponse = false;
                    });
                while (isWaitingForResponse)
                {
                    yield return null;
                }
            }
        }
    }

    IEnumerator LoadPrivacyCoroutine()
    {
        this.isWaitingForResponse = true;

        // A consent value stored in PlayerPrefs is handed to the agent once, and the key is
        // removed.
        if (PlayerPrefs.HasKey("PrivacyPolicy"))
        {
            Evmevan.APCP.APCPAgent.Instance.setConsent(PlayerPrefs.GetInt("PrivacyPolicy", 0) > 0);
            PlayerPrefs.DeleteKey("PrivacyPolicy");
        }

        // Waits for the consent callback with no timeout.
        Evmevan.APCP.APCPAgent.Instance.showConsent("http://evmevan.com/index.php/contact-us/privacy-policy", (result) =>
        {
            this.isWaitingForResponse = false;
        });

        while (isWaitingForResponse)
        {
            yield return null;
        }
    }


    IEnumerator DelayedCallback(float delay, System.Action action)
    {
        yield return new WaitForSeconds(delay);

        // A null action is skipped after the delay.
        if (action != null)
        {
            action();
        }
    }
}
