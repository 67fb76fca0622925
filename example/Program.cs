// Plays the engine's and the scene's part: builds SampleScene as the scene would, then plays typed
// commands, one a line, printing what a player would see after each.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program {
    /// <summary>
    /// Whether the host treats the player as standing on Ground: set by land, cleared by leave and
    /// by a scene load; while it is true, every frame first sends OnCollisionStay2D to the player.
    /// </summary>
    static bool grounded;

    /// <summary>
    /// Prints the opening status, then one status line per input line, stopping at end of input or
    /// once Engine.quitting is set, as Application.Quit does.
    /// </summary>
    public static void Main() {
        Console.WriteLine(start());
        string line;
        while (!Engine.quitting && (line = Console.ReadLine()) != null) Console.WriteLine(play(line));
    }

    /// <summary>Loads SampleScene and runs its first frame, so that every Start has run.</summary>
    public static string start() {
        // Registering the builder lets any later LoadScene of SampleScene, such as a restart,
        // build a fresh copy.
        Engine.scenes["SampleScene"] = build;
        // LoadScene only records the name, so the build happens inside frame(): it steps whatever
        // scene is current (nothing on the first call), then builds SampleScene and steps it once
        // more; Time.time is not reset and moves on by two frames.
        SceneManager.LoadScene("SampleScene");
        frame();
        return status();
    }

    public static string play(string line) {
        // Empty words are dropped and words past the second are ignored; a null or non-key arg
        // leaves isKey false, so the key commands fall to default.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var arg = words.Length > 1 ? words[1] : null;
        var isKey = Enum.TryParse(arg, out KeyCode key);
        var player = find("Player");
        switch (words.FirstOrDefault()) {
            case "wait" when float.TryParse(arg, out var seconds):
                // Runs seconds / 0.02 frames, rounded: wait 0.1 is 5 frames, wait 3.1 is 155; zero
                // or negative seconds run none, and a quit stops the loop early.
                for (int i = (int)MathF.Round(seconds / Time.deltaTime); i > 0 && !Engine.quitting; i--) frame();
                break;
            case "hold" when isKey:
                Engine.held.Add(key);
                break;
            case "release" when isKey:
                Engine.held.Remove(key);
                break;
            case "press" when isKey:
                // The key is down for exactly one frame: Engine.step clears down at that frame's
                // end, and the hold is dropped right after.
                Engine.held.Add(key);
                Engine.down.Add(key);
                frame();
                Engine.held.Remove(key);
                break;
            case "touch" when arg != null:
                // The first active object with the tag; its Collider2D, null if it has none, goes
                // to every script on the player, so a repeated touch reaches another object only
                // once this one is inactive.
                var other = GameObject.FindWithTag(arg);
                if (other == null) return "nothing active is tagged " + arg;
                player.SendMessage("OnTriggerEnter2D", other.GetComponent<Collider2D>());
                break;
            case "land":
                var body = player.GetComponent<Rigidbody2D>();
                // Keeps the horizontal velocity and zeroes the vertical; the Enter message is sent
                // at once, without running a frame.
                body.velocity = new Vector2(body.velocity.x, 0);
                grounded = true;
                player.SendMessage("OnCollisionEnter2D", ground());
                break;
            case "leave":
                grounded = false;
                player.SendMessage("OnCollisionExit2D", ground());
                break;
            default:
                // Also reached by an empty line, where FirstOrDefault gives null, and by a known
                // command whose guard fails, such as wait without a number.
                return "unknown command or missing argument: " + line
                    + " (wait SECONDS, hold KEY, release KEY, press KEY, touch TAG, land, leave)";
        }
        return status();
    }

    static void frame() {
        // Sent before the step, so the player's scripts get the contact ahead of this frame's
        // FixedUpdate and Update.
        if (grounded) find("Player").SendMessage("OnCollisionStay2D", ground());
        // True only when a scene was loaded at the end of the step; the new objects have not
        // started yet.
        if (!Engine.step()) return;
        // A scene was loaded: its first frame runs at once, as at the start.
        grounded = false;
        Engine.step();
    }

    /// <summary>
    /// Matches inactive objects too, unlike FindWithTag, and throws when nothing has the tag.
    /// </summary>
    static GameObject find(string tag) => Engine.objects.First(o => o.tag == tag);
    public static Collision2D ground() => new Collision2D { collider = find("Ground").GetComponent<Collider2D>() };

    static string status() {
        var player = find("Player");
        // Shown only while active and with its sprite enabled.
        var shown = player.activeInHierarchy && player.GetComponent<SpriteRenderer>().enabled;
        // The position prints as a Vector2, dropping z, with up to two decimals; facing is the x
        // scale, and State reads 0 until something sets it.
        var seen = new List<string> { $"{Time.time:0.00}s player {(Vector2)player.transform.position} facing {player.transform.localScale.x}"
            + $" State {player.GetComponent<Animator>().GetInteger("State")} {(shown ? "shown" : "hidden")}" };
        // Only an active Reaper is found, and the prefab is out of Engine.objects, so this is a
        // spawned copy or nothing.
        var cat = GameObject.FindWithTag("Reaper");
        if (cat != null) seen.Add($"pursuer {(Vector2)cat.transform.position} Cat State {cat.GetComponent<Animator>().GetInteger("Cat State")}");
        // Texts appear in object creation order and only once non-empty, then every playing source
        // with its clip name and volume.
        seen.AddRange(Engine.all<Text>().Where(t => t.text != "").Select(t => t.text));
        seen.AddRange(Engine.all<AudioSource>().Where(a => a.isPlaying).Select(a => $"{a.clip.name} volume {a.volume:0.##}"));
        return string.Join(" | ", seen);
    }

    static GameObject make(string tag, float x, float y) {
        var o = new GameObject(tag) { tag = tag };
        o.transform.position = new Vector3(x, y);
        return o;
    }

    static Text text() => new GameObject("Text").AddComponent<Text>();
    static AudioClip clip(string name) => new AudioClip { name = name };

    /// <summary>SampleScene: every object wired as the scene would be.</summary>
    static void build() {
        var player = make("Player", 0, 0);
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<Animator>();
        var sprite = player.AddComponent<SpriteRenderer>();
        var controller = player.AddComponent<PlayerController>();
        controller.speed = 10;
        controller.jumpForce = 5;
        controller.scoreText = text();
        controller.livesText = text();
        make("Ground", 0, -1).AddComponent<Collider2D>();
        var camera = make("MainCamera", 0, 0);
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<MainController>().player = player;
        // Four pickups in the first area, four from x = 40 on, where the player is sent at score 4.
        for (int i = 0; i < 8; i++) {
            // x = 3, 6, 9, 12 for i < 4, then 43, 46, 49, 52.
            var pickup = make("Pickup", i < 4 ? 3 + 3 * i : 31 + 3 * i, 0);
            pickup.AddComponent<Collider2D>();
            pickup.AddComponent<PickupController>();
        }
        for (int i = 0; i < 6; i++) {
            // Enemies at x = 5, 13, 21, then 48, 56, 64, each with an end marker 3 to its right at
            // y = 1.
            float x = i < 3 ? 5 + 8 * i : 24 + 8 * i;
            var enemy = make("Enemy", x, 1);
            enemy.AddComponent<Collider2D>();
            var patrol = enemy.AddComponent<EnemyController>();
            patrol.startMarker = make("Untagged", x, 1).transform;
            patrol.endMarker = make("Untagged", x + 3, 1).transform;
        }
        var reaper = make("Reaper", 0, 0);
        reaper.AddComponent<Rigidbody2D>();
        reaper.AddComponent<Animator>();
        reaper.AddComponent<ChaseController>();
        Engine.objects.Remove(reaper); // a prefab: only its copies are in the scene
        var countdown = make("Untagged", 0, 0);
        var timer = countdown.AddComponent<Countdown>();
        timer.timer = 20;
        timer.player = player;
        timer.playerController = controller;
        timer.countdownText = text();
        var game = make("GameController", 0, 0);
        var rules = game.AddComponent<GameController>();
        rules.player = player;
        rules.reaper = reaper;
        rules.countdown = countdown;
        rules.spawnWait = 3;
        rules.catSpawn = make("Untagged", -5, 0).transform;
        rules.playerController = controller;
        rules.playerSprite = sprite;
        rules.loseText = text();
        rules.restartText = text();
        // One Text object shared with the countdown, so the status lists it once.
        rules.countdownText = timer.countdownText;
        rules.winText = text();
        rules.musicSource = game.AddComponent<AudioSource>();
        rules.musicSource2 = game.AddComponent<AudioSource>();
        rules.sfxSource = game.AddComponent<AudioSource>();
        rules.music1 = clip("music1");
        rules.music2 = clip("music2");
        rules.sfx1 = clip("sfx1");
        rules.sfx2 = clip("sfx2");
    }
}
