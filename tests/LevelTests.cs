/*
 * Plays level 1 of the cat game through scripted input lines and checks both the screen text and
 * the live objects. Each test starts from StartLevel or a longer helper (Walk, ToKitchen,
 * ToLockWithFlowerAndKey) that replays fixed holds, presses and waits to put the cat at a known
 * spot. Results are read from the lines Play returns, by substring or regex, and from fields of
 * components found by name among the active objects. Until steps frames directly when a test must
 * wait for an enemy's state rather than for a set time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
    /// <summary>
    /// First throws when no active enemy has the name, so an enemy that is switched off or renamed
    /// fails the test here.
    /// </summary>
    static EnemyNPC_AI Enemy(string name) => UnityEngine.Object.FindObjectsOfType<EnemyNPC_AI>().First(e => e.name == name);
    static T Find<T>(string name) where T : Component => UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name);
    /// <summary>
    /// The Animator sits on the cat's body object, not on the PlayerMovement object itself.
    /// </summary>
    static Animator CatAnim => PlayerMovement.instance.body.GetComponent<Animator>();
    static float CatX => PlayerMovement.instance.transform.position.x;

    /// <summary>Holds Horizontal (dir 1 right, -1 left) for the seconds, then lets the cat stop.</summary>
    string Walk(float seconds, int dir = 1) => Screen($"hold Horizontal {dir}", $"wait {seconds}", "release Horizontal", "wait 0.4");

    /// <summary>From the start, through the door into the Kitchen (the cat stands at 10.5).</summary>
    string ToKitchen()
    {
        StartLevel();
        // Two and a half seconds of walking right reach the door; Fire1 uses it, and the screen is
        // read after 0.6 s more.
        Walk(2.5f);
        return Screen("press Fire1", "wait 0.6");
    }

    /// <summary>The vase broken (Flower), the Key picked up, the cat at the Lock.</summary>
    string ToLockWithFlowerAndKey()
    {
        StartLevel();
        Walk(0.8f);
        // Fire1 at the vase starts breaking it; Job12 reads only 0.33 of the bar after 0.48 s, so
        // the 1.7 s wait is what lets the Flower arrive.
        Screen("press Fire1", "wait 1.7");
        Walk(0.8f);
        // Picking up needs no wait beyond the press, as Job13 shows the Key in the inventory on
        // the Fire1 line itself.
        Screen("press Fire1", "wait 0.2");
        Walk(0.9f);
        Screen("press Fire1", "wait 0.6");
        // The last walk's screen is returned so that callers can check the Lock's required item.
        return Walk(1.5f);
    }

    /// <summary>The enemy's "Room:action/animation" on each screen line, repeats dropped.</summary>
    List<string> Watch(string enemy, int tenths, string part = "$1:$2")
    {
        var seen = new List<string>();
        foreach (string line in Play(Enumerable.Repeat("wait 0.1", tenths).ToArray()))
        {
            // For a line holding Dog=Hall(-7.0,0.0):DogPlay/Play, group 1 is Hall and group 2 is
            // DogPlay/Play, so the default part gives Hall:DogPlay/Play and $1 gives just Hall.
            string s = Regex.Match(line, enemy + @"=(\w+)\([^)]*\):(\S+)").Result(part);
            // Only changes are kept, so with $1 the list is the sequence of rooms the enemy
            // enters.
            if (seen.Count == 0 || seen[^1] != s) seen.Add(s);
        }
        return seen;
    }

    [Fact]
    public void Job10_ArrowsMoveTheCatEasedWithinTheRoomFacingItsWayUntilABlockator()
    {
        StartLevel();
        // One Step with the axis held measures the very first frame of movement.
        Input.Hold("Horizontal", -1);
        Engine.Step();
        Assert.InRange(CatX, -6.05f, -6.001f); // eased: a fifth of a full step
        Screen("wait 1");
        Assert.True(CatAnim.GetFloat("speed") > 0.9f);
        // Facing left is a yaw of 180; the absolute value also accepts -180, compared to one
        // decimal place.
        Assert.Equal(180f, Mathf.Abs(PlayerMovement.instance.body.localEulerAngles.y), 1);
        Assert.Contains("cat=Hall(-8.0,0.0)", Screen("release Horizontal", "wait 0.6")); // the Hall's left wall
        Assert.True(CatAnim.GetFloat("speed") < 0.1f);

        // A Blockator box at x -5 stands between the cat (at the left wall, -8) and its walk
        // right, so the cat must stop short of it, below -5.5.
        var wall = new GameObject("Wall") { tag = "Blockator" };
        wall.transform.position = new Vector3(-5, 0, 0);
        wall.AddComponent<BoxCollider>();
        Walk(2);
        Assert.Equal(0f, PlayerMovement.instance.body.localEulerAngles.y, 1);
        Assert.InRange(CatX, -8f, -5.5f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void Job11_DoorTakesTheCatToTheBrotherRoomButNotWhileAnAwakeEnemyIsThere()
    {
        // The cat stands in the Kitchen at x 10.5 with a prompt shown.
        Assert.Matches(@"cat=Kitchen\(10.5,0.0\) .*prompt=press", ToKitchen());
        EnemyNPC_AI oldMan = Enemy("OldMan");
        // Once the old man is in the Kitchen, Fire1 at the door leaves the cat there and makes him
        // its catcher.
        Until(() => oldMan.currentRoom.name == "Kitchen");
        Assert.Contains("cat=Kitchen(", Screen("press Fire1", "wait 0.6"));
        Assert.Equal(oldMan, Player.instance.catcher);
    }

    [Fact]
    public void Job12_BreakingFillsTheBarThenGivesTheItemAndChangesTheEnemy_MovingCancels_PawStarts()
    {
        StartLevel();
        Assert.Contains("prompt=press", Walk(0.8f));
        // 0.48 s into breaking, the bar reads 0.33.
        Assert.Contains("progress=0.33", Screen("press Fire1", "wait 0.48"));
        // Any horizontal press cancels breaking: the prompt returns and no bar is shown.
        string cancelled = Screen("press Horizontal", "wait 0.1");
        Assert.Contains("prompt=press", cancelled);
        Assert.DoesNotContain("progress", cancelled);

        // paw[0] is the screen before any line, paw[1] right after the click (bar at 0.00), paw[2]
        // after 0.5 s (0.33), paw[3] after 1.1 s more, when the vase is broken.
        string[] paw = Play("click Paw", "wait 0.5", "wait 1.1");
        Assert.Contains("progress=0.00", paw[1]);
        Assert.Contains("progress=0.33", paw[2]);
        string broken = paw[3];
        Assert.Contains("inventory=Flower ", broken);
        // Breaking changes the old man's current action to OldManSearch.
        Assert.Contains(":OldManSearch/", broken);
        var vase = Find<Destruction>("Vase");
        Assert.True(vase.brokenElement.activeSelf);
        Assert.False(vase.clearElement.activeSelf);
    }

    [Fact]
    public void Job13_PickingUpPutsTheItemWithItsPictureIntoTheInventory()
    {
        StartLevel();
        Assert.Contains("prompt=press", Walk(1.6f));
        // With no lines, Screen gives the current screen, before the pickup.
        Assert.DoesNotContain("inventory", Screen());
        string shown = Screen("press Fire1");
        Assert.Contains("inventory=Key ", shown);
        Assert.DoesNotContain("prompt", shown);
        Assert.Equal("Key", InventorySystem.instance.inventory_ui[0].MySprite().sprite.name);
        // The Key object's first child is switched off once the item is picked up.
        Assert.False(Find<InventoryElement>("Key").transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void Job14_TheSelectedMatchingItemIsUsedUpAndTheSpotCompletes()
    {
        Assert.Contains("required=Key inventory=Flower,Key ", ToLockWithFlowerAndKey());
        // Inventory opens the selection and Horizontal moves it from the Flower to the Key;
        // brackets mark the selected slot.
        Assert.Contains("inventory=Flower,[Key] ", Screen("press Inventory", "press Horizontal"));
        Assert.Contains("inventory=Flower ", Screen("press Fire1", "wait 0.6"));
        var lockSpot = Find<InventoryAction>("Lock");
        Assert.True(lockSpot.IsComplete());
        Assert.True(lockSpot.transform.GetChild(1).gameObject.activeSelf); // LockOpen
        Assert.False(lockSpot.transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void Job15_HidingPutsTheCatInFullStealthAndMovingLeavesIt()
    {
        ToKitchen();
        Assert.Matches(@"cat=Kitchen\(14.0,0.0\) .*prompt=press", Walk(0.7f));
        string hidden = Screen("press Fire1");
        Assert.Contains("cat=Kitchen(14.0,0.0) hidden", hidden);
        Assert.DoesNotContain("prompt", hidden);
        // Hiding switches off the cat's body object; moving switches it back on.
        Assert.False(PlayerMovement.instance.body.gameObject.activeSelf);
        Assert.Contains("hidden", Screen("wait 1"));
        Assert.DoesNotContain("hidden", Screen("press Horizontal", "wait 0.1"));
        Assert.True(PlayerMovement.instance.body.gameObject.activeSelf);
    }

    [Fact]
    public void Job16_TheOldManWalksHisActionsRoomToRoomWithObjectsSoundsAndTimersAndLoops()
    {
        StartLevel();
        Screen("press CapsLock"); // immortal, so the cat may watch from the Hall
        EnemyNPC_AI oldMan = Enemy("OldMan");
        var cook = Find<AI_InteractionElement>("OldManCook");
        Until(() => oldMan.currentElement?.name == "OldManSleep");
        double slept = Time.timeAsDouble;
        Assert.Contains("OldMan=Bedroom(34.0,0.0):OldManSleep/Sleep", Screen());
        Until(() => oldMan.currentElement == null);
        // The sleep action lasts 15 s, compared to whole seconds.
        Assert.Equal(15, Time.timeAsDouble - slept, 0);

        Until(() => oldMan.currentElement == cook);
        Assert.Contains("OldMan=Kitchen(20.0,0.0):OldManCook/Cook", Screen());
        // The cook action switches its first object and its sound on while it runs and off when it
        // ends.
        Assert.True(cook.objects[0].activeSelf);
        Assert.True(cook.GetComponent<AudioSource>().isPlaying);
        Until(() => oldMan.currentElement == null);
        Assert.False(cook.objects[0].activeSelf);
        Assert.False(cook.GetComponent<AudioSource>().isPlaying);

        Until(() => oldMan.currentElement?.name == "OldManPlay");
        // The dog and the old man play in the Hall together, at -7.0 and -5.5.
        Assert.Matches(@"Dog=Hall\(-7.0,0.0\):DogPlay/Play OldMan=Hall\(-5.5,0.0\):OldManPlay/Play", Screen());
        Until(() => oldMan.currentElement?.name == "OldManSleep");
        Assert.Contains("OldMan=Bedroom(34.0,0.0):OldManSleep/Sleep", Screen());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void Job17_AnEnemySeeingTheCatHalfASecondCatchesIt_AttackThenLose_UnlessImmortal()
    {
        ToKitchen();
        Screen("press CapsLock");
        EnemyNPC_AI oldMan = Enemy("OldMan");
        Until(() => oldMan.currentRoom.name == "Kitchen");
        // While immortal, two seconds in the old man's room bring no catch.
        Screen("wait 2");
        Assert.Null(Player.instance.catcher);

        // Mortal again, the cat is still free after 0.4 s but caught by 0.6 s.
        Screen("press CapsLock", "wait 0.4");
        Assert.Null(Player.instance.catcher);
        Screen("wait 0.2");
        Assert.Equal(oldMan, Player.instance.catcher);
        Assert.Equal("Fear", CatAnim.currentState);
        Until(() => CatAnim.currentState == "Cat_Attacked_OldMan");
        Assert.Matches(@"OldMan=Kitchen\S+/Attack ", Screen());
        // The lose menu shows between 3.8 s and 4.1 s after the attack screen.
        Assert.DoesNotContain("lose", Screen("wait 3.8"));
        Assert.Contains("menu=LoseMenu>Restart", Screen("wait 0.3"));
    }

    [Fact]
    public void Job18_TheOldManIsAngryAtABrokenVaseAndRepairsIt_TheDogDoesNotCare()
    {
        StartLevel();
        Screen("press CapsLock");
        Walk(0.8f);
        EnemyNPC_AI oldMan = Enemy("OldMan"), dog = Enemy("Dog");
        var vase = Find<Destruction>("Vase");
        // Broken after the old man has passed it into the Hall, before the dog comes by.
        Until(() => oldMan.currentRoom.name == "Hall" && oldMan.transform.position.x < -3.6f);
        // The 1.6 s wait after Fire1 is enough to finish breaking.
        Screen("press Fire1", "wait 1.6");
        Assert.True(vase.broken);
        // The dog is not yet in the Hall when the vase breaks, and even after passing it later it
        // leaves the vase undetected.
        Assert.NotEqual("Hall", dog.currentRoom.name);
        Until(() => dog.currentElement?.name == "DogPlay");
        Assert.True(vase.broken);
        Assert.False(vase.alreadyDetected);

        Until(() => oldMan.InAngerCantSee());
        Until(() => oldMan.GetComponentInChildren<Animator>().currentState == "Anger");
        Assert.Contains("OldMan=Hall(-1.0,0.0):-/Anger", Screen());
        Assert.True(vase.broken);
        Until(() => !vase.broken);
        Assert.True(vase.clearElement.activeSelf);
        // Only the old man's anger count grows; the dog's stays at zero.
        Assert.Equal(1, oldMan.AngerCount());
        Assert.Equal(0, dog.AngerCount());
    }

    [Fact]
    public void Job18_AnEnemyWithoutAnAnimatorStillActsIsAngryAndCatches()
    {
        StartLevel();
        Screen("press CapsLock");
        EnemyNPC_AI oldMan = Enemy("OldMan");
        Engine.Set(oldMan, "anim", null); // as Start finds it on a body without an Animator
        Walk(0.8f);
        Screen("press Fire1", "wait 1.6");
        var vase = Find<Destruction>("Vase");
        Until(() => oldMan.currentElement?.name == "OldManSearch");
        Until(() => oldMan.AngerCount() == 1 && !vase.broken);
        Screen("press CapsLock");
        Until(() => UIController.instance.loseMenu.activeSelf);
        Assert.Equal(oldMan, Player.instance.catcher);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void Rule_AnEnemySentAcrossSeveralRoomsPassesTheDoorsInOrder()
    {
        StartLevel();
        Screen("press CapsLock");
        // 650 tenths give 65 s of game time; repeats are dropped, so the list holds each room
        // change of the dog once.
        Assert.Equal(new[] { "Attic", "Bedroom", "Kitchen", "Hall", "Kitchen", "Bedroom", "Attic" }, Watch("Dog", 650, "$1"));

        // A ring: the Hall's door now leads into the Bedroom, so Kitchen, Hall, Bedroom and back; the Attic lies off it.
        Find<Door>("HallToKitchen").brotherDoor = Find<Door>("BedroomToKitchen");
        Room kitchen = Find<Room>("Kitchen");
        var path = new List<Door>();
        // From the Kitchen to the Attic, starting at the Kitchen's first door, the path is
        // gathered into the list.
        Assert.True(kitchen.CalculateDoorDirections(kitchen, Find<Room>("Attic"), kitchen.doors[0], ref path));
        // The doors come last first: Kitchen to Hall by KitchenToHall, the Hall into the Bedroom
        // by HallToKitchen, then BedroomToAttic.
        Assert.Equal(new[] { "BedroomToAttic", "HallToKitchen", "KitchenToHall" }, path.Select(d => d.name));
    }

    [Fact]
    public void Rule_InventorySelectionStopsAtBothEndsAndOnlyTheItemOfTheRightNameIsUsed()
    {
        ToLockWithFlowerAndKey();
        // shown[1] is after Inventory, [2] after Horizontal -1 (already at the left end), [4]
        // after the Fire1 and its wait, [6] after two presses right (stopping at the right end on
        // the Key).
        string[] shown = Play("press Inventory", "press Horizontal -1", "press Fire1", "wait 0.6", "press Horizontal", "press Horizontal");
        Assert.Contains("inventory=[Flower],Key ", shown[1]);
        Assert.Contains("inventory=[Flower],Key ", shown[2]);
        Assert.Contains("inventory=[Flower],Key ", shown[4]); // the Flower does not open the Lock
        Assert.False(Find<InventoryAction>("Lock").IsComplete());
        Assert.Contains("inventory=Flower,[Key] ", shown[6]);
    }

    [Fact]
    public void Rule_TheCatchTimerRestartsWhenTheCatHidesOrLeavesTheRoom()
    {
        ToKitchen();
        Walk(0.7f);
        EnemyNPC_AI oldMan = Enemy("OldMan");
        Until(() => oldMan.currentRoom.name == "Kitchen");
        // The cat is seen 0.3 s before hiding and 0.3 s after leaving the hiding spot; 0.6 s in
        // all would exceed the half second that catches it, so the hide must restart the timer.
        string[] hide = Play("wait 0.3", "press Fire1", "wait 0.1", "press Horizontal", "wait 0.3");
        Assert.Contains("hidden", hide[2]);
        Assert.DoesNotContain("hidden", hide[5]);
        Assert.Null(Player.instance.catcher);

        // Immortal, the cat walks left to the Hall door.
        Screen("press CapsLock", "hold Horizontal -1", "wait 0.8", "release Horizontal", "wait 0.4");
        // In the Hall the cat turns mortal again before going back into the Kitchen.
        Assert.Contains("cat=Hall(", Screen("press Fire1", "wait 0.6", "press CapsLock"));
        Assert.Contains("cat=Kitchen(", Screen("press Fire1", "wait 0.5"));
        // 0.75 s after the Fire1 into the Kitchen there is still no catch, but by 1.05 s there is,
        // so the timer counts only from the cat's return.
        Screen("wait 0.25");
        Assert.Null(Player.instance.catcher);
        Screen("wait 0.3");
        Assert.Equal(oldMan, Player.instance.catcher);
    }
}
