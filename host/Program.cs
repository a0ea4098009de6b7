/*
 * Drives the game without a real engine or device: Boot wires the scene builder and prefabs into
 * Engine, builds the kept objects and queues the first scene, then Main feeds each input line to
 * Run until Engine.QuitRequested is set, input ends or a quit command comes. Run turns a command
 * into changes to the shared Input state followed by Engine.Frame calls, so a command's effects
 * appear only in the frames it then runs. Show and Describe print the screen from Engine.Tree and
 * each object's components, in the same order Active uses to count the nth match.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host: does the engine's and the phone's part. It boots the game, then reads commands from
/// standard input, one a line, runs frames as they ask and shows the screen as text.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Boot();
        string line;
        // QuitRequested is tested before each read, so once a frame asks to quit no further line
        // is consumed.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && Run(line)) { }
    }

    /// <summary>The kept objects, the prefabs, then the first scene and its fade-in.</summary>
    public static void Boot()
    {
        // Must be set before the first frame, since Engine calls BuildScene when it handles the
        // queued scene.
        Engine.BuildScene = Scenes.Build;
        Scenes.RegisterPrefabs();
        // Runs inside Engine.Build, so each kept behaviour's Awake waits until every kept object
        // exists.
        Engine.Build(Scenes.Kept);
        SceneManager.LoadScene("scenes/Splash");
        // LoadScene only queues the name; the first of these 15 frames (0.25 × 60) builds Splash,
        // and the rest let its fade-in play.
        Wait(0.25f);
    }

    /// <summary>Carries out one command; false when the game should end.</summary>
    public static bool Run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return true;
        // Arguments after the command word, shifted by one: n[0] is w[1]. A word that isn't a
        // number becomes NaN, which fails every numeric guard below (NaN >= 0 and NaN >= 1 are
        // false), so bad input falls to the default branch.
        float[] n = w.Skip(1).Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
        switch (w[0])
        {
            case "quit": return false;
            // "wait 0.5" runs 30 frames; a negative or non-numeric time is refused.
            case "wait" when n.Length == 1 && n[0] >= 0: Wait(n[0]); break;
            // Two words press the first active match; a third picks the nth, truncated, so "click
            // btnHome 2.7" presses the second. A count below 1 or not a number is refused.
            case "click" when w.Length == 2 || w.Length == 3 && n[1] >= 1: Click(w[1], w.Length == 3 ? (int)n[1] : 1); break;
            case "drag" when n.Length == 4 && !n.Any(float.IsNaN):
                Drag(new[] { new Vector2(n[0], n[1]) }, new[] { new Vector2(n[2], n[3]) });
                break;
            case "drag" when n.Length == 8 && !n.Any(float.IsNaN):
                Drag(new[] { new Vector2(n[0], n[1]), new Vector2(n[2], n[3]) }, new[] { new Vector2(n[4], n[5]), new Vector2(n[6], n[7]) });
                break;
            case "key" when w.Length == 2 && w[1] == "escape":
                Input.PressEscape();
                Frames(1);
                break;
            case "show": Show(w.Length > 1 ? w[1] : null); break;
            default: Console.WriteLine("can't: " + line); break;
        }
        // A frame run by this command may itself have asked to quit, which also ends Main's loop.
        return !Engine.QuitRequested;
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count && !Engine.QuitRequested; i++) Engine.Frame();
    }

    /// <summary>
    /// Seconds become frames at 60 a second, rounded: 0.25 gives 15, while 0.004 gives 0 and runs
    /// nothing.
    /// </summary>
    static void Wait(float seconds) => Frames((int)Math.Round(seconds * 60));

    /// <summary>
    /// nth is 1-based and counts only active objects of that name, in Tree order; fewer than nth
    /// matches gives null.
    /// </summary>
    static GameObject Active(string name, int nth) =>
        Engine.Tree().Select(t => t.go).Where(go => go.name == name && go.activeInHierarchy).Skip(nth - 1).FirstOrDefault();

    /// <summary>Presses the object: its EventTriggers' OnPointerDown, then its Button; one frame runs.</summary>
    static void Click(string name, int nth)
    {
        var go = Active(name, nth);
        if (go == null)
        {
            Console.WriteLine("no active object " + name + (nth > 1 ? " " + nth : ""));
            return;
        }
        try
        {
            // The component list is copied first because a handler may add or remove components;
            // an exception from any handler is reported, the handlers after it in this block are
            // skipped, and the frame still runs.
            foreach (var trigger in Engine.Components(go).OfType<EventTrigger>().ToList()) trigger.OnPointerDown(new PointerEventData());
            go.GetComponent<Button>()?.onClick.Invoke();
        }
        catch (Exception e) { Engine.Report(e); }
        Frames(1);
    }

    /// <summary>
    /// One finger (the mouse) or two fingers go down, move in a straight line over ten frames and
    /// lift. Positions are screen pixels, y up.
    /// </summary>
    static void Drag(Vector2[] from, Vector2[] to)
    {
        const int steps = 10;
        Vector2 Along(int finger, float f) => from[finger] + (to[finger] - from[finger]) * f;
        Touch[] At(float f, TouchPhase phase) =>
            from.Select((p, i) => new Touch { position = Along(i, f), phase = phase }).ToArray();
        // One finger drives the mouse: press at from[0], ten moves reaching to[0] at the tenth,
        // then release, twelve frames in all. From (0,0) to (100,50) the moves pass (10,5),
        // (20,10) up to (100,50).
        if (from.Length == 1)
        {
            Input.MoveMouse(from[0]);
            Input.SetMouseButton(true);
            Frames(1);
            for (int i = 1; i <= steps; i++)
            {
                Input.MoveMouse(Along(0, i / (float)steps));
                Frames(1);
            }
            Input.SetMouseButton(false);
            Frames(1);
            return;
        }
        // Two fingers use touches: Began at the start points, ten Moved steps, then Ended at the
        // end points, again twelve frames.
        Input.touches = At(0, TouchPhase.Began);
        Frames(1);
        for (int i = 1; i <= steps; i++)
        {
            Input.touches = At(i / (float)steps, TouchPhase.Moved);
            Frames(1);
        }
        Input.touches = At(1, TouchPhase.Ended);
        Frames(1);
    }

    /// <summary>The active objects (all, or one's subtree), one a line, indented by depth.</summary>
    static void Show(string name)
    {
        var tree = Engine.Tree().ToList();
        // Only the first active object of that name is shown; FindIndex gives -1 when none
        // matches.
        int start = name == null ? 0 : tree.FindIndex(t => t.go.name == name && t.go.activeInHierarchy);
        if (start < 0)
        {
            Console.WriteLine("no active object " + name);
            return;
        }
        int top = tree[start].depth;
        for (int i = start; i < tree.Count; i++)
        {
            var (go, depth) = tree[i];
            // Tree lists each subtree right after its root, so the subtree ends at the first later
            // entry no deeper than the start.
            if (name != null && i > start && depth <= top) break;
            // Inactive objects are left out, and so are their children, since activeInHierarchy is
            // false under an inactive parent.
            if (go.activeInHierarchy) Console.WriteLine(new string(' ', 2 * depth) + go.name + Describe(go));
        }
    }

    /// <summary>
    /// At most two decimals with a point separator: 1 prints "1", 0.333 prints "0.33".
    /// </summary>
    static string F(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);

    static string Describe(GameObject go)
    {
        string s = "";
        foreach (var c in Engine.Components(go))
            switch (c)
            {
                case Text t: s += " text \"" + t.text + "\""; break;
                case Image img:
                    s += img.enabled ? " image " + (img.overrideSprite?.name ?? "none") + " alpha " + F(img.color.a) : " image off";
                    break;
                case CanvasGroup g: s += " group alpha " + F(g.alpha); break;
                case LineRenderer l:
                    // Only the first colour key and the first alpha key are shown; an empty key
                    // list gives the key type's default.
                    var key = l.colorGradient.colorKeys.FirstOrDefault().color;
                    s += " line " + l.positionCount + " points " + key.Hex() + " alpha " + F(l.colorGradient.alphaKeys.FirstOrDefault().alpha);
                    break;
                case ParticleSystem p:
                    var particles = new ParticleSystem.Particle[p.particleCount];
                    p.GetParticles(particles);
                    // With no particles nothing is added; otherwise the mean start alpha and the
                    // mean position are shown.
                    if (particles.Length > 0)
                        s += " particles " + particles.Length + " alpha " + F(particles.Average(q => q.startColor.a)) + " around " +
                            particles.Aggregate(Vector3.zero, (sum, q) => sum + q.position) / particles.Length;
                    break;
                case SpriteRenderer r: s += " sprite alpha " + F(r.color.a); break;
                case AudioSource a: s += " audio " + (a.clip ? a.clip.name : "none") + (a.isPlaying ? " playing" : " stopped"); break;
            }
        // Offsets shorter than 0.005 are left out.
        if (go.transform.localPosition.magnitude >= 0.005f) s += " at " + go.transform.localPosition;
        // The struct's Equals compares fields exactly, so any rotation that is not exactly
        // (0,0,0,1) is printed.
        if (!go.transform.localRotation.Equals(Quaternion.identity)) s += " rot " + go.transform.localRotation;
        return s;
    }
}
