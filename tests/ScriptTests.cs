/*
 * Plays level 1 through scripted input parts and checks the level script, AI choices, win and lose
 * menus, camera, prompts and touch joysticks. It reads the screen text and objects found by name.
 * The static parts are one walk cut in order: each part expects the cat where the previous part
 * left it, so Go must join them as Vase, Break, ToLock, UseKey, Hide, Catch. Step reads
 * LevelEditor's actionID, the index of the level step now waiting. Until keeps advancing frames
 * until a text shows.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using AC = LevelEditor.MainAction.ActionControl;

public class ScriptTests : GameTest
{
    // The walk through level 1 in parts (the layout in example/Scenes.cs); CapsLock makes the cat immortal.
    static readonly string[] Vase = { "press CapsLock", "hold Horizontal", "wait 0.8", "release Horizontal", "wait 0.4" },
        Break = { "press Fire1", "wait 1.8" },
        ToLock = { "hold Horizontal", "wait 0.8", "release Horizontal", "wait 0.4", "press Fire1", "wait 0.2",
            "hold Horizontal", "wait 0.9", "release Horizontal", "wait 0.4", "press Fire1", "wait 0.5",
            "hold Horizontal", "wait 0.7", "release Horizontal", "wait 0.4", "hold Horizontal", "wait 0.8", "release Horizontal", "wait 0.4" },
        UseKey = { "press Inventory", "press Horizontal", "press Fire1", "wait 1" },
        Hide = { "hold Horizontal -1", "wait 0.8", "release Horizontal", "wait 0.4", "press Fire1", "wait 4" },
        Catch = { "hold Horizontal", "wait 0.1", "release Horizontal" };

    /// <summary>
    /// GameObject.Find returns null when no active object has the name, and GetComponent on that
    /// null throws a NullReferenceException.
    /// </summary>
    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    static int Step() => (int)Engine.Get(LevelEditor.instance, "actionID");
    /// <summary>
    /// The parts are flattened into one list, so all their steps run in a single Screen call in
    /// order, and the one string Screen returns is handed back.
    /// </summary>
    string Go(params string[][] parts) => Screen(parts.SelectMany(p => p).ToArray());

    /// <summary>Frames until the screen shows the text; the seconds it took.</summary>
    float Until(string text)
    {
        // Each empty Screen call advances one frame and adds FrameTime to t. The loop fails once
        // 30 s pass, and the awaited text is the failure message. If the text already shows, the
        // result is 0.
        float t = 0;
        for (; !Screen().Contains(text); t += Engine.FrameTime) Assert.True(t < 30, text);
        return t;
    }

    [Fact]
    public void Job19_KitchenChoiceJointPlayAndSwappedSearch()
    {
        StartLevel();
        Go(Vase, Break);
        // After the vase breaks, the old man is cooking in the kitchen 20 s later.
        Assert.Contains("OldMan=Kitchen(20.0,0.0):OldManCook/Cook", Screen("wait 20"));
        // After a further 25 s, the dog and the old man play together in the hall.
        string s = Screen("wait 25");
        Assert.Contains("Dog=Hall(-7.0,0.0):DogPlay/Play", s);
        Assert.Contains("OldMan=Hall(-5.5,0.0):OldManPlay/Play", s);
        // The search that replaced his sleep took the sleep's logic when it ended.
        Assert.Contains("OldMan=Bedroom(34.0,0.0):OldManSearch/Sleep", Screen("wait 24"));
    }

    [Fact]
    public void Job19_AFullChangeOfBehaviourStartsAtItsFirstAction()
    {
        StartLevel();
        Screen("press CapsLock");
        var oldMan = Find<EnemyNPC_AI>("OldMan");
        var sleep = Find<AI_InteractionElement>("OldManSleep");
        // Giving the sleep element new logic replaces the old man's behaviour with Feed then Eat.
        // Until accepts either, and the next assertion requires Feed, the first action.
        sleep.ai = oldMan;
        sleep.newLogic = new[] { Find<AI_InteractionElement>("OldManFeed"), Find<AI_InteractionElement>("OldManEat") };
        Until(() => oldMan.currentElement?.name is "OldManFeed" or "OldManEat");
        Assert.Equal("OldManFeed", oldMan.currentElement?.name);
    }

    [Fact]
    public void Job20_MouseRunsOffWhileTheCatHidesAndIsCaught()
    {
        StartLevel();
        string s = Go(Vase, Break, ToLock, UseKey, Hide);
        Assert.Contains("hidden", s);
        // While the cat hides, the mouse leaves the screen text and sits at x 15, its hole.
        Assert.DoesNotContain("Mouse", s);
        Assert.Equal(15, Find<Transform>("Mouse").position.x, 1); // at its hole
        Go(Catch);
        Until("inventory=Flower,Mouse");
    }

    [Fact]
    public void Job21_LevelScriptRunsItsStepsInOrder()
    {
        StartLevel();
        // The attic-to-bedroom passage does not exist until the first step opens the attic, which
        // happens once the vase breaks.
        Assert.Null(GameObject.Find("AtticToBedroom"));
        Assert.Equal(0, Step());
        Go(Vase, Break);
        Assert.Contains("camera=(47.1,0.0)", Screen("wait 1"));
        Assert.NotNull(GameObject.Find("AtticToBedroom"));
        Go(ToLock);
        Assert.Equal(2, Step());
        Go(UseKey, Hide, Catch);
        Assert.Equal(3, Step());
        Until("Mouse");
        Screen("wait 0.5");
        Assert.Equal(4, Step());
        // The win text shows between 2.4 and 2.6 s after the fifth step (index 4) is reached.
        Assert.InRange(Until("win"), 2.4f, 2.6f);
    }

    [Fact]
    public void Job22_WinDancesSavesAndShowsTheMenuAfterTwoSeconds()
    {
        StartLevel();
        Go(Vase, Break, ToLock, UseKey, Hide, Catch);
        Until("Mouse");
        // 1.1 s after the mouse shows, the cat dances and progress 1 is already saved. At 2.9 s
        // there is still no win menu, and by 3.1 s the win menu is up with Next Level selected.
        Screen("wait 1.1");
        Assert.Equal("Dance", PlayerMovement.instance.body.GetComponent<Animator>().currentState);
        Assert.Contains("\"levelProgress\":1", PlayerPrefs.GetString("GameData"));
        Assert.DoesNotContain("win", Screen("wait 1.8"));
        Assert.Contains("menu=WinMenu>Next Level", Screen("wait 0.2"));
    }

    [Fact]
    public void Job23_TimerCountsDownToTheLoseMenu()
    {
        Assert.Contains("timer=01:59", StartLevel());
        // Setting the timer to 1.5 s: after 1 s the display reads 00:00 but nothing is lost yet.
        // 0.6 s later, past 1.5 s, the lose menu shows.
        TimerTillLose.instance.ActivateAndSetTimer(1.5f);
        Assert.DoesNotContain("lose", Screen("wait 1"));
        Assert.Contains("timer=00:00", Screen());
        Assert.Contains("menu=LoseMenu>Restart", Screen("wait 0.6"));
    }

    [Fact]
    public void Job24_CameraFollowsFocusesAndFreesWithFire2()
    {
        // First on its way to the old man (35), then back on the cat (-6), held at the border 0.9.
        Assert.Contains("camera=(32.3,0.0)", StartLevel());
        Assert.Contains("camera=(0.9,0.0)", Screen("wait 3"));
        // While Fire2 is held, Horizontal moves the camera to 2.5 instead of the cat, which stays
        // at -6.
        string s = Screen("hold Fire2", "hold Horizontal", "wait 1");
        Assert.Contains("cat=Hall(-6.0,0.0) camera=(2.5,0.0) freecamera", s);
        // Releasing Fire2 ends the free camera, and the camera goes back to the border, 0.9.
        s = Screen("release Fire2", "release Horizontal", "wait 2");
        Assert.Contains("camera=(0.9,0.0)", s);
        Assert.DoesNotContain("freecamera", s);
    }

    [Fact]
    public void Job25_PromptsSitOverTheirObjects()
    {
        StartLevel();
        var ui = UIController.instance;
        // Projects a world point through the main camera and requires the window to be within 0.1
        // screen units of it.
        void Over(WindowUI w, float x, float y) => Assert.InRange((Camera.main.WorldToScreenPoint(new Vector3(x, y, 0)) - w.transform.position).magnitude, 0, 0.1f);
        Assert.Contains("prompt=press", Go(Vase, new[] { "wait 3" }));
        Over(ui.pressAction, -2, 2);
        Assert.Contains("progress=", Screen("press Fire1", "wait 0.5"));
        Over(ui.progressAction, -2, 3);
        Assert.Contains("required=Key", Go(new[] { "wait 2" }, ToLock, new[] { "wait 1" }));
        Over(ui.componentRequired, 18, 2);
    }

    [Fact]
    public void Job26_TouchJoystickWalksTheCatPawActsPausePauses()
    {
        StartLevel();
        Assert.Null(GameObject.Find("AngerPaw"));
        // s[2] is the screen after the drag and s[5] the screen after the last wait. A 100-pixel
        // drag to the right gives the full joystick value (1,0).
        string[] s = Play("touch 200 300", "drag 300 300", "wait 0.5", "lift", "wait 0.4");
        Assert.Contains("Joystick=(1.00,0.00)", s[2]);
        Assert.Contains("cat=Hall(-3.4,0.0)", s[5]);
        Assert.Contains("prompt=press", s[5]);
        // The paw button only appears once touch input has been used.
        Assert.NotNull(GameObject.Find("AngerPaw"));
        Assert.Contains("progress=", Screen("click Paw", "wait 0.2"));
        Assert.Contains("paused", Screen("click Pause"));
    }

    [Fact]
    public void Job26_ExampleSticksPointerAndBody()
    {
        Scenes.Register();
        Engine.LoadScene(Scenes.JoystickExample);
        Assert.Contains("Fixed Joystick=(1.00,0.00)", Screen("touch 300 300", "drag 500 300"));
        Screen("lift");
        // The dynamic stick's background follows a finger dragged past it: 200 down moves it 100 down.
        Assert.Contains("Dynamic Joystick=(0.00,0.50)", Screen("touch 900 200", "drag 900 0", "drag 900 150"));
        Screen("lift");
        // The pointer is placed first. Dragging the variable stick straight up gives (0,1), moves
        // the player along y, and turns the pointer to 90 degrees.
        Find<Transform>("Pointer").position = new Vector3(600, 540, 0);
        string s = Screen("touch 1620 300", "drag 1620 400", "wait 1");
        Assert.Contains("Variable Joystick=(0.00,1.00)", s);
        Assert.Contains("Player=(0.0,", s);
        Assert.DoesNotContain("Player=(0.0,0.0)", s);
        Assert.Equal(90, Find<Transform>("Pointer").eulerAngles.z, 1);
    }

    [Fact]
    public void Job27_LastLevelTextShowsOnLevel1AndHidesOnLevel2()
    {
        StartLevel();
        Go(Vase, Break, ToLock, UseKey, Hide, Catch);
        Until("win");
        // After winning the first level the last-level text is shown.
        Assert.NotNull(GameObject.Find("LastLevelText"));
        Assert.Contains("level=1", Screen("click Next Level", "wait 0.5"));
        Go(Vase, Break, ToLock, UseKey, Hide, Catch);
        Until("win");
        // After winning the second level, both the text and the Next Level button are missing.
        Assert.Null(GameObject.Find("LastLevelText"));
        Assert.Null(GameObject.Find("Next Level"));
    }

    [Fact]
    public void Rule_EachLevelStepWaitsForItsCondition()
    {
        StartLevel();
        Screen("press CapsLock");
        var vase = Find<Destruction>("Vase");
        var oldMan = Find<EnemyNPC_AI>("OldMan");
        var search = Find<AI_InteractionElement>("OldManSearch");
        Room kitchen = Find<Room>("Kitchen"), bedroom = Find<Room>("Bedroom"), attic = Find<Room>("Attic");
        // Eleven steps, index 0 to 10, each waiting on one kind of condition. The first step also
        // opens the attic, and the last one waits 6 s, teleports the cat to the bedroom and
        // switches the old man to the search.
        var steps = new[]
        {
            new AC { breakObjectsAwait = new AC.BreakObjectsAwait { breakRequired = new[] { vase } }, enableSomeRooms = new AC.EnableSomeRooms { roomsToEnable = new[] { attic } } },
            new AC { repareBrokenObjectsAwait = new AC.RepareBrokenObjectsAwait { repareRequired = new[] { vase } } },
            new AC { playerFullStealthAwait = new AC.PlayerFullStealthAwait { stealthAwait = true } },
            new AC { playerEnterSpecificRoom = new AC.EnterSpecificRoom { requiredRoom = kitchen } },
            new AC { playerEnterRoomInArray = new AC.EnterSpecificRoomPool { requiredRoom = new[] { bedroom, attic } } },
            new AC { waitElementInInventory = new AC.WaitElementInInventory { inventoryName = "Key" } },
            new AC { waitActionToComplete = new AC.WaitActionComplete { action = Find<InventoryAction>("Lock") } },
            new AC { aiAngerCount = new AC.AIAngerCount { ai = oldMan, requiredCount = 1 } },
            new AC { aiSpecificActionCheck = new AC.WaitTillAIStartSpecificAction { ai = oldMan, actionRequired = search } },
            new AC { waitForActionsDone = new AC.WaitForAIToCompleteArrayOfActions { required = new[] { search } } },
            new AC
            {
                waitSomeTime = new AC.WaitSomeTime { timer = 6 },
                teleportPlayerToAnotherRoom = new AC.TeleportPlayerToDifferentRoom { room = bedroom, point = bedroom.levelSpawnPosition },
                aiAction = new AC.ChangeAIAction { ai = oldMan, newActions = new[] { search } },
            },
        };
        // The level's gameplay is replaced and actionID is reset to 0 before Initialize. That is
        // why the first step's room opening runs as the level starts.
        Engine.Set(LevelEditor.instance, "gameplay", new LevelEditor.MainAction { miniActions = steps });
        Engine.Set(LevelEditor.instance, "actionID", 0);
        LevelEditor.instance.Initialize(); // the level starts: the first step opens its rooms too
        Assert.NotNull(GameObject.Find("AtticToBedroom"));
        // makes[i] meets the condition of step i.
        var makes = new Action[]
        {
            () => { Engine.Set(vase, "wasBrokenOnce", true); vase.broken = true; },
            () => vase.FixElement(),
            () => PlayerMovement.instance.GetPlayerInFullStealth(true),
            () => PlayerMovement.instance.SetStartRoom(kitchen),
            () => PlayerMovement.instance.SetStartRoom(attic),
            () => { InventorySystem.instance.AddElementToInventory(Find<InventoryElement>("Flower")); Engine.Step(); Assert.Equal(5, Step());
                InventorySystem.instance.AddElementToInventory(Find<InventoryElement>("Key")); },
            () => Engine.Set(Find<InventoryAction>("Lock"), "complete", true),
            () => Engine.Set(oldMan, "angerCount", 1),
            () => oldMan.currentElement = search,
            () => search.completeAtLeastOnce = true,
        };
        // For each step, one frame first proves step i is still waiting. After its condition is
        // met, one frame is enough to reach i + 1. The loop ends with step 10 running.
        for (int i = 0; i < makes.Length; i++)
        {
            Engine.Step();
            Assert.Equal(i, Step());
            makes[i]();
            Engine.Step();
            Assert.Equal(i + 1, Step());
        }
        // The teleport already shows, while step 10 is still running its 6 s wait.
        Assert.Contains("cat=Bedroom(32.0,0.0)", Screen());
        Assert.InRange(Until("OldMan=Bedroom(30.0,0.0):OldManSearch/Search"), 4, 5.5f);
        // The search is seen after 4 to 5.5 s, with Step still 10. After 1.5 s more, which passes
        // the 6 s wait, Step reaches 11.
        Assert.Equal(10, Step());
        Screen("wait 1.5");
        Assert.Equal(11, Step());
    }

    [Fact]
    public void Rule_IfElseChoosesByTheDogsSleepOrKeepsNoChange()
    {
        StartLevel();
        var choice = Find<IfElse_AI_Interaction>("OldManKitchen");
        var oldMan = Find<EnemyNPC_AI>("OldMan");
        // While the dog has no action (shown as "-"), the choice gives do_False. Once the dog
        // sleeps, it gives do_True.
        Assert.Contains("Dog=Attic(51.6,0.0):-", Screen());
        Assert.Equal(choice.do_False, choice.GetInteractionData(oldMan));
        Assert.Contains(":DogSleep/Sleep", Screen("wait 1"));
        Assert.Equal(choice.do_True, choice.GetInteractionData(oldMan));
        // do_True takes its timer from requiredInAction.
        Assert.Equal(choice.requiredInAction.timer, choice.do_True.timer);
        // The chained assignment sets both no_change and the old man's current element to
        // do_False. The choice then returns do_False even while the dog sleeps.
        choice.no_change = oldMan.currentElement = choice.do_False;
        Assert.Equal(choice.do_False, choice.GetInteractionData(oldMan));
    }

    [Fact]
    public void Rule_DoubleGivesEachItsElementAndStartsWhenBothReached()
    {
        StartLevel();
        var play = Find<Double_AI_Interaction>("PlayWithDog");
        Basic_AI oldMan = Find<EnemyNPC_AI>("OldMan"), dog = Find<Dog_AI>("Dog");
        Assert.Contains("Dog=Attic(50.0,0.0):DogSleep/Sleep", Screen("wait 1"));
        // The shared interaction hands each AI its own element: OldManPlay to the old man, DogPlay
        // to the dog.
        Assert.Equal(Find<AI_InteractionElement>("OldManPlay"), play.GetInteractionData(oldMan));
        Assert.Equal(Find<AI_InteractionElement>("DogPlay"), play.GetInteractionData(dog));
        // After only the old man reports reaching his place, the action cannot start. It can start
        // only once the dog has reached its place too.
        play.AIReachPosition(oldMan);
        Assert.False(play.CanIStartAction());
        Assert.Contains("Dog=Attic(50.0,0.0):-", Screen());
        play.AIReachPosition(dog);
        Assert.True(play.CanIStartAction());
        // Resetting the count twice in a row leaves the pair not ready.
        play.ResetCount();
        play.ResetCount();
        Assert.False(play.CanIStartAction());
    }
}
