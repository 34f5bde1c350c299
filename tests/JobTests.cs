using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of ../shared/JOBS.md, with the rules it rests on; each loads a fresh scene of
/// example/ and plays it as a player would.
/// </summary>
public class JobTests
{
    Player player => Player.instance;
    Animator hands => PlayerCamera.instance.animatorInHandContainer;
    Bot bot1 => Object.FindObjectsOfType<Bot>().Single(bot => bot.gameObject.name == "Bot1");

    /// <summary>
    /// xUnit builds a new instance for every test, so each test starts from a freshly loaded scene.
    /// The engine, Player.instance and AudioListener are static, which is why the assembly turns
    /// off parallel runs. Error output is discarded.
    /// </summary>
    public JobTests()
    {
        Console.SetError(TextWriter.Null);
        Scene.Load();
    }

    static void Play(int frames, params KeyCode[] keys) => Scene.Play(frames, Vector2.zero, keys);

    static Vector3 Destination(Bot bot) => bot.nav.path.corners.Last();

    static Emmiter Decoy() => Object.FindObjectsOfType<Emmiter>().Single();

    static void Near(Vector3 expected, Vector3 actual, float within = 0.05f) =>
        Assert.True(Vector3.Distance(expected, actual) <= within, $"expected {expected}, was {actual}");

    /// <summary>
    /// Maze cells sit 2 units apart and a point maps to the nearest one: (4.9, 0, 6.2) reads cell
    /// [2, 3].
    /// </summary>
    static bool IsOpen(Vector3 point) => Maze.instance.maze[Mathf.RoundToInt(point.x / 2), Mathf.RoundToInt(point.z / 2)];

    [Fact]
    public void J01_bots_walk_to_open_maze_points_locked_for_most_of_the_trip()
    {
        Play(1);
        foreach (Bot bot in Object.FindObjectsOfType<Bot>())
        {
            Vector3[] path = bot.nav.path.corners;
            Assert.True(bot.state == BotState.Walk && bot.nav.speed == 0.5f && bot.animator.GetBool("Walk"));
            Assert.True(IsOpen(path[1]) && path[1].y == 0);
            // The lock is 80% of the trip time less 0.02: a 5 unit leg at speed 0.5 takes 10,
            // which gives a lock of 7.98.
            Assert.Equal(0.8f * Vector3.Distance(path[0], path[1]) / 0.5f - 0.02f, bot.stateLockT, 3);
        }
        Vector3 first = Destination(bot1);
        // A lock this short runs out within the next frame, so the bot must choose a new point and
        // lock again.
        bot1.stateLockT = 0.01f;
        Play(1);
        Assert.NotEqual(first, Destination(bot1));
        Assert.True(bot1.stateLockT > 0);
    }

    [Fact]
    public void J02_a_bot_that_finds_no_ground_idles_for_a_second_then_tries_again()
    {
        Bot bot = bot1;
        // A zero mask matches no layer, so the ground search finds nothing.
        bot.maskGround = 0;
        Play(1);
        Assert.True(bot.state == BotState.Idle && bot.nav.speed == 0 && !bot.animator.GetBool("Walk"));
        // The first 45 frames stay inside the idle time and the 10 after must pass its end, so the
        // retry is checked from both sides.
        Play(45);
        Assert.Equal(BotState.Idle, bot.state);
        bot.maskGround = 1 << Scene.groundLayer;
        Play(10);
        Assert.True(bot.state == BotState.Walk && bot.nav.speed == 0.5f);
    }

    [Fact]
    public void J03_keys_walk_and_sprint_along_the_camera_heading_with_footsteps()
    {
        Play(50, KeyCode.W);
        Near(new Vector3(2, 0, 5), player.transform.position);
        Assert.True(player.as_footsteps.isPlaying && player.as_footsteps.clip.name == "Walk");
        // A sideways mouse move turns the heading, so the sprint that follows moves along x
        // instead.
        Scene.Play(1, new Vector2(45, 0));
        Play(50, KeyCode.W, KeyCode.LeftShift);
        Near(new Vector3(7, 0, 5), player.transform.position);
        Assert.Equal("Run", player.as_footsteps.clip.name);
        // A frame with no key down must stop the footsteps.
        Play(1);
        Assert.False(player.as_footsteps.isPlaying);
    }

    [Fact]
    public void J04_the_mouse_turns_the_camera_which_follows_the_head_while_the_hands_bob()
    {
        PlayerCamera camera = PlayerCamera.instance;
        // The pitch is read from the camera's current rotation, here -10.
        camera.transform.rotation = Quaternion.Euler(-10, 0, 0);
        Play(1);
        Assert.Equal(-10f, camera.rot.x, 3);
        Scene.Play(1, new Vector2(10, 50));
        Assert.Equal(new Vector2(-80, 20), camera.rot);
        Assert.Equal(20f, camera.transform.eulerAngles.y, 3);
        Scene.Play(1, new Vector2(175, -100));
        Assert.Equal(new Vector2(85, 10), camera.rot);
        Play(50, KeyCode.W);
        // The camera trails the head within 0.2 rather than sitting on it.
        Near(player.transform.Find("body").Find("head").position, camera.transform.position, 0.2f);
        Assert.True(hands.GetBool("Walk") && hands.speed == 1);
        Play(1, KeyCode.W, KeyCode.LeftShift);
        Assert.Equal(1.5f, hands.speed);
        Play(1);
        Assert.True(!hands.GetBool("Walk") && hands.speed == 1);
    }

    [Fact]
    public void J05_holding_the_left_button_scans_and_signals_until_shareDelay_runs_out()
    {
        Play(10, KeyCode.Mouse0);
        Assert.True(player.lidar_psEm.enabled && player.lidar_sound.enabled && player.shareDelay == player._shareDelay);
        // After release the scan and its sound stop while shareDelay keeps running down: 0.5 after
        // 25 frames. Thirty more frames end exactly at 0, so it stops at zero.
        Play(25);
        Assert.False(player.lidar_psEm.enabled || player.lidar_sound.enabled);
        Assert.Equal(0.5f, player.shareDelay, 3);
        Play(30);
        Assert.Equal(0f, player.shareDelay);
    }

    [Fact]
    public void J06_a_bot_walks_to_the_strongest_signalling_target_in_range_until_it_is_dropped()
    {
        // Two frames of scanning reach bot1 but not bot2.
        Play(2, KeyCode.Mouse0);
        Bot bot2 = Object.FindObjectsOfType<Bot>().Single(bot => bot != bot1);
        Assert.True(bot1.state == BotState.Warn && bot1.warnTarget == player && bot1.nav.speed == 1);
        Near(player.transform.position, Destination(bot1));
        Assert.True(bot2.state == BotState.Walk && bot2.warnTarget == null);
        // The signal ends within these 60 frames, yet the warning outlasts it. Forty-five more
        // frames drop the target.
        Play(60);
        Assert.True(player.shareDelay == 0 && bot1.state == BotState.Warn && bot1.warnTarget == player);
        Play(45);
        Assert.True(bot1.state == BotState.Walk && bot1.warnTarget == null);

        // A decoy thrown while scanning outranks the player, so bot1 turns to it.
        Play(1, KeyCode.Mouse0, KeyCode.Mouse1);
        Play(5, KeyCode.Mouse0);
        Assert.Same(Decoy(), bot1.warnTarget);
        Near(Decoy().transform.position, Destination(bot1), 0.2f);
    }

    [Fact]
    public void J07_the_player_in_a_bot_trigger_is_chased_until_the_lock_runs_out_or_killed()
    {
        Bot bot = bot1;
        Play(1);
        // 1.8 units ahead puts the player inside the bot's trigger.
        player.transform.position = bot.transform.position + new Vector3(0, 0, 1.8f);
        Play(2);
        Assert.True(bot.state == BotState.Danger && bot.nav.speed == 2 && bot.s_danger.isPlaying && bot.s_danger.loop);
        Near(player.transform.position, Destination(bot));
        player.transform.position = new Vector3(2, 0, 2);
        // Danger outlasts 90 frames away from the bot and ends within 15 more.
        Play(90);
        Assert.Equal(BotState.Danger, bot.state);
        Play(15);
        Assert.True(bot.state == BotState.Walk && bot.nav.speed == 0.5f && !bot.s_danger.loop);

        // Back in the trigger, the chase ends in the kill cutscene.
        player.transform.position = bot.transform.position + new Vector3(0, 0, 1.8f);
        Play(20);
        Assert.Equal(GameStates.Cutscene, Stats.instance.gameState);
    }

    [Fact]
    public void J08_the_right_button_throws_the_decoys_carried_and_no_more()
    {
        // The decoy starts half a unit below the camera, with velocity 5 along its forward plus 1
        // along its up.
        Play(1, KeyCode.Mouse1);
        Transform camera = PlayerCamera.instance.transform;
        Near(camera.position - 0.5f * Vector3.up, Decoy().transform.position);
        Near(5 * camera.forward + camera.up, Decoy().GetComponent<Rigidbody>().linearVelocity);
        Assert.Equal("1", player.t_emmiter.text);
        // The player carries two decoys: the second throw empties the count and its label, and the
        // third throws nothing.
        Play(1, KeyCode.Mouse1);
        Play(1, KeyCode.Mouse1);
        Assert.True(player.emmiters == 0 && player.t_emmiter.text == "");
        Assert.Equal(2, Object.FindObjectsOfType<Emmiter>().Length);
    }

    [Fact]
    public void J09_a_decoy_is_picked_up_after_its_cooldown_and_removed_by_a_kill()
    {
        Play(1, KeyCode.Mouse1);
        // Forty frames let the decoy settle. Standing on it for 2 frames is still inside its
        // cooldown, so it stays.
        Play(40);
        Emmiter decoy = Decoy();
        Vector3 spot = new Vector3(decoy.transform.position.x, 0, decoy.transform.position.z);
        player.transform.position = spot;
        Play(2);
        Assert.True(decoy);
        player.transform.position = new Vector3(2, 0, 2);
        // After 10 more frames the cooldown is over and the decoy is picked up, bringing the count
        // back to two.
        Play(10);
        player.transform.position = spot;
        Play(1);
        Assert.True(!decoy && player.emmiters == 2);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), source => source.clip?.name == "EmiterPickUp" && source.isPlaying);
        // The trail hangs under an object made by the parameterless GameObject constructor, hence
        // that name. It stops emitting and is gone within 100 frames.
        ParticleSystem trail = Object.FindObjectsOfType<ParticleSystem>().Single(ps => ps.transform.parent?.gameObject.name == "New Game Object");
        Assert.False(trail.emission.enabled);
        Play(100);
        Assert.False(trail);

        Play(1, KeyCode.Mouse1);
        decoy = Decoy();
        // Placed 0.2 above the last bot, the decoy is destroyed by the kill and not returned,
        // leaving one.
        decoy.transform.position = Object.FindObjectsOfType<Bot>().Last().transform.position + new Vector3(0, 0.2f, 0);
        Play(2);
        Assert.True(!decoy && player.emmiters == 1);
    }

    [Fact]
    public void J10_death_runs_the_killcam_and_fades_out()
    {
        // R with the button held: death must also stop the scan.
        Play(1, KeyCode.R, KeyCode.Mouse0);
        Transform camera = PlayerCamera.instance.transform;
        Assert.Equal(GameStates.Cutscene, Stats.instance.gameState);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), source => source.clip?.name == "Death" && source.transform.parent == camera);
        Assert.True(!player.lidar_psEm.enabled && hands.speed == 0);
        Play(30);
        Assert.True(Stats.instance.end_P.activeSelf && Cursor.visible && player.animator.speed == 0);
        // The camera takes over the Rigidbody and falls below a height of 1.
        Assert.True(camera.GetComponent<Rigidbody>() && !player.GetComponent<Rigidbody>());
        Play(90);
        Assert.True(camera.position.y < 1 && Stats.instance.i_darkOverlay.gameObject.activeSelf && AudioListener.volume <= 0);
    }

    [Fact]
    public void J11_the_finish_fades_to_the_end_panel_and_pauses_the_audio()
    {
        player.transform.position = Object.FindObjectsOfType<Finish>().Single().transform.position;
        Play(1);
        Assert.True(Stats.instance.gameState == GameStates.Cutscene && !Stats.instance.reverb.activeSelf && hands.speed == 0);
        // Twenty-four frames reach the middle of the fade, with panel alpha and listener volume
        // both near 0.5. Thirty frames later the volume is back to 1 and the listener is paused.
        Play(24);
        Assert.Equal(0.5f, Stats.instance.end_P.GetComponent<UnityEngine.UI.Image>().color.a, 2);
        Assert.Equal(0.5f, AudioListener.volume, 2);
        Play(30);
        Assert.True(AudioListener.volume == 1 && AudioListener.pause && Cursor.visible);
    }

    [Fact]
    public void J12_escape_pauses_everything_and_escape_again_resumes_it()
    {
        Bot bot = bot1;
        Play(1);
        // 1.9 ahead is still inside the trigger, so the bot is in Danger when Escape arrives.
        player.transform.position = bot.transform.position + new Vector3(0, 0, 1.9f);
        Play(2, KeyCode.Mouse0, KeyCode.W);
        Play(1, KeyCode.Escape, KeyCode.Mouse0);
        Vector3 at = bot.transform.position;
        Play(20, KeyCode.Mouse0);
        Assert.Equal(GameStates.Pause, Stats.instance.gameState);
        // Zero tolerance: a paused bot must not move at all.
        Near(at, bot.transform.position, 0);
        Assert.True(bot.rb.isKinematic && !bot.nav.enabled && !bot.s_danger.isPlaying && !bot.lidar_psEm.enabled && bot.animator.speed == 0);
        Assert.True(player.animator.speed == 0 && !player.lidar_psEm.enabled && hands.speed == 0);
        Play(1, KeyCode.Escape);
        Assert.True(Stats.instance.gameState == GameStates.Playing && bot.state == BotState.Danger);
        // Resuming restores the danger animation speed of 4.
        Assert.True(bot.nav.enabled && bot.s_danger.isPlaying && bot.lidar_psEm.enabled && bot.animator.speed == 4);
        Assert.True(player.animator.speed == 1 && hands.speed == 1);
    }

    [Fact]
    public void J13_the_cursor_is_locked_while_playing_unless_isLockCursor()
    {
        Play(1);
        Assert.True(Cursor.lockState == CursorLockMode.Locked && !Cursor.visible);
        // The flag releases the cursor and shows it.
        Stats.instance.isLockCursor = true;
        Play(1);
        Assert.True(Cursor.lockState == CursorLockMode.None && Cursor.visible);
    }

    [Fact]
    public void J14_each_rig_bone_with_a_child_gets_a_capsule_along_its_main_axis()
    {
        Transform spine = bot1.transform.Find("hips").Find("spine");
        // Capsules go on bones that have a child. The head has none, so it gets no collider.
        CapsuleCollider hips = spine.parent.GetComponent<CapsuleCollider>(), arm = spine.Find("arm").GetComponent<CapsuleCollider>();
        Near(new Vector3(0, 0.2f, 0), hips.center, 0.001f);
        Assert.Equal(0.48f, hips.height, 3);
        Assert.Equal(0.1f, hips.radius, 3);
        Assert.Equal(1, hips.direction);
        Near(new Vector3(0.25f, 0, 0), arm.center, 0.001f);
        Assert.Equal(0, arm.direction);
        Assert.Null(spine.Find("head").GetComponent<Collider>());
    }

    [Fact]
    public void The_maze_is_perfect_and_gives_open_points_away_from_the_caller()
    {
        bool[,] maze = (bool[,])Maze.instance.maze.Clone();
        // 2·8·8 − 1 = 127 open cells, and the fill from (1, 1) must reach every one of them.
        Assert.Equal(2 * 8 * 8 - 1, maze.Cast<bool>().Count(cell => cell));
        Fill(1, 1);
        Assert.DoesNotContain(true, maze.Cast<bool>());
        // Of 200 draws around (2, 0, 2), at least one must come back null. Every point given must
        // be open and more than 1 unit from the caller.
        Vector3?[] points = Enumerable.Range(0, 200).Select(i => Maze.instance.GetDestination(new Vector3(2, 0, 2))).ToArray();
        Assert.Contains(null, points);
        Assert.All(points.Where(p => p.HasValue), p => Assert.True(IsOpen(p.Value) && Vector3.Distance(p.Value, new Vector3(2, 0, 2)) > 1));

        // An open border cell would lead the fill out of the grid.
        void Fill(int x, int z)
        {
            if (!maze[x, z]) return;
            maze[x, z] = false;
            Fill(x + 1, z);
            Fill(x - 1, z);
            Fill(x, z + 1);
            Fill(x, z - 1);
        }
    }
}
