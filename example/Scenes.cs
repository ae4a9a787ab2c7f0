// The host's part: what the game's scene files hold, built in code (no scene files are written).
// Fields are set by name with UnityHost.Set, the way a scene file sets serialized fields.
using System.Collections.Generic;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using LostInBardo;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Each Build method creates one scene's objects in code; Register hands them to UnityHost under
/// the scene names below.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Doors and SceneSettings name scenes by these strings, e.g. the main scene's door loads
    /// Kitchen.
    /// </summary>
    public const string Start = "0_Start";
    public const string MainScene = "1_Act_MainScene";
    public const string Kitchen = "2_Kitchen";

    /// <summary>
    /// Registers the scenes in build order; scene 0 holds the persistent LevelManager.
    /// </summary>
    public static void Register()
    {
        // Registration order is build order: Start is scene 0, which Program loads first.
        UnityHost.RegisterScene(Start, BuildStart);
        UnityHost.RegisterScene(MainScene, BuildMainScene);
        UnityHost.RegisterScene(Kitchen, BuildKitchen);
    }

    /// <summary>
    /// x and y are local to parent, as SetParent keeps the local position, and z is always 0;
    /// without a parent they are world coordinates.
    /// </summary>
    public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>
    /// fields alternate name and value: Add&lt;X&gt;(go, "_a", 1, "_b", 2) sets _a to 1, then _b to
    /// 2.
    /// </summary>
    private static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        return Set(go.AddComponent<T>(), fields);
    }

    private static T Set<T>(T component, params object[] fields) where T : Component
    {
        // Even entries are field names and the entry after each is its value, set in the order
        // given.
        for (int i = 0; i < fields.Length; i += 2)
        {
            UnityHost.Set(component, (string)fields[i], fields[i + 1]);
        }
        return component;
    }

    /// <summary>
    /// A Button on go whose click calls onClick, as a scene file wires a button to its handler.
    /// </summary>
    private static Button OnClick(GameObject go, UnityAction onClick)
    {
        var button = go.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// A button whose label shows the localised text of key.
    /// </summary>
    private static Button LocalisedButton(string name, Transform parent, string key, UnityAction onClick)
    {
        // The LocalisableText holding the key and the Button share one object, so the label is the
        // button.
        return OnClick(Add<LocalisableText>(Obj(name, parent), "Key", key).gameObject, onClick);
    }

    private static AnimationCurve Curve(float from, float to)
    {
        // Both tangents equal the slope to-from, so the curve is a straight line from (0, from) to
        // (1, to): Curve(-80, 0) gives -40 at 0.5, and Curve(1, 1) stays 1.
        return new AnimationCurve(new Keyframe(0, from, to - from, to - from), new Keyframe(1, to, to - from, to - from));
    }

    private static Text Label(string name, Transform parent)
    {
        return Add<Text>(Obj(name, parent));
    }

    private static BoxWithStrings Strings(GameObject go, params string[] boxesAndKeys)
    {
        var boxes = new List<string>();
        var keys = new List<string>();
        // Entries pair a box id with its key: ("OnTaken", "OnTaken") puts key "OnTaken" in box
        // "OnTaken".
        for (int i = 0; i < boxesAndKeys.Length; i += 2)
        {
            boxes.Add(boxesAndKeys[i]);
            keys.Add(boxesAndKeys[i + 1]);
        }
        return Add<BoxWithStrings>(go, "_boxIds", boxes, "_keys", keys);
    }

    /// <summary>
    /// A takeable item that says "OnTaken" when taken and its "_Examine" line when examined.
    /// </summary>
    private static ItemInteractive Item(GameObject go, string id)
    {
        go.AddComponent<SpriteRenderer>();
        // A 1 by 1 collider, so the item can be clicked and hovered.
        go.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
        // The examine key is built from the id: Bread's is "Bread_Examine".
        Strings(go, "OnTaken", "OnTaken", BaseItem.DefaultExamineStringBox, id + "_Examine");
        var item = go.AddComponent<ItemInteractive>();
        item.Item_Id = id;
        item.Item_Interactive_Take = true;
        // A sprite named after the item; AddItemInHand shows InventoryItemSprite as the hand's
        // image.
        item.InventoryItemSprite = new Sprite { name = id };
        return item;
    }

    /// <summary>
    /// The inventory's item prototypes: Bread and Knife combine into a Sandwich.
    /// </summary>
    private static List<ItemInteractive> Prototypes()
    {
        var bread = Item(UnityHost.CreatePrefab("Bread"), "Bread");
        var knife = Item(UnityHost.CreatePrefab("Knife"), "Knife");
        var egg = Item(UnityHost.CreatePrefab("Egg"), "Egg");
        var sandwich = Item(UnityHost.CreatePrefab("Sandwich"), "Sandwich");
        // The recipe sits on the result: Sandwich names Bread and Knife as its parents, while Egg
        // is given none.
        sandwich.Parents.Mother = bread;
        sandwich.Parents.Father = knife;
        return new List<ItemInteractive> { bread, knife, egg, sandwich };
    }

    private static GameObject CellPrefab()
    {
        var cell = UnityHost.CreatePrefab("Cell");
        var icon = Obj("Icon", cell.transform);
        var flying = Obj("Flying", cell.transform);
        var count = Obj("Count", cell.transform);
        cell.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
        // The cell's icon, flying image and count text are separate children, wired into
        // InventoryCell by field name.
        Add<InventoryCell>(cell, "_image", icon.AddComponent<Image>(), "_flyingImage", flying.AddComponent<Image>(),
            "_count", count.AddComponent<Text>());
        return cell;
    }

    private static TextBubble BubblePrefab()
    {
        var bubble = UnityHost.CreatePrefab("Bubble");
        var text = Obj("Text", bubble.transform);
        return Add<TextBubble>(bubble, "_canvasGroup", bubble.AddComponent<CanvasGroup>(),
            "_text", text.AddComponent<Text>(), "_transform", bubble.AddComponent<RectTransform>());
    }

    /// <summary>
    /// Everything in Start hangs under LevelManager, which carries DonotDestroyOnLoad; the prefabs
    /// and prototypes are built first because InventoryData and TextBubbleManager take them below.
    /// </summary>
    private static void BuildStart()
    {
        var cellPrefab = CellPrefab();
        var bubblePrefab = BubblePrefab();
        var prototypes = Prototypes();

        var manager = Obj("LevelManager");
        var camera = Obj("Main Camera", manager.transform);
        camera.tag = "MainCamera";
        // At z -10 the camera looks at the z 0 plane where scene objects stand; orthographic size
        // 11 shows 22 units in height, enough for objects at y -8 to 8.
        camera.transform.position = new Vector3(0, 0, -10);
        var gameCamera = camera.AddComponent<Camera>();
        gameCamera.orthographicSize = 11;
        camera.AddComponent<ProCamera2D>();

        // The interface lives in front of the camera, so the camera sees it where a screen overlay would be.
        var ui = Obj("UI", camera.transform, 0, 0);
        // Local z 5 puts the interface at world z -5, between the camera and the scene; its x and
        // y follow the camera as it moves.
        ui.transform.localPosition = new Vector3(0, 0, 5);
        Add<Animator>(Obj("SaveIcon", ui.transform));
        // (-12, -10) from the camera's centre, near the bottom left of a view 11 units high each
        // way from the centre.
        var inventory = Obj("Inventory", ui.transform, -12, -10);
        inventory.tag = "Inventory";
        inventory.AddComponent<Animator>();
        inventory.AddComponent<CanvasGroup>();
        var cellsRoot = Obj("CellsRoot", inventory.transform);
        cellsRoot.AddComponent<RectTransform>();
        var arrows = Obj("Arrows", inventory.transform);
        foreach (var right in new[] { false, true })
        {
            // Left sits at x -2 and Right at x 6 under Arrows; _rightArrow tells each one which
            // way it pages.
            var arrow = Obj(right ? "Right" : "Left", arrows.transform, right ? 6 : -2);
            arrow.AddComponent<Image>();
            arrow.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
            Add<InventoryArrow>(arrow, "_rightArrow", right);
        }
        var description = Obj("Description", ui.transform, 0, -8);
        var fade = Obj("Fade", ui.transform);
        // The fade starts as fully transparent black.
        fade.AddComponent<Image>().color = new Color(0, 0, 0, 0);
        var fadeInOut = Add<FadeInOut>(fade, "_fadeInTime", 0.3f, "_fadeOutTime", 0.3f, "_audioFadeInTime", 0.3f,
            "_audioFadeOutTime", 0.3f);
        var hand = Obj("Hand", ui.transform);
        var handImage = hand.AddComponent<Image>();
        // The hand stays hidden until AddItemInHand activates its image.
        hand.SetActive(false);
        var receiptDone = Obj("ReceiptDone", ui.transform).AddComponent<Animator>();
        var popups = Obj("Popups", ui.transform);

        var menu = BuildMenu(ui.transform);
        var feedback = BuildFeedback(ui.transform);

        var player = Obj("Player", manager.transform);
        Obj("Sprite", player.transform).AddComponent<SpriteRenderer>();
        var bubbleLocator = Obj("BubbleLocator", player.transform, 0, 3);
        player.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
        var playerController = Add<PlayerController>(player, "maxSpeed", 8f);
        // player is the Sprite child, the one PrintStatus checks to report the player hidden;
        // Keywords and Animators pair up by index.
        playerController.player = player.transform.GetChild(0).gameObject;
        playerController.Keywords = new[] { "Default", "Apron" };
        playerController.Animators = new[] { new RuntimeAnimatorController { name = "Default" }, new RuntimeAnimatorController { name = "Apron" } };
        playerController.BubbleLocator = bubbleLocator.transform;

        manager.AddComponent<DonotDestroyOnLoad>();
        manager.AddComponent<GameEntryPoint>();
        manager.AddComponent<GameManager>();
        manager.AddComponent<SceneSwitcher>();
        manager.AddComponent<SaveSystem>();
        // Three cells are visible at a time, each 2 units wide; the position curve runs 0 to 1 and
        // the scale curve stays at 1.
        var inventoryData = Add<InventoryData>(manager, "_cellPosAnimCurve", Curve(0, 1),
            "_cellScaleAnimCurve", Curve(1, 1), "_cellsRoot", cellsRoot.transform,
            "_cellObject", cellPrefab, "_arrows", arrows, "_visibleCellsCount", 3, "_cellsWidth", 2);
        inventoryData.Items = prototypes;
        inventoryData.Description = description;
        inventoryData.DescriptionItemName = Label("ItemName", description.transform);
        inventoryData.DescriptionText = Label("ItemText", description.transform);
        // The boxes sit on the manager itself, because InterfaceManager.Say reads the
        // BoxWithStrings on its own object.
        Strings(manager, "I_Cant_Do_It", "I_Cant_Do_It", "TakeMax", "TakeMax", "InventoryIsFull", "InventoryIsFull");
        // The UI camera is the game camera, since the interface stands in front of it rather than
        // in a screen overlay.
        Add<InterfaceManager>(manager, "_mainMenu", menu, "_feedback", feedback, "_popupsRoot", popups.transform,
            "_fade", fadeInOut, "_uiCamera", gameCamera, "_draggedObjectImage", handImage, "_receiptDoneAnimator", receiptDone);
        Add<TextBubbleManager>(manager, "_bubblePrefab", bubblePrefab);
        // Volume from 0 to 1 maps linearly to -80 to 0: half volume gives -40.
        Add<SoundDispatcher>(manager, "_mixer", new AudioMixer(),
            "_volumeDistribution", Curve(-80, 0));
        var settings = ScriptableObject.CreateInstance<AnalyticsSettings>();
        // One timer, named after the Kitchen scene.
        UnityHost.Set(settings, "_timers", new[] { "Kitchen" });
        // AnalyticsHelper is internal to the game: added by type name, as a scene file names it, on an object
        // named as its save entry, since saves are matched to objects by name.
        UnityHost.Set(Obj("AnalyticsHeper", manager.transform).AddComponent(typeof(GameEntryPoint).Assembly.GetType("LostInBardo.AnalyticsHelper")), "_settings", settings);
        manager.AddComponent<AnalyticsSender>();
        manager.AddComponent<InactivityDetector>();
        // BreadCut is the one story variable declared.
        Add<StateItemVariables>(manager, "_variables", new[] { "BreadCut" });
        manager.AddComponent<PlayerSpawnPosition>();
    }

    private static MainMenuView BuildMenu(Transform parent)
    {
        var menu = Obj("MainMenu", parent);
        // The view exists before its buttons, so each button can bind one of its handlers.
        var view = menu.AddComponent<MainMenuView>();
        LocalisedButton("NewGame", menu.transform, "Menu_NewGame", view.OnNewGame);
        var saveButton = LocalisedButton("Save", menu.transform, "Menu_Save", view.OnSave);
        var loadButton = LocalisedButton("Load", menu.transform, "Menu_Load", view.OnLoad);
        LocalisedButton("Settings", menu.transform, "Menu_Settings", view.OnSettings);
        LocalisedButton("Credits", menu.transform, "Menu_Credits", view.OnCredits);
        LocalisedButton("Language", menu.transform, "Menu_Language", view.OnLanguage);
        var language = Label("LanguageName", menu.transform);
        language.text = "(English)";
        // These four labels show their own names, unlocalised, and each is its own button.
        foreach (var (name, onClick) in new (string, UnityAction)[] { ("Facebook", view.OnFacebook),
            ("Steam", view.OnSteam), ("Web", view.OnWeb), ("Subscribe", view.OnSubscribe) })
        {
            var link = Label(name, menu.transform);
            link.text = name;
            OnClick(link.gameObject, onClick);
        }
        LocalisedButton("Exit", menu.transform, "Menu_Exit", view.OnExit);

        var settings = Obj("SettingsView", menu.transform);
        // The controls are named Music, Sounds and Fullscreen, the names the host's set and press
        // commands look up.
        var settingsView = Add<SettingsView>(settings, "_musicVolume", Obj("Music", settings.transform).AddComponent<Slider>(),
            "_soundVolume", Obj("Sounds", settings.transform).AddComponent<Slider>(),
            "_fullscreenToggle", Obj("Fullscreen", settings.transform).AddComponent<Toggle>());
        // Settings and credits start hidden until the menu's handlers show them.
        settings.SetActive(false);
        var version = Obj("Version", menu.transform);
        version.AddComponent<Text>();
        var versionView = version.AddComponent<VersionView>();
        var credits = Obj("CreditsView", menu.transform);
        credits.SetActive(false);
        // Save and load views, settings, version, credits, language label and the two menu buttons
        // are wired in one Set call, by the field names as they stand.
        return Set(view, "SaveView", SaveLoad("SaveView", menu.transform), "LoadView", SaveLoad("LoadView", menu.transform),
            "_settingsView", settingsView, "_versionView", versionView, "_credits", credits, "_langButtonText", language,
            "_saveGameButton", saveButton, "_loadBGameutton", loadButton);
    }

    /// <summary>
    /// A save or load view: the autosave and two slots, each label a button for its slot.
    /// </summary>
    private static SaveLoadView SaveLoad(string name, Transform parent)
    {
        var go = Obj(name, parent);
        var view = go.AddComponent<SaveLoadView>();
        // Select's index is the slot: Autosave 0, Slot1 1, Slot2 2; each lambda captures its own
        // slot.
        var labels = new[] { "Autosave", "Slot1", "Slot2" }.Select((label, slot) =>
        {
            var text = Label(label, go.transform);
            OnClick(text.gameObject, () => view.SaveSystemActon(slot));
            return text;
        }).ToList();
        go.SetActive(false);
        // The first label is the autosave; the two others become the slot buttons.
        return Set(view, "_autosave", labels[0], "_saveButtons", labels.Skip(1).ToList());
    }

    private static GameObject BuildFeedback(Transform parent)
    {
        // Named Feedback, the name Program's Shown looks up.
        var feedback = Obj("Feedback", parent);
        var editor = Obj("Editor", feedback.transform);
        Add<LocalisableText>(Obj("Title", editor.transform), "Key", "Feedback_Title");
        var confirmation = Obj("Confirmation", feedback.transform);
        Add<LocalisableText>(Obj("Thanks", confirmation.transform), "Key", "Feedback_Thanks");
        confirmation.SetActive(false);
        var sender = feedback.AddComponent<FeedbackSender>();
        // Set runs after the sender exists, so the Send button can bind sender.SendEmail; _url
        // takes FeedbackUrl's value as it is now.
        Set(sender, "_back", feedback.AddComponent<Image>(),
            "_input", Obj("Input", editor.transform).AddComponent<InputField>(),
            "_button", LocalisedButton("Send", editor.transform, "Feedback_Send", sender.SendEmail),
            "_editor", editor, "_confirmation", confirmation, "_url", FeedbackUrl);
        OnClick(Obj("Close", feedback.transform), sender.Close);
        // The form starts hidden; InterfaceManager.ToggleFeedback shows it.
        feedback.SetActive(false);
        return feedback;
    }

    /// <summary>
    /// The feedback form posts here: the stand-in feedback server on this machine.
    /// </summary>
    public static string FeedbackUrl = "http://127.0.0.1:3000/newfeedback";

    /// <summary>
    /// The walkable map of both scenes: CustomMapProvider's square with a square hole.
    /// </summary>
    private static void Map()
    {
        // Both scenes build the same map: a PolyNav2D with a CustomMapProvider on one object.
        var map = Obj("PolyNav");
        map.AddComponent<PolyNav2D.PolyNav2D>();
        map.AddComponent<CustomMapProvider>();
    }

    private static Transform Spawn(string name, float x, float y)
    {
        return Obj(name, null, x, y).transform;
    }

    private static GameObject Door(string name, float x, float y, string level)
    {
        // Doors have no parent, so x and y are world coordinates.
        var door = Obj(name, null, x, y);
        door.AddComponent<SpriteRenderer>();
        // One trigger collider: clicked as the door, and the porch where the player stands near it.
        var porch = door.AddComponent<BoxCollider2D>();
        porch.size = new Vector2(3, 3);
        porch.isTrigger = true;
        Add<EnterTheDoor>(door, "_levelName", level);
        return door;
    }

    private static void Settings(Transform defaultSpawn, string fromScene, Transform spawn)
    {
        // The default spawn is used unless the player arrives from fromScene, which sends them to
        // spawn.
        var settings = Add<SceneSettings>(Obj("SceneSettings"), "_defaultSpawnPoint", defaultSpawn);
        settings.SpawnPoints.Add(new SceneSettings.SpawnPoint { FromScene = fromScene, SpawnPosition = spawn });
    }

    private static void BuildMainScene()
    {
        Map();
        // Back from the kitchen the player stands at (7, 7), inside the kitchen door's 3 by 3
        // trigger around (8, 8), which spans 6.5 to 9.5.
        Settings(Spawn("Start", -8, -8), Kitchen, Spawn("FromKitchen", 7, 7));
        var door = Door("KitchenDoor", 8, 8, Kitchen);
        // Item_Interactive_Enter together with EnterTheDoor on one object makes
        // InterfaceManager.OnLeftClick walk the player to the door.
        var loadingDoor = door.AddComponent<LoadingDoorItem>();
        loadingDoor.Item_Id = "Door";
        loadingDoor.Item_Interactive_Enter = true;
        UnityHost.Set(loadingDoor, "_doorNameOpenId", "Door_Open");
        UnityHost.Set(loadingDoor, "_doorNameCloseId", "Door_Closed");
        // A takeable Egg at (-8, 8).
        Item(Obj("Egg", null, -8, 8), "Egg");
        var poster = Obj("FeedbackPoster", null, -8, 0);
        poster.AddComponent<SpriteRenderer>();
        poster.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
        // The feedback poster has an id but no take flag.
        poster.AddComponent<FeedbackItem>().Item_Id = "FeedbackPoster";
    }

    private static void BuildKitchen()
    {
        Map();
        // Arriving from the main scene puts the player at (-7, -7), inside the hall door's
        // trigger, which spans -9.5 to -6.5 around (-8, -8), the same point as the default Start.
        Settings(Spawn("Start", -8, -8), MainScene, Spawn("FromMain", -7, -7));
        var door = Door("HallDoor", -8, -8, MainScene);
        // A plain BaseItem with the enter flag, so clicking the hall door walks to it.
        var item = Add<BaseItem>(door);
        item.Item_Id = "HallDoor";
        item.Item_Interactive_Enter = true;
        // Both of the Sandwich's parents lie in the kitchen, at (8, -8) and (8, 8).
        Item(Obj("Bread", null, 8, -8), "Bread");
        Item(Obj("Knife", null, 8, 8), "Knife");
    }
}
