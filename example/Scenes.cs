// The game's scenes in code, as its scene files hold them: build index 0 is the menu (kept all game),
// level L is build index L + 1, and JoystickExample is the joystick pack's example scene.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds every scene in code and registers each builder with SceneManager under its build index,
/// so loading an index constructs that scene's objects. Small helpers create plain and UI
/// GameObjects, and private serialized fields are wired through Engine.Set by field name. MenuScene
/// builds the game systems, the canvas with each menu, the gameplay HUD and the prompt windows.
/// LevelScene builds four rooms joined by doors, the cat, two enemies with their action graph, the
/// interactive elements, the camera and the level script. JoystickScene builds three sticks and a
/// body. The menus list is refilled on each menu-scene build and read by the Language button and by
/// Program's snapshot.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Levels are numbered 0 to LevelCount - 1 and sit at build indexes 1 to LevelCount.
    /// CoreController's maxLevel and the LastLevel check are both derived from this count.
    /// </summary>
    public const int LevelCount = 2;
    /// <summary>
    /// A build index well above the level range 1..LevelCount.
    /// </summary>
    public const int JoystickExample = 100;

    /// <summary>
    /// NewMenu fills this list, and each MenuScene build clears it first, so it holds only the
    /// menus of the current menu scene.
    /// </summary>
    static readonly List<Menu> menus = new List<Menu>();

    /// <summary>Every menu of the menu scene, active or not (Unity's FindObjectsOfType misses inactive ones).</summary>
    public static IReadOnlyList<Menu> Menus => menus;

    /// <summary>What each build index holds; licenceCheck puts SteamLicense first in the menu scene.</summary>
    public static void Register(bool licenceCheck = false)
    {
        // Only builders are stored here; nothing is built until its index is loaded. The licence
        // flag is captured for the menu scene builder.
        SceneManager.Register(0, () => MenuScene(licenceCheck));
        for (int i = 0; i < LevelCount; i++)
        {
            // A fresh local on each pass gives each lambda its own level number; capturing i would
            // give every lambda the loop's final value. Level 0 is built at index 1 and level 1 at
            // index 2.
            int level = i;
            SceneManager.Register(level + 1, () => LevelScene(level));
        }
        SceneManager.Register(JoystickExample, JoystickScene);
    }

    // ---- building blocks ----

    static GameObject Obj(string name, Transform parent, float x = 0, float y = 0)
    {
        // The position is set after parenting and in world space, so x is absolute. A door at 6.5
        // inside the Hall stands at world x 6.5, not at 6.5 from the room.
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent);
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    static GameObject Ui(string name, Transform parent, bool active = true)
    {
        // UI objects get a RectTransform so that Rect, and Program's hit test, can cast their
        // transform.
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent);
        // The active state is set last, after parenting.
        go.SetActive(active);
        return go;
    }

    static RectTransform Rect(GameObject go, float x, float y, float width, float height)
    {
        // The position is in world space and sizeDelta is the full width and height, which is what
        // Program.Contains assumes when it tests hits.
        var rect = (RectTransform)go.transform;
        rect.position = new Vector3(x, y, 0);
        rect.sizeDelta = new Vector2(width, height);
        return rect;
    }

    /// <summary>
    /// Writes a private field by its name. Most serialized wiring in these builders goes through
    /// this call.
    /// </summary>
    static void Set(object target, string field, object value) => Engine.Set(target, field, value);
    /// <summary>
    /// Sprites and clips carry only a name, and that name is what the snapshot prints for the TV
    /// and for the required window.
    /// </summary>
    static Sprite Art(string name) => new Sprite { name = name };
    static AudioClip Clip(string name) => new AudioClip { name = name };

    static AudioSource Sound(GameObject go, string clip)
    {
        // An existing AudioSource is reused, so a second Sound call on the same object replaces
        // the clip instead of adding another source.
        var source = go.GetComponent<AudioSource>() ?? go.AddComponent<AudioSource>();
        source.clip = Clip(clip);
        return source;
    }

    // ---- menu scene ----

    static Menu NewMenu(string name, Transform parent, bool active, bool horizontal = false)
    {
        // The object is built active so its children can be added, and it only takes the requested
        // state at the end.
        GameObject go = Ui(name, parent);
        var menu = go.AddComponent<Menu>();
        menu.horizontal = horizontal;
        // Each menu gets a title with en and ru images, stored as the menu's words.
        var title = Ui("Title", go.transform).AddComponent<LocalizationControl>();
        title.en = Ui("en", title.transform).AddComponent<Image>();
        title.ru = Ui("ru", title.transform).AddComponent<Image>();
        Set(menu, "words", new[] { title });
        go.SetActive(active);
        // Registering the menu here is what lets the snapshot and the Language button reach it,
        // even while it is inactive.
        menus.Add(menu);
        return menu;
    }

    static T NewButton<T>(string name, Component menu, System.Action onClick) where T : ButtonControl
    {
        GameObject go = Ui(name, menu.transform);
        // The listener wraps onClick, so passing null gives a button whose click does nothing, as
        // the volume sliders do.
        go.AddComponent<Button>().onClick.AddListener(() => onClick?.Invoke());
        var button = go.AddComponent<T>();
        // Each button gets ru and en children, each holding basic and selected parts. They are
        // stored both in the public menu fields and in the private ru and en faces.
        button.ruMenu = Ui("ru", go.transform);
        button.enMenu = Ui("en", go.transform);
        Set(button, "ru", Face(button.ruMenu));
        Set(button, "en", Face(button.enMenu));
        return button;
    }

    static ButtonControl.ButtonInterface Face(GameObject language) =>
        new ButtonControl.ButtonInterface { basic = Ui("basic", language.transform), selected = Ui("selected", language.transform) };

    static ButtonControl NewButton(string name, Component menu, System.Action onClick) => NewButton<ButtonControl>(name, menu, onClick);

    /// <summary>
    /// Hides first and then shows; this is how the start, settings and level selector menus swap.
    /// </summary>
    static void Show(GameObject hide, GameObject show)
    {
        hide.SetActive(false);
        show.SetActive(true);
    }

    static void MenuScene(bool licenceCheck)
    {
        // Drops the menus of any earlier build before the new ones register.
        menus.Clear();
        // When asked for, the licence component is the first object created in the scene.
        if (licenceCheck) new GameObject("SteamLicense").AddComponent<SteamLicense>();

        var music = new GameObject("MenuMusic");
        // The menu music plays from an object carrying DontStopVolume, and it is handed to
        // CoreController as menuMusic.
        music.AddComponent<DontStopVolume>();
        var core = new GameObject("CoreController").AddComponent<CoreController>();
        // With two levels this makes maxLevel 1, the last level index.
        core.maxLevel = LevelCount - 1;
        core.menuMusic = Sound(music, "MenuMusic");
        core.newLevel = Clip("NewLevel");
        core.pause = Clip("Pause");
        new GameObject("SaveSystem").AddComponent<SaveSystem>();
        new GameObject("VolumeSystem").AddComponent<VolumeSystem>();
        new GameObject("LocalizationSystem").AddComponent<LocalizationSystem>();
        var steam = new GameObject("SteamAchivements").AddComponent<SteamAchivements>();
        // One achievement per level, in level order: LEVEL_1, then LEVEL_2.
        var achievements = new SteamAchivements.LevelCompleteAchievements[LevelCount];
        for (int i = 0; i < LevelCount; i++)
            achievements[i] = new SteamAchivements.LevelCompleteAchievements { achievementName = "LEVEL_" + (i + 1) };
        Set(steam, "levelCompleteAchievements", achievements);
        new GameObject("DataDeleter").AddComponent<DataDeleter>();

        GameObject canvas = Ui("Canvas", null);
        var ui = canvas.AddComponent<UIController>();
        var items = new List<UIController.SpriteInventoryArray>();
        // The sprite keys match the objName values of the level items (Key, Flower, Mouse).
        foreach (string item in new[] { "Key", "Flower", "Mouse" })
            items.Add(new UIController.SpriteInventoryArray { name = item, sprite = Art(item) });
        Set(ui, "spriteInventory", items.ToArray());

        var inventory = new GameObject("InventorySystem").AddComponent<InventorySystem>();
        // The slot is built outside the canvas and turned into a prefab by Engine.Prefab. The
        // inventory receives the prefab's element, not the slot itself.
        GameObject slot = Ui("Slot", null);
        var slotElement = slot.AddComponent<UI_InventoryElement>();
        Set(slotElement, "image", Ui("Icon", slot.transform).AddComponent<Image>());
        Set(inventory, "ui_inventory_Prefab", Engine.Prefab(slot).GetComponent<UI_InventoryElement>());

        // Start menu, its settings, the level selector.
        Menu start = NewMenu("StartMenu", canvas.transform, true);
        // Only StartMenu starts active. Settings and the level selector start hidden and lay their
        // buttons out horizontally.
        Menu settings = NewMenu("SettingsMenu", canvas.transform, false, horizontal: true);
        Menu selector = NewMenu("LevelSelectorMenu", canvas.transform, false, horizontal: true);
        ui.startMenu = start.gameObject;
        ui.levelSelectorMenu = selector.gameObject;

        // New Game calls CoreController.NewGame and then hides the start menu.
        NewButton("New Game", start, () => { CoreController.instance.NewGame(); start.gameObject.SetActive(false); });
        NewButton("Language", start, () =>
        {
            LocalizationSystem.instance.ChangeLanguage();
            // After the language changes, every registered menu re-checks its localization,
            // including the hidden ones; entries that have been destroyed are skipped.
            foreach (Menu m in menus) if (m != null) m.CheckLocalization();
        });
        NewButton("Settings", start, () => Show(start.gameObject, settings.gameObject));
        NewButton("Exit", start, () => CoreController.instance.Exit());

        // The volume sliders are buttons, so they take part in menu selection, but clicking them
        // does nothing.
        var all = NewButton<VolumeSliderControl>("Volume", settings, null);
        all.sliderType = VolumeSliderControl.SliderType.All;
        Set(all, "volumeSlider", Ui("Slider", all.transform).AddComponent<Slider>());
        var musicSlider = NewButton<VolumeSliderControl>("Music", settings, null);
        musicSlider.sliderType = VolumeSliderControl.SliderType.Music;
        Set(musicSlider, "volumeSlider", Ui("Slider", musicSlider.transform).AddComponent<Slider>());
        NewButton("Back", settings, () => Show(settings.gameObject, start.gameObject));

        for (int i = 0; i < LevelCount; i++)
        {
            // The variable is declared before the call so the click lambda can capture it; the
            // lambda reads the value assigned on the next line.
            LevelSelector level = null;
            level = NewButton<LevelSelector>("Level " + (i + 1), selector, () => level.StartLevel());
            Set(level, "levelSprite", Art("Level" + (i + 1)));
            Set(level, "closed", Ui("Closed", level.transform));
            Set(level, "complete", Ui("Complete", level.transform));
            Set(level, "completeElement", Ui("CompleteMark", level.transform));
            // The Selected marker starts inactive.
            level.selected = Ui("Selected", level.transform, false);
        }
        NewButton("Back", selector, () => Show(selector.gameObject, start.gameObject));
        // The TV image on the selector is what the snapshot prints as tv=.
        Set(selector, "levelSelectTV", Ui("TV", selector.transform).AddComponent<Image>());

        // Gameplay HUD.
        GameObject gameplay = Ui("GameplayMenu", canvas.transform);
        ui.gameplayMenu = gameplay;
        GameObject timerObject = Ui("Timer", gameplay.transform);
        // The timer's Text sits on the same object as TimerTillLose.
        Set(timerObject.AddComponent<TimerTillLose>(), "timerText", timerObject.AddComponent<Text>());
        ui.inventoryContent = Ui("InventoryContent", gameplay.transform);
        ui.firstHidden = Ui("EmptyInventory", ui.inventoryContent.transform);
        GameObject stickObject = Ui("Joystick", gameplay.transform);
        // The floating joystick covers x 0 to 960 and y 0 to 1080 in touch coordinates, and its
        // background sits at the centre of that area.
        Rect(stickObject, 480, 540, 960, 1080);
        Rect(Ui("Background", stickObject.transform), 480, 540, 200, 200);
        var stick = stickObject.AddComponent<FloatingJoystick>();
        // The background is the joystick object's first child.
        Set(stick, "background", stickObject.transform.GetChild(0));
        GameObject pawObject = Ui("Paw", gameplay.transform);
        var paw = pawObject.AddComponent<PawButton>();
        // The paw is given the same stick.
        paw.joystick = stick;
        Set(paw, "normalPaw", Ui("NormalPaw", pawObject.transform));
        Set(paw, "angerPaw", Ui("AngerPaw", pawObject.transform, false));
        // Clicking Paw asks for an action. The Pause button calls PauseRequired, which is also
        // what Resume in the pause menu calls.
        pawObject.AddComponent<Button>().onClick.AddListener(() => paw.ActionRequired());
        Ui("Pause", gameplay.transform).AddComponent<Button>().onClick.AddListener(() => paw.PauseRequired());
        // The HUD is built active and hidden at the end.
        gameplay.SetActive(false);

        // Prompt windows.
        ui.pressAction = Ui("PressWindow", canvas.transform, false).AddComponent<WindowUI>();
        // All prompt windows start hidden; the snapshot reports each one once it becomes active.
        GameObject progress = Ui("ProgressWindow", canvas.transform, false);
        ui.progressAction = progress.AddComponent<FillUpWindowUI>();
        ui.progressAction.slider = Ui("Fill", progress.transform).AddComponent<Image>();
        GameObject required = Ui("RequiredWindow", canvas.transform, false);
        ui.componentRequired = required.AddComponent<ComponentRequiredWindow>();
        Set(ui.componentRequired, "avatar", Ui("Avatar", required.transform).AddComponent<Image>());
        ui.freeCameraWindow = Ui("FreeCameraWindow", canvas.transform, false);

        // Pause, win and lose menus.
        Menu pause = NewMenu("PauseMenu", canvas.transform, false);
        NewButton("Resume", pause, () => PawButton.instance.PauseRequired());
        NewButton("Restart", pause, () => CoreController.instance.RestartGame());
        NewButton("Level Selector", pause, () => CoreController.instance.BackToLevelSelector());
        NewButton("Main Screen", pause, () => CoreController.instance.BackToMainScreen());
        // The AndroidBackToGame object is a child of the pause menu.
        ui.androidBackToGameButton = Ui("AndroidBackToGame", pause.transform);
        ui.pauseMenu = pause.gameObject;

        Menu win = NewMenu("WinMenu", canvas.transform, false);
        // The Next Level button's object is handed to UIController as secondLevelButton.
        ui.secondLevelButton = NewButton("Next Level", win, () => CoreController.instance.LoadNextLevel()).gameObject;
        NewButton("Level Selector", win, () => CoreController.instance.BackToLevelSelector());
        Ui("LastLevelText", win.transform).AddComponent<LastLevelUI>();
        ui.winMenu = win.gameObject;

        Menu lose = NewMenu("LoseMenu", canvas.transform, false);
        NewButton("Restart", lose, () => CoreController.instance.RestartGame());
        NewButton("Level Selector", lose, () => CoreController.instance.BackToLevelSelector());
        ui.loseMenu = lose.gameObject;
    }

    // ---- levels ----
    // Four rooms 16 wide and 4 high in a row on x: Hall [-8,8], Kitchen [8,24], Bedroom [24,40] and the
    // Attic [40,56], shut until the script opens it. Everything stands on y = 0, so holding Horizontal
    // walks the cat (5 units a second) past each element.

    static Room NewRoom(string name, Transform parent, float x)
    {
        // A room is a 16 by 4 collider centred at x, with an AI line of three points at x-4, x and
        // x+4. For example, the Kitchen at 16 gets points at 12, 16 and 20, and its Spawn stands
        // at 16.
        GameObject go = Obj(name, parent, x);
        go.AddComponent<BoxCollider2D>().size = new Vector2(16, 4);
        var room = go.AddComponent<Room>();
        GameObject line = Obj("AiLine", go.transform, x);
        foreach (float dx in new[] { -4f, 0f, 4f }) Obj("Point", line.transform, x + dx);
        Set(room, "AiLineContainer", line.transform);
        Set(room, "shadow", Obj("Shadow", go.transform, x).AddComponent<SpriteRenderer>());
        room.levelSpawnPosition = Obj("Spawn", go.transform, x).transform;
        return room;
    }

    static Door NewDoor(Room room, string to, float x, float spawnX)
    {
        // The door is named after both rooms, e.g. HallToKitchen, and its SpawnZone child stands
        // at spawnX.
        GameObject go = Obj(room.name + "To" + to, room.transform, x);
        Obj("SpawnZone", go.transform, spawnX);
        Trigger(go);
        var door = go.AddComponent<Door>();
        Set(door, "open_mySide", Obj("OpenMySide", go.transform, x).AddComponent<SpriteRenderer>());
        Set(door, "open_fromBrotherSide", Obj("OpenBrotherSide", go.transform, x).AddComponent<SpriteRenderer>());
        Set(door, "openDoor", Clip("DoorOpen"));
        Set(door, "closeDoor", Clip("DoorClose"));
        // startRotation is the door's own transform.
        door.startRotation = go.transform;
        return door;
    }

    /// <summary>Brother doors on the wall between a and the room b on its right; arrivals stand 1 unit inside.</summary>
    static void Doors(Room a, float ax, Room b, float bx)
    {
        // For Hall and Kitchen this gives HallToKitchen at 6.5 with its spawn at 5.5, and
        // KitchenToHall at 9.5 with its spawn at 10.5. Each door then points at the other.
        Door da = NewDoor(a, b.name, ax, ax - 1), db = NewDoor(b, a.name, bx, bx + 1);
        da.brotherDoor = db;
        db.brotherDoor = da;
    }

    static void Trigger(GameObject go)
    {
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        // A 2 by 2 by 2 trigger box.
        box.size = new Vector3(2, 2, 2);
    }

    static T Element<T>(string name, Room room, float x, bool trigger = true) where T : InteractionElement
    {
        GameObject go = Obj(name, room.transform, x);
        // Items that other elements hand out, the flower and the caught mouse, are built without a
        // trigger.
        if (trigger) Trigger(go);
        return go.AddComponent<T>();
    }

    static InventoryElement Item(string name, string objName, Room room, float x, bool trigger)
    {
        var item = Element<InventoryElement>(name, room, x, trigger);
        Obj(name + "Visual", item.transform, x);
        // objName matches the inventory sprite keys and the names the lock and the CatchMouse step
        // test.
        item.objName = objName;
        item.ui_Sprite = Art(objName);
        Sound(item.gameObject, "PickUp");
        return item;
    }

    static T Act<T>(string name, Room room, float x, string animation, float timer, bool seesCat = true) where T : AI_InteractionElement
    {
        // closestPoint is the action object itself, at x.
        GameObject go = Obj(name, room.transform, x);
        var act = go.AddComponent<T>();
        act.closestPoint = go.transform;
        act.animationName = animation;
        act.actionTimer = timer;
        act.canSeeCatOnAction = seesCat;
        return act;
    }

    static T Enemy<T>(string name, Room room, float x, float speed) where T : EnemyNPC_AI
    {
        // Enemies are root objects, not children of a room; they belong to a room only through
        // currentRoom.
        GameObject go = Obj(name, null, x);
        go.tag = "Enemy";
        go.AddComponent<Rigidbody>();
        go.AddComponent<BoxCollider>();
        GameObject body = Obj("Body", go.transform, x);
        body.AddComponent<Animator>();
        var ai = go.AddComponent<T>();
        Set(ai, "body", body.transform);
        ai.currentRoom = room;
        ai.movementSpeed = speed;
        // maxSpeed is the same for every enemy; only movementSpeed differs, 2 for the old man and
        // 3 for the dog.
        ai.maxSpeed = 1f;
        return ai;
    }

    static void LevelScene(int level)
    {
        GameObject root = Obj("Level", null);
        var editor = root.AddComponent<LevelEditor>();
        // The x values are room centres, so the walls fall at 8, 24 and 40. Each pair of doors
        // sits 1.5 either side of its wall.
        Room hall = NewRoom("Hall", root.transform, 0), kitchen = NewRoom("Kitchen", root.transform, 16);
        Room bedroom = NewRoom("Bedroom", root.transform, 32), attic = NewRoom("Attic", root.transform, 48);
        Doors(hall, 6.5f, kitchen, 9.5f);
        Doors(kitchen, 22.5f, bedroom, 25.5f);
        Doors(bedroom, 38.5f, attic, 41.5f);

        // The cat, starting in the Hall.
        GameObject cat = Obj("Cat", null, -6);
        // The cat is tagged Player and gets a Rigidbody and a collider, like the enemies.
        cat.tag = "Player";
        cat.AddComponent<Rigidbody>();
        cat.AddComponent<BoxCollider>();
        GameObject body = Obj("Body", cat.transform, -6);
        var animator = body.AddComponent<Animator>();
        cat.AddComponent<Player>();
        var movement = cat.AddComponent<PlayerMovement>();
        Set(movement, "currentRoom", hall);
        Set(movement, "active", true);
        // Movement speeds, the start room and the animator are private fields set by name.
        Set(movement, "speed", 40f);
        Set(movement, "smoothSpeed", 10f);
        Set(movement, "smoothRotation", 10f);
        Set(movement, "anim", animator);
        movement.body = body.transform;
        var interaction = cat.AddComponent<PlayerInteraction>();
        // The destruction particles and the scratch sound are children of the cat.
        GameObject particles = Obj("DestructionParticles", cat.transform, -6);
        Obj("Dust", particles.transform, -6).AddComponent<ParticleSystem>();
        Set(interaction, "destructionParticles", particles);
        interaction.destructionProcessSound = Sound(Obj("DestructionSound", cat.transform, -6), "Scratch");

        // The enemies: the old man sleeps in the Bedroom, the dog in the Attic.
        var oldMan = Enemy<EnemyNPC_AI>("OldMan", bedroom, 34, 2f);
        // The dog is built in the Bedroom at x 30. DogStart names the Attic and DogSleep's
        // position as where the dog is to go.
        var dog = Enemy<Dog_AI>("Dog", bedroom, 30, 3f);
        dog.catAttackTimer = 2f;
        var dogStart = Obj("DogStart", root.transform).AddComponent<MoveAI_ToAnotherRoom>();
        dogStart.ai = dog;
        dogStart.room = attic;

        // The sleep action lasts 15 seconds on level 0 and 10 on later levels, and
        // canSeeCatOnAction is false for it.
        var sleep = Act<AI_InteractionElement>("OldManSleep", bedroom, 34, "Sleep", level == 0 ? 15f : 10f, seesCat: false);
        var search = Act<AI_InteractionElement>("OldManSearch", bedroom, 30, "Search", 10f);
        // search.old is search itself and search.neww is sleep.
        search.old = search;
        search.neww = sleep;
        var cook = Act<AI_InteractionElement>("OldManCook", kitchen, 20, "Cook", 6f);
        Sound(cook.gameObject, "Cooking");
        cook.objects = new[] { Obj("Steam", cook.transform, 20) };
        // The cooking steam starts inactive.
        cook.objects[0].SetActive(false);
        var feed = Act<AI_InteractionElement>("OldManFeed", kitchen, 12, "Feed", 4f);
        var eat = Act<AI_InteractionElement>("OldManEat", kitchen, 16, "Eat", 5f);
        var dogSleep = Act<AI_InteractionElement>("DogSleep", attic, 50, "Sleep", 25f, seesCat: false);
        dogStart.pos = dogSleep.transform;
        // The kitchen choice is given dogSleep as requiredInAction, cook as do_True and feed as
        // do_False.
        var kitchenChoice = Act<IfElse_AI_Interaction>("OldManKitchen", kitchen, 20, "", 1f);
        kitchenChoice.requiredInAction = dogSleep;
        kitchenChoice.do_True = cook;
        kitchenChoice.do_False = feed;
        // PlayWithDog pairs the old man with OldManPlay at -5.5 and the dog with DogPlay at -7,
        // both in the Hall.
        var play = Act<Double_AI_Interaction>("PlayWithDog", hall, -5.5f, "", 1f);
        var oldManPlay = Act<AI_InteractionElement>("OldManPlay", hall, -5.5f, "Play", 5f);
        var dogPlay = Act<AI_InteractionElement>("DogPlay", hall, -7f, "Play", 5f);
        play.firstElement = new Double_AI_Interaction.AI_Support { ai = oldMan, element = oldManPlay };
        play.secondElement = new Double_AI_Interaction.AI_Support { ai = dog, element = dogPlay };
        // play is in both enemies' action lists, so they share it.
        oldMan.actions = new AI_InteractionElement[] { sleep, kitchenChoice, play };
        dog.actions = new AI_InteractionElement[] { dogSleep, play };

        // Hall: the vase to break (it holds a flower) and the key.
        var vase = Element<Destruction>("Vase", hall, -2);
        // The vase has clear and broken objects, a 1.5 second delay, can be repaired, and has an
        // anger point at x -1.
        vase.clearElement = Obj("VaseClear", vase.transform, -2);
        vase.brokenElement = Obj("VaseBroken", vase.transform, -2);
        vase.delay = 1.5f;
        vase.canBeRepair = true;
        vase.angerPoint = Obj("AngerPoint", vase.transform, -1).transform;
        // The flower is a non-trigger item at the vase's spot, held in addToInventory.
        vase.addToInventory = Item("Flower", "Flower", hall, -2, trigger: false);
        // aiLogic holds one change for the old man, from sleep to search.
        vase.aiLogic = new[] { new InteractionElement.ChangeAIInteractionLogic { ai = oldMan, oldInteraction = sleep, newInteraction = search } };
        Sound(vase.gameObject, "Crash");
        Item("Key", "Key", hall, 2, trigger: true);

        // Kitchen: the box to hide in, the lock that takes the key, the mouse.
        var box = Element<StealthInteraction>("Box", kitchen, 14);
        // The box's empty and full objects are private fields set by name.
        Set(box, "emptyElement", Obj("BoxEmpty", box.transform, 14));
        Set(box, "fullAnimElement", Obj("BoxFull", box.transform, 14));
        var lockAction = Element<IfElse_InteractionChanger>("Lock", kitchen, 18);
        // requiredName "Key" matches the Key item's objName.
        lockAction.requiredName = "Key";
        lockAction.delay = 0.5f;
        Set(lockAction, "defaultObj", Obj("LockClosed", lockAction.transform, 18).transform);
        GameObject open = Obj("LockOpen", lockAction.transform, 18);
        open.SetActive(false);
        Set(lockAction, "completedObj", open.transform);
        // The lock points changeIfElse at the kitchen choice, and its aiLogic swaps the old man's
        // cook for eat.
        lockAction.changeIfElse = kitchenChoice;
        lockAction.aiLogic = new[] { new InteractionElement.ChangeAIInteractionLogic { ai = oldMan, oldInteraction = cook, newInteraction = eat } };
        Sound(lockAction.gameObject, "Unlock");

        GameObject mouseObject = Obj("Mouse", kitchen.transform, 20);
        Trigger(mouseObject);
        Obj("Body", mouseObject.transform, 20).AddComponent<Animator>();
        var mouse = mouseObject.AddComponent<Mouse_AI>();
        Set(mouse, "body", mouseObject.transform.GetChild(0));
        // The mouse is tied to the lock as myAction. Its hole stands at x 15, and the Mouse item
        // it gives is built there.
        mouse.myAction = lockAction;
        mouse.actionPointMove = Obj("MouseHole", kitchen.transform, 15).transform;
        mouse.giveToPlayer = Item("CaughtMouse", "Mouse", kitchen, 15, trigger: false);
        mouse.myRoom = kitchen;

        // Camera over the whole level, first showing the old man.
        GameObject cameraObject = Obj("Main Camera", null);
        // The camera starts at x -6 like the cat, 10 units back on z.
        cameraObject.transform.position = new Vector3(-6, 0, -10);
        cameraObject.tag = "MainCamera";
        var cam = cameraObject.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 5;
        var cameraController = cameraObject.AddComponent<CameraController>();
        // The follow settings and the free camera are read from private fields by name.
        var follow = (CameraController.Follow)Engine.Get(cameraController, "followTargetLogic");
        follow.target = cat.transform;
        follow.smooth = 5;
        follow.followTarget = true;
        ((CameraController.FreeCamera)Engine.Get(cameraController, "freeCamera")).freeCameraTarget = Obj("FreeCameraTarget", null, -6).transform;
        // The bounds span x -8 to 56, the outer walls of all four rooms, and y -5 to 5.
        cameraController.min_Screen_XY = new Vector2(-8, -5);
        cameraController.max_Screen_XY = new Vector2(56, 5);
        // CameraFocus points at the old man for 2 seconds.
        var focus = Obj("CameraFocus", root.transform).AddComponent<CameraFocusTime>();
        focus.newTarget = oldMan.transform;
        focus.timer = 2;

        // The level: its rooms, its time and its script.
        var data = ScriptableObject.CreateInstance<LevelData>();
        // The Attic starts with activeOnLevel false, and the ShowAttic step lists it in
        // roomsToEnable.
        data.level = new[]
        {
            new LevelData.Level { room = hall, activeOnLevel = true }, new LevelData.Level { room = kitchen, activeOnLevel = true },
            new LevelData.Level { room = bedroom, activeOnLevel = true }, new LevelData.Level { room = attic, activeOnLevel = false },
        };
        // The level allows 120 seconds for level 0 and 90 for later levels.
        data.timerTillLose = level == 0 ? 120 : 90;
        Set(editor, "levelData", data);
        // Five steps go into miniActions in this order: BreakVase needs the vase broken; ShowAttic
        // enables the Attic and follows the dog for 1.5 seconds; UseKey follows the cat and waits
        // on the lock; CatchMouse waits for Mouse in the inventory; Done waits one second.
        var breakVase = new LevelEditor.MainAction.ActionControl { actionName = "BreakVase" };
        breakVase.breakObjectsAwait = new LevelEditor.MainAction.ActionControl.BreakObjectsAwait { breakRequired = new[] { vase } };
        var showAttic = new LevelEditor.MainAction.ActionControl { actionName = "ShowAttic" };
        showAttic.enableSomeRooms = new LevelEditor.MainAction.ActionControl.EnableSomeRooms { roomsToEnable = new[] { attic } };
        showAttic.cameraFollowCommand = new LevelEditor.MainAction.ActionControl.CameraFollow { target = dog.transform, timer = 1.5f };
        var useKey = new LevelEditor.MainAction.ActionControl { actionName = "UseKey" };
        useKey.cameraFollowCommand = new LevelEditor.MainAction.ActionControl.CameraFollow { target = cat.transform, smooth = 5 };
        useKey.waitActionToComplete = new LevelEditor.MainAction.ActionControl.WaitActionComplete { action = lockAction };
        var catchMouse = new LevelEditor.MainAction.ActionControl { actionName = "CatchMouse" };
        catchMouse.waitElementInInventory = new LevelEditor.MainAction.ActionControl.WaitElementInInventory { inventoryName = "Mouse" };
        var done = new LevelEditor.MainAction.ActionControl { actionName = "Done" };
        done.waitSomeTime = new LevelEditor.MainAction.ActionControl.WaitSomeTime { timer = 1 };
        Set(editor, "gameplay", new LevelEditor.MainAction { miniActions = new[] { breakVase, showAttic, useKey, catchMouse, done } });

        // Only the last level, index 1 with two levels, gets a LastLevelTrigger.
        if (level == LevelCount - 1) Obj("LastLevel", root.transform).AddComponent<LastLevelTrigger>();
    }

    // ---- the joystick pack's example ----

    static T Stick<T>(string name, Transform canvas, float x) where T : Joystick
    {
        // Each stick is a 600 by 600 rect centred at (x,300). With x at 300, 960 and 1620, the
        // three cover x 0–600, 660–1260 and 1320–1920, all at y 0–600. The background is the first
        // child.
        GameObject go = Ui(name, canvas);
        Rect(go, x, 300, 600, 600);
        Rect(Ui("Background", go.transform), x, 300, 200, 200);
        var stick = go.AddComponent<T>();
        Set(stick, "background", go.transform.GetChild(0));
        return stick;
    }

    static void JoystickScene()
    {
        GameObject canvas = Ui("Canvas", null);
        Stick<FixedJoystick>("Fixed Joystick", canvas.transform, 300);
        Stick<DynamicJoystick>("Dynamic Joystick", canvas.transform, 960);
        var variable = Stick<VariableJoystick>("Variable Joystick", canvas.transform, 1620);
        GameObject player = Obj("Player", null);
        // Only the variable joystick is wired to the example body, with speed 10.
        var example = player.AddComponent<JoystickPlayerExample>();
        example.rb = player.AddComponent<Rigidbody>();
        example.speed = 10;
        example.variableJoystick = variable;
        GameObject center = Ui("Center", canvas.transform);
        // Center sits at (960,540) and Pointer at (960,900). PayLookWhereTap lives on Pointer, and
        // its private center field is set to Center.
        Rect(center, 960, 540, 10, 10);
        GameObject pointer = Ui("Pointer", canvas.transform);
        Rect(pointer, 960, 900, 50, 50);
        Set(pointer.AddComponent<PayLookWhereTap>(), "center", center.transform);
    }
}
