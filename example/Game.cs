/*
 * Plays Unity's part: builds the lobby and game scenes and their prefabs in code, starts the lobby as
 * host, and runs one frame of 0.1 s for each line of input (see README.md).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Game
{
    /// <summary>
    /// Parent of all template objects; Start makes it inactive, so its children are not
    /// activeInHierarchy and the frame loop gives them no Start or Update.
    /// </summary>
    static GameObject prefabs;
    static NetworkLobbyCustom manager;

    /// <summary>
    /// Transitions are tried in order and the first that holds wins; a from-any transition is
    /// skipped while already in its target state. Attack and Damage go back to Idle once their
    /// one-second clip ends, about ten 0.1 s frames.
    /// </summary>
    static RuntimeAnimatorController playerMotion = new RuntimeAnimatorController
    {
        start = "Idle",
        transitions = new (string, string, string)[] { (null, "AttackTrigger", "Attack"), (null, "Damage", "Damage"), (null, "State=3", "Death"), ("Attack", null, "Idle"), ("Damage", null, "Idle") }
    };
    /// <summary>
    /// Unlike the player's, the enemy's Attack lasts while State is 1 and ends only when State
    /// returns to 0.
    /// </summary>
    static RuntimeAnimatorController enemyMotion = new RuntimeAnimatorController
    {
        start = "Idle",
        transitions = new (string, string, string)[] { (null, "State=1", "Attack"), (null, "State=3", "Death"), (null, "Damage", "Damage"), ("Attack", "State=0", "Idle"), ("Damage", null, "Idle") }
    };
    static RuntimeAnimatorController doorMotion = new RuntimeAnimatorController
    {
        start = "doorClose",
        transitions = new (string, string, string)[] { (null, "State=1", "doorOpen"), (null, "State=2", "doorClose") }
    };

    public static void Start()
    {
        // Reset clears the sceneLoaded subscribers, so the handler below must be added after it
        // and before StartHost loads a scene; the handler then builds the game's objects when the
        // lobby loads Game.
        Engine.Reset();
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == "Game")
                BuildGame();
        };
        prefabs = Make("Prefabs");
        prefabs.SetActive(false);
        GameObject canvas = Make("LobbyCanvas");
        canvas.SetActive(false);
        Make("PlayerList", canvas).tag = "PlayerList";

        GameObject entry = Make("LobbyPlayer", prefabs);
        GameObject ready = Make("ReadyButton", entry);
        ready.AddComponent<Button>();
        Make("Label", ready).AddComponent<Text>().text = "준비중";
        Make("Name", entry).AddComponent<Text>();

        // All fields are set before StartHost, which at once loads the lobby scene and
        // instantiates lobbyPlayerPrefab for the host's own connection, the first one, whose
        // player is the local player.
        manager = Make("LobbyManager").AddComponent<NetworkLobbyCustom>();
        manager.lobbyScene = "Lobby";
        manager.playScene = "Game";
        manager.canvas = canvas;
        manager.lobbyPlayerPrefab = entry.AddComponent<LobbyPlayerCustom>();
        manager.gamePlayerPrefab = PlayerPrefab();
        manager.StartHost();
    }

    static GameObject PlayerPrefab()
    {
        GameObject body = Make("Player", prefabs);
        body.tag = "Player";
        body.layer = LayerMask.NameToLayer("PLAYER");
        Player player = Clips(body.AddComponent<Player>());
        body.AddComponent<Animator>().runtimeAnimatorController = playerMotion;
        body.AddComponent<Rigidbody>();
        // The solid body is 1 by 2 by 1; the trigger hitbox below, 1.4 by 2.2 by 1.4, reaches 0.2
        // beyond it across and 0.1 above and below.
        body.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        player.audiosource = body.AddComponent<AudioSource>();
        Health health = body.AddComponent<Health>();

        player.personalCamera = Make("Camera", body, 0, 0.8f);
        player.personalCamera.AddComponent<Camera>();
        player.personalCamera.SetActive(false);
        Make("Light", body).AddComponent<Light>().intensity = 0;
        GameObject hitbox = Make("Hitbox", body);
        Box(hitbox, new Vector3(1.4f, 2.2f, 1.4f));
        // Reaction acts on transform.root, so a hit on this child costs the player body a life and
        // sets its Damage trigger.
        hitbox.AddComponent<Reaction>();
        player.footL = Foot("FootL", body);
        player.footR = Foot("FootR", body);
        player.bloodScreen = Make("BloodScreen", body).AddComponent<Image>();
        player.KillLog = Make("KillLog", body);
        player.KillLog.AddComponent<Text>();
        player.KillLog.SetActive(false);
        player.Keyboard = Make("Keyboard", body);
        player.Keyboard.SetActive(false);
        player.DeathCam = Make("DeathCam", body, 0, 0.8f);
        player.DeathCam.AddComponent<DeathCam>();
        player.DeathCam.SetActive(false);
        health.healthSlider = HealthBar(body);
        return body;
    }

    /// <summary>
    /// Runs on each load of the Game scene; the lobby's objects stay, and these are added beside
    /// them.
    /// </summary>
    static void BuildGame()
    {
        Canvas canvas = Make("Canvas").AddComponent<Canvas>();
        canvas.manual = Make("Manual", canvas.gameObject);
        canvas.manual.SetActive(false);
        canvas.Keyboard = Make("Keyboard", canvas.gameObject);
        canvas.Keyboard.SetActive(false);
        // A root object, not under the canvas, that calls the canvas's manualClick; "click
        // ManualButton" invokes it.
        Make("ManualButton").AddComponent<Button>().onClick.AddListener(canvas.manualClick);

        GameObject body = Make("Enemy", prefabs);
        body.tag = "Enemy";
        MoveAgent enemy = Clips(body.AddComponent<MoveAgent>());
        body.AddComponent<Animator>().runtimeAnimatorController = enemyMotion;
        body.AddComponent<NavMeshAgent>();
        body.AddComponent<BoxCollider>();
        enemy.audiosource = body.AddComponent<AudioSource>();
        body.AddComponent<Reaction>();
        Health health = body.AddComponent<Health>();
        health.destroyOnDeath = true;
        health.healthSlider = HealthBar(body);
        enemy.front = Make("Front", body, 0, 0, 0.5f).transform;
        enemy.footL = Foot("FootL", body);
        enemy.footR = Foot("FootR", body);
        enemy.wayPoints = new List<Transform>();
        EnemySpawner spawner = Make("EnemySpawner").AddComponent<EnemySpawner>();
        spawner.enemyPrefab = body;
        spawner.numberOfEnemies = 2;

        GameObject group = Make("WayPointGroup");
        Make("WayPoint", group, -10, 0, -20);
        Make("WayPoint", group, 0, 0, -30);
        Make("WayPoint", group, -15, 0, -40);
        // A trigger box 2 on each side around height 1; its Animator starts in doorClose, and the
        // DoorCube stands 3 further along z.
        GameObject door = Make("Door", null, 30, 1);
        door.tag = "Door";
        Box(door, new Vector3(2, 2, 2));
        door.AddComponent<Animator>().runtimeAnimatorController = doorMotion;
        door.AddComponent<NetworkAnimator>();
        GameObject cube = Make("DoorCube", null, 30, 0, 3);
        cube.tag = "DoorCube";
        Box(cube, Vector3.one);
        GameObject candle = Make("Candle", null, 40, 1);
        candle.tag = "Candle";
        Box(candle, Vector3.one);
        Make("Light", candle).AddComponent<Light>();
        Make("Fire", candle);
        Make("StartPosition", null, -5, 1, 10).AddComponent<NetworkStartPosition>();
        Make("StartPosition", null, 5, 1, 10).AddComponent<NetworkStartPosition>();
        // Ten bullets at x 100, 102 … 118 and z 100, away from the other objects, each with a
        // solid collider and a Rigidbody.
        for (int i = 0; i < 10; i++)
        {
            GameObject bullet = Make("Bullet", null, 100 + 2 * i, 0, 100);
            bullet.AddComponent<Bullet>();
            bullet.AddComponent<BoxCollider>();
            bullet.AddComponent<Rigidbody>();
        }
        // Spawned last, once enemyPrefab and numberOfEnemies are set, because Spawn calls
        // OnStartServer at once.
        NetworkServer.Spawn(spawner.gameObject);
    }

    /// <summary>
    /// With no parent the object is a root. As worldPositionStays is false and the position is set
    /// after parenting, x, y and z are offsets from the parent.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        var made = new GameObject(name);
        made.transform.SetParent(parent?.transform, false);
        made.transform.localPosition = new Vector3(x, y, z);
        return made;
    }

    static void Box(GameObject obj, Vector3 size)
    {
        BoxCollider box = obj.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = true;
    }

    static GameObject Foot(string name, GameObject body)
    {
        GameObject foot = Make(name, body, 0, -0.5f);
        foot.layer = LayerMask.NameToLayer("Ground");
        return foot;
    }

    static Slider HealthBar(GameObject body)
    {
        GameObject bar = Make("HealthBar", body, 0, 1.5f);
        bar.AddComponent<BillBoard>();
        Slider slider = bar.AddComponent<Slider>();
        slider.value = Health.maxHealth;
        return slider;
    }

    // Blank clips, named after their fields.
    static T Clips<T>(T script)
    {
        // GetFields without flags gives only public fields of T, the static type passed in; each
        // AudioClip field gets 44100 samples at 44100 Hz, one second, so playing it prints the
        // field's name.
        foreach (FieldInfo f in typeof(T).GetFields())
            if (f.FieldType == typeof(AudioClip))
                f.SetValue(script, AudioClip.Create(f.Name, 44100, 1, 44100, false));
        return script;
    }

    public static void Run(string line)
    {
        // A blank line leaves no words, so FirstOrDefault gives null and the default case runs one
        // frame with nothing held.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "wait":
                // Seconds become 0.1 s frames, rounded: "wait 1.5" runs 15 empty frames and "wait
                // 0.04" none.
                for (int n = (int)Math.Round(float.Parse(words[1]) * 10); n > 0; n--)
                    Frame(new string[0]);
                break;
            case "click":
                GameObject.Find(words[1]).GetComponent<Button>().onClick.Invoke();
                break;
            case "join":
                manager.AddClient();
                break;
            case "move":
                GameObject.Find(words[1]).transform.position = new Vector3(float.Parse(words[2]), float.Parse(words[3]), float.Parse(words[4]));
                break;
            case "show":
                foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.name == words[1]))
                    Show(t, "");
                break;
            default:
                // Any other first word begins a list of key names, so "W LeftShift" is one frame
                // holding both.
                Frame(words);
                break;
        }
    }

    /// <summary>
    /// "MouseX=2 W" holds W and moves the mouse 2 along X for this frame; a token that is not a
    /// KeyCode name makes Enum.Parse throw.
    /// </summary>
    static void Frame(string[] keys)
    {
        float x = 0, y = 0;
        var held = new List<KeyCode>();
        foreach (string key in keys)
            if (key.StartsWith("MouseX="))
                x = float.Parse(key.Substring(7));
            else if (key.StartsWith("MouseY="))
                y = float.Parse(key.Substring(7));
            else
                held.Add(Enum.Parse<KeyCode>(key));
        // Step ends the frame by zeroing the mouse movement; a key reads as pressed down only if
        // it was not held in the frame before.
        Input.SetFrame(held, x, y);
        Engine.Step(0.1f);
    }

    /// <summary>
    /// Prints the object, then each other component's public or [SerializeField] value and string
    /// fields, then its children two spaces deeper.
    /// </summary>
    static void Show(Transform t, string indent)
    {
        Console.WriteLine($"{indent}{t.gameObject.name} active={t.gameObject.activeSelf} position={t.position} rotation={t.rotation.eulerAngles}");
        foreach (Component c in t.gameObject.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            var values = new List<string>();
            // Climbs from the component's class to, but not including, Component; DeclaredOnly
            // takes each class's own fields once.
            for (Type type = c.GetType(); type != typeof(Component); type = type.BaseType)
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && (f.FieldType.IsValueType || f.FieldType == typeof(string)))
                        values.Add($"{f.Name}={f.GetValue(c)}");
            // Animator parameters sit in a dictionary, which the field filter skips, so they are
            // added as name=value.
            if (c is Animator animator)
                values.AddRange(animator.parameters.Select(p => $"{p.Key}={p.Value}"));
            Console.WriteLine($"{indent}  {c.GetType().Name}: {string.Join(" ", values)}");
        }
        for (int i = 0; i < t.childCount; i++)
            Show(t.GetChild(i), indent + "  ");
    }
}
