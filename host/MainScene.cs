// The main scene and its prefabs, built in code as the engine would load them: prefabs under an
// inactive root so they never wake, the scene under another root that is activated once every
// field is set. Sounds and art are blank placeholders named after them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class MainScene
{
    // Trees in play for each of the twelve waves; the fifth tree stands off screen.
    private static readonly int[] treesPerWave = { 1, 2, 2, 3, 4, 5, 5, 5, 5, 5, 5, 5 };

    /// <summary>
    /// Inactive root that holds every template. The helper methods below parent their objects to
    /// it, so Load must set it before calling any of them.
    /// </summary>
    private static GameObject prefabs;

    public static GameController Load()
    {
        prefabs = new GameObject("Prefabs");
        // Deactivated before any component is added. AddComponent wakes a component at once when
        // its object is active in the hierarchy, so the templates' Awake methods would otherwise
        // run.
        prefabs.SetActive(false);
        GameObject music = Make("Music", prefabs), specialEnemy = Make("Special Enemy Music", prefabs);
        GameObject endGame = Make("End Game Sound", prefabs), indicator = Make("Indicator Sound", prefabs);

        // Score is set equal to health in MonkeyPrefab. A small monkey has health 1 and gives 1
        // point; a ninja monkey has health 2 and gives 2 points. Only the ninja gets a stunned
        // flipbook.
        SpawnPoint smallSpawn = SpawnPrefab(MonkeyPrefab<SmallMonkey>("SmallMonkey", 1, Monkey.MonkeySpeed.Average, false));
        SpawnPoint ninjaSpawn = SpawnPrefab(MonkeyPrefab<NinjaMonkey>("NinjaMonkey", 2, Monkey.MonkeySpeed.Fast, true));

        GameObject coconut = Make("Coconut", prefabs);
        coconut.AddComponent<Coconut>();
        coconut.AddComponent<Rigidbody2D>();
        Collider(coconut, 40, 40, true);

        GameObject tree = Make("Tree", prefabs);
        // Make returns the child it creates, so these nested calls build the chain Tree, root,
        // Tree - Model, Leaves, and only the innermost object gets the 400-wide widget.
        Make("Leaves", Make("Tree - Model", Make("root", tree))).AddComponent<UIWidget>().width = 400;
        Animator animator = tree.AddComponent<Animator>();
        animator.stateBool = "IsFalling";
        animator.stateBehaviours = new StateMachineBehaviour[] { new TreeFell() };
        // The spawner sits 420 units above the tree's origin. Its 400 by 240 trigger box is the
        // area that Program's tap command reaches through OnMouseDown.
        GameObject spawnerObject = Make("Coconut Spawner", tree, 0, 420);
        Collider(spawnerObject, 400, 240, true);
        Tree treeScript = tree.AddComponent<Tree>();
        treeScript.animator = animator;
        treeScript.coconutSpawner = spawnerObject.AddComponent<CoconutSpawner>();
        treeScript.coconutSpawner.prefab = coconut;
        // Tree's fields point into this template's own hierarchy, so cloning a tree from it gives
        // a copy whose fields point at the copy's own spawner and spawn group.
        treeScript.spawnGroup = Make("Spawn Group", tree, 0, -400).AddComponent<SpawnGroup>();

        GameObject scene = new GameObject("Main Scene");
        // Kept inactive so that no Awake runs while fields are still null. An Awake that reads,
        // for example, controller.waveManager would otherwise see nothing.
        scene.SetActive(false);
        GameObject root = Make("UI Root", scene);
        root.AddComponent<UIRoot>().activeHeight = 1080;
        // Scales the 1080-unit canvas down to 2 world units of height. A child at local y 540
        // lands at world y 1, and the screen-sized boxes and positions below are given in canvas
        // units.
        root.transform.localScale = Vector3.one * (2f / 1080);

        GameObject camera = Make("Camera", root);
        camera.AddComponent<Camera>();
        // The trigger box has the size of the screen in canvas units. CameraScroller uses it to
        // tell which monkeys are on screen.
        Collider(camera, 1920, 1080, true);
        camera.AddComponent<CameraScroller>();

        GameController controller = Make("Game Controller", root).AddComponent<GameController>();
        controller.musicPrefab = music;
        controller.specialEnemyPrefab = specialEnemy;
        controller.endGameSoundPrefab = endGame;
        controller.indicatorSoundPrefab = indicator;
        controller.treePrefab = tree;
        // The labels and bar sit at y 480, inside the 540-unit half height, and are children of
        // the camera, so they move with it when it scrolls.
        controller.scoreLabel = Make("Score", camera, -800, 480).AddComponent<UILabel>();
        controller.waveLabel = Make("Wave", camera, 800, 480).AddComponent<UILabel>();
        controller.healthBar = Make("Health Bar", camera, 0, 480).AddComponent<HealthBar>();
        controller.healthBar.bar = Make("Fill", controller.healthBar.gameObject).AddComponent<UISprite>();
        controller.warningIndicatorLeft = Make("Warning Left", camera).AddComponent<UISprite>();
        controller.warningIndicatorRight = Make("Warning Right", camera).AddComponent<UISprite>();
        controller.warningIndicatorLeft.width = controller.warningIndicatorRight.width = 64;
        // Both indicators start invisible. Program's look command reports an indicator as on only
        // when its alpha is above zero.
        controller.warningIndicatorLeft.alpha = controller.warningIndicatorRight.alpha = 0;

        PopupHelper popups = controller.popupHelper = Make("Popups", camera).AddComponent<PopupHelper>();
        popups.achievementPopup = PopupPrefab("Achievement Popup", "Achievement unlocked!");
        popups.hereComesGibbs = PopupPrefab("Here Comes Gibbs", "Here comes Gibbs!");
        popups.newTree = PopupPrefab("New Tree", "A new tree!");
        popups.hereComesRango = PopupPrefab("Here Comes Rango", "Here comes Rango!");
        popups.hereComesBoon = PopupPrefab("Here Comes Boon", "Here comes Boon!");
        popups.speedUpX2 = PopupPrefab("Speed Up X2", "Speed up x2!");
        // The empty text makes this popup show nothing unless a text is passed to Show.
        popups.nullPopup = PopupPrefab("Null Popup", "");

        controller.waveManager = Make("Waves", root).AddComponent<WaveManager>();
        // For wave index w with n trees, Range(0, n) gives one WaveInfo per tree, numbered w + 1.
        // From the third wave on, tree 0 queues a ninja and then a small monkey, and every other
        // tree queues two small monkeys. For example, index 2 with two trees gives {ninja, small}
        // and {small, small}. Each entry gets its own Queue.
        controller.waveManager.waves = treesPerWave.Select((trees, wave) => Enumerable.Range(0, trees)
            .Select(i => new WaveInfo(wave + 1, new Queue<SpawnPoint>(wave >= 2 && i == 0
                ? new[] { ninjaSpawn, smallSpawn } : new[] { smallSpawn, smallSpawn }), 0.5f, 1.5f)).ToArray()).ToArray();

        GameObject deathZone = Make("Death Zone", root, 0, -640);
        deathZone.AddComponent<DeathZone>();
        // An 8000-wide trigger 640 units below the centre, just past the bottom edge at -540.
        Collider(deathZone, 8000, 100, true);

        DEBUGMENU debugMenu = Make("Debug Menu", camera).AddComponent<DEBUGMENU>();
        debugMenu.menu = Make("Debug Panel", debugMenu.gameObject);
        // Starts closed. Program refuses skip and achieve until esc has opened it.
        debugMenu.menu.SetActive(false);

        Clouds clouds = Make("Clouds", root, 0, 400).AddComponent<Clouds>();
        clouds.cloudLeft = Make("Cloud Left", clouds.gameObject).AddComponent<UIWidget>();
        clouds.cloudRight = Make("Cloud Right", clouds.gameObject).AddComponent<UIWidget>();
        clouds.cloudLeft.width = clouds.cloudRight.width = 1920;
        // Two screen-wide cloud widgets moving right over a duration of 20.
        clouds.direction = Clouds.Direction.Right;
        clouds.duration = 20;

        GameObject drinking = Make("Drinking Monkey", root, -800, -450);
        drinking.AddComponent<UISprite>();
        DrinkingMonkey drinkingMonkey = drinking.AddComponent<DrinkingMonkey>();
        drinkingMonkey.drinkingStartFlipbook = FlipbookPrefab("drinking-start", 6);
        // Sprite names follow the pattern name-index, so the loop uses drinking-loop-0 to
        // drinking-loop-3.
        drinkingMonkey.drinkingLoopFlipbook = FlipbookPrefab("drinking-loop", 4);

        // Wakes the whole scene in one pass, each object's components before its children.
        scene.SetActive(true);
        return controller;
    }

    /// <summary>
    /// SetParent is called with worldPositionStays false, so x and y become local coordinates and z
    /// stays 0.
    /// </summary>
    private static GameObject Make(string name, GameObject parent, float x = 0, float y = 0)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent.transform, false);
        gameObject.transform.localPosition = new Vector3(x, y);
        return gameObject;
    }

    private static void Collider(GameObject gameObject, float width, float height, bool isTrigger)
    {
        BoxCollider2D collider = gameObject.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(width, height);
        collider.isTrigger = isTrigger;
    }

    /// <summary>
    /// Builds the sprite names from the name and frame index. For example, ("smallmonkey-falling",
    /// 4) gives smallmonkey-falling-0 up to smallmonkey-falling-3, at 12 frames per second unless
    /// another rate is given.
    /// </summary>
    private static Flipbook FlipbookPrefab(string name, int frames, float framesPerSecond = 12)
    {
        Flipbook flipbook = Make(name, prefabs).AddComponent<Flipbook>();
        flipbook.sprites = Enumerable.Range(0, frames).Select(i => name + "-" + i).ToArray();
        flipbook.framesPerSecond = framesPerSecond;
        return flipbook;
    }

    private static Monkey MonkeyPrefab<T>(string name, int health, Monkey.MonkeySpeed speed, bool stuns) where T : Monkey
    {
        GameObject gameObject = Make(name, prefabs);
        // Gravity is off, so falling under gravity does not move the monkey.
        gameObject.AddComponent<Rigidbody2D>().gravityScale = 0;
        gameObject.AddComponent<UISprite>().width = 80;
        Collider(gameObject, 80, 80, false);
        Monkey monkey = gameObject.AddComponent<T>();
        monkey.health = health;
        monkey.score = health;
        monkey.speed = speed;
        monkey.goalHeight = 600;
        // Each call makes its own four sound templates, so the two monkey types share none of
        // them.
        monkey.climbingSoundPrefab = Make("Climbing Sound", prefabs);
        monkey.fallingSoundPrefab = Make("Falling Sound", prefabs);
        monkey.stunnedSoundPrefab = Make("Stunned Sound", prefabs);
        monkey.eatingSoundPrefab = Make("Eating Sound", prefabs);
        // Flipbook names use the lower-cased prefab name, so NinjaMonkey gives
        // ninjamonkey-climbing and the other ninjamonkey- names.
        string lower = name.ToLowerInvariant();
        monkey.climbingFlipbook = FlipbookPrefab(lower + "-climbing", 8);
        monkey.eatingFlipbook = FlipbookPrefab(lower + "-eating", 16);
        monkey.fallingFlipbook = FlipbookPrefab(lower + "-falling", 4);
        // A 6-frame stun animation at 6 frames per second, or null for a monkey type that cannot
        // be stunned.
        monkey.stunnedFlipbook = stuns ? FlipbookPrefab(lower + "-stunned", 6, 6) : null;
        return monkey;
    }

    private static SpawnPoint SpawnPrefab(Monkey monkey)
    {
        // Named after the monkey, for example SmallMonkey Spawn, with left and right points 70
        // units to each side of it.
        SpawnPoint spawnPoint = Make(monkey.gameObject.name + " Spawn", prefabs).AddComponent<SpawnPoint>();
        spawnPoint.prefab = monkey.gameObject;
        spawnPoint.leftSpawnPoint = Make("Left", spawnPoint.gameObject, -70).transform;
        spawnPoint.rightSpawnPoint = Make("Right", spawnPoint.gameObject, 70).transform;
        return spawnPoint;
    }

    private static PopupAchievement PopupPrefab(string name, string text)
    {
        PopupAchievement popup = Make(name, prefabs).AddComponent<PopupAchievement>();
        popup.backgroundWidget = Make("Background", popup.gameObject).AddComponent<UISprite>();
        // Only the background's height is set. The label and text come from the popup's own code.
        popup.backgroundWidget.height = 100;
        popup.label = Make("Label", popup.gameObject).AddComponent<UILabel>();
        popup.text = text;
        return popup;
    }
}
