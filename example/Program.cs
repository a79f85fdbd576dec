/*
 * Drives the game from text: each non-empty line from standard input is echoed, split into words
 * and turned into simulated input frames through Engine and Input. Start points saves at a folder,
 * records the Hill builder and builds Entre. Run then loops until input ends, the word quit is
 * read, or the game asks to quit. Gestures set mouse and touch state before each Engine.Frame, so
 * press, move and release land on separate frames. A malformed number or a missing argument prints
 * a question mark with the line, and reading goes on.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The host: does Unity's part. It builds the scene "Entre" (and "Hill" when the game loads it),
/// runs the frames and turns typed lines into input. SAVE_DIR and SERVER_URL set the save folder
/// and the server's address.
/// </summary>
public static class Host
{
    public static int Main()
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Start(Environment.GetEnvironmentVariable("SAVE_DIR"), Environment.GetEnvironmentVariable("SERVER_URL"));
        Run(Console.In);
        return 0;
    }

    public static void Start(string saveDir, string serverUrl)
    {
        // An unset or empty SAVE_DIR falls back to a folder named save, made absolute against the
        // working directory.
        Engine.SetPersistentDataPath(Path.GetFullPath(string.IsNullOrEmpty(saveDir) ? "save" : saveDir));
        // When SERVER_URL is unset, the default address in Scenes.ServerUrl stays in force; it
        // must be set here, before BuildEntre reads it.
        if (!string.IsNullOrEmpty(serverUrl)) Scenes.ServerUrl = serverUrl;
        // Hill's builder is recorded before Entre is built, so it is in place whatever Entre's
        // components do as they wake.
        Engine.RegisterScene("Hill", Scenes.BuildHill);
        Scenes.BuildEntre();
    }

    public static void Run(TextReader input)
    {
        string line;
        // The quit check comes first, so a quit asked for by the game stops the loop before
        // another line is read.
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
        {
            // Empty entries are dropped, so runs of spaces separate words like one space and a
            // blank line is skipped without an echo.
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            if (words[0] == "quit") break;
            // Only parse failures and missing arguments, such as "tap 5" with no y, are caught;
            // any other exception from the game ends Run.
            try { Command(words); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("? " + line); }
        }
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same whatever the machine's locale.
    /// </summary>
    static float F(string s) => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);

    public static void Command(string[] w)
    {
        switch (w[0])
        {
            case "wait": Engine.Run(F(w[1])); break;
            // The words after click are joined again with single spaces, so an object name that
            // holds spaces can be clicked.
            case "click": Click(string.Join(" ", w.Skip(1))); break;
            case "tap": Tap(new Vector2(F(w[1]), F(w[2]))); break;
            case "drag": Drag(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4]))); break;
            case "pinch": Pinch(F(w[1])); break;
            // Scroll and key each run one frame right after setting their input; tilt runs none,
            // so it shows on the next wait or gesture.
            case "scroll": Input.SetScroll(F(w[1])); Engine.Frame(); break;
            case "tilt": Input.SetAcceleration(new Vector3(F(w[1]), F(w[2]), 0)); break;
            case "key": Input.PressKey(w[1]); Engine.Frame(); break;
            case "enable":
                // The first inactive object with that name, in Engine.Objects order, is woken;
                // active objects of the same name are passed over.
                var go = Engine.Objects.FirstOrDefault(o => o.name == w[1] && !o.activeSelf);
                if (go == null) Console.WriteLine("? no inactive object " + w[1]); else go.SetActive(true);
                break;
            case "show": Show(); break;
            default: Console.WriteLine("? " + string.Join(" ", w)); break;
        }
    }

    /// <summary>Mouse down, then up the next frame at the pointer's place; then the button or OnMouseDown.</summary>
    public static void Click(string name)
    {
        var go = Engine.Find(name);
        if (go == null) { Console.WriteLine("? no active object " + name); return; }
        // The pointer is not moved to the object: press and release happen wherever the mouse
        // already is, and the object is then reached directly rather than by a hit test.
        var at = (Vector2)Input.mousePosition;
        Input.SetMouse(at, true, true, false); Engine.Frame();
        Input.SetMouse(at, false, false, true); Engine.Frame();
        // A Button takes precedence; without one, an object with a 2D or 3D collider is sent
        // OnMouseDown, and any other object gets only the two mouse frames.
        var button = go.GetComponent<Button>();
        if (button != null)
        {
            // A disabled or non-interactable button has had its mouse frames but gets no select
            // and no onClick.
            if (!button.enabled || !button.interactable) return;
            // Select handlers on the object run before the click listeners.
            foreach (var s in go.GetComponents<ISelectHandler>()) s.OnSelect(new BaseEventData());
            button.onClick.Invoke();
        }
        else if (go.GetComponent<Collider2D>() != null || go.GetComponent<Collider>() != null)
            go.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
    }

    static Touch Finger(int id, Vector2 at, Vector2 delta, TouchPhase phase) =>
        new Touch { fingerId = id, position = at, deltaPosition = delta, phase = phase };

    public static void Tap(Vector2 at)
    {
        // Mouse and touch are both set, so scripts reading either see the tap; OnMouseDown goes to
        // every object Engine.ObjectsAt reports before the press frame runs.
        Input.SetMouse(at, true, true, false);
        Input.SetTouches(Finger(0, at, Vector2.zero, TouchPhase.Began));
        foreach (var hit in Engine.ObjectsAt(at)) hit.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
        Engine.Frame();
        Input.SetMouse(at, false, false, true);
        Input.SetTouches(Finger(0, at, Vector2.zero, TouchPhase.Ended));
        Engine.Frame();
    }

    static void Drag(Vector2 from, Vector2 to)
    {
        Input.SetMouse(from, true, true, false);
        Input.SetTouches(Finger(0, from, Vector2.zero, TouchPhase.Began));
        Engine.Frame();
        // Ten equal steps: a drag from (0,0) to (100,50) moves by (10,5) a frame, and each Moved
        // touch reports that step as its delta.
        var step = (to - from) / 10f;
        for (int i = 1; i <= 10; i++)
        {
            // Only the first frame has the down flag and only the last has up; the ten frames
            // between hold the button.
            Input.SetMouse(from + step * i, false, true, false);
            Input.SetTouches(Finger(0, from + step * i, step, TouchPhase.Moved));
            Engine.Frame();
        }
        Input.SetMouse(to, false, false, true);
        Input.SetTouches(Finger(0, to, Vector2.zero, TouchPhase.Ended));
        Engine.Frame();
    }

    static void Pinch(float d)
    {
        // Two fingers start 400 pixels apart about the screen centre, and each moves d/20 outward
        // for ten frames, so the gap changes by d in all: for d = 100 each moves 5 a frame and
        // they end 500 apart, and a negative d pinches in.
        var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
        var a = centre + Vector2.left * 200; var b = centre + Vector2.right * 200;
        Input.SetTouches(Finger(0, a, Vector2.zero, TouchPhase.Began), Finger(1, b, Vector2.zero, TouchPhase.Began));
        Engine.Frame();
        var step = Vector2.right * (d / 20f);
        for (int i = 1; i <= 10; i++)
        {
            Input.SetTouches(Finger(0, a - step * i, -step, TouchPhase.Moved), Finger(1, b + step * i, step, TouchPhase.Moved));
            Engine.Frame();
        }
        Input.SetTouches(Finger(0, a - step * 10, Vector2.zero, TouchPhase.Ended), Finger(1, b + step * 10, Vector2.zero, TouchPhase.Ended));
        Engine.Frame();
    }

    public static void Show()
    {
        // Each object active in the hierarchy is listed with its world position and, when it has
        // an enabled Text, its text with newlines escaped, so that every object stays on one
        // output line.
        foreach (var go in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            var text = go.GetComponent<Text>();
            Console.WriteLine("- " + go.name + " " + go.transform.position + (text != null && text.enabled ? " \"" + text.text.Replace("\n", "\\n") + "\"" : ""));
        }
    }
}
