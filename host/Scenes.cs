using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part of the engine: the objects each scene's scripts look up, and the prefabs.
/// Only what the scripts find, take as children or hold as references is built; nothing visual.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// A null parent makes a root; SetParent with false keeps the new object's zero local position,
    /// identity rotation and unit scale, so a child sits at its parent's origin.
    /// </summary>
    static GameObject Make(string name, GameObject parent, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    /// <summary>The root kept through every scene by A's DontDestroyOnLoad.</summary>
    public static void Kept()
    {
        // Everything else Kept makes hangs below app, so keeping app's root keeps all of it.
        var app = Make("app", null, typeof(A), typeof(E), typeof(AudioSource), typeof(Audio));
        Make("camera", app, typeof(Camera));
        Make("fade", app, typeof(Image), typeof(Transition));
        var top = Make("topBtnsLayer", app, typeof(Image), typeof(TopBtnsLayer));
        Make("btnHome", top, typeof(Button), typeof(BtnHome));
        Make("btnDifficulty", top, typeof(Button), typeof(BtnDifficulty));
        var sound = Make("btnSound", top, typeof(Button), typeof(BtnAudio));
        Make("btnSoundDisable", sound, typeof(Image));
        var difficulty = Make("difficultyLayer", app);
        Make("DIFFICULTY_name", difficulty, typeof(Text));
        Make("_normal", difficulty, typeof(Text), typeof(Button));
        Make("_hard", difficulty, typeof(Text), typeof(Button));
        Make("btnCloseDifficulty", difficulty, typeof(Button));
        var exit = Make("ExitCont", app);
        Make("exit_yes", exit, typeof(Button));
        Make("exit_no", exit, typeof(Button));
        Make("fps", app, typeof(Text), typeof(Fps));
    }

    /// <summary>
    /// Called by Engine when a queued scene loads; a name not listed prints its line and builds
    /// nothing, leaving only the kept objects.
    /// </summary>
    public static void Build(string scene)
    {
        Console.WriteLine("scene " + scene);
        switch (scene)
        {
            // Names arrive without the "scenes/" prefix that SceneManager.LoadScene strips.
            case "Splash": Splash(); break;
            case "StartingGameScene": Puzzle(false); break;
            case "GameScene": Puzzle(true); break;
            case "Menu": Menu(true); break;
            case "SubMenu": Menu(false); break;
        }
    }

    static void Splash()
    {
        var splash = Make("splash", null, typeof(Button), typeof(Begin));
        Make("contSplash", splash, typeof(Image));
        var begin = splash.GetComponent<Begin>();
        begin.userGo = Make("userGo", splash);
        begin.enterGameBtn = Make("enterGameBtn", begin.userGo, typeof(Button)).GetComponent<Button>();
        begin.exitGameBtn = Make("exitGameBtn", begin.userGo, typeof(Button)).GetComponent<Button>();
        begin.openProtoBtn = Make("openProtoBtn", begin.userGo, typeof(Button)).GetComponent<Button>();
    }

    /// <summary>
    /// The intro and the game share one layout. BtnsComplete comes before Game, so its Start finds
    /// the complete buttons before Game's Complete hides their layer.
    /// </summary>
    static void Puzzle(bool game)
    {
        Make("gameScene", null);
        Make("plexusCont", null);
        // Set while building, before any script's Awake, which waits until this builder returns.
        Make("touchCircle", null, typeof(SpriteRenderer)).transform.position = new Vector3(-3, 0, 0);
        Make("touchPath", null, typeof(SpriteRenderer));
        var bottom = Make("bottomControlBtns", null);
        Make("btnChangeCont", bottom, typeof(Button), typeof(Image), typeof(BtnChangeCont));
        // Only the game gets the rotation button; the intro shares the rest of the bottom row.
        if (game) Make("btnZrotation", bottom, typeof(Image), typeof(BtnZrotation));
        for (int i = 1; i <= 3; i++) Make("Star" + i, null, typeof(Image));
        var stats = Make("completeStatsLayer", null);
        foreach (var name in new[] { "Time", "Points", "completeLevelText", "AddedPoints" }) Make(name, stats, typeof(Text));
        if (game) Make("btnClose", stats, typeof(Button), typeof(BtnClose));
        Make("record", null, typeof(Text));
        // The layer's name is written with a Cyrillic С, as in Complete.cs.
        var buttons = Make("btnsСompleteLayer", null);
        Make("btnNextLevel", buttons, typeof(Button));
        // The intro stops here, with no reload button, BtnsComplete, level text, help or Game, and
        // adds StartingGame instead.
        if (!game)
        {
            Make("startingGame", null, typeof(StartingGame));
            return;
        }
        Make("btnReload", buttons, typeof(Button));
        // Added only once both of its buttons exist under the layer.
        buttons.AddComponent<BtnsComplete>();
        Make("levelText", null, typeof(Text));
        var help = Make("help", null, typeof(BtnHelp));
        var preview = Make("preview", help, typeof(Image), typeof(Button));
        Make("previewImg", preview, typeof(Image));
        Make("btnHelp1", help, typeof(Image), typeof(Button));
        Make("btnHelp2", help, typeof(Image), typeof(Button));
        Make("rot360", help, typeof(Image));
        Make("game", null, typeof(Game));
    }

    static void Menu(bool main)
    {
        // RectTransform is listed first, so it has replaced the plain Transform before Menu is
        // attached.
        var content = Make("content", null, typeof(RectTransform), typeof(Menu));
        Make("menuName", content, typeof(RectTransform), typeof(Image));
        // SubMenu gets only content and menuName; the groups, generators and info layer exist in
        // Menu alone.
        if (!main) return;
        foreach (var group in new[] { "Butterflies", "Crystals", "Hearts" }) Make(group, content, typeof(Image), typeof(Button), typeof(BtnSubMenu));
        // Generator0 to Generator4, with no script of their own.
        for (int i = 0; i < 5; i++) Make("Generator" + i, content, typeof(Image), typeof(Button));
        Make("btnInfo", null, typeof(Button), typeof(BtnInfo));
        var info = Make("infoLayer", null);
        Make("btnCloseInfo", info, typeof(Button));
    }

    public static void RegisterPrefabs()
    {
        // Each call builds a fresh frame, so each Instantiate gets its own children; left and
        // right frames are built the same way.
        GameObject LevelFrame()
        {
            var frame = Make("levelFrame", null, typeof(Image), typeof(Button), typeof(BtnLevel));
            Make("text", frame, typeof(Text));
            Make("numberFrame", frame, typeof(Image));
            Make("lock", frame, typeof(Image));
            return frame;
        }
        Engine.Prefabs["levelFrameLeft"] = LevelFrame;
        Engine.Prefabs["levelFrameRight"] = LevelFrame;
        // foreach gives each pass its own line variable, so each lambda keeps its own prefab name
        // rather than the last one.
        foreach (var line in new[] { "lineShape", "lineShapeGenerator", "lineShapeGeneratorSoft" })
            Engine.Prefabs[line] = () => Make(line, null, typeof(LineRenderer));
        Engine.Prefabs["linePlexus"] = () => Make("linePlexus", null, typeof(SpriteRenderer));
        // protoView has no script; only its close button is built.
        Engine.Prefabs["protoView"] = () =>
        {
            var view = Make("protoView", null);
            Make("closeProtoBtn", view, typeof(Button));
            return view;
        };
    }
}
