// The host: loads the menu scene behind the licence check, runs the player loop and feeds it the keys
// and touches a player types, one command a line, printing after each one line of what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Drives the game from text. Main resets the engine, registers the scenes with the licence check
/// turned on, loads build index 0 and passes the console to Play. Play steps a frame, prints the
/// first snapshot, then hands each split line to Run until the input ends or the application asks
/// to quit. Run turns a command into input, joystick or button calls and steps its own frames. It
/// returns an error text, or null, in which case Play prints View's one-line snapshot. The touched
/// field carries the grabbed joystick from touch through drag to lift.
/// </summary>
public static class Program
{
    /// <summary>
    /// Parsing and formatting use the invariant culture, so 0.5 reads and prints the same whatever
    /// the machine's locale.
    /// </summary>
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
    /// <summary>
    /// The joystick that the last touch landed on; it is null when no touch is down, and then drag
    /// and lift answer "no touch".
    /// </summary>
    static Joystick touched;

    public static void Main()
    {
        // The order matters: state is cleared first, then each build index gets its builder, and
        // only then is index 0 loaded.
        Engine.Reset();
        Scenes.Register(licenceCheck: true);
        Engine.LoadScene(0);
        Play(Console.In, Console.Out);
    }

    /// <summary>Commands: press NAME [VALUE], hold NAME [VALUE], release NAME, wait SECONDS, touch X Y,
    /// drag X Y, lift, click NAME. Stops when the game quits or the input ends.</summary>
    public static void Play(TextReader input, TextWriter output)
    {
        // Clearing the touch keeps a new session from dragging a joystick left over from an
        // earlier one.
        touched = null;
        // The first snapshot is taken after one frame has run, not straight after loading.
        Engine.Step();
        output.WriteLine(View());
        string line;
        // Quit is checked before each read, so once a command makes the game quit, the remaining
        // lines are never read.
        while (!Application.quitRequested && (line = input.ReadLine()) != null)
        {
            // Repeated spaces give no empty words. A blank line gives no words at all and is
            // skipped without printing anything.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            string error = Run(words);
            // Each non-blank line prints exactly one line: the error text, or the snapshot when
            // Run returned null.
            output.WriteLine(error ?? View());
        }
    }

    /// <summary>
    /// Reads word i as a float, or returns the fallback when the line has no word i. For example,
    /// "press Jump" gives 1 and "wait 0.5" gives 0.5.
    /// </summary>
    static float Number(string[] words, int i, float fallback) =>
        words.Length > i ? float.Parse(words[i], Invariant) : fallback;

    /// <summary>
    /// Returns null when the command ran and the snapshot should be printed, or a message when the
    /// command could not run.
    /// </summary>
    static string Run(string[] words)
    {
        // The words after the command are joined back with single spaces, so names with spaces
        // work, e.g. "click Level Selector".
        string rest = string.Join(" ", words.Skip(1));
        switch (words[0])
        {
            case "press":
                // The key is pressed with the given value, 1 by default, and held for one frame.
                Input.Press(words[1], Number(words, 2, 1));
                Engine.Step();
                if (!Application.quitRequested) Engine.Step(); // the key is up again for a frame, as between two real presses
                return null;
            case "hold":
                // Hold and release only change the input state and run no frame; a later wait is
                // what lets a held key act over time.
                Input.Hold(words[1], Number(words, 2, 1));
                return null;
            case "release":
                Input.Release(words[1]);
                return null;
            case "wait":
                // Seconds become a frame count. With a frame time of 0.02, "wait 1" runs 50
                // frames, while "wait 0.01" rounds to 0 and runs none. A frame that quits ends the
                // loop early.
                for (int i = (int)Math.Round(Number(words, 1, 0) / Engine.FrameTime); i > 0 && !Application.quitRequested; i--) Engine.Step();
                return null;
            case "touch":
                var point = new Vector2(Number(words, 1, 0), Number(words, 2, 0));
                // Only an active, enabled joystick whose rect holds the point can be grabbed. When
                // several overlap, the first one found wins.
                touched = UnityEngine.Object.FindObjectsOfType<Joystick>().FirstOrDefault(j => j.isActiveAndEnabled && Contains(j, point));
                if (touched == null) return "no joystick at " + rest;
                // The touch reaches the joystick as a pointer-down at the touched point, and then
                // one frame runs.
                touched.OnPointerDown(new PointerEventData { position = point });
                Engine.Step();
                return null;
            case "drag":
            case "lift":
                // Drag and lift both need an earlier touch. Lift also ends the touch, so a second
                // lift reports "no touch".
                if (touched == null) return "no touch";
                // Missing coordinates default to 0, so a bare "lift" releases at (0,0).
                var at = new PointerEventData { position = new Vector2(Number(words, 1, 0), Number(words, 2, 0)) };
                if (words[0] == "drag") touched.OnDrag(at);
                else
                {
                    touched.OnPointerUp(at);
                    touched = null;
                }
                Engine.Step();
                return null;
            case "click":
                // Matches the exact object name among active, enabled buttons only, so buttons of
                // a hidden menu are not found.
                Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == rest && b.isActiveAndEnabled);
                if (button == null) return "no button " + rest;
                button.GetComponent<ButtonControl>()?.Enter(); // the pointer enters the button before it clicks
                // The button's onClick listeners run directly, and then one frame follows.
                button.onClick.Invoke();
                Engine.Step();
                return null;
            default:
                // The whole line is echoed back in the message.
                return "unknown command: " + string.Join(" ", words);
        }
    }

    /// <summary>
    /// Treats sizeDelta as the rect's full size centred on its position. For example, a 960 by 1080
    /// rect at (480,540) covers x 0 to 960 and y 0 to 1080. Points on the edges count as inside.
    /// </summary>
    static bool Contains(Joystick stick, Vector2 point)
    {
        var rect = (RectTransform)stick.transform;
        Vector3 centre = rect.position;
        return Math.Abs(point.x - centre.x) <= rect.sizeDelta.x / 2 && Math.Abs(point.y - centre.y) <= rect.sizeDelta.y / 2;
    }

    /// <summary>
    /// Rounds to one decimal and prints -0.0 as 0.0. For example, -0.04 rounds to a negative zero,
    /// which compares equal to 0, so it prints as 0.0.
    /// </summary>
    static string F(float f)
    {
        float rounded = (float)Math.Round(f, 1);
        return (rounded == 0 ? 0f : rounded).ToString("0.0", Invariant);
    }

    /// <summary>
    /// Only x and y are printed; z is dropped.
    /// </summary>
    static string F(Vector3 v) => "(" + F(v.x) + "," + F(v.y) + ")";

    /// <summary>One line: menus with their selected button, level, cat, prompt, inventory, timer,
    /// enemies, flags and language; in the joystick example, the sticks and the body.</summary>
    static string View()
    {
        // Parts are collected in a fixed order and joined with spaces. A part is left out when its
        // object is absent or hidden.
        var s = new List<string>();
        foreach (Menu menu in Scenes.Menus)
            if (menu != null && menu.gameObject.activeInHierarchy)
            {
                // The menu's private buttons field is read by name. The ">" and the selected
                // button's name appear only when the menu has buttons.
                var buttons = (ButtonControl[])Engine.Get(menu, "buttons");
                s.Add("menu=" + menu.name + (buttons.Length > 0 ? ">" + menu.ActiveButton().name : ""));
                var tv = (Image)Engine.Get(menu, "levelSelectTV");
                if (tv != null && tv.sprite != null) s.Add("tv=" + tv.sprite.name);
            }

        // Each active slider prints its value to two decimals, e.g. Music=0.50.
        foreach (VolumeSliderControl slider in UnityEngine.Object.FindObjectsOfType<VolumeSliderControl>().Where(v => v.isActiveAndEnabled))
            s.Add(slider.name + "=" + ((Slider)Engine.Get(slider, "volumeSlider")).value.ToString("0.00", Invariant));
        // A closed level shows "closed" whatever its mark says. Otherwise the completeElement
        // object's own active flag decides between "complete" and "open".
        foreach (LevelSelector level in UnityEngine.Object.FindObjectsOfType<LevelSelector>().Where(l => l.isActiveAndEnabled))
            s.Add(level.name + "=" + (level.closedLevel ? "closed" : ((GameObject)Engine.Get(level, "completeElement")).activeSelf ? "complete" : "open"));

        // Level, cat and camera are reported only while a LevelEditor instance exists.
        if (LevelEditor.instance != null)
        {
            if (CoreController.instance != null) s.Add("level=" + CoreController.instance.currentLevel);
            PlayerMovement cat = PlayerMovement.instance;
            // Shows the cat's room name and its position, then "hidden" when it is in full
            // stealth, e.g. cat=Hall(-6.0,0.0).
            s.Add("cat=" + cat.PlayerRoom().name + F(cat.transform.position) + (cat.IsInFullStealth() ? " hidden" : ""));
            if (CameraController.instance != null) s.Add("camera=" + F(CameraController.instance.transform.position));
        }

        UIController ui = UIController.instance;
        if (ui != null)
        {
            if (ui.pressAction.gameObject.activeSelf) s.Add("prompt=press");
            if (ui.progressAction.gameObject.activeSelf) s.Add("progress=" + ui.progressAction.slider.fillAmount.ToString("0.00", Invariant));
            if (ui.freeCameraWindow.activeSelf) s.Add("freecamera");
            if (ui.componentRequired.gameObject.activeSelf)
                s.Add("required=" + ((Image)Engine.Get(ui.componentRequired, "avatar")).sprite?.name);
        }

        InventorySystem inventory = InventorySystem.instance;
        // The inventory is shown only when it has at least one slot. While it is open, the
        // selected slot is bracketed, e.g. inventory=Key,[Flower].
        if (inventory != null && inventory.inventory_ui.Count > 0)
        {
            // The open flag and the selected index are private fields, read by their names as they
            // stand.
            bool open = (bool)Engine.Get(inventory, "openened");
            int selected = (int)Engine.Get(inventory, "selectedElement");
            s.Add("inventory=" + string.Join(",", inventory.inventory_ui.Select((slot, i) =>
                open && i == selected ? "[" + slot.MyElement().objName + "]" : slot.MyElement().objName)));
        }

        if (LevelEditor.instance != null && TimerTillLose.instance != null)
            s.Add("timer=" + ((Text)Engine.Get(TimerTillLose.instance, "timerText")).text);

        // Enemies are sorted by name so the output order is stable. Each shows its room and
        // position, its current element or "-", and its animator state when there is one.
        foreach (EnemyNPC_AI enemy in UnityEngine.Object.FindObjectsOfType<EnemyNPC_AI>().OrderBy(e => e.name))
        {
            string animation = enemy.GetComponentInChildren<Animator>()?.currentState;
            s.Add(enemy.name + "=" + enemy.currentRoom.name + F(enemy.transform.position) + ":" + (enemy.currentElement != null ? enemy.currentElement.name : "-")
                + (string.IsNullOrEmpty(animation) ? "" : "/" + animation));
        }

        // Only sticks with a nonzero axis are listed, so a joystick at rest adds nothing.
        foreach (Joystick stick in UnityEngine.Object.FindObjectsOfType<Joystick>().Where(j => j.isActiveAndEnabled && (j.Horizontal != 0 || j.Vertical != 0)))
            s.Add(stick.name + "=(" + stick.Horizontal.ToString("0.00", Invariant) + "," + stick.Vertical.ToString("0.00", Invariant) + ")");
        // The example body prints x and z, not x and y.
        foreach (JoystickPlayerExample body in UnityEngine.Object.FindObjectsOfType<JoystickPlayerExample>())
            s.Add(body.name + "=(" + F(body.transform.position.x) + "," + F(body.transform.position.z) + ")");

        // Pause, lose and win are reported only while a CoreController exists.
        if (CoreController.instance != null)
        {
            if (CoreController.instance.gameOnPause) s.Add("paused");
            if (ui.loseMenu.activeSelf) s.Add("lose");
            if (ui.winMenu.activeSelf) s.Add("win");
        }
        // The current language comes last.
        if (LocalizationSystem.instance != null) s.Add("lang=" + LocalizationSystem.instance.language);
        return string.Join(" ", s);
    }
}
