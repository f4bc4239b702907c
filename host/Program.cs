/*
 * Drives the game from standard input. It loads the scene and steps the engine for 1.5 seconds
 * before the first prompt. After that it passes each line to Execute until input ends or a line
 * reads "quit". Execute splits the line on spaces and uses the first word to pick an action on a
 * named active object: send a message, click or type into UI, drag on the in-game canvas, step
 * time, switch reachability, or print an object tree. The drag field carries one pointer from a
 * "drag" to the next "release". Every exception a command throws is printed, so a bad line never
 * ends the loop.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: loads the scene, runs the loop until the menu has settled, then reads
/// one command a line from standard input.
/// </summary>
public static class Program
{
    /// <summary>
    /// Each engine step advances one sixtieth of a second, and Wait turns seconds into whole steps
    /// at this rate.
    /// </summary>
    const float FrameTime = 1f / 60f;
    /// <summary>
    /// Screen point where every drag starts; the drag offsets are added to it.
    /// </summary>
    static readonly Vector2 pressPoint = new Vector2(300f, 500f);
    /// <summary>
    /// Pointer of the last "drag", kept so "release" can end it on the same object; null while no
    /// drag is open.
    /// </summary>
    static PointerEventData drag;

    public static void Main()
    {
        Scene.Load();
        // 1.5 seconds at 60 steps a second gives 90 engine steps before the prompt.
        Wait(1.5f);
        Console.WriteLine("ready; type help for the commands");
        string line;
        // ReadLine returns null at end of input. Any other line, blank ones included, goes to
        // Execute.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            Execute(line);
    }

    public static void Wait(float seconds)
    {
        // Rounds to whole frames: Wait(0.01f) gives 0.6, so 1 step; Wait(0.005f) gives 0.3, so no
        // step at all.
        for (int i = 0; i < Mathf.RoundToInt(seconds * 60f); i++)
            Engine.Step(FrameTime);
    }

    public static void Execute(string line)
    {
        // RemoveEmptyEntries keeps runs of spaces from making empty words. The command word is
        // matched case-sensitively.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        // Missing words, unparsable numbers and missing objects or components all throw, and the
        // catch below reports them.
        try
        {
            switch (words[0])
            {
                case "send":
                    // The words after the method name are rejoined with single spaces and typed by
                    // Argument, so "send X M 2.5" passes the float 2.5. With no fourth word the
                    // argument is null.
                    Find(words[1]).SendMessage(words[2], words.Length > 3 ? Argument(string.Join(" ", words.Skip(3))) : null);
                    break;
                case "click":
                    Button button = Find(words[1]).GetComponent<Button>();
                    // A disabled button is reported instead of invoked, as a real press would be
                    // ignored.
                    if (button.interactable)
                        button.onClick.Invoke();
                    else
                        Console.WriteLine(words[1] + " is not interactable");
                    break;
                case "type":
                    Find(words[1]).GetComponent<InputField>().text = string.Join(" ", words.Skip(2));
                    break;
                case "drag":
                    // A new drag replaces any open one without ending it.
                    drag = new PointerEventData { position = pressPoint };
                    Find("InGameUIManager").GetComponent<IPointerDownHandler>().OnPointerDown(drag);
                    drag.position = pressPoint + new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                    // Relies on the down handler having set pointerDrag on the event; if it is
                    // null, the call throws and is printed as an error.
                    drag.pointerDrag.GetComponent<IDragHandler>().OnDrag(drag);
                    break;
                case "release":
                    // With no open drag, the null-conditional makes release do nothing.
                    drag?.pointerDrag.GetComponent<IEndDragHandler>().OnEndDrag(drag);
                    drag = null;
                    break;
                case "wait":
                    Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "net":
                    // Only "off" cuts the network; any other word, "on" included, makes it
                    // reachable.
                    Application.internetReachability = words[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                    break;
                case "show":
                    // A named object off both canvases also prints world positions. Without a
                    // name, each canvas that is active is printed.
                    if (words.Length > 1)
                        Show(Find(words[1]), "", !OnCanvas(Find(words[1]).transform));
                    else
                        foreach (string canvas in new[] { "MenuUIManager", "InGameUIManager" })
                            if (GameObject.Find(canvas) != null)
                                Show(GameObject.Find(canvas), "", false);
                    foreach (string label in GUI.Labels)
                        Console.WriteLine("label: " + label);
                    break;
                default:
                    // Any unknown word, "help" included, lands here.
                    Console.WriteLine("commands: send OBJECT METHOD [ARG], click OBJECT, type OBJECT TEXT, drag X Y, release, wait SECONDS, net on|off, show [OBJECT], quit");
                    break;
            }
        }
        catch (Exception e)
        {
            // GetBaseException unwraps wrappers such as those from reflection or SendMessage, so
            // the innermost message is printed.
            Console.WriteLine("error: " + e.GetBaseException().Message);
        }
    }

    /// <summary>
    /// GameObject.Find sees only active objects. Its null is turned into an exception that names
    /// the object.
    /// </summary>
    static GameObject Find(string name) => GameObject.Find(name) ?? throw new ArgumentException("no active object " + name);

    /// <summary>
    /// Order matters: "3" becomes an int, "2.5" and "1e3" become floats, "true" in any case becomes
    /// a bool, and anything else stays a string.
    /// </summary>
    static object Argument(string text)
    {
        if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
            return i;
        if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
            return f;
        if (bool.TryParse(text, out bool b))
            return b;
        return text;
    }

    /// <summary>
    /// Walks up the parents to the root; true if t or any ancestor carries either manager.
    /// </summary>
    static bool OnCanvas(Transform t) => t != null && (t.GetComponent<MenuUIManager>() != null || t.GetComponent<InGameUIManager>() != null || OnCanvas(t.parent));

    /// <summary>
    /// Prints an active object and its active children: texts, a button's state, an input's text,
    /// sprites and colours other than white, a label's text and font, the camera's size, and the
    /// position and scale of world objects.
    /// </summary>
    static void Show(GameObject go, string indent, bool world)
    {
        string info = go.name;
        Text text = go.GetComponent<Text>();
        if (text != null)
            info += " \"" + text.text + "\"";
        InputField input = go.GetComponent<InputField>();
        if (input != null)
            info += " [" + input.text + "]";
        Button button = go.GetComponent<Button>();
        if (button != null)
            info += button.interactable ? " (button)" : " (button, off)";
        Image image = go.GetComponent<Image>();
        if (image != null)
            info += Looks(image.sprite, image.color);
        SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
        if (renderer != null)
            info += Looks(renderer.sprite, renderer.color);
        TextMesh label = go.GetComponent<TextMesh>();
        if (label != null)
            info += $" \"{label.text}\" font {label.font?.name}";
        Camera camera = go.GetComponent<Camera>();
        if (camera != null)
            info += " size " + camera.orthographicSize;
        // Position and scale are cast to Vector2, so z is dropped.
        if (world)
            info += " at " + (Vector2)go.transform.position + " scale " + (Vector2)go.transform.localScale;
        PlayerController player = go.GetComponent<PlayerController>();
        if (player != null)
            info += $" mass {player.currentMass} {player.currentCharacterType}";
        Console.WriteLine(indent + info);
        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject child = go.transform.GetChild(i).gameObject;
            // Inactive children and their whole subtrees are skipped.
            if (child.activeSelf)
                Show(child, indent + "  ", world);
        }
    }

    /// <summary>
    /// A missing sprite or a white colour adds nothing, so only tinted objects show a colour.
    /// </summary>
    static string Looks(Sprite sprite, Color color) => (sprite != null ? " sprite " + sprite.name : "") + (color != Color.white ? " " + color : "");
}
