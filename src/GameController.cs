using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives a round: drains tree health while monkeys eat, advances waves after a delay or when the
/// wave manager reports an end, and owns the music and warning-sound instances.
/// </summary>
public class GameController : MonoBehaviour {
    public GameObject musicPrefab;
    public GameObject specialEnemyPrefab;
    public GameObject endGameSoundPrefab;
    public GameObject indicatorSoundPrefab;

    public UILabel scoreLabel;
    public UILabel waveLabel;
    public PopupHelper popupHelper;
    public GameObject treePrefab;
    
    public WaveManager waveManager;
    public HealthBar healthBar;

    public UIWidget warningIndicatorLeft;
    public UIWidget warningIndicatorRight;

    public static readonly int ENABLE_SCROLL_ON_WAVE_INDEX = 4;

    public enum State { Stopped, Paused, Playing }

    public class TreeSpawnEventArgs : EventArgs {
        public float TreeSpawnPosX { get; private set; }

        public TreeSpawnEventArgs(float treeSpawnPosX) {
            TreeSpawnPosX = treeSpawnPosX;
        }
    }

    // Event
    public event EventHandler<EventArgs> OnGameOver;
    public event EventHandler<EventArgs> OnGameComplete;
    public event EventHandler<TreeSpawnEventArgs> OnTreeSpawned;

    public float maxHealth = 100;
    public float healthLostPerSecondPerMonkey = 1;
    public float health { get; private set; }

    public float score { get; private set; }
    public State state { get; private set; }

    private float timescale;
    private bool indicatorSoundLock;
    private CameraScroller cameraScroller;
    private HashSet<Monkey> monkeysEating = new HashSet<Monkey>();
    private HashSet<Monkey> monkeysInterrupted = new HashSet<Monkey>();
    private float nextWaveDelay = 0;
    private int gamesEnded = 0;

    private int treeSpawnerIndex = 1;
    
    private HashSet<Monkey> monkeysOffscreen = new HashSet<Monkey>();

    public GameObject musicInstance { get; private set; }
    public GameObject indicatorSoundInstance { get; private set; }

    void Awake() {
        waveManager.OnWaveEnd += OnEndWave;

        health = maxHealth;
        cameraScroller = FindObjectOfType<CameraScroller>();
    }

    void Start() {
        DisableAllComponents();
        
        foreach (Tree tree in waveManager.trees) {
            tree.spawnGroup.OnMonkeySpawn += OnMonkeySpawn;
            tree.spawnGroup.OnMonkeyGoalReached += OnMonkeyGoalReached;
            tree.spawnGroup.OnMonkeyDeath += OnMonkeyDeath;
            tree.spawnGroup.OnMonkeyStunBegin += OnMonkeyStunBegin;
            tree.spawnGroup.OnMonkeyStunEnd += OnMonkeyStunEnd;
        }

        cameraScroller.OnMonkeyVisible += OnMonkeyVisible;
        cameraScroller.OnMonkeyInvisible += OnMonkeyInvisible;
    }
    
    void Update() {
        if (state != State.Playing) {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape)) {
            FindObjectOfType<DEBUGMENU>().Open();
        }
        
        CheckTreeHealth();

        if (nextWaveDelay > 0) {
            nextWaveDelay -= Time.deltaTime;
            if (nextWaveDelay <= 0) {
                NextWave();
            }
        }
        
        UpdateIndicator();
    }

    public void ShowTestAchievementPopup(string text){
        popupHelper.Show(popupHelper.achievementPopup,text);
    }

    public void SkipWave() {
        List<Tree> trees = waveManager.trees;
        foreach (Tree tree in trees) {
            // The monkeys are copied first because killing one can change the collection while it
            // is being looped over.
            Monkey[] monkeysCopy = new Monkey[tree.spawnGroup.monkeys.Count];
            tree.spawnGroup.monkeys.CopyTo(monkeysCopy);
            foreach (Monkey monkey in monkeysCopy) {
                monkey.Kill(null);
            }
            tree.SkipWave();
        }
        NextWave();
    }

    private void UpdateIndicator() {
        float indicatorWidth = warningIndicatorLeft.width;
        Vector3 cameraPos = cameraScroller.transform.position;
        float screenWidth = cameraScroller.GetComponent<BoxCollider2D>().size.x / 2;
        bool hasMonkeyOnLeft = false;
        bool hasMonkeyOnRight = false;
        float indicatorX = 0;
        float localYLeft = 0;
        float localYRight = 0;

        float maxTopLeft = float.MinValue;
        float maxTopRight = float.MinValue;
        foreach (Monkey monkey in monkeysOffscreen) {
            Vector3 monkeyPos = monkey.transform.position;
            Vector3 relative = monkeyPos - cameraPos;
            float sign = Mathf.Sign(relative.x);
            // The indicators' distance from the centre; each indicator takes it on its own side.
            indicatorX = screenWidth - indicatorWidth / 2;

            // A monkey counts as off screen only when its position, taken into camera space, lies
            // beyond half the collider width.
            bool isOffscreen = Mathf.Abs(cameraScroller.transform.InverseTransformPoint(monkeyPos).x) > screenWidth;
            if (isOffscreen) {
                if (sign < 0) {
                    hasMonkeyOnLeft = true;
                    if (monkeyPos.y > maxTopLeft) {
                        maxTopLeft = monkeyPos.y;
                    }
                } else {
                    hasMonkeyOnRight = true;
                    if (monkeyPos.y > maxTopRight) {
                        maxTopRight = monkeyPos.y;
                    }
                }
            }
        }

        if (hasMonkeyOnLeft) {
            localYLeft = cameraScroller.transform.InverseTransformPoint(0, maxTopLeft, 0).y;
            warningIndicatorLeft.alpha = 1;
            warningIndicatorLeft.transform.localPosition = new Vector3(-indicatorX, localYLeft, 0);
        } else {
            warningIndicatorLeft.alpha = 0;
        }

        if (hasMonkeyOnRight) {
            localYRight = cameraScroller.transform.InverseTransformPoint(0, maxTopRight, 0).y;
            warningIndicatorRight.alpha = 1;
            warningIndicatorRight.transform.localPosition = new Vector3(indicatorX, localYRight, 0);
        } else {
            warningIndicatorRight.alpha = 0;
        }

        if (hasMonkeyOnLeft || hasMonkeyOnRight) {
            // The lock keeps the warning sound from being created again each frame while monkeys
            // stay off screen; it is cleared once none are.
            if (!indicatorSoundLock) {
               if (indicatorSoundInstance == null) {
                    indicatorSoundInstance = Instantiate(indicatorSoundPrefab);
                }
                indicatorSoundLock = true;
            }
        } else {
            if (indicatorSoundInstance != null) {
                Destroy(indicatorSoundInstance);
            }
            indicatorSoundLock = false;
        }
    }

    public void ResumeGame() {
        if (state == State.Paused) {
            Time.timeScale = timescale;
            state = State.Playing;
        }
    }

    public void PauseGame() {
        // The old time scale is stored only on the first pause, so pausing twice does not
        // overwrite it with zero.
        if (state != State.Paused) {
            timescale = Time.timeScale;
            Time.timeScale = 0;
            state = State.Paused;
        }
    }

    public void NewGame(float delay) {
        // A running game must be ended first; otherwise the call is logged and ignored.
        if (state == State.Playing) {
            Debug.LogError("Cannot start a new game because the current one hasn't ended yet.\n" +
                           "Please use EndGame() before calling this method!");
            return;
        }
        PlayMusic(musicPrefab);
        
        ResetVariables();

        // The first wave starts when this delay counts down in Update, which happens only while
        // Playing.
        nextWaveDelay = delay;
        state = State.Playing;
    }

    public void RestartGame() {
        EndGame();
        // A tiny positive delay makes Update start the first wave on the next playing frame.
        NewGame(0.01f);
    }

    public void EndGame() {
        // Setting Stopped first makes Update and NextWave do nothing from here on; counting the
        // end makes a pending popup close do nothing.
        state = State.Stopped;
        gamesEnded++;
        DisableAllComponents();
        Destroy(musicInstance);
        // The end-game sound takes the music slot, so the next PlayMusic destroys it.
        musicInstance = Instantiate(endGameSoundPrefab);

        if (OnGameOver != null) {
            OnGameOver(this,null);
        }
    }

    /// <summary>
    /// The wave manager is reset before spawns are enabled again, and health is restored
    /// afterwards.
    /// </summary>
    public void ResetVariables() {
        waveManager.DespawnAll();
        waveManager.ResetVariables();
        treeSpawnerIndex = 1;

        score = 0;

        monkeysEating.Clear();
        monkeysInterrupted.Clear();
        monkeysOffscreen.Clear();
        Monkey.MovementMultiplier = 1;

        EnableAllComponents();

        health = maxHealth;
        healthBar.SetHealth(health);
        scoreLabel.text = "0";
    }

    private void EnableAllComponents() {
        waveManager.EnableAllSpawns();
    }

    private void DisableAllComponents() {
        // Every monkey in the scene is silenced, including ones not tracked in the sets below.
        Monkey[] monkeys = FindObjectsOfType<Monkey>();
        foreach (Monkey monkey in monkeys) {
            monkey.Quiet();
        }
        monkeysEating = new HashSet<Monkey>();

        waveManager.DisableAllSpawns();

        cameraScroller.enabled = false;
        if (indicatorSoundInstance != null) {
            Destroy(indicatorSoundInstance);
        }
    }

    private void OnMonkeyVisible(object sender, CameraScroller.ScreenVisibilityArgs e) {
        if (monkeysOffscreen.Contains(e.monkey)) {
            monkeysOffscreen.Remove(e.monkey);
        }
    }

    private void OnMonkeyInvisible(object sender, CameraScroller.ScreenVisibilityArgs e) {
        // Dead monkeys are not tracked, so their leaving the view raises no warning.
        if (!e.monkey.isDead) {
            monkeysOffscreen.Add(e.monkey);
        }
    }

    private void OnMonkeyGoalReached(object sender, SpawnGroup.MonkeyEvent e) {
        Monkey monkey = e.monkey;
        monkeysEating.Add(monkey);
    }

    private void OnMonkeySpawn(object sender, SpawnGroup.MonkeyEvent e) {
        // Camera scrolling is turned on by monkey spawns from this wave index onward; NextWave
        // turns it off again while each popup shows.
        if (waveManager.currentWaveIndex >= ENABLE_SCROLL_ON_WAVE_INDEX) {
            cameraScroller.enabled = true;
        }

        if (!cameraScroller.IsVisible(e.monkey.GetComponent<Collider2D>())) {
            monkeysOffscreen.Add(e.monkey);
        }
    }

    private void OnMonkeyDeath(object sender, SpawnGroup.MonkeyEvent e) {
        Monkey monkey = e.monkey;
        monkeysEating.Remove(monkey);
        monkeysInterrupted.Remove(monkey);
        if (monkeysOffscreen.Contains(e.monkey)) {
            monkeysOffscreen.Remove(e.monkey);
        }
        // Scoring happens on every death, including kills made by SkipWave.
        AchievementManager.Instance.AddMonkeyDeath (monkey);

        score += monkey.score;
        scoreLabel.text = "" + (int) score;
    }

    private void OnMonkeyStunBegin(object sender, SpawnGroup.MonkeyEvent e) {
        Monkey monkey = e.monkey;
        // Only a monkey that is eating can count as interrupted, which keeps the interrupted count
        // no higher than the eating count.
        if (monkeysEating.Contains(monkey)) {
            monkeysInterrupted.Add(monkey);
        }
    }

    private void OnMonkeyStunEnd(object sender, SpawnGroup.MonkeyEvent e) {
        Monkey monkey = e.monkey;
        if (monkeysInterrupted.Contains(monkey)) {
            monkeysInterrupted.Remove(monkey);
        }
    }
    
    private void CheckTreeHealth() {
        // Damage per frame is rate times deltaTime times the monkeys eating but not stunned; with
        // rate 1, 5 eating and 2 stunned, a 0.02 s frame costs 0.06 health.
        float monkeyEatingDamage = healthLostPerSecondPerMonkey * Time.deltaTime * (monkeysEating.Count - monkeysInterrupted.Count);
        health -= monkeyEatingDamage;
        // Guards the division when maxHealth is zero; health can go below zero for one frame
        // before EndGame runs.
        if (!Mathf.Approximately(maxHealth, 0)) {
            healthBar.SetHealth(health / maxHealth);
        }
        if (health <= 0) {
            EndGame();
        }
    }

    private void NextWave() {
        if (state != State.Playing) {
            return;
        }

        WaveInfo[] waveInfo = waveManager.GetNextWaveInfo();
        // No further wave info means the last wave has been passed and the game is complete.
        if (waveInfo == null) {
            onGameComplete();
            return;
        }
        
        Popup popup = ShowPopupPerWave(waveManager.currentWaveIndex);
        cameraScroller.enabled = false;
        // Trees are updated or spawned only once the wave popup closes, so the new wave's info is
        // not pushed while the popup is showing, nor at all once this game has ended.
        int gamesEndedAtShow = gamesEnded;
        popup.OnClose += delegate {
            if (gamesEnded != gamesEndedAtShow) {
                return;
            }
            int updateCount = waveManager.trees.Count;
            // waveInfo entries line up with existing trees first; any extra entries each create
            // one new tree.
            int spawnCount = waveInfo.Length - updateCount;
            for (int i = 0; i < updateCount; i++) {
                UpdateTree(waveManager.trees[i], waveInfo[i]);
            }

            for (int i = 0; i < spawnCount; i++) {
                SpawnTree(new Vector3(32, -141, 0), waveInfo[updateCount + i]);
            }
        };
        waveLabel.text = String.Format("Wave: {0}", waveManager.currentWaveIndex + 1);
    }

    protected Popup ShowPopupPerWave(int waveIndex) {
        switch (waveIndex) {
            case 0: return popupHelper.Show(popupHelper.hereComesGibbs);
            case 1: 
                AchievementManager.Instance.UnlockAchievementByKey ("YOUR_ACHIEVEMENT_ID_NEW_TREE");
                return popupHelper.Show(popupHelper.newTree);
            case 2: 
                PlayMusic(specialEnemyPrefab);
                AchievementManager.Instance.UnlockAchievementByKey ("YOUR_ACHIEVEMENT_ID_SPECIAL_ENEMY_RANGO");
                return popupHelper.Show(popupHelper.hereComesRango);
            case 3: return popupHelper.Show(popupHelper.newTree);
            case 4: return popupHelper.Show(popupHelper.newTree);
            case 5: 
                AchievementManager.Instance.UnlockAchievementByKey ("YOUR_ACHIEVEMENT_ID_SPECIAL_ENEMY_BOON");
                return popupHelper.Show(popupHelper.hereComesBoon);
            case 6: return popupHelper.Show(popupHelper.newTree);
            case 7: 
                AchievementManager.Instance.UnlockAchievementByKey ("YOUR_ACHIEVEMENT_ID_NEW_TREE_NOT");
                return popupHelper.Show(popupHelper.newTree);
            case 8: 
                AchievementManager.Instance.UnlockAchievementByKey ("YOUR_ACHIEVEMENT_ID_SPECIAL_ENEMY_CLOPP");
                return popupHelper.Show(popupHelper.newTree);
            case 9: 
                AchievementManager.Instance.UnlockAchievementByKey ("YOUR_ACHIEVEMENT_ID_SPECIAL_ENEMY_LAURENCE");
                return popupHelper.Show(popupHelper.newTree);
            case 10: 
                AchievementManager.Instance.UnlockAchievementByKey ("YOUR_ACHIEVEMENT_ID_SPEED_UP_X2");
                return popupHelper.Show(popupHelper.speedUpX2);
        }
        // Waves past index 10 get the null popup, which still has to raise OnClose for trees to
        // get their wave info.
        return popupHelper.Show(popupHelper.nullPopup);
    }

    private void OnEndWave(object sender, EventArgs args) {
        NextWave();
    }

    private void onGameComplete() {
        // EndGame raises OnGameOver before OnGameComplete, so listeners see both events in that
        // order.
        EndGame();
        if (OnGameComplete != null) {
            OnGameComplete(this, null);
        }
    }

    protected void UpdateTree(Tree tree, WaveInfo waveInfo) {
        tree.waveInfo.Push(waveInfo);
    }

    protected void SpawnTree(Vector3 position, WaveInfo waveInfo) {
        GameObject newTree = Instantiate(treePrefab);
        Tree tree = newTree.GetComponent<Tree>();
        if (tree != null) {
            tree.waveInfo.Push(waveInfo);

            // New trees subscribe to the same events as the trees present at Start.
            tree.spawnGroup.OnMonkeySpawn += OnMonkeySpawn;
            tree.spawnGroup.OnMonkeyDeath += OnMonkeyDeath;
            tree.spawnGroup.OnMonkeyGoalReached += OnMonkeyGoalReached;
            tree.spawnGroup.OnMonkeyStunBegin += OnMonkeyStunBegin;
            tree.spawnGroup.OnMonkeyStunEnd += OnMonkeyStunEnd;

            tree.enabled = true;
            waveManager.AddTree(tree);

            float newTreePosX = 0;

            if (treeSpawnerIndex < 4) {
                // Index 1 is the centre and 2 and 3 go either side of it: 1 gives 0, 2 gives 446, 3
                // gives -446.
                newTreePosX = Mathf.Floor(treeSpawnerIndex / 2f) * 446;
                if (treeSpawnerIndex % 2 == 1) {
                    newTreePosX *= -1;
                }
            } else {
                // From index 4 on, trees extend only to the right: 4 gives 892, 5 gives 1338.
                newTreePosX = (treeSpawnerIndex - 2) * 446;  
            }
            
            treeSpawnerIndex += 1;

            newTree.transform.parent = waveManager.transform;
            // The sign of a random value gives a scale of -1 or 1, so each new tree is mirrored or
            // not at random.
            newTree.transform.localScale = new Vector3(Mathf.Sign(UnityEngine.Random.Range(-1000f, 1000f)),1,1);
            newTree.transform.localPosition = new Vector3(newTreePosX, 0, 0);

            if (OnTreeSpawned != null) {
                OnTreeSpawned(this, new TreeSpawnEventArgs(newTree.transform.position.x));
            }
        }
    }

    private void PlayMusic(GameObject soundPrefab) {
        if (musicInstance != null) {
            Destroy (musicInstance);
        }

        musicInstance = Instantiate(soundPrefab);
        // Parented to the controller so the music goes away with it.
        musicInstance.transform.SetParent (this.transform);
    }

    private void StopMusic() {
        Destroy (musicInstance);
    }

    void OnApplicationFocus(bool focusStatus) {
    }

    /// <summary>
    /// Achievements and prefs are saved when the app pauses, as there may be no quit event on some
    /// platforms.
    /// </summary>
    void OnApplicationPause (bool pauseStatus) {
        AchievementManager.Instance.SaveAchievements ();
        PlayerPrefs.Save ();
    }

    void OnApplicationQuit() {
        AchievementManager.Instance.SaveAchievements ();
        PlayerPrefs.Save ();
    }
}
