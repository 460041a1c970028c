// The engine's part, not the game's: builds in code the two scenes that Unity would load from scene
// files, with the objects and serialized fields that the game's scripts look up or bind.
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Register hands the two builders to Engine. Each builder makes GameObjects with Make and its
/// helpers, then fills the scripts' private serialized fields by reflection through Set. The field
/// name strings must match the scripts exactly, or GetField returns null and SetValue throws.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// A bin's index here is its containerID and its slot in Bin, so Recycling is 0 at x = -4 and
    /// Basket is 4 at x = 4.
    /// </summary>
    public static readonly string[] BinNames = { "Recycling", "Returnables", "Compost", "Garbage", "Basket" };
    /// <summary>
    /// Each entry yields one Background object and one Milestone row, so five targets give
    /// Background0 to Background4 and Milestone0 to Milestone4.
    /// </summary>
    public static readonly int[] MilestoneTargets = { 0, 50, 150, 300, 600 };

    // One catalogue for both scenes; the tutorial spawns 2, 29, 33, 44, 45 and 47.
    public static readonly string[] Catalogue =
    {
        "Newspaper:Recycling", "Cereal Box:Recycling", "Carton:Recycling", "Tin Can:Recycling", "Plastic Bag:Recycling",
        "Yogurt Cup:Recycling", "Pizza Box:Recycling", "Soda Can:Returnables", "Glass Bottle:Returnables",
        "Plastic Bottle:Returnables", "Beer Bottle:Returnables", "Juice Bottle:Returnables", "Water Bottle:Returnables",
        "Wine Bottle:Returnables", "Energy Drink:Returnables", "Banana Peel:Compost", "Apple Core:Compost",
        "Egg Shells:Compost", "Coffee Grounds:Compost", "Tea Bag:Compost", "Orange Peel:Compost", "Bread:Compost",
        "Leaves:Compost", "Chip Bag:Garbage", "Candy Wrapper:Garbage", "Diaper:Garbage", "Toothbrush:Garbage",
        "Broken Mug:Garbage", "Chewing Gum:Garbage", "Magazine:Recycling", "Envelope:Recycling", "Spray Can:Recycling",
        "Cardboard:Recycling", "Fish Bones:Compost", "Carrot:Compost", "Watermelon:Compost", "Candle:Garbage",
        "Light Bulb:Garbage", "Sponge:Garbage", "Cigarette:Garbage", "Tissue:Compost", "Milk Jug:Recycling",
        "Shampoo Bottle:Recycling", "Ketchup Bottle:Recycling", "Rubber Duck:Garbage", "Jam Jar:Recycling",
        "Pencil:Garbage", "Scissors:Recycling",
    };

    // One mixer asset, as in Unity, that every AudioManager built points at.
    public static readonly AudioMixer Mixer = new AudioMixer();

    /// <summary>
    /// Shown on the main info screen and on the tutorial overview screen.
    /// </summary>
    private const string Overview = "RECYCLING: paper, cartons, cans, packaging. RETURNABLES: bottles and cans with a deposit. "
        + "COMPOST: food and plants. GARBAGE: everything else. BASKET: catches power-ups.";

    /// <summary>
    /// The index is the power-up number that Item turns into isTrampoline (0), isHourglass (1) or
    /// isGrabber (2). The icons are made in the same order.
    /// </summary>
    private static readonly string[] PowerUps = { "Trampoline", "Hourglass", "Grabber" };

    public static void Register()
    {
        // Scene 0 is the main game and scene 1 the tutorial. The builders only run when Engine
        // loads that scene.
        Engine.RegisterScene(0, BuildMain);
        Engine.RegisterScene(1, BuildTutorial);
    }

    private static void BuildMain()
    {
        // The canvas comes first, since most interface objects below are parented to it.
        Transform canvas = MakeCanvas();
        Transform homeX = Make("HomeButtonX", canvas, -4f, 0f).transform, viewX = Make("ViewButtonX", canvas, 4f, 0f).transform;
        Transform textX = Make("TextX", canvas, -3.5f, 0f).transform, pauseX = Make("PauseButtonX", canvas, 4f, 0f).transform;
        Transform tutorialX = Make("TutorialButtonX", canvas, 0f, 0f).transform;
        // Backgrounds have no parent and start inactive. Their count follows MilestoneTargets, not
        // a fixed number.
        GameObject[] backgrounds = Enumerable.Range(0, MilestoneTargets.Length).Select(i => Picture("Background" + i, null, false)).ToArray();

        // These four components share one object, so they are found together under the name
        // "GameManager".
        GameObject manager = Make("GameManager", null, 0f, 0f);
        GameManager gameManager = manager.AddComponent<GameManager>();
        SwitchingHandler switchingHandler = manager.AddComponent<SwitchingHandler>();
        OfflineScoreManager offlineScoreManager = manager.AddComponent<OfflineScoreManager>();
        manager.AddComponent<UnityAuthentication>();
        MakeAudioManager();
        GameObject uiObject = Make("UIManager", null, 0f, 0f);
        UIManager ui = uiObject.AddComponent<UIManager>();
        UsernameHandler usernameHandler = uiObject.AddComponent<UsernameHandler>();
        uiObject.AddComponent<SentenceLoader>();
        LeaderboardManager leaderboardManager = uiObject.AddComponent<LeaderboardManager>();
        TrashManager trashManager = Make("TrashManager", null, 0f, 0f).AddComponent<TrashManager>();
        Transform spawnY = Make("SpawnY", null, 0f, 7f).transform;
        GameObject items = Make("Items", null, 0f, 0f);

        GameObject bins = Make("Bins", null, 0f, 0f);
        // Each bin is a Container placed by Bin, with its containerID taken from its index in
        // BinNames.
        GameObject[] containers = BinNames.Select((n, i) => Bin<Container>(n, i, bins.transform)).ToArray();
        // Takes each bin's first child, which is the label Text, the only child Bin adds.
        GameObject[] labels = containers.Select(c => c.transform.Cast<Transform>().First().gameObject).ToArray();

        // Added to every button after its own action, so each press runs the action first and then
        // the click sound.
        UnityAction click = ui.PlayClick;
        TextMeshProUGUI score = Text("Score", canvas, "0", 0f, 8.5f);
        // Starts hidden in the main scene; the tutorial builds its pause button active.
        GameObject pauseButton = Button("Pause", canvas, 0f, 8.5f, ui.Pause, click, false);
        GameObject lives = Make("Lives", canvas, 0f, 7.5f);
        // Life1 to Life3 sit under Lives and start hidden.
        GameObject[] lifeIcons = Enumerable.Range(1, 3).Select(i => Picture("Life" + i, lives.transform, false)).ToArray();
        GameObject[] powerUpIcons = PowerUps.Select(p => Picture(p + "Icon", canvas, false)).ToArray();
        GameObject dimm = Picture("Dim", canvas, false);

        (GameObject pauseMusic, GameObject pauseEffects, Transform gameOverMenu) = Menus(ui, canvas, ui.Resume, ui.Home, ui.MusicButton, ui.SoundEffectsButton, ui.Restart, click);
        GameObject infoButton = Button("Info", canvas, 0f, -8f, ui.InfoDuringGame, click, false);
        TextMeshProUGUI motivation = Text("Motivation", gameOverMenu, "", 0f, 1f);

        GameObject startMenu = Make("StartMenu", canvas, 0f, 0f);
        Text("Title", startMenu.transform, "SORT THE TRASH", 0f, 6f).gameObject.AddComponent<TextEffect>();
        string[] entries = { "Play", "Milestones", "Leaderboard", "Settings", "Info" };
        UnityAction[] actions = { ui.Play, ui.Milestones, ui.Leaderboard, ui.Settings, ui.Info };
        // The five buttons go down in 1.5 steps: y = 3, 1.5, 0, -1.5, -3. entries and actions must
        // stay the same length and in the same order.
        for (int i = 0; i < entries.Length; i++) Button(entries[i], startMenu.transform, 0f, 3f - 1.5f * i, actions[i], click);

        GameObject homeButton = Button("Home", canvas, 0f, 8.5f, ui.Home, click, false);
        GameObject viewButton = Button("View", canvas, 0f, 8.5f, ui.ToggleView, click, false);
        // Shown starts active and Hidden inactive, the same two-child pattern that SoundButton
        // uses for On and Muted.
        Picture("Shown", viewButton.transform);
        Picture("Hidden", viewButton.transform, false);
        GameObject milestoneTitle = Text("MilestoneTitle", canvas, "MILESTONES", 0f, 7f, false).gameObject;
        GameObject[] milestones = MilestoneTargets.Select((target, i) => Milestone(i, target, canvas)).ToArray();

        GameObject infoScreen = Make("InfoScreen", canvas, 0f, 0f, false);
        Text("Overview", infoScreen.transform, Overview, 0f, 2f);
        GameObject tutorialButton = Button("Tutorial", canvas, 0f, -8f, ui.Tutorial, click, false);
        GameObject backToGame = Button("Back", canvas, 0f, -8f, ui.BackToGame, click, false);

        GameObject settings = Make("SettingsScreen", canvas, 0f, 0f, false);
        GameObject settingsMusic = SoundButton("Music", settings.transform, -2f, ui.MusicButton, click);
        GameObject settingsEffects = SoundButton("SoundEffects", settings.transform, 2f, ui.SoundEffectsButton, click);
        TMP_InputField username = Make("Username", settings.transform, 0f, 0f).AddComponent<TMP_InputField>();
        // Placed at y = -3 under the settings screen and wired to OfflineScoreManager like any
        // other button.
        Button("TestBelatedScores", settings.transform, 0f, -3f, offlineScoreManager.TestBelatedScoreSorting, click);

        GameObject leaderboard = Make("LeaderboardScreen", canvas, 0f, 0f, false);
        string[] frames = { "ALL TIME", "MONTHLY", "WEEKLY", "DAILY" };
        // Button names come from Title ("ALL TIME" becomes "AllTime"), and the label keeps the
        // original text. A press passes the frame with spaces removed, so "ALL TIME" becomes
        // "ALLTIME".
        TextMeshProUGUI[] frameLabels = frames.Select((f, i) => ButtonLabel(Button(Title(f), leaderboard.transform, -3f + 2f * i, 6f,
            () => leaderboardManager.ChangeLeaderboardTimeFrame(f.Replace(" ", "")), click), f)).ToArray();
        // Same scheme for sorting: the button "Total" passes "TOTAL", and "Highest" passes
        // "HIGHEST".
        TextMeshProUGUI[] sortLabels = new[] { "TOTAL", "HIGHEST" }.Select((s, i) => ButtonLabel(Button(Title(s), leaderboard.transform, -1f + 2f * i, 5f,
            () => leaderboardManager.ChangeLeaderboardSorting(s), click), s)).ToArray();
        Transform entriesParent = Make("Entries", leaderboard.transform, 0f, 4f).transform;
        // Loading and warning both start hidden.
        GameObject loading = Text("Loading", leaderboard.transform, "LOADING...", 0f, 0f, false).gameObject;
        GameObject warning = Text("Warning", leaderboard.transform, "NO CONNECTION OR NO DATA", 0f, -1f, false).gameObject;

        // The entry prefab has no parent. Its four text children are named after the field minus
        // "Text", for example rankText gives "rank".
        GameObject entryPrefab = Make("LeaderboardEntry", null, 0f, 0f);
        LeaderboardEntryUI entryUI = entryPrefab.AddComponent<LeaderboardEntryUI>();
        foreach (string field in new[] { "rankText", "playerIDText", "totalScoreText", "highestScoreText" })
            Set(entryUI, field, Text(field.Replace("Text", ""), entryPrefab.transform, "", 0f, 0f));
        // Registered with Engine only once the text fields are bound, so the prefab is complete.
        Engine.MakePrefab(entryPrefab);

        // Binding waits until every object exists, because the values are references to them.
        Set(gameManager, "backgrounds", backgrounds);
        Set(switchingHandler, "containers", containers);
        Set(usernameHandler, "usernameInputField", username);
        Set(leaderboardManager, "leaderboardEntryPrefab", entryPrefab);
        Set(leaderboardManager, "leaderboardEntryParent", entriesParent);
        SetTrashManager(trashManager, spawnY, containers, items, powerUpIcons);
        // Each name must match a UIManager field. When a name is listed twice, the later value
        // wins.
        SetAll(ui, ("homeButtonX", homeX), ("viewButtonX", viewX), ("textX", textX), ("pauseButtonX", pauseX),
            ("tutorialButtonX", tutorialX), ("canvas", canvas.gameObject), ("pauseButton", pauseButton), ("ingameScore", score),
            ("dimm", dimm), ("container", bins),
            ("startMenu", startMenu), ("homeButton", homeButton), ("viewButton", viewButton), ("milestoneButtons", milestones),
            ("milestoneTitle", milestoneTitle), ("infoScreen", infoScreen), ("items", items), ("infoButton", infoButton),
            ("backToGameButton", backToGame), ("settingsScreen", settings), ("motivationalText", motivation),
            ("leaderboardScreen", leaderboard), ("leaderboardTimeFrames", frameLabels), ("leaderboardSortings", sortLabels),
            ("musicButtons", new[] { settingsMusic, pauseMusic }), ("soundEffectsButtons", new[] { settingsEffects, pauseEffects }),
            ("tutorialButton", tutorialButton), ("warning", warning), ("loadingText", loading), ("containerLabels", labels),
            ("livesContainer", lives), ("livesArray", lifeIcons));
    }

    private static void BuildTutorial()
    {
        Transform canvas = MakeCanvas();

        // The name matters: TutorialUIManager.Awake finds this object as "TutorialManager".
        GameObject manager = Make("TutorialManager", null, 0f, 0f);
        TutorialManager tutorialManager = manager.AddComponent<TutorialManager>();
        TutorialSwitchingHandler switchingHandler = manager.AddComponent<TutorialSwitchingHandler>();
        TutorialUIManager ui = Make("UIManager", null, 0f, 0f).AddComponent<TutorialUIManager>();
        TutorialTrashManager trashManager = Make("TrashManager", null, 0f, 0f).AddComponent<TutorialTrashManager>();
        Transform spawnY = Make("SpawnY", null, 0f, 7f).transform;
        GameObject items = Make("Items", null, 0f, 0f);

        GameObject bins = Make("Bins", null, 0f, 0f);
        // Each bin sits inside its own Canvas object. Screen reports a bin as highlighted from the
        // nearest Canvas's overrideSorting, so this lets one bin show highlighted on its own.
        GameObject[] containers = BinNames.Select((n, i) =>
        {
            GameObject binCanvas = Make(n + "Canvas", bins.transform, 0f, 0f);
            binCanvas.AddComponent<Canvas>();
            // Make sets world position after parenting, so the Canvas at the origin does not shift
            // the bins from their Bin slots.
            return Bin<TutorialContainer>(n, i, binCanvas.transform);
        }).ToArray();
        GameObject dimming = Picture("Dimming", canvas, false);
        // The order center, top, bottom matches the three fields bound from this array below.
        TextMeshProUGUI[] tutorialTexts = { Text("CenterText", canvas, "", 0f, 2f, false), Text("TopText", canvas, "", 0f, 6f, false), Text("BottomText", canvas, "", 0f, -3f, false) };

        UnityAction click = ui.PlayClick;
        TextMeshProUGUI score = Text("Score", canvas, "0", -3.5f, 8.5f);
        GameObject pauseButton = Button("Pause", canvas, 4f, 8.5f, ui.Pause, click);
        GameObject[] powerUpIcons = PowerUps.Select(p => Picture(p + "Icon", canvas, false)).ToArray();
        GameObject dimm = Picture("Dim", canvas, false);

        (GameObject music, GameObject effects, _) = Menus(ui, canvas, ui.Resume, ui.Home, ui.MusicButton, ui.SoundEffectsButton, ui.Restart, click);
        // Starts hidden and is bound as infoButton, which TutorialUIManager.Pause shows.
        GameObject overviewButton = Button("Overview", canvas, 4f, -8f, ui.InfoDuringGame, click, false);
        GameObject overview = Make("OverviewScreen", canvas, 0f, 0f, false);
        Text("Overview", overview.transform, Overview, 0f, 2f);
        GameObject backToGame = Button("Back", canvas, 4f, -8f, ui.BackToGame, click, false);

        Set(switchingHandler, "containers", containers);
        SetTrashManager(trashManager, spawnY, containers, items, powerUpIcons);
        SetAll(ui, ("centerText", tutorialTexts[0]), ("topText", tutorialTexts[1]), ("bottomText", tutorialTexts[2]),
            ("dimming", dimming), ("pauseButton", pauseButton), ("ingameScore", score), ("dimm", dimm), ("container", bins), ("items", items), ("infoButton", overviewButton),
            ("backToGameButton", backToGame), ("overview", overview), ("musicButtons", new[] { music }),
            ("soundEffectsButtons", new[] { effects }));
    }

    /// <summary>The pause menu and the game over screen, bound under the same field names in both scenes.</summary>
    private static (GameObject music, GameObject effects, Transform gameOverMenu) Menus(MonoBehaviour ui, Transform canvas, UnityAction resume,
        UnityAction home, Action<GameObject> music, Action<GameObject> effects, UnityAction restart, UnityAction click)
    {
        // Both menus start hidden. ui is typed as MonoBehaviour, so these field names must exist
        // in both UIManager and TutorialUIManager.
        GameObject pauseMenu = Make("PauseMenu", canvas, 0f, 2f, false);
        Text("Paused", pauseMenu.transform, "PAUSED", 0f, 4f);
        Button("Resume", pauseMenu.transform, 0f, 2f, resume, click);
        Button("Home", pauseMenu.transform, 0f, 0f, home, click);
        // SoundButton fixes y = -2, so the two pause copies sit at x = -2 and x = 2 on that row.
        GameObject musicButton = SoundButton("Music", pauseMenu.transform, -2f, music, click);
        GameObject effectsButton = SoundButton("SoundEffects", pauseMenu.transform, 2f, effects, click);

        GameObject gameOverMenu = Make("GameOverMenu", canvas, 0f, 2f, false);
        // The four texts are children of the game over menu at y = 5, 4, 3 and 2. They are created
        // inline and bound in one call.
        SetAll(ui, ("pauseMenu", pauseMenu), ("gameOverMenu", gameOverMenu), ("messageText", Text("Message", gameOverMenu.transform, "", 0f, 5f)),
            ("scoreText", Text("FinalScore", gameOverMenu.transform, "", 0f, 4f)), ("highScoreText", Text("HighScore", gameOverMenu.transform, "", 0f, 3f)),
            ("totalScoreText", Text("TotalTrash", gameOverMenu.transform, "", 0f, 2f)));
        Button("Restart", gameOverMenu.transform, -2f, -1f, restart, click);
        Button("Home", gameOverMenu.transform, 2f, -1f, home, click);
        return (musicButton, effectsButton, gameOverMenu.transform);
    }

    private static Transform MakeCanvas()
    {
        // A portrait 1080 by 1920 rect, set through the RectTransform that Make always adds.
        GameObject canvas = Make("Canvas", null, 0f, 0f);
        ((RectTransform)canvas.transform).rect = new Rect(0f, 0f, 1080f, 1920f);
        return canvas.transform;
    }

    private static void MakeAudioManager()
    {
        // Both groups point at the one shared Mixer, so Screen reads the volumes that AudioManager
        // sets.
        AudioMixerGroup music = new AudioMixerGroup(Mixer), effects = new AudioMixerGroup(Mixer);
        // 11 named effects plus impact1 to impact20, giving 31 sound effects.
        string[] names = new[] { "gameOver", "wrong", "grabber", "powerUp", "trampoline", "ticking", "select", "switch", "unselect", "locked", "click" }
            .Concat(Enumerable.Range(1, 20).Select(i => "impact" + i)).ToArray();
        // BackgroundMusic is prepended as the only looping music entry, so sounds[0] is music and
        // the array holds 32 entries.
        Sound[] sounds = names.Select(n => new Sound { name = n, clip = new AudioClip(n), audioType = Sound.AudioTypes.soundEffect })
            .Prepend(new Sound { name = "BackgroundMusic", clip = new AudioClip("BackgroundMusic"), audioType = Sound.AudioTypes.music, loop = true })
            .ToArray();
        AudioManager audioManager = Make("AudioManager", null, 0f, 0f).AddComponent<AudioManager>();
        SetAll(audioManager, ("sounds", sounds), ("soundEffectsMixerGroup", effects), ("musicMixerGroup", music));
    }

    private static void SetTrashManager(MonoBehaviour trashManager, Transform spawnY, GameObject[] containers, GameObject items, GameObject[] powerUpIcons)
    {
        // Each "Name:Bin" entry is split at ':' into item name and trash type. Passing -1 sets
        // none of the power-up flags.
        GameObject[] trash = Catalogue.Select(entry => Item(entry.Split(':')[0], entry.Split(':')[1], -1)).ToArray();
        // A null type makes these power-ups, with their number taken from the PowerUps index.
        GameObject[] powerUps = PowerUps.Select((p, i) => Item(p, null, i)).ToArray();
        SetAll(trashManager, ("trashPrefabs", trash), ("powerUpPrefabs", powerUps), ("parent", items.transform), ("spawnY", spawnY),
            ("bins", containers.Select(c => c.transform).ToArray()), ("powerUpSprites", powerUpIcons));
    }

    /// <summary>A trash item when type is given, else power-up number powerUp; kept as a prefab.</summary>
    private static GameObject Item(string name, string type, int powerUp)
    {
        GameObject prefab = Make(name, null, 0f, 0f);
        Item item = prefab.AddComponent<Item>();
        // Each prefab gets a BoxCollider2D of default size.
        prefab.AddComponent<BoxCollider2D>();
        SetAll(item, ("itemName", name), ("isTrash", type != null), ("trashType", type), ("isPowerUp", type == null),
            ("isTrampoline", powerUp == 0), ("isHourglass", powerUp == 1), ("isGrabber", powerUp == 2));
        Engine.MakePrefab(prefab);
        return prefab;
    }

    // Bins stand 2 units apart with their tops at y = -4.5; items spawn at y = 7.
    private static GameObject Bin<T>(string name, int id, Transform parent) where T : MonoBehaviour
    {
        // Ids 0 to 4 give x = -4, -2, 0, 2, 4.
        GameObject bin = Make(name, parent, -4f + 2f * id, -5f);
        // Both Container and TutorialContainer must declare a containerID field for this to bind.
        Set(bin.AddComponent<T>(), "containerID", id);
        // A width of 1.6 on a 2-unit spacing leaves a 0.4 gap between neighbouring bins.
        bin.AddComponent<BoxCollider2D>().size = new Vector2(1.6f, 1f);
        // The label starts hidden, one unit below the bin and in upper case. It is the bin's first
        // child, which the main scene's label lookup relies on.
        Text(name + "Label", bin.transform, name.ToUpper(), -4f + 2f * id, -6f, false);
        return bin;
    }

    private static GameObject Milestone(int id, int target, Transform canvas)
    {
        // Rows go down one unit per id: y = 5, 4, 3, 2, 1. Each row starts hidden.
        GameObject milestone = Make("Milestone" + id, canvas, 0f, 5f - id, false);
        ((RectTransform)milestone.transform).rect = new Rect(0f, 0f, 900f, 200f);
        Milestone component = milestone.AddComponent<Milestone>();
        // Progress sits at x = -2 and Percentage at x = 2 on the row's y. All three icons start
        // active.
        SetAll(component, ("milestoneID", id), ("milestoneScore", target),
            ("scoreText", Text("Progress", milestone.transform, "0 / 0", -2f, 5f - id)),
            ("percentageText", Text("Percentage", milestone.transform, "100,0%", 2f, 5f - id)),
            ("iconLocked", Picture("Locked", milestone.transform)), ("iconUnlocked", Picture("Unlocked", milestone.transform)),
            ("iconSelected", Picture("Selected", milestone.transform)));
        return milestone;
    }

    private static GameObject SoundButton(string name, Transform parent, float x, Action<GameObject> toggle, UnityAction click)
    {
        GameObject button = Make(name, parent, x, -2f);
        // The handler receives the button itself, so it can flip the On and Muted children. Then
        // the click sound is added.
        button.AddComponent<Button>().onClick.AddListener(() => toggle(button));
        button.GetComponent<Button>().onClick.AddListener(click);
        // On active and Muted inactive is the unmuted layout that both UI managers' Start methods
        // assume.
        Picture("On", button.transform);
        Picture("Muted", button.transform, false);
        return button;
    }

    private static GameObject Make(string name, Transform parent, float x, float y, bool active = true)
    {
        // Every object gets a RectTransform, which MakeCanvas and Milestone cast to.
        var gameObject = new GameObject(name, typeof(RectTransform));
        gameObject.transform.SetParent(parent);
        // The parent is set before the position, so x and y are world coordinates whatever the
        // parent sits at.
        gameObject.transform.position = new Vector3(x, y, 0f);
        gameObject.SetActive(active);
        return gameObject;
    }

    private static TextMeshProUGUI Text(string name, Transform parent, string text, float x, float y, bool active = true)
    {
        TextMeshProUGUI label = Make(name, parent, x, y, active).AddComponent<TextMeshProUGUI>();
        label.text = text;
        // Every Text is bold, not underlined, so Screen's "underlined" appears only after other
        // code changes the style.
        label.fontStyle = FontStyles.Bold;
        return label;
    }

    private static GameObject Button(string name, Transform parent, float x, float y, UnityAction action, UnityAction click, bool active = true)
    {
        GameObject button = Make(name, parent, x, y, active);
        // The action is added before the click sound, so it runs first on each press.
        button.AddComponent<Button>().onClick.AddListener(action);
        button.GetComponent<Button>().onClick.AddListener(click);
        return button;
    }

    private static TextMeshProUGUI ButtonLabel(GameObject button, string text)
    {
        // The label goes on the button object itself, so Screen prints it as a button with its
        // text.
        TextMeshProUGUI label = button.AddComponent<TextMeshProUGUI>();
        label.text = text;
        label.fontStyle = FontStyles.Bold;
        return label;
    }

    private static GameObject Picture(string name, Transform parent, bool active = true)
    {
        // A picture is placed at its parent's position, or at the origin when it has no parent.
        GameObject picture = Make(name, parent, parent == null ? 0f : parent.position.x, parent == null ? 0f : parent.position.y, active);
        picture.AddComponent<Image>();
        return picture;
    }

    /// <summary>
    /// "ALL TIME" becomes "all time", then "All" and "Time", then "AllTime".
    /// </summary>
    private static string Title(string label) => string.Concat(label.ToLower().Split(' ').Select(w => char.ToUpper(w[0]) + w.Substring(1)));

    /// <summary>Sets a serialized field by name, as Unity's scene loading does.</summary>
    private static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// Fields are set in the order given, so a repeated name keeps its last value.
    /// </summary>
    private static void SetAll(object target, params (string field, object value)[] fields)
    {
        foreach ((string field, object value) in fields) Set(target, field, value);
    }
}
