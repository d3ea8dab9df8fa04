/*
 * Runs the game from the console: registers the scene builders, asks for MainMenu, keeps one
 * object across scene loads and calls Host.Frame on a 60-per-second schedule. A background thread
 * queues each typed line, trimmed and lowercased. The kept object's behaviour empties the queue in
 * its Update, so commands act inside a frame. The loop ends once Host.quit is set, or once input
 * has ended and no typed line is left.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// The start: plays the engine's part. Loads MainMenu and runs 60 frames a second until the game
/// quits or the typed input ends; one command a line, see Command.
/// </summary>
public static class Program
{
    static readonly ConcurrentQueue<string> typed = new ConcurrentQueue<string>();
    static volatile bool ended;

    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        // Kept so that scene loads do not destroy the behaviour that hands commands over.
        Object.DontDestroyOnLoad(new GameObject("EventSystem").AddComponent<EventSystem>().gameObject);
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;) typed.Enqueue(line.Trim().ToLowerInvariant());
            ended = true;
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        for (long frame = 0; !Host.quit && !(ended && typed.IsEmpty); frame++)
        {
            Host.Frame(1f / 60);
            // Frames 59, 119 and so on: one status line per 60 frames.
            if (frame % 60 == 59) Status();
            // Due time of the next frame, counted from the start so delays do not add up: frame 59
            // is due at 60 * 1000 / 60 = 1000 ms. When the loop is late, frames run without
            // sleeping.
            long wait = (frame + 1) * 1000 / 60 - clock.ElapsedMilliseconds;
            if (wait > 0) Thread.Sleep((int)wait);
        }
    }

    // Hands typed commands to the game in its Update, as the engine's event system does.
    class EventSystem : MonoBehaviour
    {
        void Update()
        {
            while (typed.TryDequeue(out var command)) Command(command);
        }
    }

    /// <summary>
    /// A guarded case whose condition fails falls to the later plain case of the same word, which
    /// prints why nothing happened.
    /// </summary>
    static void Command(string command)
    {
        var menu = Object.FindObjectsOfType<MenuController>().FirstOrDefault();
        var game = GameManager.Instance;
        bool canvas = game != null && game.overCanva.activeSelf;
        switch (command)
        {
            // An empty line, Enter alone, acts as Space.
            case "":
            case "space": Host.Press(KeyCode.Space); break;
            case "click": Host.Press(KeyCode.Mouse0); break;
            case "new" when menu != null: menu.ChangeScene(); break;
            case "quit" when menu != null: menu.QuitGame(); break;
            case "restart" when canvas: game.Restart(); break;
            case "menu" when canvas: game.Menu(); break;
            case "new":
            case "quit": Console.WriteLine("no menu here"); break;
            case "restart":
            case "menu": Console.WriteLine("the game-over canvas is hidden"); break;
            default: Console.WriteLine("commands: space (or Enter), click, new, quit, restart, menu"); break;
        }
    }

    static void Status()
    {
        var game = GameManager.Instance;
        var player = Object.FindObjectsOfType<ball>().FirstOrDefault();
        var scenery = Object.FindObjectsOfType<MoveAndDestroy>();
        Console.WriteLine($"[{Host.scene}] score {(game.score.enabled ? game.score.text : "hidden")}, speed {game.speed:0.00}, " +
            $"ball y {(player != null ? player.transform.position.y.ToString("0.00") : "-")}, " +
            $"walls {Object.FindObjectsOfType<MoveWall>().Length}, pickups {Object.FindObjectsOfType<Arrow>().Length}, " +
            $"clouds {scenery.Count(s => s.transform.position.y > 0)}, stars {scenery.Count(s => s.transform.position.y < 0)}, " +
            $"game-over canvas {(game.overCanva.activeSelf ? "shown" : "hidden")}");
    }
}
