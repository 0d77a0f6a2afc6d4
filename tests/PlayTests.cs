/*
 * Plays the game end to end through the start's text commands, then checks the scene objects,
 * labels and printed output. GameTest clears the engine and prefs before each test, seeds
 * UnityEngine.Random with 7 and captures the console, so each test begins from the state the start
 * leaves. Time passes through the wait command or through WaitFor, which steps 1/60 second frames
 * until a condition holds or its limit in seconds runs out. One test instead runs the host twice
 * as a child process to check what survives between starts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>One test for each thing the game does, run from the start as a player runs it.</summary>
public class PlayTests : GameTest
{
    [Fact]
    public void StartLoadsTheSceneSetsUpPlayGamesNeverSignedInAndPrintsTheVersion()
    {
        Assert.Contains("Version 1.0.0", output.ToString());
        Assert.IsType<PlayGamesPlatform>(Social.Active);
        Assert.False(Social.localUser.authenticated);
        Assert.Equal(GameController.State.Stopped, Game.state);
        Assert.False(Object.FindObjectOfType<CameraScroller>().enabled);
    }

    [Fact]
    public void NewGameShowsTheFirstWaveThenItsTreeAndClimbingMonkeysAndASecondNewGameChangesNothing()
    {
        // The 0.6 second wait outlasts the 0.5 given to new; only then are the wave label and the
        // first popup checked, before any tree exists.
        Run("new 0.5");
        Assert.Equal("Music(Clone)", Game.musicInstance.name);
        Run("wait 0.6");
        Assert.Equal("Wave: 1", Game.waveLabel.text);
        Assert.Equal("Here comes Gibbs!", Popups.Single().text);
        Assert.Empty(Trees);

        // A second new while playing is refused: Assert.Same proves the music object was kept, and
        // the wave index and popup count stay as they were.
        GameObject music = Game.musicInstance;
        Run("new 0.5", "wait 0.6");
        Assert.Contains("Cannot start a new game", output.ToString());
        Assert.Same(music, Game.musicInstance);
        Assert.Equal(0, Game.waveManager.currentWaveIndex);
        Assert.Single(Popups);

        Assert.True(WaitFor(() => Trees.Count == 1));
        Assert.Contains("Tree spawned at x=0.000", output.ToString());
        Run("wait 2.5");
        Assert.Equal(2, MonkeysOf(0).Length);
        Assert.All(MonkeysOf(0), m => Assert.Equal(Monkey.State.Climbing, m.state));
        Assert.True(MonkeysOf(0).Max(m => m.transform.localPosition.y) > 100);
    }

    [Fact]
    public void EatingMonkeysDrainTheTreeUntilTheGameIsOver()
    {
        Run("new 0.1");
        Assert.True(WaitFor(() => Trees.Count == 1 && MonkeysOf(0).Any(m => m.state == Monkey.State.Eating)));
        float health = Game.health;
        // A drop between 0.45 and 0.55 over 0.5 seconds means about one health per second at this
        // stage; the bar's fill must equal health over maxHealth to four decimals.
        Run("wait 0.5");
        Assert.InRange(health - Game.health, 0.45f, 0.55f);
        Assert.Equal(Game.health / Game.maxHealth, Game.healthBar.bar.fillAmount, 4);

        Assert.True(WaitFor(() => Game.state == GameController.State.Stopped, 60));
        Assert.Contains("Game over", output.ToString());
        Assert.Equal("End Game Sound(Clone)", Game.musicInstance.name);
        Assert.All(MonkeysOf(0), m => Assert.Equal(Monkey.State.Quiet, m.state));
        Assert.False(Trees[0].enabled);
        // Handlers added after the game ends would count any goal still reached; none may fire in
        // the next half second.
        int goals = 0;
        foreach (Monkey monkey in MonkeysOf(0))
            monkey.OnGoalReached += (sender, e) => goals++;
        Run("wait 0.5");
        Assert.Equal(0, goals);
    }

    [Fact]
    public void ATappedCoconutFallsOnTheHighestMonkeyAndKillsIt()
    {
        Run("new 0.1");
        Assert.True(WaitFor(() => Trees.Count == 1));
        Run("tap 0");
        Coconut first = Object.FindObjectOfType<Coconut>();
        Assert.Equal(0, first.transform.localPosition.x, 3);
        Assert.True(WaitFor(() => first == null, 2));

        // Once two monkeys hold the tree again, the highest by world y is the one the second tap
        // must kill, scoring 1 and adding one SmallMonkey death.
        Assert.True(WaitFor(() => MonkeysOf(0).Length == 2));
        Monkey highest = MonkeysOf(0).OrderBy(m => m.transform.position.y).Last();
        int deaths = AchievementManager.Instance.GetMonkeyDeathCount("SmallMonkey");
        Run("tap 0");
        Assert.True(WaitFor(() => highest.isDead, 2));
        Assert.Single(MonkeysOf(0));
        Assert.Equal("1", Game.scoreLabel.text);
        Assert.Equal(deaths + 1, AchievementManager.Instance.GetMonkeyDeathCount("SmallMonkey"));
        Assert.True(WaitFor(() => highest == null, 3));

        Game.waveManager.DisableAllSpawns();
        Run("tap 0");
        Assert.Null(Object.FindObjectOfType<Coconut>());
    }

    [Fact]
    public void WavesFollowEachOtherWithTheirPopupsTreesAndMusicUntilTheGameIsComplete()
    {
        Run("new 0.1");
        Assert.True(WaitFor(() => Trees.Count == 1));
        Assert.True(TapUntil(0, () => Game.waveManager.currentWaveIndex == 1));
        Assert.Equal("Wave: 2", Game.waveLabel.text);
        Assert.Equal(new[] { "A new tree!", "null" }, Popups.Select(p => p.text).OrderBy(t => t));
        Assert.True(WaitFor(() => Trees.Count == 2));
        // Math.Abs leaves the second tree's side unchecked and fixes only its distance of 446 from
        // the first, which stands at 0.
        Assert.Equal(new[] { 0f, 446f }, Trees.Select(t => Math.Abs(t.transform.localPosition.x)));

        Run("esc", "skip");
        Assert.Equal("Special Enemy Music(Clone)", Game.musicInstance.name);
        Assert.True(WaitFor(() => Popups.Length == 0));
        Run("skip");
        Assert.True(WaitFor(() => Trees.Count == 3));
        Assert.Equal(-446, Trees[2].transform.localPosition.x);
        Assert.False(Object.FindObjectOfType<CameraScroller>().enabled);
        Run("skip");
        Assert.True(WaitFor(() => MonkeysOf(3).Length > 0));
        Run("wait 0.1");
        Assert.True(Object.FindObjectOfType<CameraScroller>().enabled);

        // Seven skips go from wave 5 to wave 12 with the game still running; the next skip ends
        // it, printing Game over before Game complete, so twelve waves make a full game.
        for (int wave = 5; wave < 12; wave++)
            Run("skip");
        Assert.DoesNotContain("Game over", output.ToString());
        Run("skip");
        string text = output.ToString();
        Assert.True(text.IndexOf("Game over") < text.IndexOf("Game complete"));
        Assert.Equal(GameController.State.Stopped, Game.state);
    }

    [Fact]
    public void AMonkeyOffScreenLightsTheIndicatorOnItsSideUntilNoneIsLeft()
    {
        PlayWave(6);
        Assert.True(WaitFor(() => MonkeysOf(4).Length == 2 && Game.indicatorSoundInstance != null));
        Assert.Equal(1, Game.warningIndicatorRight.alpha);
        Assert.Equal(0, Game.warningIndicatorLeft.alpha);

        // The drag of -300 keeps the right side lit; the further -400 turns it off and lights the
        // left, whose light goes out only once the third tree, standing at -446, has no monkeys
        // left.
        Run("drag -300", "wait 0.1");
        Assert.Equal(1, Game.warningIndicatorRight.alpha);
        Run("drag -400", "wait 0.1");
        Assert.Equal(0, Game.warningIndicatorRight.alpha);
        Assert.Equal(1, Game.warningIndicatorLeft.alpha);
        Assert.True(TapUntil(2, () => MonkeysOf(2).Length == 0));
        Run("wait 0.1");
        Assert.Equal(0, Game.warningIndicatorLeft.alpha);
        Assert.True(Game.indicatorSoundInstance == null);
    }

    [Fact]
    public void ADragScrollsTheCameraFromWaveFiveButNotWhileAPopupShows()
    {
        Transform camera = Object.FindObjectOfType<CameraScroller>().transform;
        PlayWave(1);
        // In the first wave a drag leaves the camera at x 0; from the fifth wave, once monkeys are
        // present, a drag of -200 moves it to +200, against the finger.
        Run("drag -200");
        Assert.Equal(0, camera.localPosition.x);

        PlayWave(5);
        Assert.True(WaitFor(() => MonkeysOf(0).Length > 0));
        Run("drag -200");
        Assert.Equal(200, camera.localPosition.x);
        // The skip brings up the next wave's popup, and a drag while it shows leaves the camera
        // where it was.
        Run("skip", "drag -200");
        Assert.Equal(200, camera.localPosition.x);
    }

    [Fact]
    public void PauseStopsTimeAndResumeGoesOnAsBefore()
    {
        Run("new 0.1");
        Assert.True(WaitFor(() => MonkeysOf(0).Length > 0));
        Monkey monkey = MonkeysOf(0)[0];
        Run("wait 0.2", "pause");
        float y = monkey.transform.localPosition.y;
        Run("wait 1");
        Assert.Equal(GameController.State.Paused, Game.state);
        Assert.Equal(y, monkey.transform.localPosition.y);
        // Half a second after resume the monkey stands 90 units higher, compared to whole units: a
        // climb of 180 units per second.
        Run("resume", "wait 0.5");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(y + 90, monkey.transform.localPosition.y, 0);
    }

    [Fact]
    public void RestartFellsTheTreesAndStartsAgainFromWaveOne()
    {
        PlayWave(2);
        Assert.True(WaitFor(() => MonkeysOf(0).Length > 0 && MonkeysOf(0)[0].state == Monkey.State.Eating, 10));
        Run("wait 0.5", "skip");
        Assert.True(WaitFor(() => Popups.Length == 0));
        Tree[] trees = Trees.ToArray();
        Assert.NotEqual("0", Game.scoreLabel.text);
        Assert.True(Game.health < Game.maxHealth);

        Run("restart", "wait 0.1");
        Assert.All(trees, t => Assert.True(t == null));
        Assert.Empty(Trees);
        Assert.Equal("Wave: 1", Game.waveLabel.text);
        Assert.Equal("0", Game.scoreLabel.text);
        Assert.Equal(Game.maxHealth, Game.health);
        Assert.Equal(1, Game.healthBar.bar.fillAmount);
        Assert.True(WaitFor(() => Trees.Count == 1));
        Assert.Equal(0, Trees[0].transform.localPosition.x);

        // Restarting while the new first-wave popup shows still leaves exactly one popup, and a
        // third restart followed by a wait for a tree leaves none, so popups do not pile up across
        // restarts.
        Run("wait 0.1", "restart", "wait 0.1");
        Assert.Single(Popups);
        Run("restart");
        Assert.True(WaitFor(() => Trees.Count > 0));
        Assert.Empty(Popups);
    }

    [Fact]
    public void EscapeOpensTheDebugMenuWhoseButtonsSkipTheWaveAndShowATestPopup()
    {
        Run("new 0.1");
        Assert.True(WaitFor(() => MonkeysOf(0).Length == 2));
        Monkey[] monkeys = MonkeysOf(0);
        int deaths = AchievementManager.Instance.totalMonkeyDeathCount;
        // Skip does nothing until escape opens the debug menu; then it kills both monkeys,
        // counting two deaths and two points, and starts the second wave.
        Run("skip");
        Assert.Equal(0, Game.waveManager.currentWaveIndex);

        Run("esc", "skip");
        Assert.True(Object.FindObjectOfType<DEBUGMENU>().menu.activeSelf);
        Assert.All(monkeys, m => Assert.True(m.isDead));
        Assert.Equal(deaths + 2, AchievementManager.Instance.totalMonkeyDeathCount);
        Assert.Equal("2", Game.scoreLabel.text);
        Assert.Equal(1, Game.waveManager.currentWaveIndex);

        Run("achieve Hello", "wait 0.1");
        Assert.Contains(Popups, p => p.text == "Hello" && ((PopupAchievement)p).label.text == "Hello");
    }

    [Fact]
    public void DeathCountsSavedOnQuitAreLoadedAtTheNextStart()
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        string Start(string commands)
        {
            var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "host.dll"))
            { RedirectStandardInput = true, RedirectStandardOutput = true };
            info.Environment["PLAYERPREFS_FILE"] = file;
            using Process host = Process.Start(info);
            host.StandardInput.Write(commands);
            host.StandardInput.Close();
            // Standard output is read to its end before WaitForExit, so a full output pipe cannot
            // stall the child while the test waits on it.
            string printed = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            return printed;
        }

        // The first run skips through the debug menu after 6.5 seconds of play and then quits; the
        // second run only looks, so its two SmallMonkey deaths can only come from the saved file.
        Start("new 0.1\nwait 6.5\nesc\nskip\nlook\nquit\n");
        Assert.Contains("Deaths: SmallMonkey 2 | total 2", Start("look\n"));
        File.Delete(file);
    }

    [Fact]
    public void KillingATreeStopsItsSpawnsRemovesItsMonkeysAndFellsIt()
    {
        Run("new 0.1");
        Assert.True(WaitFor(() => MonkeysOf(0).Length > 0));
        Tree tree = Trees[0];
        Monkey monkey = MonkeysOf(0)[0];
        SpawnGroup group = tree.spawnGroup;
        bool destroyed = false;
        tree.onDestroy += (sender, e) => destroyed = true;

        // Kill disables the tree and sets its HasFallen bool at once; within a tenth of a second
        // the monkey, the spawn group and the tree are destroyed and onDestroy has fired.
        tree.Kill();
        Assert.False(tree.enabled);
        Assert.True(tree.animator.GetBool("HasFallen"));
        Run("wait 0.1");
        Assert.True(monkey == null && group == null && tree == null);
        Assert.True(destroyed);
    }

    [Fact]
    public void AnAchievementPopupOpensWidensStaysNarrowsShrinksAndCloses()
    {
        Popup popup = Game.popupHelper.Show(Game.popupHelper.achievementPopup, "Hi");
        var background = ((PopupAchievement)popup).backgroundWidget;
        int closes = 0;
        popup.OnClose += (sender, e) => closes++;
        Run("wait 0.3");
        Assert.Equal(Popup.State.Opening, popup.state);
        Assert.InRange(popup.transform.localScale.x, 0.1f, 0.9f);
        Assert.True(WaitFor(() => popup.state == Popup.State.Opened, 2));
        Assert.Equal(1024, background.width);
        Assert.Equal(1, popup.transform.localScale.x);
        // While closing, the background narrows: 0.3 seconds in, its width lies strictly between
        // 200 and the open 1024, and within another second the popup is destroyed with OnClose
        // raised once.
        Assert.True(WaitFor(() => popup.state == Popup.State.Closing, 3));
        Run("wait 0.3");
        Assert.InRange(background.width, 201, 1023);
        Assert.True(WaitFor(() => popup == null, 1));
        Assert.Equal(1, closes);
    }

    [Fact]
    public void CloudsDriftAndTileAndTheDrinkingMonkeyPlaysItsStartOnceThenLoops()
    {
        Clouds clouds = Object.FindObjectOfType<Clouds>();
        UISprite drinking = Object.FindObjectOfType<DrinkingMonkey>().GetComponent<UISprite>();
        Assert.Equal("drinking-start-0", drinking.spriteName);
        float x = clouds.cloudRight.transform.localPosition.x;
        Run("wait 1");
        Assert.Equal(x + 192, clouds.cloudRight.transform.localPosition.x, 0);
        Assert.StartsWith("drinking-loop-", drinking.spriteName);
        var shown = new List<string>();
        // Every frame's sprite is recorded until the right cloud jumps below x 0 within 11
        // seconds; it then sits 1920 left of the left cloud.
        Assert.True(WaitFor(() =>
        {
            shown.Add(drinking.spriteName);
            return clouds.cloudRight.transform.localPosition.x < 0;
        }, 11));
        Assert.Equal(clouds.cloudLeft.transform.localPosition.x - 1920, clouds.cloudRight.transform.localPosition.x, 0);
        // A loop-0 frame after a loop-3 frame shows the loop starting over, and no start frame
        // shows again.
        Assert.True(shown.IndexOf("drinking-loop-0", shown.IndexOf("drinking-loop-3")) > 0);
        Assert.DoesNotContain(shown, name => name.StartsWith("drinking-start-"));
    }

    [Fact]
    public void ATouchCameraPansWithOneFingerAndZoomsAndRotatesWithTwo()
    {
        var gameObject = new GameObject("Touch Camera");
        Camera camera = gameObject.AddComponent<Camera>();
        gameObject.AddComponent<TouchCamera>();
        void Touch(params Vector2[] positions)
        {
            // Only positions are set, so deltaPosition stays zero; each call advances one 1/60
            // second frame.
            Input.touches = positions.Select(p => new UnityEngine.Touch { position = p }).ToArray();
            Engine.Step(1 / 60f);
        }

        // One finger moving 108 pixels right moves the camera 0.2 left: with orthographicSize 1
        // the view is 2 units tall over the stub camera's 1080 pixels, 540 pixels to a unit, and
        // 108 is a fifth of that.
        Touch(new Vector2(100, 100));
        Touch(new Vector2(208, 100));
        Assert.Equal(-0.2f, gameObject.transform.position.x, 4);

        // The fingers spread from 200 to 400 pixels apart about the same centre, which halves
        // orthographicSize from 1 to 0.5.
        Touch(new Vector2(860, 540), new Vector2(1060, 540));
        Touch(new Vector2(760, 540), new Vector2(1160, 540));
        Assert.Equal(0.5f, camera.orthographicSize, 4);
        // Still 400 pixels apart about the same centre, the pair turns from horizontal to
        // vertical, a quarter turn; the camera's local right axis then points straight down.
        Touch(new Vector2(960, 340), new Vector2(960, 740));
        Vector3 right = gameObject.transform.localRotation * new Vector3(1, 0, 0);
        Assert.Equal(-1, right.y, 4);
    }
}
