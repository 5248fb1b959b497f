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

// One test a job of ../shared/jobs.md, each on the start's game scene driven through Input and the frame loop,
// then the rules that the jobs rest on.
public class Jobs
{
    readonly Game game;
    GameObject player => game.player;

    public Jobs()
    {
        Game.Start(1);
        game = Game.current;
    }

    T Get<T>() => player.GetComponent<T>();
    static void Hold(object control, float seconds)
    {
        Input.Set(control, 1);
        Game.Run(seconds);
        Input.Set(control, 0);
    }
    static List<float> Times(UnityEvent e)
    {
        var times = new List<float>();
        e.AddListener(() => times.Add(Time.time));
        return times;
    }
    static void Every(float seconds, List<float> times) => Assert.All(times.Zip(times.Skip(1), (a, b) => b - a), d => Assert.Equal(seconds, d, 0.1));
    static List<ProjectileTrigger> Junk() => Object.FindObjectsOfType<ProjectileTrigger>().ToList();
    static List<GameObject> Tagged(string tag) => Object.FindObjectsOfType<Collider2D>().Where(c => c.CompareTag(tag)).Select(c => c.gameObject).ToList();
    void Aim(Vector3 at)
    {
        var v = game.cam.GetComponent<Camera>().WorldToViewportPoint(at);
        Input.mousePosition = new Vector3(v.x * 800, v.y * 600, 0);
        Hold(0, Game.Dt);
    }
    EnemyBrain EnemyWithin(float distance)
    {
        EnemyBrain enemy = null;
        Game.Run(60, () => (enemy = Object.FindObjectsOfType<EnemyBrain>().FirstOrDefault(e => Vector3.Distance(e.transform.position, player.transform.position) < distance)) != null);
        return enemy;
    }

    [Fact]
    public void Drive()
    {
        Hold("Vertical", 1);
        Assert.Equal(4.9, player.transform.position.y, 0.01);
        Hold("Horizontal", 0.5f);
        Assert.Equal(270, player.transform.eulerAngles.z, 0.01);
        Hold("Vertical", 1);
        Assert.Equal(4.9, player.transform.position.x, 0.01);
        Get<PlayerMotor>().enabled = false;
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
        Sounds(0.3, 0.5, engine);
        Hold("Vertical", 1);
        Sounds(0.5, 1, engine);
        Input.Set(KeyCode.LeftShift, 1);
        Hold("Vertical", 1);
        Sounds(0.8, 1.5, engine);
    }
}
