/*
 * Runs one stage of play by building a chain of Platform objects, sending touch input to the gun
 * and reacting to gameplay callbacks by updating score, HUD, sound, vibration, analytics and saved
 * progress. Restart builds the stage for Stats.Instance.stage, but only the first platform gets
 * its tower at once; later towers are built by onCreateTower after the gun travels there.
 * onTowerComplete either moves on through onNextPlatform or ends the stage through onFinish, which
 * advances the saved stage and level. m_platform, m_currPlatform and m_numKilled track the current
 * platform, its index and the bricks broken on it, and every callback reads them.
 */
using UnityEngine;

public class Game : MonoBehaviour
{
    /// <summary>
    /// Set by the most recent Awake, so Instance stays null until this component has woken.
    /// </summary>
    private static Game _instance;
    public static Game Instance
    {
        get { return _instance; }
    }

    public UIProc m_ui;
    public GameObject m_camera;
    public GameObject m_prefPlatform;
    public GameObject m_prefFinishEffect;
    public GameObject m_prefFlag;
    public Gun m_gun;
    public BGColor m_bg;

    private Platform m_platform;
    private FireBallProc m_fire;

    /// <summary>
    /// Chosen per stage in Restart and reused for every tower of that stage.
    /// </summary>
    private Skin m_currSkin;

    private int m_numPlatforms;
    /// <summary>
    /// Zero-based index of the platform the gun currently stands on.
    /// </summary>
    private int m_currPlatform;
    /// <summary>
    /// Counts bricks broken on the current platform only; onNextPlatform resets it.
    /// </summary>
    private int m_numKilled;

    private Vector3 m_startPos;
    /// <summary>
    /// Drives the brick sound pitch: each break raises it and FixedUpdate lets it decay back to a
    /// floor of 1.
    /// </summary>
    private float m_pitch = 1;

    private bool m_finished;
    private bool m_gameOver;

    private void Awake() {
        _instance = this;
        m_fire = GetComponent<FireBallProc>();
    }

    private void Start() {
        Application.targetFrameRate = 60;

        // Ad events silence vibration and sound while an ad is on screen and restore the player's
        // settings afterwards.
        ADs._AdShown += AdShown;
        ADs._AdHidden += AdHidden;

        Restart();
    }

    private void AdShown(bool rewarded) {
        UIProc.Instance.DebugOut("AD SHOWN: " + rewarded.ToString());

        Vibro.Mute(true);
        SoundsMan.MuteSFX(true);
    }

    /// <summary>
    /// Restores the saved mute choices rather than simply unmuting.
    /// </summary>
    private void AdHidden(bool rewarded) {
        UIProc.Instance.DebugOut("AD HIDDEN: " + rewarded.ToString());

        Vibro.Mute(Stats.Instance.muteVibro);
        SoundsMan.MuteSFX(Stats.Instance.muteSFX);
    }

    private void Update() {
        // The ring is shown while fire mode is active (red) or charging (white); the warning
        // appears when active fire drops below 20% fill.
        m_ui.m_gameUI.UpdateFireBar(m_fire.GetFill());
        m_ui.m_gameUI.ShowFireBar(m_fire.IsFire() || m_fire.IsAccFire(), m_fire.IsFire() ? Color.red : Color.white);

        m_ui.m_gameUI.ShowWarningFire(m_fire.IsFire() && m_fire.GetFill() < 0.2f);
        m_ui.m_gameUI.SetScoreColor(m_fire.IsFire() ? Color.red : Color.white, m_fire.IsFire());

        // Ends the gun's fire mode as soon as fire runs out, because onBrickCrash only re-syncs it
        // when a brick breaks.
        if(!m_fire.IsFire() && m_gun.IsFireMode)
            m_gun.SetFireMode(false);
    }
#region Restart Total
    public void Restart() {
        // A crashed run's points stay on the game-over screen and through Continue.
        if(m_gameOver)
            Stats.Instance.scores = 0;
        // SkinMan wraps the stage number, so skins repeat once the list runs out.
        m_currSkin = SkinMan.Instance.GetSkin(Stats.Instance.stage);

        int count = GetComponent<PlatformCountMan>().GetCountPlatforms(Stats.Instance.stage);
        BuildLevel(count);

        // Zero is below the floor, so the next FixedUpdate lifts the pitch to exactly 1.
        m_pitch = 0;
        m_numKilled = 0;
        m_finished = false;
        m_gameOver = false;

        // The fog sits 45% of the way from the second background colour toward the first.
        RenderSettings.fogColor = Color.Lerp(m_currSkin.colBG2, m_currSkin.colBG1, 0.45f);
        m_platform.SetColor(m_currSkin.colFloor);
        m_bg.SetColor(m_currSkin.colBG1, m_currSkin.colBG2);
        m_ui.m_gameUI.SetColor(m_currSkin.colBall);
        
        // The dot bar shows one dot per platform, with the first one filled.
        m_ui.m_gameUI.UpdateBar(Stats.Instance.stage, count, 1);
        
        m_gun.SetColorBall(m_currSkin.colBall);
        m_gun.ResetTank();

        m_camera.transform.position = Vector3.zero;

        Analytics.SendEvent("STAGE_START", "day", Stats.Instance.DaysFromStart(), "stage", Stats.Instance.stage);

        // A banner is requested only if none is showing and the saved level has reached the remote
        // threshold (default 10).
        if(!ADs.HasBanner()) {
            var showBanner = Stats.Instance.level >= 
                Stats.Instance.GetRemoteInt("ad_banner_show_level", 10);
            
            if(showBanner)
                ADs.ShowBanner(false);

            UIProc.Instance.DebugOut("NO BANNER = " + showBanner.ToString());
        } else {
            UIProc.Instance.DebugOut("HAS BANNER !!!");
        }
    }

    /// <summary>
    /// Creates numPlatforms platforms under this object, links each to the next and places each at
    /// the previous one's next point and rotation. Only the first gets a tower here: it takes the
    /// flag when it is the sole platform, otherwise the finish effect, and the gun is moved onto
    /// it.
    /// </summary>
    private void BuildLevel(int numPlatforms) {
        m_numPlatforms = numPlatforms;
        m_currPlatform = 0;

        ClearPlatforms();

        Transform nextPoint = null;
        Platform prevPlatform = null;

        for(int i = 0; i < numPlatforms; i++) {
            var objPlatform = GameObject.Instantiate(m_prefPlatform, transform);
            objPlatform.transform.position = Vector3.zero;

            var platform = objPlatform.GetComponent<Platform>();
            if(prevPlatform != null)
                prevPlatform.NextPlatform = platform;
            
            prevPlatform = platform;

            if(i > 0 && nextPoint != null) {
                objPlatform.transform.position = nextPoint.position;
                objPlatform.transform.rotation = nextPoint.rotation;
            }

            if(i == 0) {
                platform.Build(Stats.Instance.level, m_currSkin, numPlatforms == 1 ? m_prefFlag : m_prefFinishEffect);
                m_platform = platform;

                m_gun.transform.position = m_platform.GetGunPoint().position;
                m_gun.transform.localRotation = Quaternion.identity;
            }

            nextPoint = platform.GetNextPoint();
        }
    }

    /// <summary>
    /// Removes only children that carry a Platform. Destroy takes effect at frame end, so the new
    /// platforms briefly coexist with the old ones.
    /// </summary>
    private void ClearPlatforms() {
        foreach (Transform child in transform) {
            if(child.GetComponent<Platform>() != null)
                GameObject.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Resumes on the same platform, keeping the score, tower and broken-brick count.
    /// </summary>
    public void Continue() {
        m_gameOver = false;
        m_gun.ResetTank();
    }
#endregion
    private void FixedUpdate() {
        // 0.011 per fixed step; five quick breaks take the pitch to about 1.53, and it returns to
        // 1 after roughly 48 steps.
        m_pitch -= 0.011f;
        if(m_pitch < 1) m_pitch = 1;
    }

    /// <summary>
    /// Does nothing on the last platform. Otherwise it queues the gun's trip: a 0.2 s pause, a 0.9
    /// s descent to the current tower point, a 0.5 s turn to the next platform's rotation and a 0.9
    /// s climb to its gun point. All targets are read before m_platform switches, so the order
    /// matters.
    /// </summary>
    public void onNextPlatform() {
        if(m_platform.NextPlatform == null)
            return;

        m_pitch = 0f;
        m_numKilled = 0;
        m_currPlatform++;

        EffectProc effect = m_gun.GetComponent<EffectProc>();

        effect.AddEffect(new Effect(0.2f, false)); // delay

        effect.AddEffect(new FxMoveTo(m_platform.GetTowerPoint().position, 
            false, 0.9f)); //down
        
        effect.AddEffect(new FxRotateQ(m_gun.transform.localRotation,
            m_platform.NextPlatform.transform.localRotation, 
            0.5f, false)); // rot
        
        effect.AddEffect(new FxMoveTo(m_platform.NextPlatform.GetGunPoint().position, 
            false, 0.9f)); //up
        
        m_platform = m_platform.NextPlatform;
        m_ui.m_gameUI.UpdateBar(Stats.Instance.stage, m_numPlatforms, m_currPlatform + 1);

        // The next tower is built on a timer after the trip starts, not when the gun arrives.
        Invoke("onCreateTower", 1.7f);
    }

    /// <summary>
    /// Builds the tower at Stats level plus the platform index, e.g. saved level 7 and platform 1
    /// give level 8. The flag goes on the last platform, when exactly one remains counting this
    /// one.
    /// </summary>
    private void onCreateTower() {
        m_platform.Build(Stats.Instance.level + m_currPlatform, 
                            m_currSkin, 
                            (m_numPlatforms - m_currPlatform) == 1 ? m_prefFlag : m_prefFinishEffect);
       
        m_ui.m_gameUI.UpdateUI(Stats.Instance.level + m_currPlatform, 0, Stats.Instance.scores);
    }

    public void onNearMiss() {
        SoundsMan.Play("game_over");
        Vibro.Heavy();
        m_ui.m_gameUI.ShowFlyText("NEAR MISS !");
    }

    public void onCrash() {
        SoundsMan.Play("game_over");
        Vibro.Heavy();

        // Blocks input until Restart or Continue; the game-over screen follows 1.2 s later.
        m_gameOver = true;
        Invoke("ShowGameOver", 1.2f);
        m_fire.Reset();
        m_gun.Reset();

        // bestScores is overwritten with the current score, whatever its previous value.
        Stats.Instance.bestScores = Stats.Instance.scores;

        Analytics.SendEvent("LEVEL_FAIL", "day", Stats.Instance.DaysFromStart(), 
            "level", Stats.Instance.level, "skin", Stats.Instance.skin);
        YaMetrica.SendEvent ("level_finish", "level", Stats.Instance.level, 
            "result", "lose", "skin", Stats.Instance.skin);

        SkinUnlockSys.Instance.GameOver();
    }

    void ShowGameOver() {
        // Continue is offered only past the first platform or after at least 10 bricks on the
        // current one.
        bool canContinue = m_currPlatform != 0 || m_numKilled >= 10;
        m_ui.ShowGameOver(canContinue, Stats.Instance.scores);
    }

    public void onFinish() {
        // m_finished stops a second call within the same stage from repeating the rewards; Restart
        // clears it.
        if(!m_finished) {
            m_finished = true;
            Vibro.Medium();
            SoundsMan.Play("game_compl");

            m_ui.ShowWin(Stats.Instance.stage);

            Stats.Instance.bestScores = Stats.Instance.scores;

            Analytics.SendEvent("STAGE_COMPL", "day", Stats.Instance.DaysFromStart(), 
                "stage", Stats.Instance.stage, "skin", Stats.Instance.skin);
            YaMetrica.SendEvent ("stage_finish", "stage", Stats.Instance.stage, 
                "result", "win", "skin", Stats.Instance.skin);
            
            SkinUnlockSys.Instance.LevelCompleted(Stats.Instance.level);
            
            Stats.Instance.stage++;
            // The saved level advances by the platforms played, read before m_currPlatform is
            // reset by the next Restart.
            Stats.Instance.level += m_currPlatform + 1;

            // The rate prompt needs: never shown before (stored value 0), in-app rating supported,
            // and the new level at least the remote threshold (default 9).
            bool showRate = Stats.Instance.GetParamInt("rate_showed", 0) == 0;
            showRate &= NativeRateInApp.CanRateInApp();
            showRate &= Stats.Instance.level >= 
                Stats.Instance.GetRemoteInt("inapp_rate_level_ios", 9);

            if (showRate) {
                NativeRateInApp.ShowRate();
                Stats.Instance.SetParam("rate_showed", Stats.Instance.level);
                Stats.Instance.SetParam("rate_showed_day", Stats.Instance.DaysFromStart());
                Analytics.SendEvent("SHOW_RATE_US", "day", Stats.Instance.DaysFromStart(), 
                    "level", Stats.Instance.level);
            } else {
                m_ui.ShowRateUS(false);
            }
        }
    }

    /// <summary>
    /// Reports the finished tower's level, stops gun and fire, then either ends the stage on the
    /// last platform or moves on.
    /// </summary>
    public void onTowerComplete() {
        YaMetrica.SendEvent("level_finish", "level", Stats.Instance.level + m_currPlatform, "result", "win");
        Analytics.SendEvent("LEVEL_COMPL", "day", Stats.Instance.DaysFromStart(),
                                    "level", Stats.Instance.level + m_currPlatform);
        m_gun.Reset();
        m_fire.Reset();
        m_platform.FinishFX();

        if(m_platform.NextPlatform == null) {
            m_platform.FinishParts();
            onFinish();
        } else
            onNextPlatform();
    }
    #region Input

    /// <summary>
    /// Presses are ignored during game over and until the road's intro animation finishes; releases
    /// always reach the gun, so shooting can stop.
    /// </summary>
    public void onClick(bool pressed) {
        if(m_gameOver)
            return;

        if(pressed && m_platform != null) {
            if(m_platform.Road == null || !m_platform.Road.IsCompleted())
                return;
        }

        if(pressed)
            m_ui.ShowMainMenu(false);

        m_gun.Shoot(pressed);
    }
    #endregion
    public void onBrickCrash() {
        // The sound uses the pitch from before this break; the 0.106 rise affects the next one.
        SoundsMan.PlayPitch("brick", m_pitch);

        Vibro.Light();

        m_pitch += 0.106f;

        m_numKilled += 1;
        // Breaks during fire mode are worth 2 points, otherwise 1, and SkinUnlockSys gets the same
        // amount.
        if(m_fire.IsFire())
            Stats.Instance.scores += 2;
        else
            Stats.Instance.scores += 1;

        int numBricks = m_platform.NumBricks;

        SkinUnlockSys.Instance.LevelScores(m_fire.IsFire() ? 2 : 1);

        // Progress is the share of this tower's bricks broken, e.g. 12 of 40 gives 0.3.
        m_ui.m_gameUI.UpdateUI(Stats.Instance.level + m_currPlatform, (float)m_numKilled / numBricks, Stats.Instance.scores);

        // Reveals one hidden block per break so the visible stack keeps its size as it shrinks.
        m_platform.Road.UpdateVisible();
        m_fire.onKillBrick();
        m_platform.Road.StepDown(m_numKilled);

        if(numBricks == m_numKilled)
            m_platform.FinishFX();

        if(m_fire.IsFire()) {
            if(!m_gun.IsFireMode)
                m_gun.SetFireMode(true);
        } else if(m_gun.IsFireMode)
            m_gun.SetFireMode(false);
    }
}
