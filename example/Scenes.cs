/*
 * Builds in code the object trees of scene 0, with the sensor setup and start screens, and scene
 * 1, with the idle, info, countdown, play and end screens, the ring track, the plane and the ring
 * selectors. Register ties each builder to its scene index. Each builder makes an inactive root
 * and hangs named nodes under it through the building blocks at the end. It then fills the
 * scripts' public fields and hooks button and toggle events. The node names matter, because
 * Host.Find and the replacement groups look objects up by them.
 */
using System;
using System.Linq;
using SmartLocalization.Editor;
using TMPro;
using Unity.VectorGraphics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static VendorColor;

/// <summary>
/// Builds what scenes 0 (init) and 1 (game) hold, as Unity's player does from the scene files:
/// the objects that the scripts look up, with blank art, the fields that the inspector sets and
/// the controls wired to the scripts' handlers. The root is activated last, so Awake finds it all.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Pairs index 0 with the init builder and index 1 with the game builder; Host.Start registers
    /// them before it loads scene 0.
    /// </summary>
    public static void Register()
    {
        UnityHost.RegisterScene(0, BuildInit);
        UnityHost.RegisterScene(1, BuildGame);
    }

    #region Scene 0: init

    static void BuildInit()
    {
        var root = new GameObject("Init");
        // Inactive while it is built: under Unity's rules, a component added to an active object
        // gets Awake at once, before the fields below are assigned.
        root.SetActive(false);
        var canvas = Canvas(root.transform);

        var bg = Add<InitScreenBackground>(Node("Background", canvas));
        bg.background = Node("background", bg.transform).transform;
        foreach (var name in new[] { "default", "disc", "ball", "cushion", "fitDisc" })
            Image(name, bg.background);
        bg.products = Node("products", bg.transform).transform;
        // Each product image gets its own vendorBadge child, so four badges share one name and
        // differ only in their parent path.
        foreach (var name in new[] { "disc", "ball", "cushion", "fitDisc" })
            Image("vendorBadge", Image(name, bg.products).transform);
        bg.logos = Node("logos", bg.transform).transform;
        foreach (var name in new[] { "LANTELIN", "CALROVO", "DORMELIA" })
            Image(name, bg.logos);
        bg.labelTitle = Label("title", bg.transform, "", 316, 480);
        // The label text is the name without its "btn" prefix, upper-cased: "btnSupport" gives
        // "SUPPORT".
        var ghosts = new[] { "btnExit", "btnInfo", "btnSupport" }.Select(name => Button<LANTELINButton>(name, bg.transform, name.Substring(3).ToUpper())).ToArray();
        foreach (var ghost in ghosts)
            ghost.isGhostButton = true;
        (bg.buttonExit, bg.buttonInfo, bg.buttonSupport) = (ghosts[0], ghosts[1], ghosts[2]);
        bg.infoScreen = Node("info", bg.transform);
        Label("lblInfo", bg.infoScreen.transform, "LANTELIN Jalterio");
        bg.buttonCloseInfo = Button<LANTELINButton>("btnCloseInfo", bg.infoScreen.transform, "CLOSE");
        // Hidden once its children exist; neither the info button nor the close button gets a
        // handler here.
        bg.infoScreen.SetActive(false);

        var switcher = Add<ScreenSwitcher>(Node("Screens", canvas));

        var init = Add<InitScreen>(Node("InitScreen", switcher.transform));
        // Localized returns the LocalizedText, so the Text it added to the same object is fetched
        // back for the field.
        init.labelWakeup = Localized<Text>("labelWakeup", init.transform, "INIT.wakeup").GetComponent<Text>();
        // Text3Dots meets Localized's Text constraint, so it is a Text subtype and it also gets a
        // key.
        init.labelAction = Localized<Text3Dots>("labelAction", init.transform, "INIT.searching").GetComponent<Text3Dots>();
        init.labelInfo = Label("labelInfo", init.transform, "");
        init.dropdownSensor = Add<Dropdown>(Node("dropdownSensor", init.transform));
        init.dropdownSensor.captionText = Label("caption", init.dropdownSensor.transform, "");
        // Wired straight to the screen's handler; the start screen's BACK and START buttons below
        // get no listener here.
        init.buttonStart = Button<LANTELINButton>("btnStart", init.transform, "START", init.OnStartClicked);
        init.debugPanel = Node("debugPanel", init.transform);
        init.toggleSimulate = Toggle("toggleSimulate", init.debugPanel.transform, init.OnSetSimulationMode);
        init.checkboxDebug = Toggle("toggleDebug", init.debugPanel.transform, init.OnSetDebugMode);

        var start = Add<InitStartScreen>(Node("InitStartScreen", switcher.transform));
        start.battery = Battery(start.transform);
        // No key is given, so these three start with an empty key.
        start.textCalib = Localized<Text>("textCalib", start.transform);
        start.textCalibStart = Localized<Text>("textCalibStart", start.transform);
        start.labelAction = Localized<Text3Dots>("labelAction", start.transform);
        // Range 0 to 1, unlike the battery's 0 to 100.
        start.progressBar = Slider("progressBar", start.transform, 0, 1);
        start.buttonBack = Button<LANTELINButton>("btnBack", start.transform, "BACK");
        start.buttonStart = Button<LANTELINButton>("btnStart", start.transform, "START");

        var state = Add<SensorState>(Node("SensorState", canvas, -400, 500));
        state.normalColor = Color.gray;
        state.selectedColor = Color.white;
        state.sensors = Node("sensors", state.transform).transform;
        // One image per sensor kind, and below one label per connection state, each label showing
        // its own name.
        foreach (var name in new[] { "btle", "internal", "demo" })
            Image(name, state.sensors);
        state.states = Node("states", state.transform).transform;
        foreach (var name in new[] { "closed", "scanning", "found", "error" })
            Label(name, state.states, name);

        var stateText = Add<SensorStateText>(Node("SensorStateText", canvas));
        // The title and the message sit under the dialog node, which the script holds as its mask.
        stateText.mask = Node("dialog", stateText.transform);
        stateText.title = Label("title", stateText.mask.transform, "");
        stateText.message = Label("message", stateText.mask.transform, "");

        var language = Add<LanguageButton>(Node("LanguageButton", canvas, 800, 500));
        Node("frame", language.transform);
        Image("arrow", language.transform);
        language.captionText = Label("label", language.transform, "");
        // The template row. Toggle gets no listener here because the listener added below needs
        // the item variable in order to pass it back.
        var item = Toggle("item", Node("template", language.transform).transform, null);
        item.graphic = Image("itemBackground", item.transform);
        language.itemText = Label("itemLabel", item.transform, "");
        // Turning on and turning off go to separate handlers, and each handler is given the toggle
        // itself.
        item.onValueChanged.AddListener(on => { if (on) language.OnItemSelected(item); else language.OnItemDeselected(item); });
        // Hides the template node, which is the item's parent, while the item stays active under
        // it.
        item.transform.parent.gameObject.SetActive(false);

        root.SetActive(true);
    }

    static Battery Battery(Transform parent)
    {
        // The slider, its fill and the Battery all sit on one object; the slider runs from its
        // default minimum to 100.
        var go = Node("battery", parent);
        var slider = Add<UnityEngine.UI.Slider>(go);
        slider.maxValue = 100;
        slider.fillRect = Image("fill", go.transform).rectTransform;
        Add<Outline>(Node("frame", go.transform));
        return Add<Battery>(go);
    }

    /// <summary>A text of the given kind whose words follow the language by their key.</summary>
    static LocalizedText Localized<T>(string name, Transform parent, string key = "") where T : Text
    {
        // T is added before LocalizedText, so the text component is already on the object when the
        // localizer joins it.
        var go = Node(name, parent);
        Add<T>(go);
        var text = Add<LocalizedText>(go);
        text.localizedKey = key;
        return text;
    }

    #endregion

    #region Scene 1: game

    /// <summary>
    /// The number of levels; it sets both the ring holders and the animator states.
    /// </summary>
    const int Levels = 2;

    static void BuildGame()
    {
        var root = new GameObject("Game");
        root.SetActive(false);
        // One material for the whole game scene: the track and each ring selector use it, and the
        // plane uses copies of it.
        var material = new Material(Shader.Find("Standard")) { name = "standard" };

        var scene = Add<GameScene>(Node("GameScene", root.transform));
        scene.ringMaterial = material;
        // The group names match the ringsA and ringsB nodes built under each level holder.
        scene.replacementGroups = new[]
        {
            new ReplacementGroup { groupName = "ringsA", color = VColor.PurpleRing },
            new ReplacementGroup { groupName = "ringsB", color = VColor.YellowBtn }
        };
        var levels = Node("scene", scene.transform);
        for (int level = 1; level <= Levels; level++)
        {
            var holders = Node("level" + level, levels.transform);
            var a = Node("ringsA", holders.transform);
            var b = Node("ringsB", holders.transform);
            // Level n gets 2 + n rings, even indices in ringsA and odd ones in ringsB, 20 units
            // apart on z. Level 1 makes ring0 (z 0) and ring2 (z 40) in A and ring1 (z 20) in B;
            // level 2 also puts ring3 at z 60 in B.
            for (int i = 0; i < 2 + level; i++)
                Node("ring" + i, (i % 2 == 0 ? a : b).transform).transform.localPosition = new Vector3(0, 0, 20 * i);
            // The lastRing always goes into ringsB at z 100, beyond the farthest ring of either
            // level.
            Node("lastRing", b.transform).transform.localPosition = new Vector3(0, 0, 100);
        }
        var finish = Node("finishRing", scene.transform);
        Node("IdleEnd", finish.transform);
        Node("GameEnd", finish.transform);

        var rig = Node("cameraRig", root.transform);
        Add<Camera>(Node("camera", rig.transform)).transform.localPosition = new Vector3(0, 0, -10);
        var plane = Add<PlaneController>(Node("Plane", root.transform));
        // Renamed copies of the shared material, so changing the plane's materials leaves the
        // rings' material as it is.
        plane.standardMaterial = new Material(material) { name = "plane" };
        plane.selectorMaterial = new Material(material) { name = "selector" };
        var planes = Node("planes", plane.transform);
        // Three plane models 2 units behind the controller, all starting on the standard material
        // rather than the selector one.
        planes.transform.localPosition = new Vector3(0, 0, -2);
        for (int i = 0; i < 3; i++)
            Add<MeshRenderer>(Node("plane" + i, planes.transform)).material = plane.standardMaterial;
        var anim = plane.gameObject.AddComponent<Animator>();
        // One state per level; the number is 10 + 5·level, which gives 15 for "Level1" and 20 for
        // "Level2". Per unit of t, the rotation pitches ±12° three times and yaws ±25° twice, and
        // both are zero at whole t, so each cycle ends where it began.
        for (int level = 1; level <= Levels; level++)
            anim.AddState("Level" + level, "RUN", 10 + 5 * level, t => Quaternion.Euler(12 * Mathf.Sin(6 * Mathf.PI * t), 25 * Mathf.Sin(4 * Mathf.PI * t), 0));

        var canvas = Canvas(root.transform);
        Add<ScreenFitAspect>(canvas.gameObject);
        // The rings parent lies under the root, not under the canvas; the selectors below are
        // built under it.
        var rings = Add<RingAspectScaler>(Node("Rings", root.transform));

        var exitDialog = Add<ExitDialog>(Node("ExitDialog", canvas));
        Tmp("label", exitDialog.transform, "");
        var homeOrExit = Button<ButtonHomeOrExit>("ButtonHomeOrExit", canvas, "EXIT");
        homeOrExit.onClick.AddListener(() => homeOrExit.ShowExitDialog(true));
        homeOrExit.exitDialog = exitDialog;
        // OK first runs OnExitClicked and then the second listener hides the dialog, in the order
        // they were added; CANCEL only hides it.
        Button<LANTELINButton>("btnOk", exitDialog.transform, "OK", exitDialog.OnExitClicked).onClick.AddListener(() => homeOrExit.ShowExitDialog(false));
        Button<LANTELINButton>("btnCancel", exitDialog.transform, "CANCEL", () => homeOrExit.ShowExitDialog(false));
        // Hidden until the EXIT button opens it.
        exitDialog.gameObject.SetActive(false);

        var switcher = Add<ScreenSwitcher>(Node("Screens", canvas));

        var idle = Add<IdleScreen>(Node("IdleScreen", switcher.transform));
        idle.circleStart = CircleLabel("circleStart", idle.transform);
        idle.circleTime = CircleTimerLabel("circleTime", idle.transform);
        idle.logos = (RectTransform)Node("logos", idle.transform).transform;
        foreach (var name in new[] { "LANTELIN", "CALROVO", "DORMELIA" })
            Image(name, idle.logos);
        idle.buttonInfo = Button<LANTELINButton>("btnInfo", idle.transform, "INFO", idle.OnInfoClicked);
        // The idle screen shares the single EXIT button and the dialog built above.
        idle.buttonExit = homeOrExit;
        idle.exitDialog = exitDialog;

        var info = Add<InfoScreen>(Node("InfoScreen", switcher.transform));
        Label("lblVersion", info.transform, "");
        Label("lblCopyright", info.transform, "© LANTELIN");
        Button<LANTELINButton>("btnBack", info.transform, "BACK", info.OnCloseClicked);

        var gameInit = Add<GameInitScreen>(Node("GameInitScreen", switcher.transform));
        gameInit.planeController = plane;
        gameInit.circleLabel = CircleLabel("circleLabel", gameInit.transform);
        gameInit.circleCountdown = CircleLabel("circleCountdown", gameInit.transform);
        gameInit.playerSelector = PlayerRing(rings.transform, material);
        gameInit.levelSelector = LevelRing(rings.transform, material);
        // All three selectors hang under the Rings node and share one material.
        gameInit.startSelector = StartRing(rings.transform, material);

        var gameStart = Add<GameStartScreen>(Node("GameStartScreen", switcher.transform));
        gameStart.startRings = Node("startRings", gameStart.transform).transform;
        for (int i = 1; i <= 3; i++)
            Image("light" + i, gameStart.startRings);
        gameStart.startRings.gameObject.AddComponent<AudioSource>();
        gameStart.startRings.gameObject.AddComponent<AudioSource>();
        gameStart.circleRings = CircleLabel("circleRings", gameStart.transform);

        var gamePlay = Add<GamePlayScreen>(Node("GamePlayScreen", switcher.transform));
        gamePlay.circleRings = CircleLabel("circleRings", gamePlay.transform);
        gamePlay.circleTimer = CircleLabel("circleTimer", gamePlay.transform);

        var gameEnd = Add<GameEndScreen>(Node("GameEndScreen", switcher.transform));
        gameEnd.gameObject.AddComponent<AudioSource>();
        gameEnd.circleTime = CircleTimerLabel("circleTime", gameEnd.transform);
        gameEnd.circleLevel = CircleLabel("circleLevel", gameEnd.transform);
        gameEnd.textTimerNext = Tmp("textTimerNext", gameEnd.transform, "");
        // The forward button is an image under the end screen, outside the ring, and is handed to
        // the ring's content as a GameObject.
        gameEnd.endSelector = EndRing(rings.transform, material, Image("btnForward", gameEnd.transform).gameObject);

        var libelle = Add<Libelle>(Node("Libelle", canvas));
        // A 200×200 circle at (1800, 120) with two 20×20 markers centred in it.
        var circle = Image("circle", libelle.transform, 1800, 120, 200, 200);
        Image("target", circle.transform, 0, 0, 20, 20);
        Image("actor", circle.transform, 0, 0, 20, 20);

        root.SetActive(true);
    }

    static RingSelector PlayerRing(Transform parent, Material material)
    {
        // The content node from Ring receives the two pages, and the editing controls go on the
        // edit page.
        var ring = Ring<PlayerSelectorContent>("playerRing", parent, material, out var content);
        var edit = Pages(ring, content);
        var player = ring.GetComponent<PlayerSelectorContent>();
        player.inputName = Add<InputField>(Node("inputName", edit));
        var group = Add<ToggleGroup>(Node("planes", edit));
        // One toggle per plane model built in BuildGame, all in one ToggleGroup.
        player.togglePlanes = new UnityEngine.UI.Toggle[3];
        for (int i = 0; i < 3; i++)
            (player.togglePlanes[i] = Toggle("plane" + i, group.transform, null)).group = group;
        player.imageVirus = Image("virus", edit).gameObject;
        player.buttonDelete = Button<LANTELINButton>("btnDelete", edit, "DELETE");
        // Its OK button shares the name btnOk with the edit page's OK, so Host.Find needs
        // "dlgDelete/btnOk" or "editPage/btnOk" to pick one of them.
        player.dialogDelete = Node("dlgDelete", edit);
        player.buttonDeleteCancel = Button<LANTELINButton>("btnCancel", player.dialogDelete.transform, "CANCEL");
        player.buttonDeleteOk = Button<LANTELINButton>("btnOk", player.dialogDelete.transform, "DELETE");
        player.buttonOk = Button<LANTELINButton>("btnOk", edit, "OK");
        return ring;
    }

    static RingSelector LevelRing(Transform parent, Material material)
    {
        var ring = Ring<LevelSelectorContent>("levelRing", parent, material, out var content);
        var edit = Pages(ring, content);
        var level = ring.GetComponent<LevelSelectorContent>();
        // Speed range 5 to 20, reported to the content's handler on each change.
        level.sliderSpeed = Slider("sliderSpeed", edit, 5, 20);
        level.sliderSpeed.onValueChanged.AddListener(level.OnSpeedChanged);
        level.labelSpeed = Tmp("labelSpeed", edit, "");
        return ring;
    }

    static RingSelector StartRing(Transform parent, Material material)
    {
        // This ring has no pages, so the content node is left empty and discarded.
        var ring = Ring<StartSelectorContent>("startRing", parent, material, out _);
        var sectors = Node("startSectors", ring.transform);
        // The order B, R, T, L matches Quadrant's Bottom, Right, Top, Left.
        Sectors(sectors.transform, "B", "R", "T", "L");
        sectors.SetActive(false);
        ring.GetComponent<StartSelectorContent>().sectors = sectors.transform;
        return ring;
    }

    static RingSelector EndRing(Transform parent, Material material, GameObject buttonForward)
    {
        var ring = Ring<EndSelectorContent>("endRing", parent, material, out var content);
        ring.GetComponent<EndSelectorContent>().buttonForward = buttonForward;
        // The end ring's page uses yet another sector order: L, T, R, B.
        Sectors(Node("page", content).transform, "L", "T", "R", "B");
        var score = Node("score", content).transform;
        Tmp("labelDevice", score, "");
        Button<LANTELINButton>("btnDelete", score, "DELETE");
        var dialog = Node("dlgDelete", score).transform;
        Button<LANTELINButton>("btnCancel", dialog, "CANCEL");
        Button<LANTELINButton>("btnOk", dialog, "DELETE");
        var table = Node("table", score).transform;
        // Five highscore rows, each with a background and rank, player, date and time texts.
        for (int i = 1; i <= 5; i++)
        {
            var row = Add<HighscoreRow>(Node("row" + i, table));
            Image("bg", row.transform);
            foreach (var name in new[] { "rank", "player", "date", "time" })
                Tmp(name, row.transform, "");
        }
        Tmp("label", Node("newGame", content).transform, "");
        return ring;
    }

    /// <summary>A ring selector with its container, torus material, sectors, content and arrows; pages are added by the caller.</summary>
    static RingSelector Ring<TContent>(string name, Transform parent, Material material, out Transform content) where TContent : RingSelector.ContentBase
    {
        var go = Node(name, parent);
        // The content component sits on the same object as RingSelector, so callers reach it with
        // GetComponent on the returned ring.
        go.AddComponent<TContent>();
        var ring = go.AddComponent<RingSelector>();
        ring.ringMaterial = material;
        ring.ringContainer = Node("container", go.transform);
        ring.ringBackground = Add<SpriteRenderer>(Node("circleBG", ring.ringContainer.transform));
        var ui = Node("canvas", ring.ringContainer.transform);
        Add<Canvas>(ui);
        var sectors = Node("sectors", ui.transform).transform;
        // The ring's own sectors, in the order L, R, B, T.
        Sectors(sectors, "L", "R", "B", "T");
        content = Node("content", ui.transform).transform;
        var arrows = Node("UI", ui.transform).transform;
        ring.leftArrow = Arrow("left", arrows);
        ring.rightArrow = Arrow("right", arrows);
        ring.downArrow = Arrow("down", arrows);
        // Built inactive, and nothing in this file activates it.
        go.SetActive(false);
        return ring;
    }

    /// <summary>The front page with its label and edit button, and the edit page behind it with its back button.</summary>
    static Transform Pages(RingSelector ring, Transform content)
    {
        var page = Node("page", content).transform;
        Tmp("label", page, "");
        Button<LANTELINButton>("btnEdit", page, "EDIT", () => ring.FilpSides(true));
        var edit = Node("editPage", content).transform;
        Button<LANTELINButton>("btnBack", edit, "BACK", () => ring.FilpSides(false));
        return edit;
    }

    static void Sectors(Transform parent, params string[] names)
    {
        // A "stat" group and a "dyn" group, each with one SVG image per name, so four names give
        // eight images.
        foreach (var group in new[] { "stat", "dyn" })
        {
            var g = Node(group, parent).transform;
            foreach (var n in names)
                Add<SVGImage>(Node(n, g));
        }
    }

    static RingSelectorNavButton Arrow(string name, Transform parent)
    {
        var arrow = Add<RingSelectorNavButton>(Node(name, parent));
        Tmp("label", arrow.transform, "");
        // Three state images, all hidden at the start.
        for (int i = 1; i <= 3; i++)
            Image("state" + i, arrow.transform).gameObject.SetActive(false);
        return arrow;
    }

    static CircleLabel CircleLabel(string name, Transform parent)
    {
        var label = Add<CircleLabel>(Node(name, parent));
        Add<SVGImage>(Node("bg", label.transform));
        Add<SVGImage>(Node("color", label.transform));
        Tmp("label", label.transform, "");
        return label;
    }

    static CircleTimerLabel CircleTimerLabel(string name, Transform parent)
    {
        var label = Add<CircleTimerLabel>(Node(name, parent));
        // A top half and a bottom half, each with a background, a colour image, a label and a
        // text.
        foreach (var part in new[] { "topBg", "topColor", "bottomBg", "bottomColor" })
            Add<SVGImage>(Node(part, label.transform));
        foreach (var part in new[] { "topLabel", "topText", "bottomLabel", "bottomText" })
            Tmp(part, label.transform, "");
        return label;
    }

    #endregion

    #region Building blocks

    static Transform Canvas(Transform parent)
    {
        // One per scene; the raycaster and the event system sit on the canvas object itself.
        var go = Node("Canvas", parent);
        Add<Canvas>(go);
        Add<GraphicRaycaster>(go);
        Add<EventSystem>(go);
        return go.transform;
    }

    static GameObject Node(string name, Transform parent, float x = 0, float y = 0, float width = 0, float height = 0)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        // The cast requires every new GameObject to carry a RectTransform; with a plain Transform
        // it throws InvalidCastException.
        var rect = (RectTransform)go.transform;
        rect.anchoredPosition = new Vector2(x, y);
        // With the defaults the node has zero size at its anchor; only Image passes a size on.
        rect.sizeDelta = new Vector2(width, height);
        return go;
    }

    static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

    static Image Image(string name, Transform parent, float x = 0, float y = 0, float width = 0, float height = 0) =>
        Add<Image>(Node(name, parent, x, y, width, height));

    static Text Label(string name, Transform parent, string text, float x = 0, float y = 0)
    {
        var label = Add<Text>(Node(name, parent, x, y));
        label.text = text;
        return label;
    }

    static TextMeshProUGUI Tmp(string name, Transform parent, string text)
    {
        var label = Add<TextMeshProUGUI>(Node(name, parent));
        label.text = text;
        return label;
    }

    static T Button<T>(string name, Transform parent, string label, UnityEngine.Events.UnityAction onClick = null) where T : UnityEngine.UI.Button
    {
        // Every button gets a frame node and a TextMeshPro label child. A null handler adds no
        // listener and leaves the wiring to the caller.
        var button = Add<T>(Node(name, parent));
        Node("frame", button.transform);
        Tmp("label", button.transform, label);
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return button;
    }

    static UnityEngine.UI.Toggle Toggle(string name, Transform parent, UnityEngine.Events.UnityAction<bool> onValueChanged)
    {
        var toggle = Add<UnityEngine.UI.Toggle>(Node(name, parent));
        if (onValueChanged != null)
            toggle.onValueChanged.AddListener(onValueChanged);
        return toggle;
    }

    static UnityEngine.UI.Slider Slider(string name, Transform parent, float min, float max)
    {
        var slider = Add<UnityEngine.UI.Slider>(Node(name, parent));
        slider.minValue = min;
        slider.maxValue = max;
        slider.fillRect = Image("fill", slider.transform).rectTransform;
        return slider;
    }

    #endregion
}
