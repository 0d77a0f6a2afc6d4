/*
 * Plays the game through scripted commands and checks wave, spawn, stun and achievement rules
 * against its live state. Each test runs commands with Run, waits on conditions with WaitFor and
 * reads managers such as the wave manager and AchievementManager.Instance directly. The
 * achievement test calls that manager itself and checks what it writes to the prefs file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the game's play rests on.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void WaveEndIsRaisedOnceForAFinishedWaveNotWhileThePopupShowsNorAfterASkip()
    {
        int ends = 0;
        // The counter is hooked up before the wave starts, so an early raise would be counted too.
        Game.waveManager.OnWaveEnd += (sender, e) => ends++;
        Run("new 0.1", "wait 3");
        Assert.Equal(0, ends);
        Assert.True(WaitFor(() => Trees.Count == 1));
        Assert.True(TapUntil(0, () => ends > 0));
        // Six more seconds after the first end must bring no second raise.
        Run("wait 6");
        Assert.Equal(1, ends);
        Assert.Equal(1, Game.waveManager.currentWaveIndex);

        // A skip moves the wave index from 1 to 2 but must leave the count at 1.
        Run("esc", "skip", "wait 6");
        Assert.Equal(1, ends);
        Assert.Equal(2, Game.waveManager.currentWaveIndex);
    }

    [Fact]
    public void ASpawnGroupNeverTakesASideInUseAndEndsItsWaveAtTheMonkeyLimit()
    {
        Run("new 0.1");
        Assert.True(WaitFor(() => Trees.Count == 1));
        Run("wait 0.1");
        SpawnGroup group = Trees[0].spawnGroup;
        SpawnPoint small = Game.waveManager.waves[0][0].monkeyQueue.Peek();
        // Three copies of one small monkey give the group more monkeys to spawn than its two
        // sides.
        group.SetWave(new WaveInfo(1, new Queue<SpawnPoint>(new[] { small, small, small }), 100, 100));
        string Side(Monkey monkey) => monkey.transform.parent.gameObject.name;

        group.Spawn();
        group.Spawn();
        Run("wait 0.1");
        Monkey[] monkeys = group.monkeys.ToArray();
        // Sorting the side names makes the check pass whichever spawn took which side.
        Assert.Equal(new[] { "Left", "Right" }, monkeys.Select(Side).OrderBy(s => s));
        group.Spawn();
        // With both sides busy, a third spawn adds nothing and does not end the wave.
        Assert.Equal(2, group.monkeys.Count);
        Assert.False(group.waveEnded);

        monkeys[0].Kill(null);
        group.Spawn();
        // The killed monkey's side is free again, so the third spawn takes it; as the last of
        // three, it ends the wave.
        Assert.Equal(Side(monkeys[0]), Side(group.monkeys.Single(m => m != monkeys[1])));
        Assert.True(group.waveEnded);
    }

    [Fact]
    public void ACoconutStunsAMonkeyWithHealthLeftStoppingItsDamageAndKillsItWithout()
    {
        PlayWave(3);
        Assert.True(WaitFor(() => MonkeysOf(0).Any(m => m is NinjaMonkey && m.state == Monkey.State.Eating)));
        Monkey ninja = MonkeysOf(0).OfType<NinjaMonkey>().Single();
        Run("tap 0");
        Assert.True(WaitFor(() => ninja.state == Monkey.State.Stunned, 1));
        Assert.Equal(1, ninja.health);
        // While the ninja is stunned no monkey eats, so game health must not drop.
        Assert.DoesNotContain(Trees.SelectMany(t => t.spawnGroup.monkeys), m => m.state == Monkey.State.Eating);
        float health = Game.health;
        Run("wait 0.1");
        Assert.Equal(health, Game.health);

        Assert.True(WaitFor(() => ninja.state == Monkey.State.Eating, 2));
        Run("wait 0.1");
        Assert.True(Game.health < health);
        int deaths = AchievementManager.Instance.GetMonkeyDeathCount("NinjaMonkey");
        // A tap on a monkey with no health left kills it, adding one death.
        Run("tap 0");
        Assert.True(WaitFor(() => ninja.isDead, 1));
        Assert.Equal(deaths + 1, AchievementManager.Instance.GetMonkeyDeathCount("NinjaMonkey"));
    }

    [Fact]
    public void DeathCountsSurviveSaveAndLoadAndAnAchievementPopupShowsOnce()
    {
        AchievementManager achievements = AchievementManager.Instance;
        Monkey small = Game.waveManager.waves[2][0].monkeyQueue.Last().prefab.GetComponent<Monkey>();
        Monkey ninja = Game.waveManager.waves[2][0].monkeyQueue.First().prefab.GetComponent<Monkey>();
        // The counts are read first, so the checks hold whatever totals were saved before.
        int smallDeaths = achievements.GetMonkeyDeathCount(small), ninjaDeaths = achievements.GetMonkeyDeathCount(ninja);
        int total = achievements.totalMonkeyDeathCount;
        achievements.AddMonkeyDeath(small);
        achievements.AddMonkeyDeath(ninja);
        achievements.AddMonkeyDeath(ninja);
        Engine.Broadcast("OnApplicationPause", true);
        Assert.Contains("AchievementManager.monkeyDeaths.NinjaMonkey", File.ReadAllText(prefsFile));

        // Emptying the counts in memory shows that the loaded values come from the saved file.
        achievements.monkeyDeaths.Clear();
        achievements.LoadAchievements();
        Assert.Equal(smallDeaths + 1, achievements.GetMonkeyDeathCount("SmallMonkey"));
        Assert.Equal(ninjaDeaths + 2, achievements.GetMonkeyDeathCount("NinjaMonkey"));
        // Three more deaths in all: one small and two ninja.
        Assert.Equal(total + 3, achievements.totalMonkeyDeathCount);

        achievements.UnlockAchievementByKey("YOUR_ACHIEVEMENT_ID_KUNG_FU");
        // The second unlock must show no second popup.
        achievements.UnlockAchievementByKey("YOUR_ACHIEVEMENT_ID_KUNG_FU");
        Assert.Equal("EVERYBODY'S KUNG-FU FIGHTING!", Popups.Single().text);
        Assert.Equal(100, PlayerPrefs.GetFloat("AchievementManager.achievementID.YOUR_ACHIEVEMENT_ID_KUNG_FU"));
    }
}
