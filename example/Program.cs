// The host's part, as the engine would do it: points the Unity stand-in at the Resources and PlayerPrefs
// folders, registers the scenes, starts scene 0 and runs the frame loop, passing typed lines to its input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using LostInBardo;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    private static string _lastPhrase = "";

    public static void Main(string[] args)
    {
        UnityHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        UnityHost.PlayerPrefsPath = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "PlayerPrefs");
        if (args.Length > 1)
        {
            Scenes.FeedbackUrl = args[1];
        }
        Scenes.Register();
        SceneManager.LoadScene(0);
        // The first frame: GameEntryPoint hides the player and the inventory and starts loading the level.
        UnityHost.Frame();
        PrintStatus();
        UnityHost.Seconds(1);
        PrintStatus();

        Console.WriteLine("Type: click X Y | rclick X Y | key NAME | wheel N | wait SECONDS | quit");
        string line;
        while (!UnityHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            switch (words[0])
            {
                case "click":
                case "rclick":
                    UnityHost.Click(new Vector2(Number(words[1]), Number(words[2])), words[0] == "click" ? 0 : 1);
                    UnityHost.Seconds(0.1f);
                    break;
                case "key":
                    KeyCode key;
                    if (!Enum.TryParse(words[1], true, out key))
                    {
                        Console.WriteLine("Unknown key: " + words[1]);
                        continue;
                    }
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
                    UnityHost.Seconds(Number(words[1]));
                    break;
                case "quit":
                    UnityHost.Quit();
                    return;
                default:
                    Console.WriteLine("Unknown command: " + words[0]);
                    continue;
            }
            PrintStatus();
        }
        UnityHost.Quit();
    }

    private static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// One line: scene, player position, item in hand, inventory, last phrase.
    /// </summary>
    private static void PrintStatus()
    {
        var bubble = UnityEngine.Object.FindObjectsOfType<TextBubble>().LastOrDefault();
        if (bubble != null)
        {
            _lastPhrase = bubble.Text;
        }
        var player = PlayerController.Instance.transform.position;
        var shown = PlayerController.Instance.player.activeSelf ? "" : " hidden";
        var inventoryShown = GameObject.FindWithTag("Inventory").GetComponent<CanvasGroup>().alpha > 0 ? "" : "(hidden) ";
        var hand = InterfaceManager.Instance.CurrentlyDragged;
        var inventory = InventoryData.Instance.GetInventoryContents().Where(cell => cell.Item != null)
            .Select(cell => string.Format(CultureInfo.InvariantCulture, "{0} x{1} at ({2:0.0}, {3:0.0})",
                cell.ItemId, cell.Count, cell.transform.position.x, cell.transform.position.y));
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
            "[scene {0}] player ({1:0.0}, {2:0.0}){6} | hand: {3} | inventory: {7}{4} | phrase: {5}",
            SceneManager.GetActiveScene().name, player.x, player.y,
            hand != null ? hand.Item_Id + " x" + InterfaceManager.Instance.CurrentlyDraggedCount : "-",
            string.Join(", ", inventory), _lastPhrase, shown, inventoryShown));
    }
}
