using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// The engine's part: lays out the level with the game's scripts, their fields set as the
/// inspector would, and plays frames with the keys and mouse the player holds.
/// </summary>
public static class Scene
{
    public const int playerLayer = 8;
    public const int groundLayer = 9;

    public static void Load()
    {
        Engine.Reset();
        List<GameObject> roots = new List<GameObject>();

        GameObject stats = Make("Stats", null, roots);
        Stats statsMain = stats.AddComponent<Stats>();
        statsMain.end_P = Make("EndPanel", stats.transform);
        statsMain.end_P.AddComponent<Image>();
        statsMain.end_P.SetActive(false);
        statsMain.i_darkOverlay = Make("DarkOverlay", stats.transform).AddComponent<Image>();
        statsMain.i_darkOverlay.gameObject.SetActive(false);
        statsMain.reverb = Make("Reverb", stats.transform);

        GameObject mazeObject = Make("Maze", null, roots);
        Maze maze = mazeObject.AddComponent<Maze>();
        maze.seed = 7;
        float side = (2 * maze.width + 1) * maze.cellSize;
        GameObject floor = Make("Floor", mazeObject.transform);
        floor.layer = groundLayer;
        Box(floor, new Vector3(side / 2 - maze.cellSize / 2, -0.5f, side / 2 - maze.cellSize / 2), new Vector3(side, 1, side), false);

        GameObject prefabs = Make("Prefabs", null, new List<GameObject>());
        GameObject decoy = Make("Emmiter", prefabs.transform);
        Emmiter emmiter = decoy.AddComponent<Emmiter>();
        emmiter.triggerPower = 2f;
        decoy.AddComponent<Rigidbody>();
        decoy.layer = playerLayer;
        Box(decoy, Vector3.zero, new Vector3(0.3f, 0.3f, 0.3f), true);
        GameObject decoyParticles = Make("ps", decoy.transform);
        decoyParticles.AddComponent<ParticleSystem>();
        typeof(Emmiter).GetField("ps", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(emmiter, decoyParticles.transform);

        GameObject playerObject = Make("Player", null, roots);
        playerObject.transform.position = new Vector3(maze.cellSize, 0, maze.cellSize);
        Player player = playerObject.AddComponent<Player>();
        playerObject.AddComponent<PlayerController>().maskGround = 1 << groundLayer;
        playerObject.AddComponent<Rigidbody>();
        playerObject.AddComponent<Animator>();
        playerObject.AddComponent<AudioSource>();
        Transform body = Make("body", playerObject.transform).transform;
        Make("head", body).transform.localPosition = new Vector3(0, 1.6f, 0);
        GameObject playerCollider = Make("collider", body);
        playerCollider.tag = "Player";
        playerCollider.layer = playerLayer;
        Box(playerCollider, new Vector3(0, 1, 0), new Vector3(0.6f, 2, 0.6f), false);
        GameObject playerLidar = Make("lidar", playerObject.transform);
        player.lidar_ps = playerLidar.AddComponent<ParticleSystem>();
        player.lidar_sound = playerLidar.AddComponent<AudioSource>();
        player.t_emmiter = Make("label", playerObject.transform).AddComponent<TMP_Text>();
        player.emmiters = 2;
        player.emmiter_prf = decoy;

        GameObject cameraObject = Make("Camera", null, roots);
        cameraObject.transform.position = playerObject.transform.position + new Vector3(0, 1.6f, 0);
        PlayerCamera playerCamera = cameraObject.AddComponent<PlayerCamera>();
        playerCamera.cam = Make("cam", cameraObject.transform).AddComponent<Camera>();
        playerCamera.camUI = Make("camUI", cameraObject.transform).AddComponent<Camera>();
        playerCamera.camHands = Make("camHands", cameraObject.transform).AddComponent<Camera>();
        playerCamera.animatorInHandContainer = Make("hands", playerCamera.camHands.transform).AddComponent<Animator>();

        MakeBot("Bot1", new Vector3(10, 0, 10), roots);
        MakeBot("Bot2", new Vector3(30, 0, 2), roots);

        GameObject finish = Make("Finish", null, roots);
        finish.transform.position = new Vector3(side - 2 * maze.cellSize, 0, side - 2 * maze.cellSize);
        Box(finish, new Vector3(0, 1, 0), new Vector3(2, 2, 2), true);
        finish.AddComponent<Finish>();

        foreach (GameObject root in roots)
            root.SetActive(true);
    }

    static void MakeBot(string name, Vector3 position, List<GameObject> roots)
    {
        GameObject botObject = Make(name, null, roots);
        botObject.transform.position = position;
        Bot bot = botObject.AddComponent<Bot>();
        bot.nav = botObject.AddComponent<NavMeshAgent>();
        botObject.AddComponent<Rigidbody>().isKinematic = true;
        botObject.AddComponent<Animator>();
        bot.s_danger = botObject.AddComponent<AudioSource>();
        bot.maskGround = 1 << groundLayer;
        bot.maskPlayer = 1 << playerLayer;
        Transform spine = Bone("spine", Bone("hips", botObject.transform, new Vector3(0, 0.9f, 0)), new Vector3(0, 0.4f, 0));
        bot.head = Bone("head", spine, new Vector3(0, 0.4f, 0));
        Bone("hand", Bone("arm", spine, new Vector3(0.2f, 0.3f, 0)), new Vector3(0.5f, 0, 0));
        GameObject lidar = Make("lidar", botObject.transform);
        bot.lidar_ps = lidar.AddComponent<ParticleSystem>();
        bot.lidar_sound = lidar.AddComponent<AudioSource>();
        GameObject trigger = Make("trigger", botObject.transform);
        Box(trigger, new Vector3(0, 1, 0), new Vector3(4, 2, 4), true);
        trigger.AddComponent<BotTrigger>();
    }

    static Transform Bone(string name, Transform parent, Vector3 localPosition)
    {
        Transform bone = Make(name, parent).transform;
        bone.localPosition = localPosition;
        return bone;
    }

    static void Box(GameObject go, Vector3 center, Vector3 size, bool isTrigger)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = isTrigger;
    }

    /// <summary>
    /// A root is made inactive, so that its scripts wake once the whole scene is laid out.
    /// </summary>
    static GameObject Make(string name, Transform parent, List<GameObject> roots = null)
    {
        GameObject go = new GameObject(name);
        if (parent == null)
        {
            go.SetActive(false);
            roots.Add(go);
        }
        else
        {
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    /// <summary>
    /// Runs the frames with the keys and buttons held; they go down on the first frame.
    /// </summary>
    public static void Play(int frames, Vector2 mouse, params KeyCode[] keys)
    {
        Input.held.Clear();
        Input.held.UnionWith(keys);
        Input.down.UnionWith(keys);
        Input.mouse = mouse;
        for (int i = 0; i < frames; i++)
            Engine.Frame();
    }
}
