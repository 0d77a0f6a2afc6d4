using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The tests share the engine's static state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game as the start does, with its own prefs and a seeded Random.</summary>
public abstract class GameTest : IDisposable
{
    protected static readonly string prefsFile = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid() + ".prefs");
    protected readonly StringWriter output = new StringWriter();
    private readonly TextWriter console = Console.Out;

    [ModuleInitializer]
    internal static void UseOwnPrefsFile() => Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);

    protected GameTest()
    {
        Engine.Clear();
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(7);
        Console.SetOut(output);
        Program.Start();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Assert.DoesNotContain("Exception:", output.ToString());
    }

    protected static GameController Game => Program.controller;
    protected static List<Tree> Trees => Game.waveManager.trees;
    protected static Popup[] Popups => Game.popupHelper.GetComponentsInChildren<Popup>();
    protected static Monkey[] MonkeysOf(int tree) => tree < Trees.Count ? Trees[tree].spawnGroup.monkeys.ToArray() : new Monkey[0];

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands)
            Program.Run(command);
    }

    /// <summary>Runs frames until the condition holds, at most for the given seconds.</summary>
    protected static bool WaitFor(Func<bool> condition, float seconds = 30)
    {
        for (int frame = 0; frame < seconds * 60 && !condition(); frame++)
            Engine.Step(1 / 60f);
        return condition();
    }

    /// <summary>A new game unless one is playing, then the debug menu's skip until the wave (1 based) is in play.</summary>
    protected static void PlayWave(int wave)
    {
        if (Game.state != GameController.State.Playing)
            Run("new 0.1");
        Run("esc");
        for (int index = 0; index < wave; index++)
        {
            Assert.True(WaitFor(() => Game.waveManager.currentWaveIndex == index && Popups.Length == 0));
            if (index < wave - 1)
                Run("skip");
        }
    }

    /// <summary>Taps the tree whenever no coconut is falling, until the condition holds.</summary>
    protected static bool TapUntil(int tree, Func<bool> condition, float seconds = 20) => WaitFor(() =>
    {
        if (UnityEngine.Object.FindObjectOfType<Coconut>() == null && MonkeysOf(tree).Length > 0)
            Run("tap " + tree);
        return condition();
    }, seconds);
}
