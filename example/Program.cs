using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

// Plays the game from typed lines: the number of frames, then the keys and buttons held during
// them (KeyCode names, Mouse0 and Mouse1 the buttons) and mouse=dx,dy for each frame's movement.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Scene.Load();
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    List<KeyCode> keys = new List<KeyCode>();
    Vector2 mouse = Vector2.zero;
    string wrong = int.TryParse(words[0], out int frames) ? null : words[0];
    foreach (string word in words.Skip(1))
    {
        string[] move = word.StartsWith("mouse=") ? word.Substring(6).Split(',') : null;
        if (move != null && move.Length == 2 && float.TryParse(move[0], out mouse.x) && float.TryParse(move[1], out mouse.y))
            continue;
        if (Enum.TryParse(word, out KeyCode key) && Enum.IsDefined(key))
            keys.Add(key);
        else
            wrong ??= word;
    }
    if (wrong != null)
    {
        Console.WriteLine($"skipped: {wrong} is no key");
        continue;
    }
    Scene.Play(frames, mouse, keys.ToArray());
    Print();
}

static void Print()
{
    StatsMain stats = StatsMain.instance;
    Console.WriteLine($"t={Time.time:F2} state={stats.gameState} cursor={Cursor.lockState} visible={Cursor.visible} volume={AudioListener.volume:F2} audioPaused={AudioListener.pause} endPanel={OnOff(stats.end_P.activeSelf)} alpha={stats.end_P.GetComponent<UnityEngine.UI.Image>().color.a:F2} overlay={OnOff(stats.i_darkOverlay.gameObject.activeSelf)}");
    Player player = Player.instance;
    PlayerCamera camera = PlayerCamera.instance;
    Console.WriteLine($"player pos={player.transform.position} pitch={camera.rot.x:F1} yaw={camera.rot.y:F1} lidar={OnOff(player.lidar_psEm.enabled)} shareDelay={player.shareDelay:F2} decoys={player.emmiters} label=\"{player.t_emmiter.text}\" footsteps={(player.as_footsteps.isPlaying ? player.walkSound : WalkSound.na)} grounded={PlayerController.instance.isGrounded} hands={(camera.animatorInHandContainer.GetBool("Walk") ? "Walk" : "Idle")} handSpeed={camera.animatorInHandContainer.speed:F1}");
    Console.WriteLine($"camera pos={camera.transform.position}");
    foreach (Bot bot in UnityEngine.Object.FindObjectsOfType<Bot>())
    {
        Vector3[] corners = bot.nav.path.corners;
        string dest = corners.Length == 0 ? "none" : corners[corners.Length - 1].ToString();
        Console.WriteLine($"bot {bot.gameObject.name} state={bot.state} pos={bot.transform.position} dest={dest} speed={bot.nav.speed:F2} walkAnim={bot.animator.GetBool("Walk")} danger={OnOff(bot.s_danger.isPlaying)} lock={bot.stateLockT:F2} target={(bot.warnTarget ? bot.warnTarget.gameObject.name : "none")}");
    }
    foreach (Emmiter decoy in UnityEngine.Object.FindObjectsOfType<Emmiter>())
        Console.WriteLine($"decoy pos={decoy.transform.position}");
}

static string OnOff(bool on) => on ? "on" : "off";
