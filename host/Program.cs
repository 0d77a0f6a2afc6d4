// The start: plays the engine's part for the game's scripts. It loads the main scene, sets up
// Play Games, prints the version and runs frames of 1/60 s as typed commands say.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Printed at start and again for any unknown command.
    /// </summary>
    private const string Commands = "Commands: new [delay], wait SECONDS, tap N, drag DX, esc, skip, achieve TEXT, pause, resume, restart, look, quit";

    /// <summary>
    /// Set by Start. Run and Look read it, so Start must run before either.
    /// </summary>
    public static GameController controller;

    public static void Main()
    {
        Start();
        Console.WriteLine(Commands);
        string line;
        // Ends at end of input or when Run returns false after quit.
        while ((line = Console.ReadLine()) != null && Run(line))
        {
        }
    }

    public static void Start()
    {
        controller = MainScene.Load();
        controller.OnTreeSpawned += (sender, e) => Console.WriteLine("Tree spawned at x=" + e.TreeSpawnPosX.ToString("F3", CultureInfo.InvariantCulture));
        controller.OnGameOver += (sender, e) => Console.WriteLine("Game over");
        controller.OnGameComplete += (sender, e) => Console.WriteLine("Game complete");
        GooglePlayController.Instance.Setup();
        Console.WriteLine("Version " + CurrentBundleVersion.version);
        // One frame, so the Start methods run before the first command.
        Wait(1 / 60f);
    }

    private static void Wait(float seconds)
    {
        // Runs round(seconds × 60) frames. For example, wait 0.5 runs 30 frames, while anything
        // under 1/120 s rounds to 0 frames and does nothing.
        for (int frame = 0; frame < Math.Round(seconds * 60); frame++)
            Engine.Step(1 / 60f);
    }

    /// <summary>Carries out one command; false after quit.</summary>
    public static bool Run(string line)
    {
        // Splits at the first space only, so "achieve First try" has the argument "First try".
        string[] words = line.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1] : null;
        // Looked up on every command. FindObjectOfType finds only objects that are active in the
        // hierarchy.
        DEBUGMENU debugMenu = UnityEngine.Object.FindObjectOfType<DEBUGMENU>();
        try
        {
            switch (words[0])
            {
                // With no argument, a delay of 1 is passed.
                case "new": controller.NewGame(argument == null ? 1 : Number(argument)); break;
                case "wait": Wait(Number(argument)); break;
                case "tap":
                    // A bad index throws FormatException, and an index outside the list throws
                    // ArgumentOutOfRangeException. The catch below reports either one.
                    controller.waveManager.trees[int.Parse(argument)].coconutSpawner.gameObject.SendMessage("OnMouseDown");
                    Wait(1 / 60f);
                    break;
                case "drag":
                    // A single touch at the screen centre for one frame, because Step clears
                    // touches afterwards. CameraScroller subtracts the delta, so drag 100 moves
                    // the camera to x - 100.
                    Input.touches = new[] { new Touch { position = new Vector2(960, 540), deltaPosition = new Vector2(Number(argument), 0) } };
                    Wait(1 / 60f);
                    break;
                case "esc":
                    // Step clears keysDown at the end of the frame, so Escape counts as pressed
                    // for this one frame only.
                    Input.keysDown.Add(KeyCode.Escape);
                    Wait(1 / 60f);
                    break;
                // Must come before the plain skip and achieve cases, which would otherwise run
                // while the menu is closed.
                case "skip" or "achieve" when !debugMenu.menu.activeSelf: Console.WriteLine("The debug menu is closed: esc opens it"); break;
                case "skip": controller.SkipWave(); break;
                case "achieve": controller.ShowTestAchievementPopup(argument); break;
                case "pause": controller.PauseGame(); break;
                case "resume": controller.ResumeGame(); break;
                case "restart": controller.RestartGame(); break;
                case "look": Look(debugMenu); break;
                // Sent only to active objects before the loop stops.
                case "quit": Engine.Broadcast("OnApplicationQuit"); return false;
                case "": break;
                default: Console.WriteLine(Commands); break;
            }
        }
        catch (Exception e) when (e is FormatException or ArgumentException or NullReferenceException)
        {
            Console.WriteLine("Cannot do '" + line.Trim() + "': " + e.Message);
        }
        return true;
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses whatever the system locale is.
    /// </summary>
    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    private static string OnOff(bool on) => on ? "on" : "off";

    /// <summary>Prints what the screen shows.</summary>
    private static void Look(DEBUGMENU debugMenu)
    {
        Console.WriteLine($"{controller.waveLabel.text} | Score: {controller.scoreLabel.text} | Health: {controller.healthBar.bar.fillAmount:0.00} | {controller.state}");
        foreach (Popup popup in controller.popupHelper.GetComponentsInChildren<Popup>())
            Console.WriteLine($"Popup: \"{popup.text}\" ({popup.state})");
        for (int i = 0; i < controller.waveManager.trees.Count; i++)
        {
            Tree tree = controller.waveManager.trees[i];
            Console.WriteLine($"Tree {i} at x={tree.transform.localPosition.x + 0:F0}: " + string.Join(", ", tree.spawnGroup.monkeys
                .Select(m => $"{m.GetType().Name} {m.state} y={m.transform.localPosition.y:F0}")));
        }
        // A destroyed sound instance compares equal to null, so it reads as off.
        Console.WriteLine($"Warning: left {OnOff(controller.warningIndicatorLeft.alpha > 0)}, right {OnOff(controller.warningIndicatorRight.alpha > 0)}, sound {OnOff(controller.indicatorSoundInstance != null)}");
        CameraScroller scroller = UnityEngine.Object.FindObjectOfType<CameraScroller>();
        Console.WriteLine($"Camera x={scroller.transform.localPosition.x:F0}, scrolling {OnOff(scroller.enabled)} | Music: {(controller.musicInstance != null ? controller.musicInstance.name : "none")} | Debug menu: {(debugMenu.menu.activeSelf ? "open" : "closed")}");
        Clouds clouds = UnityEngine.Object.FindObjectOfType<Clouds>();
        DrinkingMonkey drinking = UnityEngine.Object.FindObjectOfType<DrinkingMonkey>();
        Console.WriteLine($"Clouds x={clouds.cloudLeft.transform.localPosition.x:F0} and {clouds.cloudRight.transform.localPosition.x:F0} | Drinking monkey: {drinking.GetComponent<UISprite>().spriteName}");
        AchievementManager achievements = AchievementManager.Instance;
        // Entries with an empty key are left out of the list, but not out of the total.
        Console.WriteLine("Deaths: " + string.Join(", ", achievements.monkeyDeaths.Where(p => p.Key != "").Select(p => p.Key + " " + p.Value))
            + " | total " + achievements.totalMonkeyDeathCount);
    }
}
