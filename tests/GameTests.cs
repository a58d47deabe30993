using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The jobs of the game played through the scene the program builds, then the rules they rest on.
/// </summary>
public class GameTests
{
    const float Frame = 1f / 60f;
    readonly StringWriter m_out = new StringWriter();

    /// <summary>
    /// Each test starts from cleared saved values and a freshly built scene after one tick. Tests
    /// share static singletons and the console, so they must not run in parallel. Console output is
    /// captured because EVENT lines are checked in it.
    /// </summary>
    public GameTests() {
        Console.SetOut(m_out);
        PlayerPrefs.DeleteAll();
        Scene.Build();
        Engine.Tick(Frame);
    }

    static GameUI Hud { get { return UIProc.Instance.m_gameUI; } }
    static Gun Gun { get { return Game.Instance.m_gun; } }
    static FireBallProc Fire { get { return Game.Instance.GetComponent<FireBallProc>(); } }
    static RoadBuilder Builder { get { return Game.Instance.m_prefPlatform.GetComponent<Platform>().m_road; } }

    static void Wait(float seconds, Func<bool> until = null) {
        // The 1e-4 margin absorbs float drift in t, so Wait(1f) runs 60 ticks, not 61. The
        // condition is checked before each tick, so a wait whose condition already holds ticks
        // nothing.
        for(float t = 0; t < seconds - 1e-4f && (until == null || !until()); t += Frame)
            Engine.Tick(Frame);
    }

    /// <summary>
    /// Depth first, root before its children. Inactive objects are included.
    /// </summary>
    static List<T> Find<T>(Transform root) where T : class {
        var found = new List<T>();
        if(root.GetComponent<T>() != null)
            found.Add(root.GetComponent<T>());
        foreach(Transform child in root)
            found.AddRange(Find<T>(child));
        return found;
    }

    static List<Platform> Platforms() { return Find<Platform>(Game.Instance.transform); }
    /// <summary>
    /// Only direct children of the core that carry a Figure, inactive ones too.
    /// </summary>
    static List<Transform> Figures(Platform p) { return p.m_road.m_objCore.transform.Cast<Transform>().Where(t => t.GetComponent<Figure>() != null).ToList(); }
    static int Balls() { return Gun.m_balls.transform.childCount; }

    static void Restart(int level) {
        Stats.Instance.level = level;
        UIProc.Instance.onRestartClick();
        // 1.6 s lets the new tower drop in, since presses during the drop fire nothing.
        Wait(1.6f);
    }

    // Holds the press until the tower is broken, then lets the gun reach the next one.
    static void ClearTower() {
        Game.Instance.onClick(true);
        // 8 s of holding breaks a full tower, and 3.5 s more lets the gun reach the next platform.
        Wait(8f);
        Game.Instance.onClick(false);
        Wait(3.5f);
    }

    // Holds the press on a tower with walls until the game is over; true when a near miss was seen.
    static bool PlayToCrash() {
        bool nearMiss = false;
        Game.Instance.onClick(true);
        Wait(20f, () => {
            // The fly text keeps its string after fading, so only a visible one (alpha above zero)
            // counts.
            nearMiss |= Hud.m_txtFly.text == "NEAR MISS !" && Hud.m_txtFly.color.a > 0;
            return UIProc.Instance.m_gameOver.activeSelf;
        });
        return nearMiss;
    }

    // J1
    [Fact]
    public void StageStartBuildsTheFirstOfItsPlatforms() {
        var platforms = Platforms();
        Assert.Equal(2, platforms.Count);
        Assert.Equal(30, Figures(platforms[0]).Count);
        Assert.Empty(Figures(platforms[1]));
        Assert.Equal(platforms[0].m_nextPoint.position, platforms[1].transform.position);
        Assert.Equal(platforms[0].GetGunPoint().position, Gun.transform.position);
        Assert.NotNull(Gun.m_tank);

        Skin skin = SkinMan.Instance.GetSkin(1);
        Assert.Equal(Color.Lerp(skin.colBG2, skin.colBG1, 0.45f), RenderSettings.fogColor);
        Assert.Equal(skin.colFloor, platforms[0].m_floor.material.GetColor("_Color"));
        // One tick of 1/60 s shows as t=0.02.
        Assert.StartsWith("t=0.02 | LEVEL 1 | 1 [0.00] 2 | score 0 | dots *o | main menu", Scene.Status());
        Assert.Contains("EVENT STAGE_START day=0 stage=1", m_out.ToString());
    }

    // J2
    [Fact]
    public void TowerDropsInAndPressesWaitForIt() {
        Game.Instance.onClick(true);
        // A press during the drop-in fires nothing and leaves the menu up.
        Wait(0.5f);
        Assert.Equal(0, Balls());
        Assert.Contains("main menu", Scene.Status());

        Platform platform = Platforms()[0];
        var figures = Figures(platform);
        Assert.Equal(28, figures.Count(f => f.gameObject.activeSelf));
        Assert.Equal(platform.m_road.m_objCore, platform.m_road.GetFinishObj().transform.parent.gameObject);
        Skin skin = SkinMan.Instance.GetSkin(1);
        Assert.Equal(skin.colObj1, figures[0].GetChild(0).GetComponent<MeshRenderer>().material.GetColor("_Color"));
        Assert.All(figures, f => Assert.InRange(f.localScale.x, 0.9f, 1.1f));
        Assert.NotEqual(figures[0].localScale.x, figures[15].localScale.x);

        // By 1.5 s in all the drop-in is over, and a press fires at once.
        Wait(1f);
        Game.Instance.onClick(true);
        Wait(0.1f);
        Assert.Equal(1, Balls());
    }

    // J3
    [Fact]
    public void PressFiresBallsInTheBallColourAndReleaseStops() {
        Wait(1.5f);
        Game.Instance.onClick(true);
        Wait(Frame);
        var ball = Gun.m_balls.transform.GetChild(0);
        Assert.Equal(SkinMan.Instance.GetSkin(1).colBall, ball.GetComponent<MeshRenderer>().material.GetColor("_Color"));
        Assert.DoesNotContain("main menu", Scene.Status());

        Game.Instance.onClick(false);
        Wait(0.5f);
        Assert.Equal(0, Balls());
        Assert.Equal(1, Stats.Instance.scores);
    }

    // J4
    [Fact]
    public void BallBreaksTheRingAtTheGun() {
        Wait(1.5f);
        int pulses = Vibro.Pulses;
        Platform platform = Platforms()[0];
        Game.Instance.onClick(true);
        Wait(2f, () => Stats.Instance.scores == 1);
        Assert.Equal(29, Figures(platform).Count(f => f.gameObject.activeSelf));
        Wait(1f, () => Stats.Instance.scores == 3);
        Assert.True(Game.Instance.GetComponent<AudioSource>().pitch > 1);
        Game.Instance.onClick(false);
        Wait(0.5f);

        Assert.Contains("| 1 [0.10] 2 | score 3 |", Scene.Status());
        // Each broken ring scores 1 and gives one pulse, so three rings give pulses + 3.
        Assert.Equal(pulses + 3, Vibro.Pulses);
        var figures = Figures(platform);
        Assert.Equal(0, figures[2].childCount);
        Assert.Equal(8, figures[3].childCount);
        // After three rings the core sits at y 3, and the cylinder's scale is 28 / 2 = 14.
        Assert.Equal(3f, platform.m_road.m_objCore.transform.localPosition.y, 1);
        Assert.Equal(28f / 2, platform.m_road.m_objCylinder.transform.localScale.y, 3);
    }

    // J5
    [Fact]
    public void KillsFillTheComboFireThatDoublesTheScore() {
        Wait(1.5f);
        Game.Instance.onClick(true);
        Wait(5f, () => Fire.IsFire());
        // The gun takes up fire mode one frame after IsFire turns true.
        Wait(Frame);
        Assert.True(Gun.IsFireMode);
        Assert.True(Gun.m_fireSkin.activeSelf);
        Assert.Contains("red", Scene.Status());
        Assert.Equal(Color.red, Hud.m_txtScore.color);
        Assert.Equal(FontStyle.Bold, Hud.m_txtScore.fontStyle);

        int scores = Stats.Instance.scores;
        Wait(1f, () => Stats.Instance.scores != scores);
        // In fire mode a kill scores 2 rather than 1.
        Assert.Equal(scores + 2, Stats.Instance.scores);
        Wait(0.1f);
        Assert.Equal("FireBall", Gun.m_balls.transform.GetChild(0).gameObject.name);

        Game.Instance.onClick(false);
        // Once released, the fill drains, and below 0.19 the status shows WARNING.
        Wait(3f, () => Fire.GetFill() < 0.19f);
        Assert.Contains("WARNING", Scene.Status());
        Wait(3f, () => !Fire.IsFire());
        Wait(Frame);
        Assert.False(Gun.IsFireMode);
        Assert.DoesNotContain("WARNING", Scene.Status());
    }

    // J6
    [Fact]
    public void BallBackFromAWallEndsTheGameAtTheTankOrMissesIt() {
        Restart(3);
        // Best is set to 7 so that the check below proves the crash raised it.
        Stats.Instance.scores = 7;
        Stats.Instance.bestScores = 7;
        Assert.True(PlayToCrash());

        Assert.Contains("EVENT LEVEL_FAIL", m_out.ToString());
        Assert.True(Stats.Instance.bestScores > 7);
        Assert.Matches("game over \\((continue, )?restart\\), score " + Stats.Instance.bestScores, Scene.Status());
        // Presses after game over fire nothing.
        Game.Instance.onClick(true);
        Wait(0.5f);
        Assert.Equal(0, Balls());
        UIProc.Instance.onRestartClick();
        Assert.Equal(0, Stats.Instance.scores);
    }

    // J7
    [Fact]
    public void ContinueResumesTheTowerAndRestartRebuildsTheStage() {
        Restart(2);
        ClearTower();
        Platform tower = Platforms()[1];
        int figures = Figures(tower).Count;
        PlayToCrash();
        Assert.Contains("game over (continue, restart)", Scene.Status());

        // Continue keeps the same tower object with the figures it had.
        UIProc.Instance.onContinueClick();
        Assert.DoesNotContain("game over", Scene.Status());
        Assert.Same(tower, Platforms()[1]);
        Assert.Equal(figures, Figures(tower).Count);
        Game.Instance.onClick(true);
        Wait(0.1f);
        Assert.Equal(1, Balls());

        UIProc.Instance.onRestartClick();
        Wait(Frame);
        Assert.DoesNotContain(tower, Platforms());
        Assert.Equal(2, Platforms().Count);
        Assert.Contains("dots *o | main menu", Scene.Status());
    }

    // J8
    [Fact]
    public void BrokenJewelsLeadToTheNextPlatformAndFinishTheStage() {
        Wait(1.5f);
        ClearTower();
        var platforms = Platforms();
        Assert.Contains("EVENT LEVEL_COMPL day=0 level=1", m_out.ToString());
        // One tower gives score 44 and level 2.
        Assert.Contains("| 2 [0.00] 3 | score 44 | dots ** |", Scene.Status());
        Assert.Equal(platforms[1].GetGunPoint().position, Gun.transform.position);
        Assert.Equal(30, Figures(platforms[1]).Count);
        Assert.True(platforms[0].m_road.GetFinishObj().GetComponent<ParticleSystem>().isPlaying);

        ClearTower();
        Assert.Equal(0, platforms[1].m_road.GetFinishObj().GetComponent<JewelBig>().m_health);
        Assert.True(platforms[1].m_finishParts.isPlaying);
        Assert.Contains("win: LEVEL 1 completed", Scene.Status());
        Assert.Contains("EVENT STAGE_COMPL day=0 stage=1 skin=0", m_out.ToString());
        // A stage of two platforms moves the level from 1 to 3 and the stage to 2.
        Assert.Equal(2, Stats.Instance.stage);
        Assert.Equal(3, Stats.Instance.level);
    }

    // J9
    [Fact]
    public void AdMutesSoundAndVibrationThenRestoresTheSavedChoices() {
        ADs._AdShown(false);
        Assert.EndsWith("sound off, vibration off", Scene.Status());
        Wait(1.5f);
        int pulses = Vibro.Pulses;
        Game.Instance.onClick(true);
        Wait(0.5f);
        Assert.Equal(pulses, Vibro.Pulses);

        Stats.Instance.muteSFX = true;
        ADs._AdHidden(false);
        Assert.EndsWith("sound off, vibration on", Scene.Status());
    }

    // J10
    [Fact]
    public void HudAnimatesTheFlyTextAndEasesTheFireRing() {
        Hud.ShowFlyText("NEAR MISS !");
        Wait(0.1f);
        Assert.Equal(1f, Hud.m_txtFly.color.a, 2);
        Assert.Equal(1.1f, Hud.m_txtFly.transform.localScale.x, 2);
        Wait(0.5f);
        Assert.Contains("fly \"NEAR MISS !\"", Scene.Status());
        Wait(0.4f);
        Assert.Equal(0f, Hud.m_txtFly.color.a);

        Wait(1.5f);
        Game.Instance.onClick(true);
        Wait(1f, () => Hud.m_circleBar.activeSelf);
        var (ring, fill) = (new List<float>(), new List<float>());
        for(int i = 0; i < 4; i++, Wait(Frame)) {
            ring.Add(Hud.m_imgCircleBar.fillAmount);
            fill.Add(Fire.GetFill());
        }
        // The ring eases halfway toward the fill each frame, one frame behind. With fill[1] at
        // 0.2, ring[2] is 0.1, and ring[3] is the mean of 0.1 and fill[2].
        Assert.Equal(0f, ring[1]);
        Assert.Equal(fill[1] / 2, ring[2], 0.01f);
        Assert.Equal((ring[2] + fill[2]) / 2, ring[3], 0.01f);
    }

    // J11
    [Fact]
    public void FlagOnTheLastPlatformSwaysFacingTheCamera() {
        Game.Instance.GetComponent<PlatformCountMan>().m_counts = new List<int> { 1 };
        Restart(1);
        var flag = Platforms()[0].m_road.GetFinishObj().GetComponent<Flag>();
        for(int i = 0; i < 2; i++, Wait(0.3f)) {
            // The flag's yaw is sin(t) times |0.3 cos 3t| at the current time.
            float sway = Mathf.Sin(Time.time) * Mathf.Abs(Mathf.Cos(Time.time * 3f) * 0.3f);
            Assert.Equal(sway, flag.m_flag.transform.rotation.ToEuler().y, 3);
        }
    }

    // J12
    [Fact]
    public void BallsLeaveInkDotsThatFadeAndGo() {
        Gun.m_prefBall.GetComponent<Ball>().m_bounceAngle = 0;
        Restart(3);
        PlayToCrash();
        var dots = Find<InqDot>(Platforms()[0].transform);
        Assert.NotEmpty(dots);
        Color ball = SkinMan.Instance.GetSkin(1).colBall;
        // After 10 s a dot keeps the ball's colour with alpha between 0.3 and 0.65. 16 s later all
        // dots are gone.
        Wait(10f);
        Color c = dots[0].GetComponent<MeshRenderer>().material.GetColor("_Color");
        Assert.Equal((ball.r, ball.g, ball.b), (c.r, c.g, c.b));
        Assert.InRange(c.a, 0.3f, 0.65f);
        Wait(16f);
        Assert.Empty(Find<InqDot>(Platforms()[0].transform));
    }

    // J13
    [Fact]
    public void ConfigsPickTheirEntries() {
        var config = Game.Instance.GetComponent<RoadConfig>();
        Assert.NotNull(config.GetLevel(1));
        Assert.Null(config.GetLevel(2));
        Assert.Null(config.GetLevel(-1));

        Directory.CreateDirectory("Assets/Resources");
        File.WriteAllText("Assets/Resources/levels.json", "{\"levels\":[{\"numCars\":9}]}");
        var loaded = new GameObject("Config").AddComponent<RoadConfig>();
        // The file is deleted before the checks, so the config must read it when the component is
        // added.
        Directory.Delete("Assets", true);
        Assert.Equal(9, loaded.GetLevel(0).numCars);
        Assert.Null(loaded.GetLevel(1));

        var parts = Game.Instance.m_prefPlatform.GetComponent<RoadParts>();
        // An out-of-range part index gives the first part. Skin ids wrap, so 3 gives skin 1.
        Assert.Same(parts.m_listParts[0], parts.GetPart(99));
        Assert.Same(parts.m_listParts[0], parts.GetPart(-1));
        Assert.Same(SkinMan.Instance.GetSkin(1), SkinMan.Instance.GetSkin(3));
        Assert.NotSame(SkinMan.Instance.GetSkin(1), SkinMan.Instance.GetSkin(2));
    }

    // J14
    [Fact]
    public void StagePointsUnlockTheNextSkin() {
        SkinUnlockSys.Instance.m_skinCost = 50;
        Wait(1.5f);
        ClearTower();
        ClearTower();
        Assert.Equal(1, Stats.Instance.skin);
        // Two towers score 88 (44 each, as in J8). Unlocking skin 1 at a cost of 50 leaves 38
        // points.
        Assert.Equal(38, Stats.Instance.GetParamInt("skin_points", 0));
    }

    // J15
    [Fact]
    public void ProgressOutlivesTheProgram() {
        // The program runs in its own process in a temp folder, where PlayerPrefs.txt survives
        // between runs. Each run reads commands from standard input until it is closed.
        string dir = Directory.CreateTempSubdirectory().FullName;
        string Run(string input) {
            var start = new System.Diagnostics.ProcessStartInfo("dotnet", typeof(Scene).Assembly.Location) {
                WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true };
            using var program = System.Diagnostics.Process.Start(start);
            program.StandardInput.Write(input);
            program.StandardInput.Close();
            return program.StandardOutput.ReadToEnd();
        }
        Assert.Contains("win: LEVEL 1 completed", Run("wait 2\npress\nwait 8\nrelease\npress\nwait 8\n"));
        // The second run, given no input, starts at stage 2 from the saved file.
        Assert.StartsWith("EVENT STAGE_START day=0 stage=2", Run(""));
        Assert.Contains("| LEVEL 2 | 3 [0.00] 4 | score 88 | dots *oo | main menu", Run(""));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void LevelsTakeThreeToAnEntryThenLoopWithGrowingLength() {
        var platform = Platforms()[0];
        // Levels 3 and 5 share an entry's length of 40. From level 6 the loop lengthens: 80, then
        // 100 at 26 and 150 at 300.
        foreach(var (level, length) in new[] { (2, 30), (3, 40), (5, 40), (6, 80), (26, 100), (300, 150) }) {
            platform.Build(level, SkinMan.Instance.GetSkin(1), null);
            Assert.Equal(length, platform.NumBricks);
            Wait(Frame);
            Assert.True(Figures(platform)[0].GetComponent<EffectProc>().HasEffects());
        }

        Builder.m_seetingsLoop[0].fillMain = Builder.m_seetingsLoop[0].sectorFill = 100;
        platform.Build(6, SkinMan.Instance.GetSkin(1), null);
        Wait(Frame);
        // Counts wall children per figure. Even a full fill leaves one of eight slots without a
        // wall.
        var walls = Figures(platform).ConvertAll(f => f.Cast<Transform>().Count(f.GetComponent<Figure>().IsWall));
        Assert.Contains(7, walls);
        Assert.DoesNotContain(8, walls);
    }

    [Fact]
    public void GunWaitsLongerAfterItsFirstBall() {
        Wait(1.5f);
        var shots = new List<float>();
        var seen = new HashSet<Transform>();
        Game.Instance.onClick(true);
        for(int i = 0; i < 400; i++) {
            // 1 ms ticks time the shots to within two ticks, hence the 0.002 tolerance.
            Engine.Tick(0.001f);
            foreach(Transform ball in Gun.m_balls.transform)
                if(seen.Add(ball))
                    shots.Add(Time.time);
        }
        // The gap after the first ball is 0.16 s, and later gaps are 0.1 s.
        Assert.Equal(0.16f, shots[1] - shots[0], 0.002f);
        Assert.Equal(0.1f, shots[2] - shots[1], 0.002f);
        Assert.Equal(0.1f, shots[3] - shots[2], 0.002f);
    }

    [Fact]
    public void ContinueNeedsTenBricksOnTheFirstPlatform() {
        Gun.m_prefBall.GetComponent<Ball>().m_bounceAngle = 0;
        RoadSettings walls = Builder.m_settings[1];
        (walls.startEmpty, walls.fillMain, walls.sectorFill) = (0, 90, 90);
        Restart(3);
        PlayToCrash();
        // With no empty bricks at the start, continue is not offered. Ten empty bricks bring it
        // back.
        Assert.Contains("game over (restart)", Scene.Status());

        walls.startEmpty = 10;
        UIProc.Instance.onRestartClick();
        Wait(1.6f);
        PlayToCrash();
        Assert.Contains("game over (continue, restart)", Scene.Status());
    }

    [Fact]
    public void StageAddsThePlatformsPassedAndAsksForARatingOnce() {
        Builder.m_selectLevel = 0;
        Stats.Instance.stage = 2;
        Restart(6);
        for(int i = 0; i < 3; i++)
            ClearTower();
        // Three towers from level 6 reach level 9, and the rating prompt is stored as shown at 9.
        Assert.Equal(9, Stats.Instance.level);
        Assert.Equal(9, Stats.Instance.GetParamInt("rate_showed", 0));

        UIProc.Instance.onRestartClick();
        Game.Instance.onFinish();
        // Splitting on the marker gives two parts only when it appears once, so the second finish
        // asks no more.
        Assert.Equal(2, m_out.ToString().Split("RATE IN APP").Length);
    }

    [Fact]
    public void BannerShowsFromTheRemoteLevel() {
        Restart(9);
        // Banners start between level 9 and level 10, the remote setting's default here.
        Assert.False(ADs.HasBanner());
        Restart(10);
        Assert.True(ADs.HasBanner());
    }

    [Fact]
    public void EffectsRunInTurnAndParallelOnesWithTheNext() {
        var obj = new GameObject("Fx");
        var fx = obj.AddComponent<EffectProc>();
        fx.AddEffect(new FxScaleTo(Vector3.one * 2, 0.5f, true));
        fx.AddEffect(new FxMoveTo(Vector3.up, true, 0.5f));
        fx.AddEffect(new Effect(0.5f));
        fx.AddEffect(new FxScale(2f, 3f, 0.5f));
        Wait(0.25f);
        // Scale and move share the first 0.5 s. The plain 0.5 s effect then holds the scale at 2
        // until 1.0 s. FxScale reaches 2.5 at 1.25 s and is done by 1.55 s.
        Assert.Equal(1.5f, obj.transform.localScale.x, 0.05f);
        Assert.Equal(0.5f, obj.transform.localPosition.y, 0.05f);
        Wait(0.5f);
        Assert.Equal(2f, obj.transform.localScale.x);
        Wait(0.5f);
        Assert.Equal(2.5f, obj.transform.localScale.x, 0.05f);
        Wait(0.3f);
        Assert.False(fx.HasEffects());
    }

    [Fact]
    public void BestScoresKeepTheLargerValue() {
        Stats.Instance.bestScores = 20;
        // A lower value never replaces the best.
        Stats.Instance.bestScores = 5;
        Assert.Equal(20, Stats.Instance.bestScores);
    }
}
