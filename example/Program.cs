// The host's part, in place of the engine's editor and player: builds the MainMenu and Game scenes
// with the inspector's wiring, runs frames of 1/60 s, reads keyboard and mouse input as lines on
// standard input and prints what the screen would show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Holds the scene state the host reads back: the scene builders fill these static fields, Handle
/// drives input and frames through them, and Status prints from them.
/// </summary>
public static class Program
{
    /// <summary>
    /// Layer index for rock clones; the camera's collision mask is 1 &lt;&lt; 8 = 256, so its
    /// sphere casts only meet colliders on this layer.
    /// </summary>
    const int RockLayer = 8;
    /// <summary>
    /// Set by each scene builder; Status reads the Game fields below only when this is "Game",
    /// because after a return to the menu they still point at removed objects.
    /// </summary>
    public static string scene;
    public static GameObject player, cameraObject, terrain, pausePanel, endPanel;
    public static TMP_Text messageText, scoreText;
    /// <summary>
    /// Each button object paired with the action a click on it runs; every builder clears the list,
    /// so only the current scene's buttons can be clicked.
    /// </summary>
    static readonly List<(GameObject button, Action click)> buttons = new List<(GameObject, Action)>();

    public static void Main()
    {
        Start();
        Console.WriteLine(Status());
        string line;
        // The quit flag is checked before reading, so a QuitGame click ends the loop without
        // waiting for another line; end of input also ends it.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Handle(line));
        }
        if (Application.quitRequested)
        {
            Console.WriteLine("The game quit.");
        }
    }

    public static void Start()
    {
        // LoadScene only marks MainMenu as pending; Step(0) then builds it at the end of a frame
        // without moving time, and its scripts get Awake and Start on the first real frame.
        Engine.Reset();
        SceneManager.builders["MainMenu"] = BuildMainMenu;
        SceneManager.builders["Game"] = BuildGame;
        SceneManager.LoadScene("MainMenu");
        Engine.Step(0);
    }

    // One line of input: words, then how many frames to run (1 if left out).
    public static string Handle(string line)
    {
        // Lower-casing makes keys and button names case-insensitive: "W D 30" becomes the words w
        // and d with 30 frames.
        List<string> words = line.ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
        int frames = 1;
        // A trailing number is the frame count; 0 or a negative count runs no frame, though the
        // line's clicks still run.
        if (words.Count > 0 && int.TryParse(words[^1], out int count))
        {
            frames = count;
            words.RemoveAt(words.Count - 1);
        }
        var axes = new Dictionary<string, float>();
        var keys = new List<KeyCode>();
        var clicks = new List<Action>();
        foreach (string word in words)
        {
            // "mouse:3,-1.5" gives Mouse X 3 and Mouse Y -1.5; a value that does not parse falls
            // through to the unknown-word reply.
            string[] mouse = word.StartsWith("mouse:") ? word[6..].Split(',') : null;
            (GameObject button, Action click) shown = buttons.FirstOrDefault(b => "click:" + b.button.name.ToLowerInvariant() == word && b.button.activeInHierarchy);
            if (word is "w" or "s")
            {
                // A later word overwrites an earlier one on the same axis: "w s" holds Vertical at
                // -1.
                axes["Vertical"] = word == "w" ? 1 : -1;
            }
            else if (word is "a" or "d")
            {
                axes["Horizontal"] = word == "d" ? 1 : -1;
            }
            else if (word is "space" or "e" or "esc")
            {
                keys.Add(word == "space" ? KeyCode.Space : word == "e" ? KeyCode.E : KeyCode.Escape);
            }
            else if (mouse?.Length == 2 && float.TryParse(mouse[0], CultureInfo.InvariantCulture, out float x) && float.TryParse(mouse[1], CultureInfo.InvariantCulture, out float y))
            {
                axes["Mouse X"] = x;
                axes["Mouse Y"] = y;
            }
            else if (shown.click != null)
            {
                clicks.Add(shown.click);
            }
            else if (word.StartsWith("click:"))
            {
                // Returning here applies nothing from the line, because clicks, keys and axes only
                // take effect after the loop.
                return $"No button {word[6..]} shows.";
            }
            else
            {
                return $"Unknown word: {word}";
            }
        }
        // Clicks run before any frame, so a scene load they ask for happens at the end of the
        // first frame. Keys are added once and Engine.Step clears them after each frame, so a
        // key-down is seen in the first frame only.
        clicks.ForEach(click => click());
        keys.ForEach(key => Input.keys.Add(key));
        for (int i = 0; i < frames && !Application.quitRequested; i++)
        {
            // Axes are written again every frame, so they stay held for the whole count.
            foreach (KeyValuePair<string, float> axis in axes)
            {
                Input.axes[axis.Key] = axis.Value;
            }
            // Each frame is 1/60 s of real time; Step scales it by Time.timeScale, so at a
            // timeScale of 0, t does not advance.
            Engine.Step(1 / 60f);
        }
        // Releases the held axes so the next line starts from rest.
        Input.axes.Clear();
        return Status();
    }

    static string Status()
    {
        string status = FormattableString.Invariant($"{scene} t={Time.time:0.00}");
        if (scene != "Game")
        {
            return status;
        }
        var controller = player.GetComponent<ThirdPersonController>();
        Vector3 at = player.transform.position;
        GameObject[] aliens = GameObject.FindGameObjectsWithTag("Alien");
        // Sorted by distance from the player, so the first one is the nearest for the report.
        GameObject[] asteroids = GameObject.FindGameObjectsWithTag("Asteroid").OrderBy(a => Vector3.Distance(a.transform.position, at)).ToArray();
        string nearestAlien = aliens.Length == 0 ? "-" : aliens.Min(a => Vector3.Distance(a.transform.position, at)).ToString("0.00", CultureInfo.InvariantCulture);
        List<AudioSource> sources = asteroids.Select(a => a.GetComponent<AudioSource>()).ToList();
        // A pick-up sound shows in one status only: isPlaying is read and then reset on every
        // asteroid.
        string sound = sources.Any(a => a.isPlaying) ? " sound: asteroid pick-up" : "";
        sources.ForEach(a => a.isPlaying = false);
        return status + FormattableString.Invariant(
            $" player={at} State={controller.anim.GetInteger("State")} health={controller.healthBar.fillAmount:0.00} \"{controller.pointsText.text}\" message=\"{messageText.text}\"")
            + FormattableString.Invariant($" runSpeed={controller.runSpeed:0.##} camera={cameraObject.transform.position} aliens={aliens.Length} nearest={nearestAlien}")
            + $" asteroids={asteroids.Length} nearest={asteroids.FirstOrDefault()?.transform.position.ToString() ?? "-"} rocks={terrain.transform.childCount}"
            + $" cursor={Cursor.lockState} pause={pausePanel.activeSelf} end={endPanel.activeSelf} score=\"{scoreText.text}\"" + sound;
    }

    static void BuildMainMenu()
    {
        scene = "MainMenu";
        buttons.Clear();
        // A null panel makes the button a root object, so StartGame is always active.
        Button("StartGame", null, new GameObject("MainMenu").AddComponent<MainMenuManager>().StartGame);
    }

    static void BuildGame()
    {
        scene = "Game";
        buttons.Clear();
        player = new GameObject("Player") { tag = "Player" };
        player.AddComponent<CharacterController>();
        var controller = player.AddComponent<ThirdPersonController>();
        controller.anim = player.AddComponent<Animator>();

        cameraObject = new GameObject("Camera");
        var follow = cameraObject.AddComponent<ThirdPersonCamera>();
        follow.target = player.transform;
        follow.collisionLayers = 1 << RockLayer;
        controller.cam = cameraObject.transform;

        var hud = new GameObject("HUD");
        controller.healthBar = Child("HealthBar", hud).AddComponent<Image>();
        controller.pointsText = Child("PointsText", hud).AddComponent<TextMeshProUGUI>();
        controller.pointsText.text = "Points: 0";
        controller.asteroidPickUp = hud.AddComponent<AsteroidPickUp>();
        // The chained assignment also keeps the text for Status.
        messageText = controller.asteroidPickUp.messageText = Child("MessageText", hud).AddComponent<TextMeshProUGUI>();

        var menus = new GameObject("Menus");
        controller.menuManager = menus;
        var menuManager = menus.AddComponent<MenuManager>();
        // One hidden panel serves both menu fields; its buttons match in Handle only once it is
        // shown.
        pausePanel = menuManager.pauseMenu = menuManager.pauseMenuUI = Panel("PauseMenu", menus);
        Button("Resume", pausePanel, menuManager.Resume);
        Button("LoadMainMenu", pausePanel, menuManager.LoadMainMenu);
        Button("QuitGame", pausePanel, menuManager.QuitGame);
        var postGameMenu = menus.AddComponent<PostGameMenu>();
        endPanel = postGameMenu.postGameMenu = Panel("PostGameMenu", menus);
        scoreText = postGameMenu.scoreText = Child("ScoreText", endPanel).AddComponent<TextMeshProUGUI>();
        Button("PlayAgain", endPanel, postGameMenu.PlayAgain);
        Button("QuitGame", endPanel, postGameMenu.QuitGame);

        GameObject alien = Prefab("Alien", "Alien");
        var alienAnimator = alien.AddComponent<Animator>();
        alien.AddComponent<NavMeshAgent>().stoppingDistance = 1.5f;
        alien.AddComponent<BoxCollider>();
        // This field points at the prefab's Animator; Instantiate repoints it to each clone's own
        // Animator.
        alien.AddComponent<AlienController>().anim = alienAnimator;
        new GameObject("AlienSpawner").AddComponent<AlienSpawner>().prefab = alien;

        GameObject asteroid = Prefab("Asteroid", "Asteroid");
        // A trigger, so Engine.Contacts sends OnTriggerEnter to it and to any collider that comes
        // within 2 units, the player's CharacterController included.
        asteroid.AddComponent<BoxCollider>().isTrigger = true;
        asteroid.AddComponent<AudioSource>();
        asteroid.AddComponent<AsteroidController>();
        new GameObject("AsteroidSpawner").AddComponent<AsteroidSpawner>().prefab = asteroid;

        GameObject rock = Prefab("Rock", "Untagged");
        rock.layer = RockLayer;
        rock.AddComponent<BoxCollider>();
        // The Rigidbody makes rock clones fall each frame until they rest at y = 0.
        rock.AddComponent<Rigidbody>();
        terrain = new GameObject("Terrain");
        var terrainManager = terrain.AddComponent<TerrainManager>();
        terrainManager.rocks = new[] { rock };
        terrainManager.numberOfRocks = 30;
    }

    // Prefabs stay out of the scene; only their clones are in it.
    static GameObject Prefab(string name, string tag)
    {
        var prefab = new GameObject(name) { tag = tag };
        // The GameObject constructor added it to Engine.objects; removing it keeps its scripts
        // from getting messages and hides it from tag searches.
        Engine.objects.Remove(prefab);
        return prefab;
    }

    static GameObject Child(string name, GameObject parent)
    {
        var child = new GameObject(name);
        child.transform.parent = parent?.transform;
        return child;
    }

    static GameObject Panel(string name, GameObject parent)
    {
        GameObject panel = Child(name, parent);
        // Hidden at build; children of an inactive panel are inactive in the hierarchy too.
        panel.SetActive(false);
        return panel;
    }

    static void Button(string name, GameObject panel, Action click) => buttons.Add((Child(name, panel), click));
}
