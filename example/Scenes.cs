// The project's scenes as Unity would hold them, built in code from the project's classes and prefabs
// (the engine's scene files are not written). Registered in build order: Landing is index 0.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Each name registered here is the string that FadeToScene takes, and Play fades to "Game", so
    /// renaming a scene means changing those calls as well.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("Landing", Landing);
        Engine.RegisterScene("Terrain", Terrain);
        Engine.RegisterScene("Game", Game);
    }

    /// <summary>
    /// Landing holds a camera, the app start object and a canvas with two buttons, each of which
    /// picks a mode and then starts the game.
    /// </summary>
    private static void Landing()
    {
        MainCamera();
        Add(null, "AppStart", typeof(KJAppStart));
        GameObject canvasObject = UICanvas();
        // Both buttons sit on the same row in the canvas' 1920 by 1080 reference space, 400 units
        // apart; Duel plays against the rival and Targets plays the secondary mode.
        Button(canvasObject, "Duel", new Vector3(760f, 540f, 0f), () => Play(false));
        Button(canvasObject, "Targets", new Vector3(1160f, 540f, 0f), () => Play(true));
    }

    private static void Play(bool isSecondaryMode)
    {
        // The mode goes onto the profile before the fade begins, because the Game scene's objects
        // read it later; Arrow.Deploy, for one, drops the rival when it is set.
        KJSingleton<Profile>.Singleton.IsSecondaryMode = isSecondaryMode;
        KJSingleton<KJCore>.Singleton.FadeToScene("Game");
    }

    private static void Terrain()
    {
        MainCamera();
        // Terrain holds only a camera and one TerrainScene object.
        Add(null, "TerrainScene", typeof(TerrainScene));
    }

    private static void Game()
    {
        MainCamera();
        KJAppStart appStart = Add(null, "AppStart", typeof(KJAppStart)).GetComponent<KJAppStart>();
        // Pool marks each entry hard capped, with room for 10 arrows, 20 smokes and 12 targets.
        appStart.poolObjects = new[] { Pool("Arrow", 10), Pool("Smoke", 20), Pool("KTarget", 12) };

        // the world, projected through KJCamera
        GameObject world = Add(null, "World");
        // Environment's ground and background holders are empty child objects passed in through
        // SetField.
        GameObject environmentObject = Add(world, "Environment", typeof(Environment));
        Environment environment = environmentObject.GetComponent<Environment>();
        // The strings name fields on the component, so they must stay equal to that component's
        // field names; Unit does the same for Doll's serialized fields.
        Engine.SetField(environment, "groundHolder", Add(environmentObject, "GroundHolder"));
        Engine.SetField(environment, "bgHolder", Add(environmentObject, "BGHolder"));
        // The player and the enemy are built by the same helper and differ only in facing, flip
        // and skins.
        Unit player = Unit(world, "Player", true);
        Unit enemy = Unit(world, "Enemy", false);
        GameObject impact = Add(world, "Impact", typeof(Impact), typeof(tk2dSprite));
        GameObject rangeBox = Add(world, "RangeBoxEnemy", typeof(RangeBox), typeof(tk2dSprite));

        // the UI
        GameObject canvasObject = UICanvas();
        Canvas canvas = canvasObject.GetComponent<Canvas>();
        GameObject aimerObject = Add(canvasObject, "Aimer", typeof(Aimer));
        Aimer aimer = aimerObject.GetComponent<Aimer>();
        // Each aimer line is built by Line, so each gets its own arrow prefab; the aimer also
        // receives the canvas it draws on.
        Engine.SetField(aimer, "aimerLine", Line(aimerObject, "AimerLine"));
        Engine.SetField(aimer, "ghostLine", Line(aimerObject, "GhostLine"));
        Engine.SetField(aimer, "canvas", canvas);
        GameObject dragBar = Add(canvasObject, "DragBar");
        // The bar uses a custom colour and no smoothing; its main image and segment holder are
        // children of the drag bar itself.
        KJBar bar = dragBar.AddComponent<KJBar>();
        bar.barColor = KJBar.BColor.Custom;
        bar.isSmooth = false;
        bar.mainBar = Add(dragBar, "MainBar", typeof(Image)).GetComponent<Image>();
        bar.segmentHolder = Add(dragBar, "Segments");
        // The drag bar starts inactive, and GameScene receives it below to show it later.
        dragBar.SetActive(false);
        GameObject score = Add(canvasObject, "Score", typeof(Text));
        // This places the score left of and above the canvas' pivot.
        score.transform.localPosition = new Vector3(-800f, 480f, 0f);
        GameObject tutorialObject = Add(canvasObject, "Tutorial", typeof(Tutorial));
        Tutorial tutorial = tutorialObject.GetComponent<Tutorial>();
        Engine.SetField(tutorial, "line", Add(tutorialObject, "Line"));
        Engine.SetField(tutorial, "circle", Add(tutorialObject, "Circle", typeof(Image)));
        Engine.SetField(tutorial, "hand", Add(tutorialObject, "Hand", typeof(Image)));
        Engine.SetField(tutorial, "canvas", canvas);
        Engine.SetField(tutorial, "aimerLine", Line(tutorialObject, "TutorialLine"));

        // GameScene is added last so that every reference it receives already exists. SetField
        // runs after AddComponent, and Unity runs Awake inside AddComponent on an active object,
        // so these fields are filled from Start onward but not during its Awake.
        GameScene gameScene = Add(null, "GameScene", typeof(GameScene)).GetComponent<GameScene>();
        Engine.SetField(gameScene, "aimer", aimer);
        Engine.SetField(gameScene, "scoreText", score.GetComponent<Text>());
        Engine.SetField(gameScene, "environment", environment);
        Engine.SetField(gameScene, "gameHolder", world);
        Engine.SetField(gameScene, "tutorial", tutorialObject);
        Engine.SetField(gameScene, "impact", impact.GetComponent<Impact>());
        // The menu button's action is gameScene.OnTapMenu, so this button can only be built once
        // gameScene exists.
        gameScene.menu = Button(canvasObject, "Menu", new Vector3(1800f, 1020f, 0f), gameScene.OnTapMenu);
        gameScene.rangeBoxEnemy = rangeBox;
        gameScene.DragBar = dragBar;
        gameScene.player = player;
        gameScene.enemy = enemy;
    }

    /// <summary>
    /// The bow hangs under the aim pose and the nocked arrow under the bow, so both show only while
    /// Doll shows the aim pose.
    /// </summary>
    private static Unit Unit(GameObject parent, string name, bool isPlayer)
    {
        GameObject go = Add(parent, name, typeof(Unit), typeof(Doll));
        Unit unit = go.GetComponent<Unit>();
        Doll doll = go.GetComponent<Doll>();
        GameObject run = Add(go, "PoseRun", typeof(tk2dSprite));
        GameObject aim = Add(go, "PoseAim", typeof(tk2dSprite));
        GameObject die = Add(go, "PoseDie", typeof(tk2dSprite));
        GameObject bow = Add(aim, "Bow", typeof(tk2dSprite));
        unit.UnitBubble = Add(go, "Bubble", typeof(Image));
        unit.isPlayer = isPlayer;
        // The player faces +x with dir 1; the enemy faces -x and is flipped, which Arrow.TurnTo
        // reads through the sprite's negative x scale.
        unit.dir = isPlayer ? 1 : -1;
        unit.isFlipped = !isPlayer;
        Engine.SetField(doll, "poseRun", run);
        Engine.SetField(doll, "poseAim", aim);
        Engine.SetField(doll, "poseDie", die);
        Engine.SetField(doll, "bow", bow.transform);
        Engine.SetField(doll, "nockedArrow", Add(bow, "NockedArrow", typeof(tk2dSprite)));
        // The order here is run, aim, die, and Doll.SwitchSkin sets the same skin on all three
        // sprites.
        Engine.SetField(doll, "skinSprites", new[] { run.GetComponent<tk2dSprite>(), aim.GetComponent<tk2dSprite>(), die.GetComponent<tk2dSprite>() });
        // The player gets no skins, so Doll.SwitchSkin returns at once for it; the enemy draws one
        // of three and avoids repeating the last one when it can.
        Engine.SetField(doll, "skins", isPlayer ? new string[0] : new[] { "Enemy1", "Enemy2", "Enemy3" });
        return unit;
    }

    // A button as the popups' are: KJButtonCore pressed through KJButtonAnimatorCore, an Image and a Text label.
    private static GameObject Button(GameObject parent, string name, Vector3 position, KJ.VoidDelegate action)
    {
        // KJButtonCore requires a RectTransform, so the cast on the next step holds.
        GameObject go = Add(parent, name, typeof(Image), typeof(KJButtonCore), typeof(KJButtonAnimatorCore));
        go.transform.localPosition = position;
        ((RectTransform)go.transform).sizeDelta = new Vector2(200f, 80f);
        go.GetComponent<KJButtonCore>().SetActionDelegate(action);
        // The label shows the object's name, for example "Duel".
        Add(go, "Label", typeof(Text)).GetComponent<Text>().text = name;
        return go;
    }

    private static AimerLine Line(GameObject parent, string name)
    {
        AimerLine line = Add(parent, name, typeof(AimerLine)).GetComponent<AimerLine>();
        // The prefab is loaded by name from a Resources folder and passed on as an uncast Object.
        Engine.SetField(line, "aimerArrowPrefab", Resources.Load("AimerArrow"));
        return line;
    }

    private static KJPool.PoolEntry Pool(string prefab, int maxAmount)
    {
        KJPool.PoolEntry entry = new KJPool.PoolEntry();
        // Resources.Load returns null for a missing name, and the cast lets that null through into
        // the entry.
        entry.modelPrefab = (GameObject)Resources.Load(prefab);
        entry.maxAmount = maxAmount;
        entry.isHardCapped = true;
        return entry;
    }

    private static GameObject UICanvas()
    {
        GameObject go = Add(null, "Canvas", typeof(Canvas), typeof(CanvasScaler));
        // The button and score positions in this file are given in this reference resolution.
        go.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920f, 1080f);
        return go;
    }

    private static Camera MainCamera()
    {
        GameObject go = Add(null, "Main Camera", typeof(Camera));
        // A z of -10 puts the camera in front of the z = 0 plane that the scene's objects sit on.
        go.transform.position = new Vector3(0f, 0f, -10f);
        Camera camera = go.GetComponent<Camera>();
        // The orthographic size is half the view's height, so 5.4 gives a view 10.8 units tall
        // when the camera is orthographic.
        camera.orthographicSize = 5.4f;
        return camera;
    }

    private static GameObject Add(GameObject parent, string name, params Type[] components)
    {
        // With no parent the object stays at the scene root. SetParent with worldPositionStays
        // false keeps its zero local position, so a child starts at its parent's origin.
        GameObject go = new GameObject(name);
        if(parent != null)
            go.transform.SetParent(parent.transform, false);
        // Components are added in the given order, and AddComponent also adds any component that a
        // RequireComponent attribute names.
        foreach(Type type in components)
            go.AddComponent(type);
        return go;
    }
}
