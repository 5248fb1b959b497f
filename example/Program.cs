/*
 * Plays one scripted session with fixed inputs: from the title into play, then collecting trash,
 * planting beside the first tree, throwing junk at an enemy, sprinting, pausing, resuming,
 * restarting and exiting, with each step announced with the scene index. OnFrame prints a line
 * only when the HUD text or the health changes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: builds the scenes, then plays a short scripted session through Input with a fixed seed,
// printing the HUD and the player's health whenever they change.
string shown = "";
Game.OnFrame = () =>
{
    var g = Game.current;
    // The title scene's Game has no player, so it prints just title.
    var hud = g.player == null ? "title" : $"trash {g.trash.text}  planted {g.planted.text}  lost {g.lost.text}  cans {g.cans.text}  time {g.time.text}  health {g.health:0.00}";
    if (hud != shown)
    {
        System.Console.WriteLine(shown = hud);
    }
};
void Say(string what) => System.Console.WriteLine($"-- {what} (scene {SceneManager.GetActiveScene().buildIndex})");

Game.Start(0);
Say("title: Play");
Game.current.play.Invoke();
// Kept because Restart builds a new Game in Game.current; the exit below goes through the new one.
var game = Game.current;

Say("drive and collect trash");
game.Collect(5);

Say("drive back into the first tree's green zone and plant a tree");
game.DriveTo(() => game.tree.transform.position, 10, () => Vector3.Distance(game.player.transform.position, game.tree.transform.position) < 1);
Input.Set(KeyCode.E, 1);
Game.Run(1.5f);
Input.Set(KeyCode.E, 0);
Say($"the happy text says {game.happy.text}");

Say("wait for an enemy, then throw junk at it");
var enemy = game.EnemyWithin(6);
for (int i = 0; enemy != null && i < 2 && enemy.state != EnemyBrain.enemyState.flee; i++)
{
    var aim = game.cam.GetComponent<Camera>().WorldToViewportPoint(enemy.transform.position);
    // Converts viewport to pixels using the camera stub's 800 by 600 screen.
    Input.mousePosition = new Vector3(aim.x * 800, aim.y * 600, 0);
    Input.Set(0, 1);
    Game.Run(Game.Dt);
    Input.Set(0, 0);
    // Up to two throws, each waiting at most one second for the enemy to flee.
    Game.Run(1, () => enemy.state == EnemyBrain.enemyState.flee);
}
Say(enemy?.state == EnemyBrain.enemyState.flee ? "the enemy was hit and flees" : "no enemy was hit");

Say("sprint");
Input.Set(KeyCode.LeftShift, 1);
Input.Set("Vertical", 1);
Game.Run(1);
Input.Set(KeyCode.LeftShift, 0);
Input.Set("Vertical", 0);

Say("pause");
Input.Set(KeyCode.Escape, 1);
Game.Run(1);
Input.Set(KeyCode.Escape, 0);
Say($"time scale {Time.timeScale}, pause canvas shown: {game.pauseCanvas.activeSelf}; Resume");
game.resume.Invoke();
Game.Run(1);

Say("Restart");
game.restart.Invoke();
Game.Run(2);

Say("Exit");
Game.current.exit.Invoke();
Game.Run(10);
Say($"the game has ended: {!Application.isPlaying}");
