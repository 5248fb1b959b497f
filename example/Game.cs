/*
 * Builds in code what a Unity project would keep in scene files and the inspector, and plays the
 * part of a player at the keyboard. Start resets the engine, seeds Random, builds the prefabs
 * while no scene is active, registers Title and Play as the builders of scenes 0 and 1, and loads
 * one of them. Each builder makes a new Game in current, whose fields hold the objects, HUD texts
 * and UnityEvents that the start reads and invokes. Run steps the engine at the fixed Dt and calls
 * OnFrame after each step, and DriveTo, EnemyWithin and Collect are built on Run and feed Input as
 * a player would.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Does the part of Unity's scene files and inspector: builds the title and game scenes and the prefabs from the
// scripts, sets their fields and wires their events; and the part of a player at the keyboard: steps the frames.
public class Game
{
    /// <summary>
    /// Seconds per frame: Run steps the engine by exactly this much, so one second of Run is 50
    /// frames.
    /// </summary>
    public const float Dt = 0.02f;
    /// <summary>
    /// The Game of the scene built last; it is replaced each time Title or Play runs, so a Game
    /// kept from earlier stops being current.
    /// </summary>
    public static Game current;
    /// <summary>
    /// Called after every frame that Run steps; the start uses it to print the HUD.
    /// </summary>
    public static System.Action OnFrame;
    /// <summary>
    /// Templates built once by MakePrefabs; Play and the spawners copy them.
    /// </summary>
    static GameObject treePrefab, trashPrefab, enemyPrefab, junkPrefab;
    public static Sprite[] sprites;

    public GameObject player, cam, pauseCanvas, tree;
    public Text trash, planted, lost, cans, time, happy;
    public ObjectSpawner trashSpawner, enemySpawner;
    public UnityEvent play = new UnityEvent(), resume = new UnityEvent(), restart = new UnityEvent(), title = new UnityEvent(), exit = new UnityEvent();
    /// <summary>
    /// Last value the player's HealthComponent reported through OnHealthChangeEvent; it stays 1
    /// until the first report.
    /// </summary>
    public float health = 1;

    public static void Start(int scene)
    {
        // Reset unloads all objects, clears the scene table and sets the active scene to -1. The
        // prefabs made next are therefore kept out of Engine.objects, so they get no frames, no
        // physics and no FindObjectsOfType hits. The scenes must be registered after this clear.
        Engine.Reset();
        // A fixed seed, so random draws repeat from run to run.
        Random.InitState(7);
        MakePrefabs();
        SceneManager.scenes[0] = Title;
        SceneManager.scenes[1] = Play;
        SceneManager.LoadScene(scene);
    }

    /// <summary>
    /// Creates a named, tagged object under parent; a radius above zero also gives it a circle
    /// collider of that radius, and zero or less gives it none.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, string tag = "Untagged", float radius = 0)
    {
        var g = new GameObject(name) { tag = tag };
        g.transform.parent = parent;
        if (radius > 0)
        {
            g.AddComponent<CircleCollider2D>().radius = radius;
        }
        return g;
    }

    static void MakePrefabs()
    {
        // Four sprites by index: 0 to 2 are the living states and 3 is the dead one.
        sprites = new[] { "Sapling", "Young", "Grown", "Dead" }.Select(n => new Sprite { name = n }).ToArray();

        treePrefab = Make("Tree", null, "Tree", 0.5f);
        // Children inherit the 0.2 scale: the Green Zone's radius 3 and the tree's own 0.5 become
        // world radii 0.6 and 0.1 while the scales stay as set here.
        treePrefab.transform.localScale = new Vector3(0.2f, 0.2f, 1);
        var treeHealth = treePrefab.AddComponent<HealthComponent>();
        var states = treePrefab.AddComponent<TreeStates>();
        var score = treePrefab.AddComponent<AddTreeDeathToScore>();
        Make("Green Zone", treePrefab.transform, "GreenZone", 3);
        states.treeSpriteRenderer = Make("Sprite", treePrefab.transform).AddComponent<SpriteRenderer>();
        states.treeHealth = treeHealth;
        // Three living states, each with timeUntilNextState 5: for i = 0, 1, 2 the green zone
        // scale is 1, 1.5 and 2, and the state health is 30, 60 and 90.
        for (int i = 0; i < 3; i++)
        {
            states.treeStates.Add(new TreeStates.TreeState { treeStateSprite = sprites[i], greenzoneScale = new Vector3(1 + i / 2f, 1 + i / 2f, 1), timeUntilNextState = 5, stateHealth = 30 * (i + 1) });
        }
        // The dead state sets only a sprite and a half-size zone; its other fields keep their
        // defaults.
        states.deadTreeState = new TreeStates.TreeState { treeStateSprite = sprites[3], greenzoneScale = new Vector3(0.5f, 0.5f, 1) };
        states.transitionScaleCurve = AnimationCurve.Linear(0, 0, 1, 1);
        // On death the tree first switches to its dead state and then reports to the score, in
        // this listener order.
        treeHealth.OnDeathEvent.AddListener(states.GoToDeadState);
        treeHealth.OnDeathEvent.AddListener(score.TreeDied);

        trashPrefab = Make("Trash", null, "Trash", 0.3f);
        trashPrefab.AddComponent<Despawner>().timeUntilDespawn = 20;

        enemyPrefab = Make("Enemy", null, "Enemy", 0.5f);
        enemyPrefab.AddComponent<Rigidbody2D>();
        var motor = enemyPrefab.AddComponent<EnemyMotor>();
        motor.stoppingDistance = 0.5f;
        var brain = enemyPrefab.AddComponent<EnemyBrain>();
        brain.wanderDistance = 4;
        brain.newWanderPointDelay = 2;
        brain.wanderSpeed = 2;
        brain.attackMoveSpeed = 3;
        brain.fleeSpeed = 6;
        brain.attackDistance = 1;
        brain.attackDelay = 1;
        // Given as a negative number, like the other health losses set in Play.
        brain.damage = -10;
        brain.fleeEscapeDistance = 10;
        brain.motor = motor;
        // The finder sits on an unscaled child with its own collider, so its world radius stays 3.
        brain.treeFinder = Make("Tree Finder", enemyPrefab.transform, "Untagged", 3).AddComponent<TreeFinder>();
        brain.treeFinder.treeTag = "Tree";
        // A hit sends the enemy into flee; the start reads that state to tell whether a throw
        // landed.
        enemyPrefab.AddComponent<HitEvent>().OnHit.AddListener(brain.GoToFlee);
        enemyPrefab.AddComponent<Despawner>().timeUntilDespawn = 60;

        junkPrefab = Make("Junk", null, "Untagged", 0.3f);
        junkPrefab.AddComponent<Rigidbody2D>();
        var trigger = junkPrefab.AddComponent<ProjectileTrigger>();
        trigger.validTags.Add("Enemy");
        // Kept in a local so the listener captures it. Instantiate redirects references to objects
        // inside the prefab into the copy, so each copied projectile hides itself and not the
        // template. A lambda that read the static field would capture nothing to redirect.
        var junk = junkPrefab;
        trigger.OnHit.AddListener(() => junk.SetActive(false));
        junkPrefab.AddComponent<Despawner>().timeUntilDespawn = 3;
    }

    static GameObject MakeCamera(Game game)
    {
        // Tagged MainCamera so that Camera.main finds it, and set back at z -10, looking down z at
        // the objects at z 0.
        game.cam = Make("Main Camera", null, "MainCamera");
        game.cam.transform.position = new Vector3(0, 0, -10);
        game.cam.AddComponent<Camera>();
        return game.cam;
    }

    static void Title()
    {
        // The title scene holds only a camera and a restarter; invoking play asks the restarter
        // for scene 1, which Play builds.
        var game = current = new Game();
        MakeCamera(game);
        var restarter = Make("Title Menu").AddComponent<SceneRestarter>();
        game.play.AddListener(() => restarter.GoToScene(1));
    }

    /// <summary>
    /// Makes one HUD line under hud: a Text with its starting string and a SetText wired to that
    /// Text. It returns the Text for Game's fields and hands out the SetText for listeners.
    /// </summary>
    static Text Hud(Transform hud, string name, string text, out SetText set)
    {
        var g = Make(name, hud);
        set = g.AddComponent<SetText>();
        set.text = g.AddComponent<Text>();
        set.text.text = text;
        return set.text;
    }

    static void Play()
    {
        var game = current = new Game();
        var cam = MakeCamera(game).GetComponent<Camera>();
        // Physics2D.Simulate sends trigger messages only for pairs with a Rigidbody2D on one side,
        // so the player's 0.5 collider and the body added below let it touch trash and green
        // zones.
        var player = game.player = Make("Player", null, "Player", 0.5f);
        var follow = game.cam.AddComponent<CameraFollowTarget>();
        follow.target = player;
        follow.chaseSpeed = 0.1f;
        follow.viewSize = 8;

        var managers = Make("Managers");
        managers.AddComponent<PlayerManager>().player = player;
        var counter = managers.AddComponent<TreeCounter>();
        var pause = managers.AddComponent<PauseScreen>();
        pause.pauseCanvasObject = game.pauseCanvas = Make("Pause Canvas");
        game.pauseCanvas.SetActive(false);
        var restarter = managers.AddComponent<SceneRestarter>();
        game.resume.AddListener(pause.Unpause);
        // Time.timeScale is static and outlives the scene, so restart sets it back to 1 before the
        // restarter runs, in this listener order.
        game.restart.AddListener(() => pause.SetTimeScale(1));
        game.restart.AddListener(restarter.RestartGame);
        game.title.AddListener(restarter.GoToTitle);
        game.exit.AddListener(restarter.ExitApplication);

        var hud = Make("HUD").transform;
        game.trash = Hud(hud, "Trash Text", "0", out var trashText);
        game.planted = Hud(hud, "Planted Text", "0", out var plantedText);
        game.lost = Hud(hud, "Lost Text", "0", out var lostText);
        game.cans = Hud(hud, "Cans Text", "0", out var cansText);
        game.time = Hud(hud, "Time Text", "00:00", out var timeText);
        // Each counter event drives one HUD line; the trash line follows the collector instead,
        // further down.
        counter.OnTreePlanted.AddListener(plantedText.SetTextWithInt);
        counter.OnTreeDead.AddListener(lostText.SetTextWithInt);
        counter.OnCanCollected.AddListener(cansText.SetTextWithInt);
        counter.UpdatedTime.AddListener(timeText.SetTextWithString);
        var happy = Make("Happy Text", hud).AddComponent<HappyText>();
        // The happy text shares one object with its Text and its Animator; the start prints this
        // Text after planting.
        happy.text = game.happy = happy.gameObject.AddComponent<Text>();
        happy.textAnimator = happy.gameObject.AddComponent<Animator>();
        happy.phrases.AddRange(new[] { "Nice!", "So green!", "Lovely!" });
        happy.minRotation = -15;
        happy.maxRotation = 15;
        happy.triggerName = "Pop";

        player.AddComponent<Rigidbody2D>();
        var motor = player.AddComponent<PlayerMotor>();
        motor.movementSpeed = 5;
        motor.turnSpeedDeg = 180;
        motor.sprintSpeed = 10;
        // Negative: OnSprintingEvent passes this amount to ChangeHP_NoEvents, as wired below.
        motor.sprintHPPerSec = -5;
        var engine = player.AddComponent<AudioSource>();
        var pitch = player.AddComponent<PitchFromInput>();
        pitch.audioSource = engine;
        pitch.sprintPitch = 1.5f;
        pitch.sprintVolume = 0.8f;
        var health = player.AddComponent<HealthComponent>();
        health.maxHP = 100;
        // Copies each reported health into game.health, which the start prints with two decimals.
        health.OnHealthChangeEvent.AddListener(f => game.health = f);
        motor.OnSprintingEvent.AddListener(health.ChangeHP_NoEvents);
        var zones = player.AddComponent<PlayerGreenZoneDetector>();
        zones.GreenZoneTag = "GreenZone";
        zones.healAmount = 5;
        zones.damageAmount = -5;
        zones.healIntervalInSeconds = 1;
        zones.damageIntervalInSeconds = 1;
        zones.playerHealth = health;
        var collector = player.AddComponent<TrashCollector>();
        collector.trashTag = "Trash";
        collector.OnTrashCountChanged.AddListener(trashText.SetTextWithInt);
        collector.OnCollectTrash.AddListener(counter.AddCan);
        var clips = player.AddComponent<ClipRandomizer>();
        clips.audioSource = player.AddComponent<AudioSource>();
        clips.clips.AddRange(new[] { new AudioClip { name = "Pick 1" }, new AudioClip { name = "Pick 2" } });
        collector.OnCollectTrash.AddListener(clips.PlayRandomClip);
        var creator = player.AddComponent<TreeCreator>();
        creator.GreenZoneTag = "GreenZone";
        creator.TreePrefab = treePrefab;
        creator.treeContainer = Make("Trees").transform;
        creator.seedCraftingTime = 1;
        // The creator and the shooter below share one collector as trashResource, so planting and
        // throwing draw on the same trash count.
        creator.seedCraftCostInTrash = 3;
        creator.trashResource = collector;
        // A child one unit below the player's origin, so it turns with the player; while the
        // player is unrotated it lies at the player's position minus (0, 1).
        creator.treeSpawnPoint = Make("Tree Spawn Point", player.transform).transform;
        creator.treeSpawnPoint.localPosition = new Vector3(0, -1, 0);
        creator.OnTreeCreated.AddListener(counter.AddTree);
        creator.OnTreeCreated.AddListener(happy.TriggerHappyText);
        var shooter = player.AddComponent<PlayerJunkShooter>();
        shooter.projectilePrefab = junkPrefab;
        shooter.speed = 12;
        shooter.refCamera = cam;
        shooter.poolSize = 5;
        shooter.projectileContainer = Make("Projectiles").transform;
        shooter.trashResource = collector;
        health.OnDeathEvent.AddListener(() => motor.enabled = shooter.enabled = creator.enabled = false);
        var exhaust = Make("Exhaust", player.transform);
        exhaust.transform.localPosition = new Vector3(0, -0.5f, 0);
        var particles = exhaust.AddComponent<RotateParticlesToForward>();
        particles.particleSystem = exhaust.AddComponent<ParticleSystem>();

        var controls = player.AddComponent<PlayerControls>();
        var move = controls.playerMovementControl;
        move.xAxis.controlType = move.yAxis.controlType = PlayerControls.singleInput.typesOfControl.axis;
        move.xAxis.inputName = "Horizontal";
        move.xAxis.invert = true;
        move.yAxis.inputName = "Vertical";
        move.inputEvent.AddListener(motor.ReceiveInput);
        move.inputEvent.AddListener(pitch.TakeInput);
        // Planting and sprinting fire on every frame the key is held; shooting and pausing fire
        // only on the frame a press begins.
        Bind(controls.playerTreeCreationControl, KeyCode.E, true).AddListener(creator.CreateSeed);
        Bind(controls.playerShootJunkControl, KeyCode.None, false).AddListener(_ => shooter.ShootProjectile());
        Bind(controls.playerPauseControl, KeyCode.Escape, false).AddListener(_ => pause.TogglePause());
        var sprint = Bind(controls.playerSprintControl, KeyCode.LeftShift, true);
        sprint.AddListener(motor.Sprint);
        sprint.AddListener(pitch.Sprint);

        // The first tree, copied at the prefab's position (the origin) into the tree container;
        // the start drives back to it to plant.
        game.tree = Object.Instantiate(treePrefab, creator.treeContainer);
        // Trash: a pool of 12 over a 15 by 15 area, interval 0 and spawnAllAtOnce, avoiding
        // Player. Enemies: a pool of 2 over 12 by 12 every 10 seconds, avoiding the camera and
        // GreenZone.
        game.trashSpawner = Spawner("Trash", trashPrefab, 12, 15, 0, false, "Player");
        game.trashSpawner.spawnAllAtOnce = true;
        game.enemySpawner = Spawner("Enemy", enemyPrefab, 2, 12, 10, true, "GreenZone");
        game.enemySpawner.cam = cam;
    }

    // A key, or with no key the left mouse button: held (onAlways) or pressed (onDown).
    static PlayerControls.control1D.FloatUnityEvent Bind(PlayerControls.control1D control, KeyCode key, bool held)
    {
        // KeyCode.None marks the mouse; the start presses mouse button 0 for the throw.
        control.input.controlType = key == KeyCode.None ? PlayerControls.singleInput.typesOfControl.mouse : PlayerControls.singleInput.typesOfControl.key;
        control.input.key = key;
        control.input.actuationType = held ? PlayerControls.singleInput.inputActuationType.onAlways : PlayerControls.singleInput.inputActuationType.onDown;
        return control.inputEvent;
    }

    static ObjectSpawner Spawner(string name, GameObject prefab, int poolSize, float size, float interval, bool avoidCam, string avoid)
    {
        var spawner = Make(name + " Spawner").AddComponent<ObjectSpawner>();
        spawner.prefab = prefab;
        spawner.poolSize = poolSize;
        spawner.objectContainer = Make(name + " Pool").transform;
        spawner.spawnAreaSize = new Vector2(size, size);
        spawner.spawnInterval = interval;
        spawner.avoidCam = avoidCam;
        spawner.checkRadius = 2;
        spawner.tagsToAvoid.Add(avoid);
        return spawner;
    }

    // Steps the frames for some seconds of real time, or until done.
    public static void Run(float seconds, System.Func<bool> done = null)
    {
        // The frame count is rounded to the nearest whole number: 1.5 seconds gives (int)75.5 = 75
        // frames, and Dt gives 1. The limit, isPlaying and done are checked before each frame, so
        // a done that is already true steps nothing, and Application.Quit ends the loop at the
        // next check.
        for (int i = 0; i < (int)(seconds / Dt + 0.5f) && Application.isPlaying && !(done?.Invoke() ?? false); i++)
        {
            Engine.Step(Dt);
            // Called after the step, so OnFrame sees the state that frame produced.
            OnFrame?.Invoke();
        }
    }

    // Steers with the movement axes toward a point, as a player would, until done; then lets go.
    public void DriveTo(System.Func<Vector3> target, float seconds, System.Func<bool> done)
    {
        Run(seconds, () =>
        {
            var to = (target() - player.transform.position).normalized;
            var up = player.transform.up;
            // cross is the z part of up × to and is positive when the target lies counterclockwise
            // of the facing; dot is the cosine of the angle between them.
            float cross = up.x * to.y - up.y * to.x, dot = up.x * to.x + up.y * to.y;
            // Turn input is -1 for a target more than 0.1 counterclockwise or anywhere behind, 1
            // for one clockwise, and 0 inside that band. For example, facing (0, 1) with the
            // target toward (1, 0) gives cross = -1 and dot = 0, so Horizontal is 1 and there is
            // no thrust.
            Input.Set("Horizontal", cross > 0.1f || dot < 0 ? -1 : cross < -0.1f ? 1 : 0);
            // Thrust only when the target is within about 45.6 degrees of the facing (cosine above
            // 0.7), so the player turns before it drives.
            Input.Set("Vertical", dot > 0.7f ? 1 : 0);
            // The input set here is what the next frame reads, since Run checks done before
            // stepping.
            return done();
        });
        // Lets go of both axes, so the player does not keep driving after the target is reached or
        // the time runs out.
        Input.Set("Horizontal", 0);
        Input.Set("Vertical", 0);
    }

    // Waits for an enemy to come that near the player.
    public EnemyBrain EnemyWithin(float distance)
    {
        EnemyBrain enemy = null;
        // Checked before each frame for up to 60 seconds (3000 frames). enemy holds the result of
        // the last check, so it is null if none came near in time.
        Run(60, () => (enemy = Object.FindObjectsOfType<EnemyBrain>().FirstOrDefault(e => Vector3.Distance(e.transform.position, player.transform.position) < distance)) != null);
        return enemy;
    }

    // Drives to the nearest trash until the player carries that much.
    public void Collect(int amount)
    {
        var collector = player.GetComponent<TrashCollector>();
        // At most 20 trips, each to one piece of trash, ending early once amountOfTrash reaches
        // amount.
        for (int i = 0; i < 20 && collector.amountOfTrash < amount; i++)
        {
            var p = player.transform.position;
            GameObject next = null;
            // Waits up to 5 seconds for any active Trash collider and takes the one nearest to
            // where the player stood when the trip began.
            Run(5, () => (next = Object.FindObjectsOfType<Collider2D>().Where(c => c.CompareTag("Trash")).OrderBy(c => Vector3.Distance(c.transform.position, p)).FirstOrDefault()?.gameObject) != null);
            // Drives for up to 10 seconds, until that trash object is no longer active.
            DriveTo(() => next.transform.position, 10, () => !next.activeSelf);
        }
    }
}
