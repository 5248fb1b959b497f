/*
 * Exercises each game feature through xUnit facts. Each fact gets a fresh game scene from the
 * constructor, feeds controls through Input, and advances time with Game.Run or Engine.Step. Event
 * listeners record the times of each firing, and the assertions check those times, counts and
 * positions. Because the engine state is static and shared, every fact starts by reloading the
 * scene rather than relying on cleanup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using Kind = PlayerControls.singleInput.typesOfControl;
using When = PlayerControls.singleInput.inputActuationType;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test for each thing the game does, each on the start's game scene driven through Input and the frame loop,
// then the rules that these rest on.
public class GameTests
{
    /// <summary>
    /// Read after construction and never reassigned, so a fact that restarts the scene must go
    /// through Game.current instead, as ScenesAndQuit does.
    /// </summary>
    readonly Game game;
    GameObject player => game.player;

    /// <summary>
    /// xUnit builds a new instance for every fact, so each one begins in build index 1, the scene
    /// that the play action in ScenesAndQuit loads.
    /// </summary>
    public GameTests()
    {
        Game.Start(1);
        game = Game.current;
    }

    T Get<T>() => player.GetComponent<T>();
    /// <summary>
    /// Presses a control with value 1, runs the frame loop for the given seconds, then sets it back
    /// to 0. A string control is an axis or button name, a KeyCode is a key, and an int is a mouse
    /// button, as InputRules shows.
    /// </summary>
    static void Hold(object control, float seconds)
    {
        Input.Set(control, 1);
        Game.Run(seconds);
        Input.Set(control, 0);
    }
    /// <summary>
    /// The listener appends Time.time each time the event fires, so the returned list keeps filling
    /// as later frames run and can be read at any point.
    /// </summary>
    static List<float> Times(UnityEvent e)
    {
        var times = new List<float>();
        e.AddListener(() => times.Add(Time.time));
        return times;
    }
    /// <summary>
    /// Pairs each time with the next and checks each gap against seconds within 0.1. A list with
    /// fewer than two entries yields no gaps and passes.
    /// </summary>
    static void Every(float seconds, List<float> times) => Assert.All(times.Zip(times.Skip(1), (a, b) => b - a), d => Assert.Equal(seconds, d, 0.1));
    static List<ProjectileTrigger> Junk() => Object.FindObjectsOfType<ProjectileTrigger>().ToList();
    /// <summary>
    /// Only objects carrying a Collider2D are seen, and an object with two tagged colliders would
    /// appear twice.
    /// </summary>
    static List<GameObject> Tagged(string tag) => Object.FindObjectsOfType<Collider2D>().Where(c => c.CompareTag(tag)).Select(c => c.gameObject).ToList();
    /// <summary>
    /// Converts a world point to viewport coordinates and scales them to an 800 by 600 pixel mouse
    /// position. It then clicks mouse button 0 for one frame.
    /// </summary>
    void Aim(Vector3 at)
    {
        var v = game.cam.GetComponent<Camera>().WorldToViewportPoint(at);
        Input.mousePosition = new Vector3(v.x * 800, v.y * 600, 0);
        Hold(0, Game.Dt);
    }

    [Fact]
    public void Drive()
    {
        Hold("Vertical", 1);
        // The assertions expect 4.9 units after one second of full throttle.
        Assert.Equal(4.9, player.transform.position.y, 0.01);
        Hold("Horizontal", 0.5f);
        // Half a second of turning leaves the heading at 270 degrees, so the next throttle moves
        // the car along +x.
        Assert.Equal(270, player.transform.eulerAngles.z, 0.01);
        Hold("Vertical", 1);
        Assert.Equal(4.9, player.transform.position.x, 0.01);
        Get<PlayerMotor>().enabled = false;
        // One frame runs after disabling the motor, and only then is the stopped position taken.
        Game.Run(Game.Dt);
        var stopped = player.transform.position;
        Hold("Vertical", 1);
        Assert.Equal(stopped, player.transform.position);
    }

    [Fact]
    public void Sprint()
    {
        var starts = Times(Get<PlayerMotor>().OnStartSprinting);
        var hurts = Times(Get<HealthComponent>().OnHurtEvent);
        Input.Set(KeyCode.LeftShift, 1);
        Hold("Vertical", 0.8f);
        Assert.Equal(7.8, player.transform.position.y, 0.01);
        Assert.Single(starts);
        Assert.Empty(hurts);
        // Sprinting drains health by the expected 5 percent per second rather than firing a hurt
        // event. After 0.8 seconds that gives 1 - 0.04 = 0.96.
        Assert.Equal(1 - 5 * 0.8 / 100, game.health, 0.002);
    }

    static void Sounds(double volume, double pitch, AudioSource source)
    {
        Assert.Equal(volume, source.volume, 0.01);
        Assert.Equal(pitch, source.pitch, 0.01);
    }

    [Fact]
    public void EngineSound()
    {
        var engine = Get<PitchFromInput>().audioSource;
        Game.Run(1);
        // Volume and pitch pairs: idle 0.3 and 0.5, driving 0.5 and 1, sprinting 0.8 and 1.5.
        Sounds(0.3, 0.5, engine);
        Hold("Vertical", 1);
        Sounds(0.5, 1, engine);
        Input.Set(KeyCode.LeftShift, 1);
        Hold("Vertical", 1);
        Sounds(0.8, 1.5, engine);
    }

    [Fact]
    public void CameraFollow()
    {
        Hold("Vertical", 1);
        Game.Run(1);
        // After the car stops, one more second lets the camera settle on its y. The camera keeps z
        // at -10 and orthographic size 8.
        Assert.Equal(player.transform.position.y, game.cam.transform.position.y, 0.01);
        Assert.Equal(-10, game.cam.transform.position.z);
        Assert.Equal(8, game.cam.GetComponent<Camera>().orthographicSize, 0.01);
    }

    [Fact]
    public void CollectTrash()
    {
        // Collecting one piece leaves 11 of the 12 trash pieces that SpawnTrashAndEnemies counts.
        // It also updates both HUD texts and plays one clip.
        game.Collect(1);
        Assert.Equal(11, Tagged("Trash").Count);
        Assert.Equal(1, Get<TrashCollector>().amountOfTrash);
        Assert.Equal(("1", "1"), (game.trash.text, game.cans.text));
        Assert.Single(Get<ClipRandomizer>().audioSource.played);
    }

    [Fact]
    public void DropTrash()
    {
        game.Collect(2);
        Get<TrashCollector>().DropTrash();
        Assert.Equal(0, Get<TrashCollector>().amountOfTrash);
        Assert.Equal("0", game.trash.text);
    }

    [Fact]
    public void ThrowJunk()
    {
        var throws = Times(Get<PlayerJunkShooter>().OnThrow);
        // Clicking with no trash must throw nothing.
        Aim(new Vector3(5, 0, 0));
        Assert.Empty(Junk());
        game.Collect(1);
        // The offset (3, 4) has length 5, so its direction is (0.6, 0.8). The expected velocity
        // (7.2, 9.6) is that direction times 12.
        var at = player.transform.position + new Vector3(3, 4, 0);
        Aim(at);
        var junk = Assert.Single(Junk()).GetComponent<Rigidbody2D>();
        Assert.Equal(player.transform.position, junk.transform.position);
        Assert.Equal(7.2, junk.velocity.x, 0.01);
        Assert.Equal(9.6, junk.velocity.y, 0.01);
        Assert.Equal(0, Get<TrashCollector>().amountOfTrash);
        Assert.Single(throws);
    }

    [Fact]
    public void JunkScaresEnemy()
    {
        game.Collect(1);
        var enemy = game.EnemyWithin(4);
        var hits = Times(enemy.GetComponent<HitEvent>().OnHit);
        Aim(enemy.transform.position);
        // Runs at most one second, with a recorded hit as the stop condition. A single hit and no
        // junk left are then expected.
        Game.Run(1, () => hits.Count > 0);
        Assert.Single(hits);
        Assert.Empty(Junk());
        // One more frame is needed before the enemy shows flee state and speed 6.
        Game.Run(Game.Dt);
        Assert.Equal((EnemyBrain.enemyState.flee, 6f), (enemy.state, enemy.motor.speed));
        Game.Run(10, () => enemy.state != EnemyBrain.enemyState.flee);
        Assert.Equal(EnemyBrain.enemyState.wander, enemy.state);
        // The enemy should leave flee for wander only once it is more than 10 units from the
        // player.
        Assert.True(Vector3.Distance(enemy.transform.position, player.transform.position) > 10);
    }

    [Fact]
    public void PlantTree()
    {
        var creator = Get<TreeCreator>();
        var starts = Times(creator.OnStartCrafting);
        game.Collect(3);
        // Drives toward the scene's first tree until within one unit. Holding E for 1.1 seconds
        // then crafts, spending all 3 pieces of trash.
        game.DriveTo(() => game.tree.transform.position, 10, () => Vector3.Distance(game.tree.transform.position, player.transform.position) < 1);
        Hold(KeyCode.E, 1.1f);
        Assert.Single(starts);
        // Last picks the newly planted tree, which the assertions expect to follow the scene's own
        // tree in FindObjectsOfType order.
        var tree = Object.FindObjectsOfType<TreeStates>().Last().transform;
        Assert.Equal((creator.treeContainer, creator.treeSpawnPoint.position), (tree.parent, tree.position));
        Assert.Equal(0, creator.trashResource.amountOfTrash);
        Assert.Equal("1", game.planted.text);
    }

    [Fact]
    public void TreeGrows()
    {
        // Disabling the spawner keeps enemies from damaging the tree while it grows.
        game.enemySpawner.enabled = false;
        var states = game.tree.GetComponent<TreeStates>();
        void Shows(int state, double scale)
        {
            Assert.Equal(Game.sprites[state], states.treeSpriteRenderer.sprite);
            // Max HP rises by 30 per stage: 30, 60 and then 90.
            Assert.Equal(30 * (state + 1), states.treeHealth.maxHP);
            Assert.Equal(scale, game.tree.transform.localScale.x, 0.01);
        }
        Game.Run(0.5f);
        // The expected stages over time are: scale 0.6 at 0.5 s, scale 1 at 1.1 s, stage 1 at 7.1
        // s, and stage 2 at 14.1 s. Stage 2 stays unchanged five seconds later.
        Shows(0, 0.6);
        Game.Run(0.6f);
        Shows(0, 1);
        Game.Run(6);
        Shows(1, 1.5);
        Game.Run(7);
        Shows(2, 2);
        Game.Run(5);
        Shows(2, 2);
    }

    [Fact]
    public void EnemiesAttackTrees()
    {
        var health = game.tree.GetComponent<HealthComponent>();
        var hurts = Times(health.OnHurtEvent);
        Game.Run(Game.Dt);
        // One frame runs first so the spawner has placed its first enemy. The spawner is then
        // deactivated, leaving that enemy to reach the tree.
        game.enemySpawner.gameObject.SetActive(false);
        EnemyBrain enemy = null;
        Game.Run(60, () => (enemy = Object.FindObjectsOfType<EnemyBrain>().FirstOrDefault(e => e.state == EnemyBrain.enemyState.attack)) != null);
        Assert.Equal(game.tree, enemy.treeFinder.target);
        var attacks = Times(enemy.OnAttack);
        Game.Run(20, () => health.isDead);
        Assert.True(hurts.Count >= 3);
        // Each hurt must share its Time.time with an attack, and hits must land one second apart.
        Assert.Equal(hurts, attacks);
        Every(1, hurts);
        Game.Run(2, () => enemy.state == EnemyBrain.enemyState.wander);
        // After the tree dies, the enemy returns to wander and drops its target.
        Assert.Null(enemy.treeFinder.target);
    }

    [Fact]
    public void TreeDies()
    {
        var states = game.tree.GetComponent<TreeStates>();
        Game.Run(0.1f);
        states.treeHealth.ChangeHP(-1000);
        Game.Run(7);
        // A dead tree should show sprite 3 at scale 0.5 and raise the lost count.
        Assert.Equal(Game.sprites[3], states.treeSpriteRenderer.sprite);
        Assert.Equal(0.5, game.tree.transform.localScale.x, 0.01);
        Assert.Equal("1", game.lost.text);
    }

    [Fact]
    public void GreenZonesHealWastelandHurts()
    {
        var health = Get<HealthComponent>();
        var zones = Get<PlayerGreenZoneDetector>();
        var (heals, hurts, healing, damaging) = (Times(health.OnHealEvent), Times(health.OnHurtEvent), Times(zones.OnHealing), Times(zones.OnDamaging));
        Hold("Vertical", 2);
        Game.Run(3);
        Assert.Equal((1, 1), (healing.Count, damaging.Count));
        // Driving into the wasteland triggers damaging once. Health falls to 0.8 after five
        // seconds in total, one hurt per second.
        Assert.Equal(0.8, game.health, 0.001);
        Every(1, hurts);
        game.DriveTo(() => game.tree.transform.position, 10, () => zones.greenZones.Count > 0);
        var hp = game.health;
        Game.Run(2.5f);
        Assert.Equal(2, healing.Count);
        // Two and a half seconds in a green zone give two heals, 0.05 each.
        Assert.Equal(hp + 0.1, game.health, 0.001);
        Every(1, heals);
        Hold("Vertical", 2);
        Game.Run(30, () => health.isDead);
        Assert.Equal(0, game.health);
        // Death must disable driving, throwing and crafting together.
        Assert.False(Get<PlayerMotor>().enabled || Get<PlayerJunkShooter>().enabled || Get<TreeCreator>().enabled);
    }

    [Fact]
    public void SpawnTrashAndEnemies()
    {
        Game.Run(Game.Dt);
        Assert.Equal(12, Tagged("Trash").Count);
        Assert.Single(Tagged("Enemy"));
        Game.Run(10);
        Assert.Equal(2, Tagged("Enemy").Count);
    }

    [Fact]
    public void Despawn()
    {
        Game.Run(Game.Dt);
        var trash = Tagged("Trash");
        Game.Run(20.5f);
        // After 20.5 seconds, each piece is active exactly when it lies inside the camera view.
        // The next two assertions require at least one piece of each kind, so the check cannot
        // pass trivially.
        Assert.All(trash, t => Assert.Equal(HelperMethods.PointInCameraView(Camera.main, t.transform.position), t.activeSelf));
        Assert.Contains(trash, t => t.activeSelf);
        Assert.Contains(trash, t => !t.activeSelf);
    }

    [Fact]
    public void Pause()
    {
        var pause = Object.FindObjectsOfType<PauseScreen>()[0];
        var (pauses, unpauses) = (Times(pause.OnPause), Times(pause.OnUnPause));
        // Vertical stays held through the pause. The unchanged position therefore shows that time
        // scale 0 stops movement, not that input stopped.
        Input.Set("Vertical", 1);
        Hold(KeyCode.Escape, 0.08f);
        Assert.Equal((0f, true, 1), (Time.timeScale, game.pauseCanvas.activeSelf, pauses.Count));
        var stopped = player.transform.position;
        Game.Run(0.5f);
        Assert.Equal(stopped, player.transform.position);
        Hold(KeyCode.Escape, Game.Dt);
        Assert.Equal((1f, false, 1), (Time.timeScale, game.pauseCanvas.activeSelf, unpauses.Count));
        Game.Run(0.5f);
        Assert.NotEqual(stopped, player.transform.position);
    }

    [Fact]
    public void ScenesAndQuit()
    {
        Game.Start(0);
        Game.current.play.Invoke();
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Game.current.Collect(1);
        Game.current.restart.Invoke();
        // Restart rebuilds the scene, so the can count returns to 0 and counts again from there.
        Assert.Equal("0", Game.current.cans.text);
        Game.current.Collect(1);
        Assert.Equal("1", Game.current.cans.text);
        Game.current.title.Invoke();
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Game.current.play.Invoke();
        Game.current.exit.Invoke();
        // Exit must end play mode.
        Assert.False(Application.isPlaying);
    }

    [Fact]
    public void ScoreAndTimeHud()
    {
        // Half a second plus 61 one-second steps gives 61.5 s, which the clock shows as 01:01 with
        // the fraction dropped.
        Engine.Step(0.5f);
        var counter = TreeCounter.instance;
        counter.AddTree();
        counter.AddTree();
        counter.TreeDied();
        counter.AddCan();
        Assert.Equal(("2", "1", "1"), (game.planted.text, game.lost.text, game.cans.text));
        for (int i = 0; i < 61; i++)
        {
            Engine.Step(1);
        }
        Assert.Equal("01:01", game.time.text);
    }

    [Fact]
    public void CheerText()
    {
        var happy = Object.FindObjectsOfType<HappyText>()[0];
        happy.TriggerHappyText();
        Assert.Contains(game.happy.text, happy.phrases);
        // Maps the angle from 0..360 into -180..180, so a tilt of 350 degrees becomes (530 % 360)
        // - 180 = -10.
        var tilt = (game.happy.rectTransform.eulerAngles.z + 180) % 360 - 180;
        Assert.InRange(tilt, -15, 15);
        Assert.NotEqual(0, tilt);
        Assert.Equal(new[] { "Pop" }, happy.textAnimator.triggers);
    }

    [Fact]
    public void RandomSound()
    {
        var clips = Get<ClipRandomizer>();
        clips.PlayRandomClip();
        Assert.Contains(Assert.Single(clips.audioSource.played), clips.clips);
    }

    [Fact]
    public void ExhaustFollowsHeading()
    {
        var exhaust = Object.FindObjectsOfType<RotateParticlesToForward>()[0];
        Hold("Horizontal", 0.5f);
        Assert.Equal(1, player.transform.up.x, 0.001);
        Assert.Equal(-Mathf.PI / 2, exhaust.particleSystem.main.startRotationZ, 0.001);
    }

    [Fact]
    public void InputBindings()
    {
        Hold(KeyCode.Escape, 0.08f);
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void SpawnAreaInTheEditor()
    {
        game.trashSpawner.transform.position = new Vector3(1, 2, 0);
        game.trashSpawner.gameObject.SendMessage("OnDrawGizmos");
        Assert.Equal(4, Gizmos.lines.Count);
        // The XOR requires each line to be horizontal or vertical and never a single point.
        Assert.All(Gizmos.lines, l => Assert.True(l.Item1.x == l.Item2.x ^ l.Item1.y == l.Item2.y));
        var corners = Gizmos.lines.SelectMany(l => new[] { l.Item1, l.Item2 }).Distinct();
        // With the spawner at (1, 2), the corners lie 15 units out on each axis. Order sorts the
        // tuples by x, then y.
        Assert.Equal(new[] { (-14f, -13f), (-14f, 17f), (16f, -13f), (16f, 17f) }, corners.Select(c => (c.x, c.y)).Order());
    }

    [Fact]
    public void HealthRules()
    {
        Game.Run(Game.Dt);
        var health = Get<HealthComponent>();
        var (heals, hurts, deaths) = (Times(health.OnHealEvent), Times(health.OnHurtEvent), Times(health.OnDeathEvent));
        health.ChangeHP(10);
        Assert.Empty(heals);
        health.ChangeHP(-30);
        health.ChangeHP_NoEvents(-10);
        health.ChangeHP_NoEvents(5);
        // 1 - 0.30 - 0.10 + 0.05 = 0.65. Only the evented loss counts as a hurt, and healing at
        // full health fires nothing.
        Assert.Equal((0, 1, 0.65f), (heals.Count, hurts.Count, game.health));
        health.ChangeHP(50);
        Assert.Equal((1, 1f), (heals.Count, game.health));
        health.ChangeHP(-150);
        health.ChangeHP(-10);
        // Overkill clamps health at 0, and a second hit after death must not fire another death
        // event.
        Assert.Equal((1, 0f, true), (deaths.Count, game.health, health.isDead));
    }

    [Fact]
    public void InputRules()
    {
        // Reads the input once under each actuation type in the order None, onDown, onRelease,
        // onAlways. Each read adds the value, or "-" when there is no input.
        string Read(PlayerControls.singleInput input) => string.Concat(new[] { When.None, When.onDown, When.onRelease, When.onAlways }.Select(w =>
        {
            input.actuationType = w;
            var v = input.GetInput();
            return v.isInput ? v.inputValue.ToString() : "-";
        }));
        foreach (var (kind, control) in new (Kind, object)[] { (Kind.key, KeyCode.E), (Kind.button, "Fire1"), (Kind.mouse, 1) })
        {
            var input = new PlayerControls.singleInput { controlType = kind, key = KeyCode.E, inputName = "Fire1", mouseButton = 1 };
            var seen = new List<string>();
            foreach (var value in new[] { 1, 1, 0, 0 })
            {
                Input.Set(control, value);
                Engine.Step(Game.Dt);
                seen.Add(Read(input));
            }
            // Frames pressed, held, released and idle. Pressed reports onDown and onAlways, held
            // reports only onAlways, release reports onRelease and onAlways with 0, and idle
            // reports only onAlways with 0.
            Assert.Equal(new[] { "-1-1", "---1", "--10", "---0" }, seen);
        }
        Input.Set("Horizontal", 0.5f);
        Engine.Step(Game.Dt);
        // Inverting an axis at 0.5 must yield -0.5 under every actuation type.
        Assert.Equal("-0.5-0.5-0.5-0.5", Read(new PlayerControls.singleInput { controlType = Kind.axis, inputName = "Horizontal", invert = true }));
    }

    [Fact]
    public void TreeCraftingBranches()
    {
        var creator = Get<TreeCreator>();
        var (starts, aborts) = (Times(creator.OnStartCrafting), Times(creator.OnCraftingAborted));
        // Holding E with no trash must not start crafting.
        Hold(KeyCode.E, 0.2f);
        game.Collect(3);
        game.DriveTo(() => new Vector3(0, 14, 0), 10, () => player.transform.position.y > 12);
        Hold(KeyCode.E, 0.2f);
        Assert.Empty(starts);
        game.DriveTo(() => game.tree.transform.position, 10, () => Vector3.Distance(game.tree.transform.position, player.transform.position) < 1);
        Hold(KeyCode.E, 0.5f);
        Game.Run(1);
        // Releasing E after 0.5 seconds aborts crafting, keeps all 3 pieces of trash, and plants
        // no second tree.
        Assert.Equal((1, 1, 3), (starts.Count, aborts.Count, creator.trashResource.amountOfTrash));
        Assert.Single(Object.FindObjectsOfType<TreeStates>());
    }

    [Fact]
    public void SpawnerRefusals()
    {
        Game.Run(Game.Dt);
        // No trash may spawn within 2.5 units of the player, and the first enemy spawns outside
        // the camera view.
        Assert.All(Tagged("Trash"), t => Assert.True(Vector3.Distance(t.transform.position, player.transform.position) >= 2.5f));
        Assert.False(HelperMethods.PointInCameraView(Camera.main, Tagged("Enemy")[0].transform.position));
        Game.Run(20.1f);
        // After more than 20 further seconds, the expected enemy count is still two, the same as
        // after ten seconds in SpawnTrashAndEnemies.
        Assert.Equal(2, Object.FindObjectsOfType<EnemyBrain>().Length);
    }
}
