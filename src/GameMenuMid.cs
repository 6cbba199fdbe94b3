/*
 * Drives the in-game top banner and the countdown clock. Awake finds the child objects and parks
 * the banner 130 units above its authored position. Events from the game manager and the player
 * controller slide it down with a reversed-controls or bonus message, and Update slides a bonus
 * banner away after four seconds. In time-trial and free mode, Update reads the remaining time on
 * each unpaused frame, shows it as minutes:seconds:hundredths and recolours the clock. OnStartGame
 * hooks the pause callback, which OnGameOver and OnDisable later remove.
 */
using UnityEngine;
using Prime31;

public class GameMenuMid : MonoBehaviour 
{
    //
    // Members
    //
    GameManager gameManager;
    
    // Auto-look-ups
    GameObject guiContainer;

    GameObject guiMessageTop;
    SpriteText txtMessageTop;

    PackedSprite sprGameTimerBg;
    PackedSprite sprGameTimer;
    SpriteText txtGameTimer;

    /// <summary>
    /// Taken from the banner's scene position in Awake; the off-screen position sits 130 units
    /// above it on the same x and z.
    /// </summary>
    Vector3 posMessageTopOnScreen = Vector3.zero;
    Vector3 posMessageTopOffScreen = Vector3.zero;

    /// <summary>
    /// A value of -1 means no looping timer pulse is held. OnTimerStartInfiniteAnimation starts one
    /// only then, and OnTimerStopInfiniteAnimation cancels it and puts -1 back.
    /// </summary>
    int tweenGameTimerId = -1;
    Color colourAmber = new Color(1.0f, 230.0f/255.0f, 88.0f/255.0f);
    Color colourGreen = new Color(196.0f/255.0f, 241.0f/255.0f, 96.0f/255.0f);
    Color colourRed = new Color(236.0f/255.0f, 76.0f/255.0f, 76.0f/255.0f);
    Color colourGrey = new Color(0.7f, 0.7f, 0.7f);

    /// <summary>
    /// Seconds left before Update slides the bonus banner away; 0 means no countdown is running.
    /// </summary>
    float timerTransitionBonus;

    /// <summary>
    /// Set in Awake, so the last instance to wake is the one other code reaches.
    /// </summary>
    public static GameMenuMid instance = null;

    //
    // Events
    //
    public void OnStartGame()
    {
        // Fetched here too, so the handlers below have a manager even if Start found none.
        if(gameManager == null)
        {
            gameManager = GameManager.instance;
        }

        GameManager.instance.onPauseGame += OnPause;

        guiContainer.SetActive(true);
        // Only clears the stored id; it does not cancel any tween.
        tweenGameTimerId = -1;
    }

    public void OnContinueGame()
    {
        OnReverseControlsOffEvent();

        // Restores the clock text's scale in case a pulse left it stretched.
        txtGameTimer.transform.localScale = new Vector3(1, 1, 1);
    }

    public void OnPreGameOver()
    {
        // Stops the looping pulse and slides the banner away before the game-over sequence.
        OnTimerStopInfiniteAnimation();

        OnReverseControlsOffEvent();
    }

    public void OnGameOver()
    {
        // The clock only exists in these two modes, so only they reset it and hide it.
        if(gameManager.GameMode == eGameMode.TIME_TRIAL
        || gameManager.GameMode == eGameMode.FREE_MODE)
        {
            OnTimerReset();
            OnShowTimer(false);
        }

        GameManager.instance.onPauseGame -= OnPause;

        // HideGui runs two seconds later, giving the banner's slide-out time to play.
        Invoke("HideGui", 2f);
    }

    public void OnTimerAnimate()
    {
        if(tweenGameTimerId == -1)
        {
            txtGameTimer.transform.localScale = new Vector3(1, 1, 1);
            // A one-off stretch to 1.25 by 1.5 and back, twice. It is skipped while a looping
            // pulse is held, and its id is not stored.
            LeanTween.scale(txtGameTimer.gameObject, new Vector3(1.25f, 1.5f, 1.0f), 0.25f).setEase(LeanTweenType.easeOutQuad).setLoopPingPong().setRepeat(2).setUseEstimatedTime(true);
        }
    }

    public void OnTimerStartInfiniteAnimation()
    {
        if(tweenGameTimerId == -1)
        {
            txtGameTimer.transform.localScale = new Vector3(1, 1, 1);
            // A gentler endless pulse whose id is kept so it can be cancelled later.
            tweenGameTimerId = LeanTween.scale(txtGameTimer.gameObject, new Vector3(1.05f, 1.1f, 1.0f), 0.25f).setEase(LeanTweenType.easeOutQuad).setLoopPingPong().setRepeat(-1).setUseEstimatedTime(true).id;
        }
    }

    public void OnTimerStopInfiniteAnimation()
    {
        txtGameTimer.transform.localScale = new Vector3(1, 1, 1);
        LeanTween.cancel(txtGameTimer.gameObject, tweenGameTimerId);
        tweenGameTimerId = -1;
    }

    public void OnTimerPause()
    {
        // Grey serves as the paused marker, so repeated pause calls do nothing until OnTimerUpdate
        // recolours the clock.
        if(txtGameTimer.Color != colourGrey)
        {
            OnTimerStopInfiniteAnimation();

            sprGameTimer.PlayAnim(0);
            txtGameTimer.transform.localScale = new Vector3(1, 1, 1);
            txtGameTimer.SetColor(colourGrey);
        }
    }

    public void Reset()
    {
        txtMessageTop.Text = string.Empty;

        // The manager can still be null here if neither Start nor OnStartGame has assigned it.
        if(gameManager != null)
        {
            if(gameManager.GameMode == eGameMode.TIME_TRIAL
            || gameManager.GameMode == eGameMode.FREE_MODE)
            {
                OnTimerReset();
            }
        }

        // Snaps off-screen with no tween, unlike the slide-outs elsewhere.
        guiMessageTop.transform.localPosition = posMessageTopOffScreen;
    }

    public void OnPause(bool isPaused = true)
    {
        // Pausing greys the clock and reuses OnPreGameOver to stop the pulse and hide the banner.
        if(isPaused)
        {
            if(gameManager.GameMode == eGameMode.TIME_TRIAL ||
                gameManager.GameMode == eGameMode.FREE_MODE)
            {
                OnTimerPause();
            }

            OnPreGameOver();
        }
        else
        {
            if(gameManager.GameMode == eGameMode.TIME_TRIAL ||
                gameManager.GameMode == eGameMode.FREE_MODE)
            {
                // Resuming with, say, 8.5 s left restarts the looping pulse. The colour comes back
                // on the next unpaused Update through OnTimerUpdate.
                if(gameManager.TimeRemainingTT < 10.0f)
                {
                    OnTimerStartInfiniteAnimation();
                }
            }
        }
    }

    public void OnTransitionBonusOnEvent()
    {
        txtMessageTop.SetCharacterSize(65);
        txtMessageTop.Text = TextManager.GetText("MSG_BONUS_ACTIVATED");

        // Snaps to the top first, so the slide always starts from off-screen even if the banner is
        // already showing.
        guiMessageTop.transform.localPosition = posMessageTopOffScreen;
        guiMessageTop.GetComponent<PackedSprite>().PlayAnim("Bonus");
        LeanTween.moveLocal(guiMessageTop, posMessageTopOnScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);

        // A second bonus event before this runs out restarts the full four seconds.
        timerTransitionBonus = 4.0f;

        if(SoundFXManager.instance != null)
        {
            SoundFXManager.instance.PlaySound("TransitionFanfare");
        }
    }

    public void OnTransitionBonusAchievedEvent()
    {
        txtMessageTop.SetCharacterSize(50);
        txtMessageTop.Text = TextManager.GetText("MSG_BONUS_HAPPENING");

        guiMessageTop.transform.localPosition = posMessageTopOffScreen;
        guiMessageTop.GetComponent<PackedSprite>().PlayAnim("Bonus");
        LeanTween.moveLocal(guiMessageTop, posMessageTopOnScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);

        timerTransitionBonus = 4.0f;

        if(SoundFXManager.instance != null)
        {
            SoundFXManager.instance.PlaySound("AllFeathersCollected");   
        }
    }

    //
    // Functions
    //

    void Awake()
    {
        instance = this;

        // Auto-look-ups
        guiContainer = transform.FindChild("Container").gameObject;

        guiMessageTop = guiContainer.transform.FindChild("sprMessageTop").gameObject;
        txtMessageTop = guiMessageTop.transform.FindChild("txtMessage").GetComponentInChildren <SpriteText>();
        sprGameTimerBg = guiMessageTop.transform.FindChild("sprClockBg").GetComponentInChildren<PackedSprite>();
        sprGameTimer = guiMessageTop.transform.FindChild("sprClockIcon").GetComponentInChildren<PackedSprite>();
        txtGameTimer = guiMessageTop.transform.FindChild("txtGameTimer").GetComponentInChildren<SpriteText>();

        posMessageTopOnScreen = guiMessageTop.transform.localPosition;
        // 130 units up in the parent's local space.
        posMessageTopOffScreen = new Vector3(posMessageTopOnScreen.x, posMessageTopOnScreen.y + 130.0f, posMessageTopOnScreen.z);
        guiMessageTop.transform.localPosition = posMessageTopOffScreen;
    }

    void OnEnable()
    {
        PlayerController_EMS.ReverseControlsOnEvent += OnReverseControlsOnEvent;
        PlayerController_EMS.ReverseControlsOffEvent += OnReverseControlsOffEvent;

        // Each enable drops any pending bonus countdown and the stored tween id.
        this.timerTransitionBonus = 0.0f;
        this.tweenGameTimerId = -1;

        guiContainer.SetActive(true);
    }

    void OnDisable()
    {
        PlayerController_EMS.ReverseControlsOnEvent -= OnReverseControlsOnEvent;
        PlayerController_EMS.ReverseControlsOffEvent -= OnReverseControlsOffEvent;

        // GameManager.instance may be null here, so the pause handler is removed only when a
        // manager exists.
        if(GameManager.instance != null)
        {
            GameManager.instance.onPauseGame -= OnPause;
        }
    }

    // Use this for initialization
    void Start()
    {
        if(GameManager.instance != null)
        {
            gameManager = GameManager.instance;   
        }

        // Timer pieces are shown only in the two timer modes; with no manager they stay hidden.
        if(gameManager != null)
        {
            if(gameManager.GameMode == eGameMode.TIME_TRIAL ||
                gameManager.GameMode == eGameMode.FREE_MODE)
            {
                sprGameTimerBg.gameObject.SetActive(true);
                sprGameTimer.gameObject.SetActive(true);
                txtGameTimer.gameObject.SetActive(true);
            }
            else
            {
                sprGameTimerBg.gameObject.SetActive(false);
                sprGameTimer.gameObject.SetActive(false);
                txtGameTimer.gameObject.SetActive(false);
            }
        }
        else
        {
            sprGameTimerBg.gameObject.SetActive(false);
            sprGameTimer.gameObject.SetActive(false);
            txtGameTimer.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(gameManager != null)
        {
            if(gameManager.GameMode == eGameMode.TIME_TRIAL ||
                gameManager.GameMode == eGameMode.FREE_MODE)
            {
                // While the game is paused or the player is recovering, the clock keeps its last
                // text.
                if(gameManager.IsGamePaused == false && gameManager.IsPlayerRecovering == false)
                {
                    float time = gameManager.TimeRemainingTT;
                    // For 75.437 s: minutes 1, seconds 75.437 % 60 → 15, hundredths 7543.7 % 100 →
                    // 43, giving "01:15:43". The "00" format pads to two digits but does not cap
                    // them.
                    int minutes = (int)(time / 60);
                    int seconds = (int)(time % 60);
                    int hundredths = (int)((time * 100) % 100);

                    txtGameTimer.Text = minutes.ToString("00")+ ":" + seconds.ToString("00") + ":" + hundredths.ToString("00");

                    OnTimerUpdate(time);
                }
            }
        }

        // Bonus transition
        if(timerTransitionBonus > 0.0f)
        {
            // Time.deltaTime scales with Time.timeScale, whereas the banner tweens run on
            // estimated time.
            timerTransitionBonus -= Time.deltaTime;
            if(timerTransitionBonus <= 0.0f)
            {
                timerTransitionBonus = 0.0f;

                OnTransitionBonusOffEvent();
            }
        }
    }

    /// <summary>
    /// Below 10 s the clock turns red with animation 3, below 20 s amber with 2, and otherwise
    /// green with 1. Exactly 10.0 s is amber and 20.0 s is green. Each check avoids re-setting the
    /// colour or restarting the animation on every frame.
    /// </summary>
    void OnTimerUpdate(float timeRemaining)
    {
        if(timeRemaining < 10.0f)
        {
            if(txtGameTimer.Color != colourRed)
            {
                txtGameTimer.SetColor(colourRed);
            }
            if(sprGameTimer.CurAnimIndex != 3)
            {
                sprGameTimer.PlayAnim(3);
            }
        }
        else if(timeRemaining < 20.0f)
        {
            if(txtGameTimer.Color != colourAmber)
            {
                txtGameTimer.SetColor(colourAmber);
            }
            if(sprGameTimer.CurAnimIndex != 2)
            {
                sprGameTimer.PlayAnim(2);
            }
        }
        else
        {
            if(txtGameTimer.Color != colourGreen)
            {
                txtGameTimer.SetColor(colourGreen);
            }

            if(sprGameTimer.CurAnimIndex != 1)
            {
                sprGameTimer.PlayAnim(1);
            }
        }
    }

    void OnShowTimer(bool isVisible)
    {
        if(isVisible == true)
        {
            sprGameTimerBg.gameObject.SetActive(true);
            sprGameTimer.gameObject.SetActive(true);
            // Scale is reset in both branches, so hidden text reappears at normal size.
            txtGameTimer.transform.localScale = new Vector3(1, 1, 1);
            txtGameTimer.gameObject.SetActive(true);
        }
        else
        {
            sprGameTimerBg.gameObject.SetActive(false);
            sprGameTimer.gameObject.SetActive(false);
            txtGameTimer.transform.localScale = new Vector3(1, 1, 1);
            txtGameTimer.gameObject.SetActive(false);
        }
    }

    void OnTimerReset()
    {
        // Animation 0 and grey match the paused look, so OnTimerPause skips its work afterwards.
        sprGameTimer.PlayAnim(0);
        txtGameTimer.transform.localScale = new Vector3(1, 1, 1);
        txtGameTimer.SetColor(colourGrey);

        // Written after the colour change; Update overwrites it on the next unpaused frame in a
        // timer mode.
        txtGameTimer.Text = "00:00:00";
    }

    /// <summary>
    /// Uses the same slide-in as the bonus messages but starts no countdown. The banner stays until
    /// a reverse-off event, OnContinueGame or a pause slides it away.
    /// </summary>
    private void OnReverseControlsOnEvent()
    {
        txtMessageTop.SetCharacterSize(65);
        txtMessageTop.Text = TextManager.GetText("MSG_CONTROLS_REVERSED");

        guiMessageTop.transform.localPosition = posMessageTopOffScreen;
        guiMessageTop.GetComponent<PackedSprite>().PlayAnim("Reversed");
        LeanTween.moveLocal(guiMessageTop, posMessageTopOnScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
    }

    private void OnReverseControlsOffEvent()
    {
        // Slides from wherever the banner currently is, with no snap.
        LeanTween.moveLocal(guiMessageTop, posMessageTopOffScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
    }
    
    public void OnTransitionBonusOffEvent()
    {
        // Called by Update when the bonus countdown reaches zero; it is also public for outside
        // callers.
        LeanTween.moveLocal(guiMessageTop, posMessageTopOffScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
    }
    
    void HideGui()
    {
        // Hides the whole GUI after game over.
        guiContainer.SetActive(false);

        if(gameManager.GameMode == eGameMode.TIME_TRIAL || gameManager.GameMode == eGameMode.FREE_MODE)
        {
            // Re-activates the timer pieces that OnGameOver turned off. They stay invisible while
            // the container is inactive but are ready when it is shown again.
            OnShowTimer(true);
        }
    }
}
