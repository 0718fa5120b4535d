// The start: builds the scene in code, as the Unity scene would hold it, on the stand-in engine in stubs/, then
// runs the typed commands on standard input, one a line (see the README).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public static class Game
{
    /// <summary>
    /// Set by Build; Command casts its mouse rays through it and Status projects crab positions
    /// with it.
    /// </summary>
    static Camera camera;
    /// <summary>
    /// Status reads the private crabs list of this manager through Get, so Build must run before
    /// the first wait.
    /// </summary>
    static CrabManager crabManager;

    /// <summary>
    /// Builds with seed 1, then passes each line of standard input to Command until ReadLine
    /// returns null at the end of input.
    /// </summary>
    public static void Main()
    {
        Build(1);
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Command(line);
        }
    }

    // Everything is made inactive with its fields set as the inspector would, then woken as a loaded scene is.
    // The prefabs stay as templates under an inactive parent.
    public static void Build(int seed)
    {
        // Clearing the world first means objects and coroutines from an earlier Build do not stay
        // and the clock restarts at 0.
        Engine.Reset();
        // With a fixed seed, every later Random call repeats, so the same command lines give the
        // same run.
        Random.InitState(seed);
        // The ground's layer, and from it the masks 1 << layer handed to CrabManager and
        // ShellPlaceLogic, are looked up by this name.
        LayerMask.names[8] = "Ground";
        LayerMask.names[9] = "CollideWithNothing";
        GameObject scene = new GameObject("Scene");
        // While the scene is inactive, AddComponent sends no Awake or OnEnable, so every field
        // below is set before any script wakes.
        scene.SetActive(false);
        GameObject prefabs = new GameObject("Prefabs");
        // This parent is never activated, so the templates never wake or update; Instantiate
        // clones have no parent and so come out active.
        prefabs.SetActive(false);

        GameObject ground = Node("Ground", scene);
        // Only static, non-trigger colliders count as walkable in NavMesh.SamplePosition, so the
        // crabs' agents walk on the top of this box.
        ground.isStatic = true;
        ground.layer = LayerMask.NameToLayer("Ground");
        Add<BoxCollider>(ground, "center", new Vector3(0, -0.5f, 0), "size", new Vector3(10, 1, 8));
        camera = Node("Camera", scene).AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 10, 0);
        GameObject canvas = Node("Canvas", scene);

        GameObject burst = Node("BubbleBurst", prefabs);
        Add<ParticleSystem>(burst, "duration", 1f);
        burst.AddComponent<ParticleAutoDestroy>();
        GameObject bar = Node("ProgressBar", prefabs);
        bar.AddComponent<Image>();
        bar.AddComponent<FollowCrab>();
        GameObject crab = Node("Crab", prefabs);
        crab.transform.localScale = Vector3.one * 0.1f;
        crab.AddComponent<Animator>();
        crab.AddComponent<AudioSource>();
        Add<BoxCollider>(crab, "center", new Vector3(0, 0.5f, 0), "size", new Vector3(3, 2, 3));
        // The NavMeshAgent is added inline and handed over as m_agent; growCurve gives 0.8 halfway
        // through and 1 at the end.
        Add<CrabLogic>(crab, "m_agent", Add<NavMeshAgent>(crab, "speed", 0.5f), "animationTime", 1f, "animSpeedMod", 1f,
            "growCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0.8f), new Keyframe(1, 1)),
            "bubbleBurstPrefab", burst, "DeathColor", new Color(0.4f, 0, 0), "GrowColor", new Color(0, 1, 0),
            "idleWaitTime", 2f, "idleWaitTimeVariance", 2f, "currentWaitTime", 1f, "timeToGrow", 20f, "timeToDie", 60f);
        Add<CrabAudio>(crab, "qirpDelay", 4f, "qirpVarianceRange", 4f, "clips", new[] { Clip("Chirp1", 0.3f), Clip("Chirp2", 0.3f) });
        GameObject shell = Node("Shell", prefabs);
        shell.transform.localScale = Vector3.one * 0.23f;
        shell.AddComponent<NavMeshObstacle>();
        shell.AddComponent<BoxCollider>();
        Add<Renderer>(shell, "sharedMaterial", new Material(new Shader()));
        // Arguments are evaluated before the call, so the Light and Rigidbody are on the shell
        // before Shell is added; ShellPlaceLogic gets this script as its prefab.
        Shell shellScript = Add<Shell>(shell, "light", shell.AddComponent<Light>(), "rigid", shell.AddComponent<Rigidbody>(), "popOffForce", 2f);

        GameObject manager = Node("GameManager", scene);
        GameManager gameManager = manager.AddComponent<GameManager>();
        // The cast mask has only the ground layer's bit set, so rays and tests with it see the
        // ground and nothing else.
        crabManager = Add<CrabManager>(manager, "bubbleBurstPrefab", burst, "canvas", canvas, "crabPrefab", crab,
            "crabProgressBarPrefab", bar, "groundLayerMask", (LayerMask)(1 << ground.layer), "mapSize", new Vector2(4, 3),
            "distancePriorityWeight", 1f, "sizePriorityWeight", 1f);
        Add<ShellPlaceLogic>(manager, "_camera", camera, "_growFactor", 1f, "_layerMask", (LayerMask)(1 << ground.layer), "_prefab", shellScript);
        Set(gameManager, "crabManager", crabManager, "crabSpawnIntervals", 10f, "audio", Add<AudioSource>(manager, "clip", Clip("Music", 180)));
        // One SoundList per value of Sound, each holding a single one-second clip named after that
        // value.
        Add<AudioManager>(Node("AudioManager", scene), "_audio",
            Enum.GetValues<Sound>().Select(s => new AudioManager.SoundList { Sound = s, AudioClips = new[] { Clip(s.ToString(), 1) } }).ToList());
        GameObject chest = Node("Chest", scene);
        // With playOnAwake false this effect does not start on Awake, only when Play is called;
        // loop keeps IsAlive true once it plays.
        Add<ChestController>(chest, "waitTime", 5f, "variance", 2f, "anim", chest.AddComponent<Animator>(),
            "pt", Add<ParticleSystem>(chest, "loop", true, "playOnAwake", false));
        GameObject caustics = Node("Caustics", scene);
        Add<Projector>(caustics, "material", new Material(new Shader()));
        Add<CausticsProjector>(caustics, "causticsShader", new Shader(),
            "causticsTextures", Enumerable.Range(0, 8).Select(i => new Texture2D(64, 64) { name = "Caustics" + i }).ToArray());
        GameObject decoration = Node("Decoration", scene);
        // The three children are made under decoration and passed in as EnableRandom's
        // gameObjects.
        Add<EnableRandom>(decoration, "gameObjects", Enumerable.Range(0, 3).Select(i => Node("Variant" + i, decoration)).ToArray());
        // The scene was inactive, so this wakes the whole tree: Awake then OnEnable per component,
        // parents before children; Start and Update wait for the first Engine.Step.
        scene.SetActive(true);
    }

    // wait SECONDS, press X Y, move X Y, release, cancel; each mouse command runs one frame.
    public static void Command(string line)
    {
        // Repeated spaces yield no empty words; a blank line yields none, so FirstOrDefault gives
        // null and the default branch reports it.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float x = 0, y = 0;
        // Only an exact three-word line with two numbers sets point; otherwise press and move fall
        // through to default.
        bool point = words.Length == 3 && float.TryParse(words[1], out x) && float.TryParse(words[2], out y);
        switch (words.FirstOrDefault())
        {
            case "wait" when words.Length == 2 && float.TryParse(words[1], out float seconds):
                // Frames = round(seconds / 0.02): "wait 1" steps 50 frames, "wait 0.005" rounds to
                // 0 and only prints the status; a negative time steps nothing.
                for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++)
                {
                    Engine.Step();
                }
                Console.WriteLine(Status());
                return;
            case "press" when point:
                Input.mousePosition = new Vector3(x, y, 0);
                Input.SetMouseButton(0, true);
                // In the scene a click on a crab calls its OnPlayerClick.
                if (Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, Mathf.Infinity, ~0) &&
                    hit.collider.GetComponent<CrabLogic>() is CrabLogic clicked)
                {
                    // The ray uses every layer (~0) at any distance, so a crab is clicked only if
                    // its collider is the nearest hit.
                    clicked.OnPlayerClick();
                }
                break;
            case "move" when point:
                Input.mousePosition = new Vector3(x, y, 0);
                break;
            case "release" when words.Length == 1:
                Input.SetMouseButton(0, false);
                break;
            case "cancel" when words.Length == 1:
                Input.SetMouseButton(1, true);
                break;
            default:
                // Returns before the step, so a bad line does not advance the clock.
                Console.WriteLine("unknown or incomplete command: " + line);
                return;
        }
        // Each mouse command advances exactly one frame, so the scripts see the button change in
        // that frame's Update.
        Engine.Step();
    }

    static string Status()
    {
        // Where(c => c) uses Object's bool conversion to drop crabs that were destroyed but are
        // still listed.
        IEnumerable<string> crabs = Get<List<CrabLogic>>(crabManager, "crabs").Where(c => c).Select(c =>
        {
            Vector3 pixel = camera.WorldToScreenPoint(c.transform.position);
            return $"crab at {pixel.x:F0},{pixel.y:F0} size {c.sizeIndex} {(c.NeedsShell ? "without" : "with")} shell";
        });
        // E.g. with no crabs after "wait 2": "time 2.00 | shells available 0"; crab entries go
        // between time and the shell count.
        return string.Join(" | ", crabs.Prepend($"time {Time.time:F2}").Append($"shells available {crabManager.ShellCount}"));
    }

    static GameObject Node(string name, GameObject parent)
    {
        GameObject node = new GameObject(name);
        // Transforms keep world positions, so parenting here only groups objects for activation,
        // destruction and cloning.
        node.transform.SetParent(parent.transform);
        return node;
    }

    static AudioClip Clip(string name, float seconds)
    {
        // Mono at 44100 Hz, so AudioClip.length gives back the seconds: 0.3 s is 13230 samples and
        // 13230 / 44100 = 0.3.
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    static T Add<T>(GameObject gameObject, params object[] fields) where T : Component, new()
    {
        T component = gameObject.AddComponent<T>();
        Set(component, fields);
        return component;
    }

    // Sets fields by name, private ones too, as the inspector would.
    public static void Set(object target, params object[] fields)
    {
        // Arguments come in name/value pairs; an odd count throws IndexOutOfRangeException, and a
        // value of the wrong type makes SetValue throw.
        for (int i = 0; i < fields.Length; i += 2)
        {
            Field(target, (string)fields[i]).SetValue(target, fields[i + 1]);
        }
    }

    public static T Get<T>(object target, string name)
    {
        return (T)Field(target, name).GetValue(target);
    }

    static FieldInfo Field(object target, string name)
    {
        // Finds fields declared on the type and inherited non-private ones; a name it does not
        // find gives null, so Set and Get then throw NullReferenceException.
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }
}
