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
        for(float t = 0; t < seconds - 1e-4f && (until == null || !until()); t += Frame)
            Engine.Tick(Frame);
    }

    static List<T> Find<T>(Transform root) where T : class {
        var found = new List<T>();
        if(root.GetComponent<T>() != null)
            found.Add(root.GetComponent<T>());
        foreach(Transform child in root)
            found.AddRange(Find<T>(child));
        return found;
    }

    static List<Platform> Platforms() { return Find<Platform>(Game.Instance.transform); }
    static List<Transform> Figures(Platform p) { return p.m_road.m_objCore.transform.Cast<Transform>().Where(t => t.GetComponent<Figure>() != null).ToList(); }
    static int Balls() { return Gun.m_balls.transform.childCount; }

    static void Restart(int level) {
        Stats.Instance.level = level;
        UIProc.Instance.onRestartClick();
        Wait(1.6f);
    }

    // Holds the press until the tower is broken, then lets the gun reach the next one.
    static void ClearTower() {
        Game.Instance.onClick(true);
        Wait(8f);
        Game.Instance.onClick(false);
        Wait(3.5f);
    }

    // Holds the press on a tower with walls until the game is over; true when a near miss was seen.
    static bool PlayToCrash() {
        bool nearMiss = false;
        Game.Instance.onClick(true);
        Wait(20f, () => {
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
        Assert.StartsWith("t=0.02 | LEVEL 1 | 1 [0.00] 2 | score 0 | dots *o | main menu", Scene.Status());
        Assert.Contains("EVENT STAGE_START day=0 stage=1", m_out.ToString());
    }

    // J2
    [Fact]
    public void TowerDropsInAndPressesWaitForIt() {
        Game.Instance.onClick(true);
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
        Assert.Equal(pulses + 3, Vibro.Pulses);
        var figures = Figures(platform);
        Assert.Equal(0, figures[2].childCount);
        Assert.Equal(8, figures[3].childCount);
        Assert.Equal(3f, platform.m_road.m_objCore.transform.localPosition.y, 1);
        Assert.Equal(28f / 2, platform.m_road.m_objCylinder.transform.localScale.y, 3);
    }

    // J5
    [Fact]
    public void KillsFillTheComboFireThatDoublesTheScore() {
        Wait(1.5f);
        Game.Instance.onClick(true);
        Wait(5f, () => Fire.IsFire());
        Wait(Frame);
        Assert.True(Gun.IsFireMode);
        Assert.True(Gun.m_fireSkin.activeSelf);
        Assert.Contains("red", Scene.Status());
        Assert.Equal(Color.red, Hud.m_txtScore.color);
        Assert.Equal(FontStyle.Bold, Hud.m_txtScore.fontStyle);

        int scores = Stats.Instance.scores;
        Wait(1f, () => Stats.Instance.scores != scores);
        Assert.Equal(scores + 2, Stats.Instance.scores);
        Wait(0.1f);
        Assert.Equal("FireBall", Gun.m_balls.transform.GetChild(0).gameObject.name);

        Game.Instance.onClick(false);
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
        Stats.Instance.scores = 7;
        Stats.Instance.bestScores = 7;
        Assert.True(PlayToCrash());

        Assert.Contains("EVENT LEVEL_FAIL", m_out.ToString());
        Assert.Equal(0, Stats.Instance.scores);
        Assert.True(Stats.Instance.bestScores > 7);
        Assert.Matches("game over \\((continue, )?restart\\)", Scene.Status());
        Game.Instance.onClick(true);
        Wait(0.5f);
        Assert.Equal(0, Balls());
    }
}
