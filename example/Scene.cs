/*
 * Lays out the scene and its prefabs as object trees and wires each component's fields by hand.
 * Both roots are inactive while components are added, so every field is set before any script
 * comes alive; in Unity, Awake waits for activation. Only the scene root is switched on, as the
 * last step. Status then reads the HUD and screen objects that Build wired, and turns them into
 * one text line.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the game's scene and its prefabs hold, with blank art, as the engine would
/// load them: the scene under a root that is activated at the end, the prefabs under a root that
/// stays inactive.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Passing false to SetParent makes the position below local to the parent, not to the world.
    /// </summary>
    static GameObject Node(string name, GameObject parent, float x = 0, float y = 0, float z = 0) {
        var obj = new GameObject(name);
        obj.transform.SetParent(parent.transform, false);
        obj.transform.localPosition = new Vector3(x, y, z);
        return obj;
    }

    /// <summary>
    /// Trigger spheres (ball, tank) only report overlaps, while solid ones (ring parts, jewels) are
    /// what a ball's trigger meets.
    /// </summary>
    static void Sphere(GameObject obj, float radius, bool trigger) {
        var col = obj.AddComponent<Collider>();
        col.radius = radius;
        col.isTrigger = trigger;
    }

    static Text Label(string name, GameObject parent) {
        return Node(name, parent).AddComponent<Text>();
    }

    // Pieces that a broken jewel throws off.
    static GameObject Pieces(string name, GameObject parent) {
        // Four child nodes, each with its own Rigidbody, so each piece can be thrown separately.
        var obj = Node(name, parent);
        for(int i = 0; i < 4; i++)
            Node("Piece", obj).AddComponent<Rigidbody>();
        return obj;
    }

    /// <summary>
    /// Ball and FireBall are built alike. On a hit, the Ball component instantiates the given ink
    /// dot on the part it met.
    /// </summary>
    static GameObject Ball(string name, GameObject parent, GameObject inqDot) {
        var obj = Node(name, parent);
        obj.AddComponent<MeshRenderer>();
        obj.AddComponent<Rigidbody>();
        Sphere(obj, 0.1f, true);
        obj.AddComponent<Ball>().m_prefInqDot = inqDot;
        return obj;
    }

    /// <summary>
    /// The hue goes into a different channel of each colour, so the two skins differ; floor and
    /// wall are the same in both.
    /// </summary>
    static Skin Skin(float hue) {
        return new Skin {
            colBG1 = new Color(hue, 0.6f, 0.9f), colBG2 = new Color(0.2f, hue, 0.5f), colFloor = new Color(0.3f, 0.3f, 0.3f),
            colBall = new Color(1f, hue, 0.2f), colObj1 = new Color(0.2f, 0.8f, hue), colObj2 = new Color(hue, 0.2f, 0.8f),
            colWall = new Color(0.1f, 0.1f, 0.1f)
        };
    }

    public static void Build() {
        Engine.Clear();
        var root = new GameObject("Scene");
        root.SetActive(false);
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        // Ball.OnTriggerEnter clones this onto the part it hits and calls InqDot.Build with the
        // ball's colour.
        var inqDot = Node("InqDot", prefabs);
        inqDot.AddComponent<MeshRenderer>();
        inqDot.AddComponent<DecalSystem.Decal>();
        inqDot.AddComponent<InqDot>();

        // Eight parts at 45° steps on a unit circle; for example, i = 2 gives angle π/2 and
        // position (0, 0, 1). Figure.SetMask reads the first m_numParts children in order, so
        // child i is mask entry i.
        var figure = Node("Figure", prefabs);
        figure.AddComponent<Figure>().m_numParts = 8;
        figure.AddComponent<EffectProc>();
        for(int i = 0; i < 8; i++) {
            float angle = i * Mathf.PI / 4;
            var part = Node("Part", figure, Mathf.Cos(angle), 0, Mathf.Sin(angle));
            part.AddComponent<MeshRenderer>();
            part.AddComponent<Rigidbody>();
            Sphere(part, 0.45f, false);
        }

        // A returning ball that enters the gun's tank calls Game.onCrash.
        var tank = Node("Tank", prefabs);
        tank.AddComponent<MeshRenderer>();
        Sphere(tank, 0.3f, true);

        var finish = Node("FinishEffect", prefabs);
        // The ParticleSystem here is the kind Platform.FinishFX looks for on the road's finish
        // object.
        finish.AddComponent<JewelOne>().m_core = Pieces("Core", finish);
        finish.AddComponent<ParticleSystem>();
        Sphere(finish, 0.6f, false);

        var flag = Node("Flag", prefabs);
        // The cloth hangs 2 units above the flag's base.
        flag.AddComponent<Flag>().m_flag = Node("Cloth", flag, 0, 2, 0);
        var jewel = flag.AddComponent<JewelBig>();
        jewel.m_core = Pieces("Core", flag);
        jewel.m_visual = Pieces("Visual", flag);
        jewel.m_visual.AddComponent<EffectProc>();
        Sphere(flag, 0.6f, false);

        // Points are local to the platform: the gun stands 4 units back, the tower 8 units below
        // the gun, and the next platform at (12, -6, 8), turned 90° about y.
        var platformObj = Node("Platform", prefabs);
        var platform = platformObj.AddComponent<Platform>();
        platformObj.AddComponent<RoadParts>().m_listParts.Add(figure);
        platform.m_floor = Node("Floor", platformObj, 0, -1, 0).AddComponent<MeshRenderer>();
        platform.m_finishParts = Node("FinishParts", platformObj).AddComponent<ParticleSystem>();
        platform.m_gunPoint = Node("GunPoint", platformObj, 0, 0, -4).transform;
        platform.m_towerPoint = Node("TowerPoint", platformObj, 0, -8, -4).transform;
        platform.m_nextPoint = Node("NextPoint", platformObj, 12, -6, 8).transform;
        platform.m_nextPoint.localRotation = Quaternion.Euler(0, 90, 0);

        var road = Node("Road", platformObj);
        var builder = road.AddComponent<RoadBuilder>();
        platform.m_road = builder;
        builder.m_offset = 1f;
        builder.m_objCore = Node("Core", road);
        // MoveSpin spins the core and eases it toward a target height that Move raises.
        builder.m_objCore.AddComponent<MoveSpin>();
        var cylinderRoot = Node("CylinderRoot", road);
        cylinderRoot.AddComponent<EffectProc>();
        builder.m_objCylinder = Node("Cylinder", cylinderRoot);
        builder.m_objCylinder.AddComponent<EffectProc>();
        builder.m_objCylinder.AddComponent<MeshRenderer>();
        // Levels 0-2 have no walls; the later entries and the loop have.
        builder.m_settings = new List<RoadSettings> {
            new RoadSettings { length = 30, fillMain = 0, sectorFill = 0 },
            new RoadSettings { length = 40, fillMain = 10, sectorFill = 40 }
        };
        // The name m_seetingsLoop is the builder's own field; it holds one entry.
        builder.m_seetingsLoop = new List<RoadSettings> { new RoadSettings { fillMain = 15, sectorFill = 50 } };

        var camera = Node("Camera", root);
        camera.AddComponent<Camera>();

        var gunObj = Node("Gun", root);
        gunObj.AddComponent<EffectProc>();
        var gun = gunObj.AddComponent<Gun>();
        // Both shot prefabs are the same Ball setup and differ here only by name.
        gun.m_prefBall = Ball("Ball", prefabs, inqDot);
        gun.m_prefFireBall = Ball("FireBall", prefabs, inqDot);
        gun.m_prefTank = tank;
        gun.m_shootForce = 20f;
        gun.m_balls = Node("Balls", gunObj);
        gun.m_fireSkin = Node("FireSkin", gunObj);
        // The fire skin and its start particles begin hidden, ready for fire mode.
        gun.m_fireSkin.SetActive(false);
        gun.m_fireStartParts = Node("FireStartParts", gunObj).AddComponent<ParticleSystem>();
        gun.m_fireStartParts.gameObject.SetActive(false);

        var bg = Node("Background", root);
        bg.AddComponent<MeshRenderer>();

        var uiObj = Node("UI", root);
        var ui = uiObj.AddComponent<UIProc>();
        var hud = Node("GameUI", uiObj);
        var gameUI = hud.AddComponent<GameUI>();
        ui.m_gameUI = gameUI;
        gameUI.m_core = Node("Core", hud);
        gameUI.m_imgBar = Node("Bar", gameUI.m_core).AddComponent<Image>();
        gameUI.m_txtNumL = Label("NumL", hud);
        gameUI.m_txtNumR = Label("NumR", hud);
        gameUI.m_txtScore = Label("Score", hud);
        gameUI.m_txtStage = Label("Stage", hud);
        gameUI.m_txtFly = Label("Fly", hud);
        // The fly text starts fully transparent, so Status leaves it out until its alpha rises
        // above 0.
        gameUI.m_txtFly.color = new Color(1, 1, 1, 0);
        gameUI.m_txtFly.gameObject.AddComponent<EffectProc>();
        var dots = Node("Dots", hud);
        // Five dots. RefreshBar shows only the first count of them, and the platform counts below
        // (2 and 3) fit.
        for(int i = 0; i < 5; i++)
            Node("Dot", dots).AddComponent<Image>();
        gameUI.m_dotsBar = dots.AddComponent<UIDotsBar>();
        gameUI.m_objWarning = Node("Warning", hud);
        gameUI.m_circleBar = Node("FireRing", hud);
        gameUI.m_imgCircleBar = Node("Fill", gameUI.m_circleBar).AddComponent<Image>();

        // The main menu starts shown; game over, win and rate us start hidden, and Status reports
        // each one by activeSelf.
        ui.m_mainMenu = Node("MainMenu", uiObj);
        ui.m_gameOver = Node("GameOver", uiObj);
        ui.m_btnContinue = Node("Continue", ui.m_gameOver);
        ui.m_txtGameOverScores = Label("Scores", ui.m_gameOver);
        ui.m_gameOver.SetActive(false);
        ui.m_win = Node("Win", uiObj);
        ui.m_txtWinStage = Label("Stage", ui.m_win);
        ui.m_win.SetActive(false);
        ui.m_rateUS = Node("RateUs", uiObj);
        ui.m_rateUS.SetActive(false);

        var gameObj = Node("Game", root);
        var game = gameObj.AddComponent<Game>();
        gameObj.AddComponent<FireBallProc>();
        // Stage 1 gets 2 platforms; stage 2 and every later stage get 3, since GetCountPlatforms
        // clamps to the last entry.
        gameObj.AddComponent<PlatformCountMan>().m_counts = new List<int> { 2, 3 };
        gameObj.AddComponent<SkinMan>().m_list = new List<Skin> { Skin(0.2f), Skin(0.7f) };
        gameObj.AddComponent<SkinUnlockSys>();
        gameObj.AddComponent<RoadConfig>().m_levels = new List<Level> { new Level(), new Level() };
        // This AudioSource is the one SoundsMan plays through and the one whose mute Status
        // reports.
        gameObj.AddComponent<AudioSource>();
        var sounds = gameObj.AddComponent<SoundsMan>();
        // SoundsMan.Play looks clips up by these names.
        foreach(var clip in new[] { "brick", "game_over", "game_compl", "fire_start", "fire_gun", "jewel_crash" })
            sounds.m_clips.Add(new AudioClip { name = clip });

        game.m_ui = ui;
        game.m_camera = camera;
        game.m_prefPlatform = platformObj;
        game.m_prefFinishEffect = finish;
        game.m_prefFlag = flag;
        game.m_gun = gun;
        game.m_bg = bg.AddComponent<BGColor>();

        // Activating the root last brings the whole wired scene to life at once.
        root.SetActive(true);
    }

    /// <summary>
    /// One line of what the screen shows.
    /// </summary>
    public static string Status() {
        var ui = UIProc.Instance;
        var hud = ui.m_gameUI;

        // Only active dots count: '*' for the fill colour, 'o' otherwise. For example, 3 shown
        // with 2 filled gives "**o".
        string dots = "";
        foreach(Transform dot in hud.m_dotsBar.transform)
            if(dot.gameObject.activeSelf)
                dots += dot.GetComponent<Image>().color == hud.m_dotsBar.m_fillColor ? "*" : "o";

        // Stage text, then the left number, bar fill and right number, then score and dots, with
        // the time from Time.time.
        string line = string.Format("t={0:0.00} | {1} | {2} [{3:0.00}] {4} | score {5} | dots {6}", Time.time,
            hud.m_txtStage.text, hud.m_txtNumL.text, hud.m_imgBar.fillAmount, hud.m_txtNumR.text, hud.m_txtScore.text, dots);
        if(hud.m_circleBar.activeSelf)
            line += string.Format(" | fire ring {0:0.00} {1}", hud.m_imgCircleBar.fillAmount, hud.m_imgCircleBar.color.g < 0.5f ? "red" : "white");
        if(hud.m_objWarning.activeSelf)
            line += " WARNING";
        if(hud.m_txtFly.color.a > 0)
            line += " | fly \"" + hud.m_txtFly.text + "\"";
        if(ui.m_mainMenu.activeSelf)
            line += " | main menu";
        if(ui.m_gameOver.activeSelf)
            line += " | game over (" + (ui.m_btnContinue.activeSelf ? "continue, " : "") + "restart), score " + ui.m_txtGameOverScores.text;
        if(ui.m_win.activeSelf)
            line += " | win: " + ui.m_txtWinStage.text + " completed";
        if(ui.m_rateUS.activeSelf)
            line += " | rate us";
        return line + " | sound " + (Game.Instance.GetComponent<AudioSource>().mute ? "off" : "on") + ", vibration " + (Vibro.Muted ? "off" : "on");
    }
}
