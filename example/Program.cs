// The host's part, as the engine would do it: points the Unity stand-in at the Resources and PlayerPrefs
// folders, registers the scenes, starts scene 0 and runs the frame loop, passing typed lines to its input.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using LostInBardo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Kept between status lines, so the last phrase stays shown after its bubble is gone; empty
    /// until a bubble has been seen.
    /// </summary>
    private static string _lastPhrase = "";

    /// <summary>
    /// An optional first argument replaces the PlayerPrefs folder and an optional second one
    /// replaces the feedback URL; every command after startup ends with one status line unless it
    /// was rejected or quits.
    /// </summary>
    public static void Main(string[] args)
    {
        UnityHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        UnityHost.PlayerPrefsPath = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "PlayerPrefs");
        if (args.Length > 1)
        {
            // Set before any scene is built, because BuildFeedback copies FeedbackUrl into the
            // form's _url when it builds the form, and a later change would not reach that form.
            Scenes.FeedbackUrl = args[1];
        }
        Scenes.Register();
        SceneManager.LoadScene(0);
        // The first frame: GameEntryPoint hides the player and the inventory and starts loading the level.
        UnityHost.Frame();
        PrintStatus();
        // Lets a second pass before the second status line, so the level whose loading the first
        // frame started can show.
        UnityHost.Seconds(1);
        PrintStatus();

        Console.WriteLine("Type: click X Y | rclick X Y | key NAME | wheel N | wait SECONDS | press NAME | set NAME VALUE | quit");
        string line;
        // Ends when the game asks to quit or when input ends, since ReadLine returns null at end
        // of input.
        while (!UnityHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Runs of spaces give no empty words, and a blank line is skipped without a status
            // line.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            switch (words[0])
            {
                case "click":
                case "rclick":
                    // Button 0 is the left button and 1 the right one; coordinates go through
                    // Number, so "12.5" parses the same on every machine.
                    UnityHost.Click(new Vector2(Number(words[1]), Number(words[2])), words[0] == "click" ? 0 : 1);
                    UnityHost.Seconds(0.1f);
                    break;
                case "key":
                    KeyCode key;
                    // Case is ignored, so "escape" names KeyCode.Escape; an unknown name prints a
                    // message and skips the status line.
                    if (!Enum.TryParse(words[1], true, out key))
                    {
                        Console.WriteLine("Unknown key: " + words[1]);
                        continue;
                    }
                    // Down, a frame, up, a frame: GetKeyDown sees the key in the first frame, and
                    // the release keeps it from staying held into later commands.
                    UnityHost.KeyDown(key);
                    UnityHost.Frame();
                    UnityHost.KeyUp(key);
                    UnityHost.Frame();
                    break;
                case "wheel":
                    UnityHost.Scroll(Number(words[1]));
                    UnityHost.Frame();
                    break;
                case "wait":
                    // Time runs as on a player's machine, so a web request has its time to finish.
                    var clock = Stopwatch.StartNew();
                    // One frame per sixtieth of a second, at least one: "wait 0.5" runs 30 frames,
                    // and "wait 0" still runs 1.
                    for (int frame = 1; frame <= Math.Max(1, (int)Math.Round(Number(words[1]) * 60)); frame++)
                    {
                        UnityHost.Frame();
                        // Frame n is due n*1000/60 ms after the start; frame 30 is due at 500 ms.
                        // A frame that is already late sleeps 0, so frames catch up.
                        Thread.Sleep(Math.Max(0, frame * 1000 / 60 - (int)clock.ElapsedMilliseconds));
                    }
                    break;
                case "press":
                    // The event system sends a click to the button or toggle under the pointer.
                    var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == words[1] && b.enabled && b.interactable);
                    var toggle = UnityEngine.Object.FindObjectsOfType<Toggle>().FirstOrDefault(t => t.name == words[1] && t.interactable);
                    if (button == null && toggle == null)
                    {
                        Console.WriteLine("No button or toggle that can be pressed now named " + words[1]);
                        continue;
                    }
                    // When a button and a toggle share the name, the button gets the click.
                    if (button != null)
                    {
                        button.onClick.Invoke();
                    }
                    else
                    {
                        toggle.isOn = !toggle.isOn;
                    }
                    UnityHost.Frame();
                    break;
                case "set":
                    // A slider wins over a text field of the same name.
                    var slider = UnityEngine.Object.FindObjectsOfType<Slider>().FirstOrDefault(c => c.name == words[1]);
                    var field = UnityEngine.Object.FindObjectsOfType<InputField>().FirstOrDefault(c => c.name == words[1]);
                    if (slider != null)
                    {
                        slider.value = Number(words[2]);
                    }
                    else if (field != null)
                    {
                        // Everything after the name becomes the text, joined by single spaces:
                        // "set Input hello   world" gives "hello world".
                        field.text = string.Join(" ", words.Skip(2));
                    }
                    else
                    {
                        Console.WriteLine("No slider or text field shown named " + words[1]);
                        continue;
                    }
                    UnityHost.Frame();
                    break;
                case "quit":
                    UnityHost.Quit();
                    return;
                default:
                    Console.WriteLine("Unknown command: " + words[0]);
                    continue;
            }
            // A command can lead the game to ask to quit; the loop then ends without a status
            // line, and Quit below still runs.
            if (UnityHost.QuitRequested)
            {
                break;
            }
            PrintStatus();
        }
        UnityHost.Quit();
    }

    /// <summary>
    /// Invariant culture, so a dot is always the decimal point.
    /// </summary>
    private static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// One line: scene, player position, item in hand, inventory, last phrase; the menu or the form shown, with
    /// its texts and values.
    /// </summary>
    private static void PrintStatus()
    {
        // With no bubble on screen the previous phrase is kept.
        var bubble = UnityEngine.Object.FindObjectsOfType<TextBubble>().LastOrDefault();
        if (bubble != null)
        {
            _lastPhrase = bubble.Text;
        }
        var player = PlayerController.Instance.transform.position;
        // " hidden" follows the player position while the Sprite child is inactive.
        var shown = PlayerController.Instance.player.activeSelf ? "" : " hidden";
        // "(hidden) " goes before the inventory list while the inventory's CanvasGroup alpha is 0.
        var inventoryShown = GameObject.FindWithTag("Inventory").GetComponent<CanvasGroup>().alpha > 0 ? "" : "(hidden) ";
        var hand = InterfaceManager.Instance.CurrentlyDragged;
        // Cells without an item, and cells not active in the hierarchy, are left out.
        var inventory = InventoryData.Instance.GetInventoryContents().Where(cell => cell.Item != null && cell.gameObject.activeInHierarchy)
            .Select(cell => string.Format(CultureInfo.InvariantCulture, "{0} x{1} at ({2:0.0}, {3:0.0})",
                cell.ItemId, cell.Count, cell.transform.position.x, cell.transform.position.y));
        // Placeholders {6} and {7} come out of order: e.g. "[scene 2_Kitchen] player (-7.0, -7.0)
        // | hand: Bread x1 | inventory: Knife x1 at (-12.0, -10.0) | phrase: ...".
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
            "[scene {0}] player ({1:0.0}, {2:0.0}){6} | hand: {3} | inventory: {7}{4} | phrase: {5}",
            SceneManager.GetActiveScene().name, player.x, player.y,
            hand != null ? hand.Item_Id + " x" + InterfaceManager.Instance.CurrentlyDraggedCount : "-",
            string.Join(", ", inventory), _lastPhrase, shown, inventoryShown) + Arrows() + Shown());
    }

    /// <summary>
    /// The inventory arrows' world points while the inventory has more than one page.
    /// </summary>
    private static string Arrows()
    {
        var arrows = UnityEngine.Object.FindObjectsOfType<InventoryArrow>().Select(arrow => string.Format(CultureInfo.InvariantCulture,
            "{0} at ({1:0.0}, {2:0.0})", arrow.name, arrow.transform.position.x, arrow.transform.position.y));
        // Nothing is added when no arrow exists.
        return arrows.Any() ? " | arrows: " + string.Join(", ", arrows) : "";
    }

    /// <summary>
    /// The main menu's view or the feedback form, while shown, with the texts and values on it.
    /// </summary>
    private static string Shown()
    {
        // GameObject.Find returns only active objects, so a hidden menu or form is not found, and
        // the menu comes first when both are shown.
        var root = GameObject.Find("MainMenu") ?? GameObject.Find("Feedback");
        if (root == null)
        {
            return "";
        }
        var menu = root.GetComponent<MainMenuView>();
        // The menu's current view is read from its private field _currentView by name.
        var title = menu != null ? "menu, view " + UnityHost.Get<GameObject>(menu, "_currentView").name : "feedback form";
        // GetComponentsInChildren skips inactive children by default, so the controls of hidden
        // views are not listed.
        var parts = root.GetComponentsInChildren<MonoBehaviour>().Select(ui =>
        {
            switch (ui)
            {
                case Text text:
                    return ui.name + ": " + text.text.Replace("\n", " ");
                case Slider slider:
                    return string.Format(CultureInfo.InvariantCulture, "{0} {1:0.00}", ui.name, slider.value);
                case Toggle toggle:
                    return ui.name + (toggle.isOn ? " on" : " off");
                case InputField input:
                    return ui.name + ": " + input.text;
                default:
                    return null;
            }
        }).Where(part => part != null);
        return " | " + title + ": " + string.Join(", ", parts);
    }
}
