/*
 * Runs the example's commands under xUnit and checks the status lines they return, on the scene
 * the example builds. xUnit makes a new instance for each fact, so the constructor clears held
 * keys and the quit flag and rebuilds SampleScene before every one. Engine.frame, and so
 * Time.time, keeps counting across facts, so timings are relative and the time prefix of a status
 * is never matched. Facts that restart mid-way call Program.start again or press R, and the static
 * helpers look objects up afresh on each use, so they follow the new scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's state is shared, so the tests stay in one class, each on SampleScene loaded anew.
// Most read the example's own line of what a player would see.
public class GameTest {
    public GameTest() {
        Engine.held.Clear();
        Engine.quitting = false;
        Program.start();
    }

    static GameController game => Engine.all<GameController>().First();
    static GameObject player => game.player;
    static int active(string tag) => Engine.objects.Count(o => o.tag == tag && o.activeInHierarchy);
    /// <summary>
    /// Runs the lines in order and returns only the last status.
    /// </summary>
    static string play(params string[] lines) => lines.Aggregate("", (_, line) => Program.play(line));
    static string touch(int n, string tag) => play(Enumerable.Repeat("touch " + tag, n).ToArray());

    [Fact]
    public void Start_shows_the_scene_and_answers_every_line() {
        // The time prefix varies, so only the end is matched.
        Assert.EndsWith("player (0, 0) facing 1 State 0 shown | Score: 0 | Lives: 5 | music1 volume 1", Program.start());
        Assert.StartsWith("unknown command", play("fly"));
        Assert.StartsWith("unknown command", play("wait"));
    }

    [Fact]
    public void Run_pushes_by_force_faces_its_way_and_animates_on_the_ground() {
        Assert.Contains("player (1.3, 0) facing 1 State 1", play("land", "hold RightArrow", "wait 0.5"));
        Assert.Contains("facing -1 State 1", play("release RightArrow", "hold LeftArrow", "wait 0.1"));
        Assert.Contains("State 0", play("release LeftArrow", "wait 0.1"));
    }

    [Fact]
    public void Jump_is_one_impulse_from_the_ground_and_leaving_it_sets_State_2() {
        // Holding UpArrow before any land leaves the player at the origin.
        Assert.Contains("player (0, 0)", play("hold UpArrow", "wait 0.1"));
        Assert.Contains("player (0, 1) facing 1 State 0", play("land", "wait 0.2"));
        Assert.Contains("State 2", play("leave"));
    }

    [Fact]
    public void Four_pickups_send_the_player_on_once_and_eight_win() {
        // 3.1 s is 155 frames, past spawnWait 3.
        play("wait 3.1");
        Assert.Contains("player (40, 0) facing 1 State 0 shown | pursuer (-5, 0) Cat State 0 | Score: 4 | Lives: 6", touch(4, "Pickup"));
        // Four touches leave the second group of four active.
        Assert.Equal(4, active("Pickup"));
        Assert.Contains("Score: 5 | Lives: 6", play("hold RightArrow", "wait 0.2", "touch Pickup"));
        Assert.True(player.transform.position.x > 40);
        touch(3, "Pickup");
        Assert.EndsWith("player (80, 100) facing 1 State 0 hidden | Score: 8 | Lives: 6 | Destruction aborted. | Press 'R' to restart | You Win! | music1 volume 1 | sfx1 volume 0.33",
            play("wait 0.1"));

        // Restarted, all eight are taken before the pursuer spawns, and that win shows no
        // Destruction aborted and no sfx1.
        Program.start();
        touch(8, "Pickup");
        Assert.EndsWith("player (80, 100) facing 1 State 0 hidden | Score: 8 | Lives: 6 | Press 'R' to restart | You Win! | music1 volume 1",
            play("wait 0.1"));
    }

    [Fact]
    public void Enemies_take_lives_and_the_loss_plays_sfx2_once() {
        play("wait 3.1");
        Assert.Contains("shown | pursuer (-5, 0) Cat State 0 | Score: 0 | Lives: 1", touch(4, "Enemy"));
        Assert.Equal(2, active("Enemy"));
        var seen = play("touch Enemy", "wait 0.1");
        Assert.Contains("hidden | Score: 0 | Lives: 0 |", seen);
        Assert.EndsWith("| You Lose! | Press 'R' to restart | music2 volume 0.33 | sfx2 volume 1", seen);
        // Stopped by hand; the next status must not list sfx2, so nothing starts it again.
        game.sfxSource.Stop();
        Assert.DoesNotContain("sfx2", play("wait 0.1"));
    }

    [Fact]
    public void Enemies_patrol_between_their_markers_and_spin_as_pickups_do() {
        var enemy = GameObject.FindWithTag("Enemy");
        var patrol = enemy.GetComponent<EnemyController>();
        var pickup = GameObject.FindWithTag("Pickup").transform;
        var spin = pickup.rotation.eulerAngles.z;
        var xs = new List<float>();
        // 25 waits of 0.1 s are 125 frames, with x sampled every 5.
        for (int i = 0; i < 25; i++) {
            play("wait 0.1");
            xs.Add(enemy.transform.position.x);
        }
        Assert.All(xs, x => Assert.InRange(x, patrol.startMarker.position.x, patrol.endMarker.position.x));
        Assert.Contains(xs.Zip(xs.Skip(1)), step => step.Second > step.First);
        Assert.Contains(xs.Zip(xs.Skip(1)), step => step.Second < step.First);
        // 112.5 degrees over 125 frames is 0.9 degrees a frame.
        Assert.Equal(spin + 112.5f, pickup.rotation.eulerAngles.z, 2);
        Assert.Equal(pickup.rotation.eulerAngles.z, enemy.transform.rotation.eulerAngles.z);
    }

    [Fact]
    public void Camera_keeps_its_offset_from_the_player() {
        play("land", "hold RightArrow", "hold UpArrow", "wait 1");
        // Vector3 defines no ==, so Assert.Equal uses the struct's field-by-field Equals and the
        // match is exact.
        Assert.Equal(player.transform.position + new Vector3(0, 0, -10), GameObject.FindWithTag("MainCamera").transform.position);
    }

    [Fact]
    public void Round_starts_on_music1_and_the_pursuer_spawns_after_spawnWait() {
        // 2.9 s stays short of spawnWait 3; the further 0.2 s passes it.
        Assert.EndsWith("shown | Score: 0 | Lives: 5 | music1 volume 1", play("wait 2.9"));
        var seen = play("wait 0.2");
        Assert.Contains("shown | pursuer (-5, 0) Cat State 0 | Score: 0 | Lives: 5 | Time left until annhilation: ", seen);
        Assert.EndsWith("| music2 volume 1 | sfx1 volume 0.33", seen);
    }

    [Fact]
    public void Countdown_running_out_is_a_loss_and_a_win_stops_it() {
        play("wait 3.5");
        var countdown = game.countdown.GetComponent<Countdown>();
        Assert.InRange(countdown.timer, 19, 20);
        Assert.Equal("Time left until annhilation: " + countdown.timer, game.countdownText.text);
        Assert.Contains("hidden | Score: 0 | Lives: 5 | Canine annihilation successful. | You Lose!", play("wait 20"));

        Program.start();
        play("wait 3.5");
        touch(8, "Pickup");
        Assert.Contains("| Destruction aborted. |", play("wait 0.1"));
        Assert.False(game.countdown.activeInHierarchy);
    }

    [Fact]
    public void R_restarts_even_a_round_lost_before_the_spawn_and_Escape_quits() {
        // Engine.call writes a script's exception to standard error; capturing it lets the fact
        // check that nothing threw.
        var errors = new StringWriter();
        Console.SetError(errors);
        var first = player;
        // All five lives go before the spawn; after 3.5 s, past spawnWait, music1 is still the
        // music playing.
        touch(5, "Enemy");
        Assert.EndsWith("You Lose! | Press 'R' to restart | music1 volume 1 | sfx2 volume 1", play("wait 3.5"));
        Assert.EndsWith("player (0, 0) facing 1 State 0 shown | Score: 0 | Lives: 5 | music1 volume 1", play("press R"));
        Assert.Equal("", errors.ToString());
        // player is read through game afresh, so after R it is the new scene's.
        Assert.NotSame(first, player);
        Assert.Equal(6, active("Enemy"));
        play("press Escape");
        Assert.True(Engine.quitting);
    }

    [Fact]
    public void Pursuer_retraces_the_path_a_second_behind_and_faces_the_way_it_moves() {
        play("land", "hold RightArrow", "wait 0.5", "release RightArrow", "wait 4", "hold UpArrow");
        var path = new List<Vector2>();
        // Sixty single frames, one position each.
        for (int i = 0; i < 60; i++) {
            play("wait 0.02");
            path.Add(player.transform.position);
        }
        var cat = GameObject.FindWithTag("Reaper");
        // path[9] is 50 frames, 1 s at 0.02 s a frame, before the last sample path[59], and the
        // jump has lifted it above y = 0.
        Assert.True(path[9].y > 0);
        Assert.True(Vector2.Distance(path[9], cat.transform.position) < 0.01f);

        // The engine delivers no contacts itself, so a ground contact is sent to the pursuer by
        // hand.
        cat.SendMessage("OnCollisionEnter2D", Program.ground());
        Assert.Contains("Cat State 1", play("wait 0.02"));
        Assert.Equal(1f, cat.transform.localScale.x);
        play("hold LeftArrow", "wait 2");
        Assert.Equal(-1f, cat.transform.localScale.x);
    }
}
