using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the trees in play and the waves (one WaveInfo per tree for each wave), hands out the next
/// wave and raises OnWaveEnd once a started wave is over on every tree.
/// </summary>
public class WaveManager : MonoBehaviour {
    public event EventHandler<EventArgs> OnWaveEnd;

    public List<Tree> trees = new List<Tree>();
    public WaveInfo[][] waves;

    public int currentWaveIndex { get; private set; } = -1;

    private bool waveRunning;

    void Update() {
        bool waveOver = trees.TrueForAll(tree => tree.spawnGroup.waveEnded && tree.spawnGroup.monkeys.Count == 0 && tree.waveInfo.Count == 0);
        if (!waveOver) {
            waveRunning = true;
        } else if (waveRunning) {
            waveRunning = false;
            if (OnWaveEnd != null) {
                OnWaveEnd(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Moves on to the next wave and returns its infos, or null after the last wave. The wave that
    /// was running counts as over, so it raises no OnWaveEnd.
    /// </summary>
    public WaveInfo[] GetNextWaveInfo() {
        waveRunning = false;
        if (currentWaveIndex + 1 >= waves.Length) {
            return null;
        }
        currentWaveIndex++;
        return waves[currentWaveIndex];
    }

    public void AddTree(Tree tree) {
        trees.Add(tree);
    }

    public void DespawnAll() {
        foreach (Tree tree in trees) {
            tree.Kill();
        }
        trees.Clear();
    }

    public void ResetVariables() {
        currentWaveIndex = -1;
        waveRunning = false;
    }

    public void EnableAllSpawns() {
        foreach (Tree tree in trees) {
            tree.enabled = true;
        }
    }

    public void DisableAllSpawns() {
        foreach (Tree tree in trees) {
            tree.enabled = false;
        }
    }
}
